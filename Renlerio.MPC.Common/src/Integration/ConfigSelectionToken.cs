using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration {
	/// <summary>
	///  We communicate Config selection when CRM or NAV create an eCommerce request via simple query strings, the config selection
	/// token is the item that contains the information, we need to use this class (vs queryString and regular deserialization)
	///  since parameter key is the property value.  
	/// </summary>
	public sealed class ConfigSelectionToken {
		#region Constants
        /// <summary>
        /// A mutable static field, not a const; assigning it changes the value for all callers.
        /// </summary>
        public static string ThisConfiguration = "THISCONFIGURATION";
		#endregion

		public string Key { get; set; }
		public string ImportPath { get; set; }
		public string ImportEngineId { get; set; }
		public string ImportOptionId { get; set; }
		public ImportType ImportType { get; set; }
	}
}
