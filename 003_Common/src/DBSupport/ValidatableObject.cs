/*
 * Validates an object against the Enterprise Library validation rules of its runtime type. Reading
 * IsValid validates and stores the results in ValidationResults, while Validate returns fresh
 * results without storing them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation;

 

namespace Common.DBSupport
{
    [Serializable]
    public abstract class ValidatableObject : BaseObject
    {
        [XmlIgnore]
        public virtual ValidationResults ValidationResults { get; protected set; }

        #region IValidatable Members

        [XmlIgnore]
        public virtual bool IsValid
        {
            get
            {
                var validator = ValidationFactory.CreateValidator(this.GetType());
                // Each read replaces the stored results, so ValidationResults reflects the last
                // IsValid call.
                ValidationResults = validator.Validate(this);

                return ValidationResults.IsValid;
            }
        }

        [XmlIgnore]
        public virtual ValidationResults Validate
        {
            get
            {
                var validator = ValidationFactory.CreateValidator(this.GetType());
                return validator.Validate(this);
            }
        }

        #endregion
    }
}
