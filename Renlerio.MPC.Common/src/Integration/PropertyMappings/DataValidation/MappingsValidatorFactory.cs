/*
 * Maps integration type names to validator classes and builds a configured validator on request.
 * Registration stores a class under a name in a static dictionary that all callers share.
 * GetValidator looks the name up, creates an instance and hands it the caption and data type
 * providers. A name with no registration still yields a plain MappingsValidatorBase with the same
 * providers, so an unknown name never produces null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.DataValidation
{
    public static class MappingsValidatorFactory
    {
        #region Members

        /// <summary>
        /// Lives for the whole process, and is the only state that RegisterValidator, GetValidator
        /// and GetRegisteredValidatorNames work against.
        /// </summary>
        static readonly CaseInsensitiveDictionary<Type> _validatorTypes =
            new CaseInsensitiveDictionary<Type>();

        #endregion

        #region Methods

        public static void RegisterValidator<T>(string integrationType) where T : MappingsValidatorBase,new()
        {
            if (String.IsNullOrWhiteSpace(integrationType))
                throw new ArgumentNullException("integrationType");

            // Assigning through the indexer means a second registration under the same name
            // replaces the earlier type instead of failing.
            _validatorTypes[integrationType] = typeof (T);
        }

        public static IEnumerable<string> GetRegisteredValidatorNames()
        {
            // Copied to an array, so the caller gets a snapshot that later registrations don't
            // change.
            return _validatorTypes.Keys.ToArray();
        }

        public static MappingsValidatorBase GetValidator(string integrationType,
            Func<Type, string, string> propCaptionProvider,
            Func<string, PropertyDataType> propDataTypeProvider)
        {
            return getValidatorInstance(integrationType, propCaptionProvider, propDataTypeProvider);
        }

        #endregion

        #region Utility Methods

        private static MappingsValidatorBase getValidatorInstance(string integrationType,
            Func<Type, string, string> propCaptionProvider,
            Func<string, PropertyDataType> propDataTypeProvider)
        {
            Type validatorType;
            // A miss leaves validatorType null and falls through to the base validator below.
            _validatorTypes.TryGetValue(integrationType, out validatorType);
            if (validatorType != null)
            {
                // Activator relies on the parameterless constructor that the new() constraint
                // required at registration.
                var validator = Activator.CreateInstance(validatorType) as MappingsValidatorBase;
                if (validator != null)
                {
                    validator.PropertyCaptionProvider = propCaptionProvider;
                    validator.PropertyDataTypeProvider = propDataTypeProvider;
                }
                return validator;
            }
            return new MappingsValidatorBase
            {
                PropertyCaptionProvider = propCaptionProvider,
                PropertyDataTypeProvider = propDataTypeProvider
            };
        }

        #endregion
    }
}
