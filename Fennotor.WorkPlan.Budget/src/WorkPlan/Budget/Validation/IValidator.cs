/*
 * Generic validator contract that returns the validation errors found for a model.
 */
using System.Collections.Generic;
using Fennotor.WorkPlan.Strings;

namespace Fennotor.WorkPlan.Budget.Validation
{
    public interface IValidator<TModel>
    {
        IEnumerable<ValidationError> Validate(TModel model);
    }
}
