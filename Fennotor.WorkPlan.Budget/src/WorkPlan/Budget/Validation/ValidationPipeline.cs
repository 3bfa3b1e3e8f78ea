using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Budget.Validation
{
    /// <summary>
    /// Runs every IValidator of the model (the container hands in all of this assembly's) and
    /// collects their errors.
    /// </summary>
    public class ValidationPipeline<TModel>
    {
        private readonly IEnumerable<IValidator<TModel>> validators;

        public ValidationPipeline(IEnumerable<IValidator<TModel>> validators)
        {
            this.validators = validators;
        }

        public ValidationResult Validate(TModel model)
        {
            return new ValidationResult(validators.SelectMany(v => v.Validate(model)));
        }
    }
}
