using System;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Budget.Validation
{
    public class ValidationResult
    {
        public ValidationResult(IEnumerable<ValidationError> errors)
        {
            Errors = errors.ToArray();
        }

        public ValidationError[] Errors { get; }

        public bool IsValid => Errors.Length == 0;

        /// <summary>
        /// The errors' texts, one a line; empty when valid.
        /// </summary>
        public string Message => string.Join(Environment.NewLine, Errors.Select(e => e.Message));
    }
}
