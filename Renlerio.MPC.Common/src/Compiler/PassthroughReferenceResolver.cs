/*
 * Reference resolver that reports every category and property as existing and takes property types
 * only from a fixed string given at construction.
 */
using Renlerio.MPC.Common.FormulaParsing.Checking;
using Renlerio.MPC.Common.FormulaParsing.TypeChecking;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Compiler
{
    public sealed class PassthroughReferenceResolver : IReferenceResolver
    {
        private readonly string _propertyTypeData;

        public PassthroughReferenceResolver(string propertyTypeData)
        {
            _propertyTypeData = propertyTypeData;
        }

        public bool CategoryExists(string catId) => true;

        public bool CatPropExists(string catId, string propId) => true;

        public DesignCenterType? GetPropertyType(string propId)
        {
            // The first character of the stored data decides the type for any propId. When that
            // data is null or empty, only LongDescription (compared by IsEqualTo) gets Text, and
            // every other id gets null.
            if (!string.IsNullOrEmpty(_propertyTypeData))
            {
                return TypeInfo.GetDesignCenterTypeFromCharCode(_propertyTypeData[0]);
            }
            else if ("LongDescription".IsEqualTo(propId))
            {
                return DesignCenterType.Text;
            }

            return null;
        }

        public bool PropertyExists(string catId, string propId) => true;
    }
}
