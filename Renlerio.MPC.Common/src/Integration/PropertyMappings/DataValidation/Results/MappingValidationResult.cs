/*
 * Carries one validation message about a mapping model. It extends the DataAnnotations result with
 * the model itself, a severity (Info unless one is given), and the integration and entity types of
 * the mapping set that holds the model. Both constructors capture those two types at creation by
 * climbing from the model to the nearest MappingSetBase, so the result keeps them as plain values.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.DataValidation.Results
{
    public class MappingValidationResult:ValidationResult
    {
        #region Members

        private MappingsModelBase _mappingModel;
        private ValidationResultType _resultType;

        public static readonly MappingValidationResult Success;

        #endregion

        #region Constructors

        public MappingValidationResult(MappingsModelBase mappingModel,
            string errorMessage, IEnumerable<string> memberNames, ValidationResultType resultType = ValidationResultType.Info) : base(errorMessage, memberNames)
        {
            _mappingModel = mappingModel;
            _resultType = resultType;

            var mappingSet = getMappingSetBase(mappingModel);
            IntegrationType = mappingSet.IntegrationType;
            EntityType = mappingSet.EntityType;
        }

        public MappingValidationResult(MappingsModelBase mappingModel,
            string errorMessage, string memberName, ValidationResultType resultType = ValidationResultType.Info)
            : base(errorMessage, new[] {memberName})
        {
            _mappingModel = mappingModel;
            _resultType = resultType;

            var mappingSet = getMappingSetBase(mappingModel);
            IntegrationType = mappingSet.IntegrationType;
            EntityType = mappingSet.EntityType;
        }

        #endregion

        #region Properties

        public MappingsModelBase MappingModel { get { return _mappingModel; } }

        public ValidationResultType ResultType { get { return _resultType; } }

        public string IntegrationType { get; private set; }

        public string EntityType { get; private set; }

        public string FirstMemberName
        {
            // Null when the result was built with no member names.
            get { return MemberNames.FirstOrDefault(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the model itself when it is a MappingSetBase. Otherwise it follows Parent links
        /// upward until it finds one, so the model or one of its ancestors must be a
        /// MappingSetBase.
        /// </summary>
        private static MappingSetBase getMappingSetBase(MappingsModelBase model)
        {
            var set = model as MappingSetBase;
            var parent = model;

            while (set == null)
            {
                set = parent.Parent as MappingSetBase;
                parent = parent.Parent;
            }

            return set;
        }

        #endregion
    }
}
