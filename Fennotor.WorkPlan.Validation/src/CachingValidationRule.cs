/*
 * Puts a short-lived result cache in front of subclass validation. Validate rejects null, then
 * looks the value up in a dictionary held by this instance and reuses the stored result while its
 * expiry is still in the future. Otherwise it calls DoValidate and stores the new result for one
 * minute.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Fennotor.WorkPlan.Validation
{
    public abstract class CachingValidationRule : ValidationRule
    {
        private Dictionary<object, CachedResult> cachedResults = new Dictionary<object, CachedResult>();

        protected abstract ValidationResult DoValidate(object value);

        public sealed override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if(value == null)
            {
                return new ValidationResult(false, "Value is null.");
            }

            // Keys compare by the value's own equality, so int 5 and string "5" are separate
            // entries. An expired entry is not removed here; it is overwritten below.
            if(cachedResults.ContainsKey(value))
            {
                var cachedResult = cachedResults[value];

                if(cachedResult.ValidUntil > DateTime.Now)
                {
                    return cachedResult.Result;
                }
            }

            var result = DoValidate(value);
            cachedResults[value] = new CachedResult(result, DateTime.Now.AddMinutes(1));

            return result;
        }

        private class CachedResult
        {
            public ValidationResult Result { get; private set; }
            public DateTime ValidUntil { get; private set; }

            public CachedResult(ValidationResult result, DateTime validUntil)
            {
                Result = result;
                ValidUntil = validUntil;
            }
        }
    }
}
