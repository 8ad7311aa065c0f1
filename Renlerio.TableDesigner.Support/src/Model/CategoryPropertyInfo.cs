using Renlerio.TableDesigner.Support.Util;
using System.Diagnostics;

namespace Renlerio.TableDesigner.Support.Model {
    /// <summary>
    /// Simple container for three target columns
    /// </summary>
    /// <remarks>
    /// This is a static, non-business object.
    /// Once instantiated, its properties cannot be changed.
    /// </remarks>
    [DebuggerDisplay("Cat:{CatId}, Prop:{PropId}, Assign:{AssignLevel}")]
    public sealed class CategoryPropertyInfo {
        /// <summary>
        /// Values are stored as given. Nulls are not rejected, and nothing can change after
        /// construction.
        /// </summary>
        public CategoryPropertyInfo(string catId, string propId, string assignLevel) {
            CatId = catId;
            PropId = propId;
            AssignLevel = assignLevel;
        }

        public string CatId { get; }
        public string PropId { get; }
        public string AssignLevel { get; }
    }
}
