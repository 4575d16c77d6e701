/*
 * Implements IDataErrorInfo by reflecting in the constructor of each instance over the runtime
 * type's public properties, keeping only those that carry a ValidationAttribute. Two dictionaries
 * with the same property-name keys hold each property's attributes and a getter for it. The
 * indexer checks one property and Error checks all of them, both reading current values at query
 * time, so results follow later changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

namespace ElleVex.Modelo.Validation
{
    public class ValidationViewModelBase : ViewModelBase, System.ComponentModel.IDataErrorInfo
    {
        private readonly Dictionary<string, Func<ValidationViewModelBase, object>> propertyGetters;
        private readonly Dictionary<string, ValidationAttribute[]> validators;


        /// <summary>
        /// IDataErrorInfo per-property error. The error message of each failing attribute is joined
        /// by newlines. The result is empty when all pass or the property has no validation
        /// attributes.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                // A null name throws ArgumentNullException from ContainsKey, while unknown or
                // unvalidated names return an empty string.
                if (propertyGetters.ContainsKey(propertyName))
                {
                    var propertyValue = propertyGetters[propertyName](this);

                    string[] errors =
                        validators[propertyName].Where(v => !v.IsValid(propertyValue))
                            .Select(v => v.FormatErrorMessage(propertyName))
                            .ToArray();

                    return String.Join(Environment.NewLine, errors);
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public string Error
        {
            get
            {
                // Pairs every property with each of its attributes and reads the property once per
                // pair, so a property with two attributes is read twice; messages use the property
                // name, and two failing properties give two lines.
                IEnumerable<string> errors =
                    validators.SelectMany(validator => validator.Value,
                                          (validator, attribute) => new { validator, attribute })
                        .Where(a => !a.attribute.IsValid(propertyGetters[a.validator.Key](this)))
                        .Select(a => a.attribute.FormatErrorMessage(a.validator.Key));

                return String.Join(Environment.NewLine, errors.ToArray());
            }
        }

        public int TotalPropertiesWithValidationCount
        {
            get
            {
                // Counts the properties that carry validation attributes, not the current errors.
                return validators.Count();
            }
        }

        public ValidationViewModelBase()
            : base()
        {

            // GetType gives the derived class, so its properties are included; the filter also
            // drops the indexer, whose getter would need an index argument.
            validators = GetType()
                .GetProperties()
                .Where(p => GetValidations(p).Length > 0)
                .ToDictionary(p => p.Name, p => GetValidations(p));

            propertyGetters = GetType()
                  .GetProperties()
                  .Where(p => GetValidations(p).Length > 0)
                  .ToDictionary(p => p.Name, p => GetValueGetter(p));
        }

        private ValidationAttribute[] GetValidations(PropertyInfo property)
        {
            return (ValidationAttribute[])property.GetCustomAttributes(typeof(ValidationAttribute), true);
        }

        private Func<ValidationViewModelBase, object> GetValueGetter(PropertyInfo property)
        {
            return (viewmodel) => property.GetValue(viewmodel, null);
        }
    }
}
