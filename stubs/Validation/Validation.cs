// Stand-in for EnterpriseLibrary Validation (ValidationFactory, Validator, ValidationResults): checks an object against its
// System.ComponentModel.DataAnnotations attributes.
using System;
using System.Collections.Generic;
using DataAnnotations = System.ComponentModel.DataAnnotations;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public static class ValidationFactory
    {
        public static Validator CreateValidator(Type targetType)
        {
            return new Validator();
        }
    }

    public class Validator
    {
        // Checks the attributes of the target's own type, with all properties.
        public ValidationResults Validate(object target)
        {
            var results = new List<DataAnnotations.ValidationResult>();
            DataAnnotations.Validator.TryValidateObject(target, new DataAnnotations.ValidationContext(target), results, true);
            return new ValidationResults(results);
        }
    }

    public class ValidationResults
    {
        readonly List<DataAnnotations.ValidationResult> results;

        public ValidationResults(IEnumerable<DataAnnotations.ValidationResult> results)
        {
            this.results = new List<DataAnnotations.ValidationResult>(results);
        }

        public bool IsValid
        {
            get { return results.Count == 0; }
        }
    }
}
