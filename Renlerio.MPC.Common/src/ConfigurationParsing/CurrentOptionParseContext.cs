using System;
using Renlerio.Common;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.ConfigurationParsing
{
    /// <summary>
    /// Current Option Parser Context containing the current information
    /// </summary>
    public class CurrentOptionParseContext
    {
        /// <summary>
        /// Gets or sets the Allow Constant Override
        /// </summary>
        public bool AllowConstantOverride { get; set; }

        /// <summary>
        /// Gets or sets the Runtime Id
        /// </summary>
        public string RuntimeId { get; set; }

        /// <summary>
        /// Gets or sets the Selection
        /// </summary>
        public ISelection Selection { get; set; }

        /// <summary>
        /// Gets or sets the Selection Index
        /// </summary>
        public int SelectionIndex { get; set; }

        /// <summary>
        /// Gets or sets current cateogry prop sheet info
        /// </summary>
        public CategoryPropSheetInfo PropSheetInfo { get; set; }
    }
}
