/*
 * Validates the annotated property by comparing it with another property of the same object, read
 * by reflection when validation runs, or with a fixed number given in the attribute. Both sides
 * are converted to decimal and compared according to the IfEnum sign. A failed comparison, or any
 * other sign value, returns the stored error message.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DragAndDrop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)] 
    public class DifferValidationAttribute:ValidationAttribute
    {
        private IfEnum _sign;
        private readonly string _otherPropertyName;
        private decimal _otherValue;
		
        public DifferValidationAttribute(string otherPropertyName, IfEnum sign, string errorMsg)
        {
            _sign = sign;
            _otherPropertyName= otherPropertyName;
            ErrorMessage = errorMsg;
        }

        public DifferValidationAttribute(double otherValue, IfEnum sign, string errorMsg)
        {
            _sign = sign;
            _otherPropertyName = string.Empty;
            _otherValue = Convert.ToDecimal(otherValue);
            ErrorMessage = errorMsg;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // An empty name marks the fixed-value constructor. Otherwise the other property's
            // current value replaces _otherValue on every call.
            if (string.Empty!=_otherPropertyName)
            {
                var otherValue=validationContext.ObjectType.GetProperty(_otherPropertyName);
                object trueOtherValue = otherValue.GetValue(validationContext.ObjectInstance, null);
               _otherValue=Convert.ToDecimal(trueOtherValue);
            }

            // Convert.ToDecimal turns a null value into 0. The annotated value is the subject of
            // the sign: LessThan passes when value < other, so 7 passes against 10.
            decimal current=Convert.ToDecimal(value);
            switch(_sign)
            {
                case IfEnum.Equal:
                    {
                     if (_otherValue == current) return ValidationResult.Success;
                     break;
                    }
                case IfEnum.LessThan:
                    {
                     if(_otherValue>current) return ValidationResult.Success;
                     break;
                    }
                case IfEnum.MoreThan:
                    {
                     if(_otherValue<current)return ValidationResult.Success;
                     break;
                    }  
            }

            return new ValidationResult(FormatErrorMessage(ErrorMessage));
           
        }
    }

    /// <summary>
    /// Sign of the comparison that DifferValidationAttribute makes, the annotated value being its
    /// subject.
    /// </summary>
    public enum IfEnum
    {
        Equal,
        LessThan,
        MoreThan
    }
}
