using Renlerio.MPC.Common.FormulaParsing.TypeChecking;

namespace Renlerio.MPC.Common.FormulaParsing.Checking
{
    /// <summary>
    /// Provides information about what configuration model  and formula references exist.
    /// </summary>
    public interface IReferenceResolver
    {
        /// <summary>
        /// Existence checks used to check formula references before evaluation.
        /// </summary>
        bool CategoryExists(string catId);

        bool PropertyExists(string catId, string propId);

        /// <summary>
        /// Checked separately from PropertyExists; which of the two applies depends on how the
        /// formula names the property.
        /// </summary>
        bool CatPropExists(string catId, string propId);

        /// <summary>
        /// Null when the property is not known.
        /// </summary>
        DesignCenterType? GetPropertyType(string propId);
    }
}
