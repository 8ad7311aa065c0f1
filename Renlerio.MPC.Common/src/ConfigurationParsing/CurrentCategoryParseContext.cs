using System;
using System.Collections.Generic;
using Renlerio.Common;

namespace Renlerio.MPC.Common.ConfigurationParsing
{
    /// <summary>
    /// Current Category Parse Context containing current information
    /// </summary>
    public class CurrentCategoryParseContext
    {
        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        public String Id { get; set; }

        /// <summary>
        /// Last Option used
        /// </summary>
        public string LastOptionId { get; set; }

        /// <summary>
        /// Gets or sets the Runtime Cat
        /// </summary>
        public bool IsRuntimeCat { get; set; }

        /// <summary>
        /// Runtime Runtime ids
        /// </summary>
        public HashSet<string> RuntimeIds = new HashSet<string>();
    }
}
