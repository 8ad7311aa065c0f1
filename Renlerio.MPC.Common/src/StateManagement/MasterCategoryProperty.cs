/*
 * Holds an immutable description of one category property: the category it belongs to, how it is
 * displayed, which settings may be overridden and whether it is searchable.
 */
#region Using

using System.Diagnostics;
using Renlerio.MPC.Common.Controls;
using Renlerio.RegexLib.WebConfig;

#endregion Using

namespace Renlerio.MPC.Common.StateManagement
{
    [DebuggerDisplay("MasterCategoryProperty: {ClientId} ({Id})")]
    public sealed class MasterCategoryProperty : MasterConfigObjectBase
    {
        /// <summary>
        /// Internal, so only this assembly creates instances; id and clientId are handled by the
        /// base class.
        /// </summary>
        internal MasterCategoryProperty(string id, string clientId, string catId, PropertyDisplaySettings displaySettings, OverrideFlags overridableSettings, bool isSearchable) : base(id, clientId)
        {
            CatId = catId;
            DisplaySettings = displaySettings;
            OverridableSettings = overridableSettings;
            IsSearchable = isSearchable;
        }

        public string CatId { get; }
        public PropertyDisplaySettings DisplaySettings { get; }
        public OverrideFlags OverridableSettings { get; }
        public bool IsSearchable { get; }
    }
}
