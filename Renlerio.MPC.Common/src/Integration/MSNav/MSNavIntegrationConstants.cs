/*
 * Holds default settings for the integration and extension methods that convert between its enums
 * and the text used in configuration and display. The settings reader uses the defaults as
 * fallbacks when an element is missing. The conversions use fixed tables and switches. They map a
 * version enum to a version number string, an entity type to a singular or plural display name,
 * friendly setting text to ProdOrderOriginTypeSetting, and that setting to an origin type plus a
 * per-quantity flag. Each of these conversions throws on input it does not list instead of
 * returning a placeholder.
 */
using System.Globalization;

namespace Renlerio.MPC.Common.Integration.MSNav
{
	public static class Constants
	{
		public const string BcOAuthClientId = "00000000-0000-0000-0000-000000000000";

		public const MSNavVersion DefaultVersion = MSNavVersion.Nav2013;
		public const string DefaultServerInstance = "DynamicsNAV";
		public const string DefaultWebServiceServer = "localhost";
		public const int DefaultWebServicePort = 7047;
		public const bool DefaultWebServiceSSLEnabled = false;
		public const bool DefaultUseNtlmOnly = false;
		public const bool DefaultCompressConfigurations = false;
		public const bool DeleteExistingProdOrders = true;
		public const ProdOrderOriginTypeSetting DefaultProdOrderOriginTypeSetting = ProdOrderOriginTypeSetting.PerConfigurationLine;
		/// <summary>
		/// These two are static readonly rather than const because an enum's ToString is a method
		/// call, which a const initializer cannot contain.
		/// </summary>
		public readonly static string DefaultAuthTypeStr = NavAuthType.Windows.ToString();
		public readonly static string DefaultExtensionModelStr = NavExtensionModel.Fob.ToString();
		public const int DefaultMaxSalesHeaderSaveAttempts = 1;

		/// <summary>
		/// NAV does not use a release type of version number.  It is expressed in AAA.BB form.
		/// </summary>
		public const string NavSchemaVersion = "8.36";

		public const string ExpVersionTagPrefix = "EXP";
		public const string ExpVersionTagPrefix_old = "Exp";

		public const string SettingFriendlyText_ConfigurationLine = "Configuration Line";
		public const string SettingFriendlyText_SalesLine = "Sales Line";
		public const string SettingFriendlyText_SalesLineQuantity = "Sales Line per Quantity";
		public const string SettingFriendlyText_SalesLineItem = "Sales Line Item";

		/// <summary>
		/// Reads the shared default culture on every access instead of capturing it once.
		/// </summary>
		public static CultureInfo InternalFormattingCulture => Renlerio.Core.Utility.Globalization.CultureUtil.DefaultCulture;
	}  //  end of Constants

	public static class Extensions
	{
		/// <summary>
		/// Maps each version to its number string, e.g. Nav2013R2 gives "71"; both 2009 versions
		/// give "60", and None or any unlisted value throws ArgumentOutOfRangeException.
		/// </summary>
		public static string ToVersionNumberString(this MSNavVersion navVersion)
		{
			switch (navVersion)
			{
				case MSNavVersion.Nav2009Sp1:
					return "60";
				case MSNavVersion.Nav2009R2:
					return "60";
				case MSNavVersion.Nav2013:
					return "70";
				case MSNavVersion.Nav2013R2:
					return "71";
				case MSNavVersion.Nav2015:
					return "80";
				case MSNavVersion.Nav2016:
					return "90";
				case MSNavVersion.Nav2017:
					return "100";
				case MSNavVersion.Nav2018:
					return "110";
				case MSNavVersion.BCv12:
					return "120";
				case MSNavVersion.BCv13:
					return "130";
				case MSNavVersion.BCv14:
					return "140";
				case MSNavVersion.BCv15:
					return "150";
				case MSNavVersion.BCv16:
					return "160";

				default:
					throw new System.ArgumentOutOfRangeException("navVersion", navVersion.ToString());
			}
		}

		/// <summary>
		/// The row index is the MSNavEntityType integer value, column 0 holds the singular name and
		/// column 1 the plural, so rows must stay in the enum's order; e.g. value 3 reads "Item"
		/// and "Items".
		/// </summary>
		private readonly static string[,] _entityNames = new string[,] {
			{ "(unknown)"                   , "(unknown)"                   },    //  0
			{ "Sales Order"                 , "Sales Orders"                },    //  1
			{ "Sales Quote"                 , "Sales Quotes"                },    //  2
			{ "Item"                        , "Items"                       },    //  3
			{ "Customer"                    , "Customers"                   },    //  4
			{ "Planned Prod. Order"         , "Planned Prod. Orders"        },    //  5
			{ "Prod. Order Component"       , "Prod. Order Components"      },    //  6
			{ "Prod. Order Component Comment" , "Prod. Order Component Comment Lines" },    //  7
			{ "Prod. Order Routing Line"    , "Prod. Order Routing Lines"   },    //  8
			{ "Item Unit of Measure"        , "Item Units of Measure"       },    //  9
			{ "Unit of Measure"             , "Units of Measure"            },    //  10
			{ "Item Tracking Code"          , "Item Tracking Codes"         },    //  11
			{ "Inventory Posting Group"     , "Inventory Posting Groups"    },    //  12
			{ "Gen. Prod. Posting Group"    , "Gen. Prod. Posting Groups"   },    //  13
			{ "VAT Prod. Posting Group"     , "VAT Prod. Posting Groups"    },    //  14
			{ "Work Center"                 , "Work Centers"                },    //  15
			{ "Prod. Order Routing Comment" , "Prod. Order Routing Comment Lines" },  //  16
			{ "Sales Comment"               , "Sales Comment Lines"         },    //  17
			{ "Simulated Prod. Order"       , "Simulated Prod. Orders"      },    //  18
			{ "Firm Planned Prod. Order"    , "Firm Planned Prod. Orders"   },    //  19
			{ "Released Prod. Order"        , "Released Planned Prod. Orders" },    //  20
			{ "Finished Prod. Order"        , "Finished Prod. Orders"       },    //  21
			{ "Reservation Entry"           , "Reservation Entries"         }     //  22
		};

		public static string ToDisplayName(this MSNavEntityType navEntityType)
		{
			// A value outside rows 0 to 22 makes the array access throw IndexOutOfRangeException.
			return _entityNames[(int)navEntityType, 0];
		}

		public static string ToDisplayNamePlural(this MSNavEntityType navEntityType)
		{
			return _entityNames[(int)navEntityType, 1];
		}

		public static ProdOrderOriginTypeSetting SettingFriendlyTextToProdOrderOriginTypeSetting(this string prodOrderOriginTypeSettingStr)
		{
			// The comparison is exact and case-sensitive against the four friendly texts; anything
			// else, including null, throws ArgumentException.
			if (prodOrderOriginTypeSettingStr == Constants.SettingFriendlyText_ConfigurationLine)
				return ProdOrderOriginTypeSetting.PerConfigurationLine;
			else if (prodOrderOriginTypeSettingStr == Constants.SettingFriendlyText_SalesLine)
				return ProdOrderOriginTypeSetting.PerSalesLine;
			else if (prodOrderOriginTypeSettingStr == Constants.SettingFriendlyText_SalesLineQuantity)
				return ProdOrderOriginTypeSetting.PerSalesLinePerQuantity;
			else if (prodOrderOriginTypeSettingStr == Constants.SettingFriendlyText_SalesLineItem)
				return ProdOrderOriginTypeSetting.PerSalesLineItem;
			else
				throw new System.ArgumentException("Unable to parse ProdOrderOriginTypeSetting friendly text:  \"" + prodOrderOriginTypeSettingStr + "\".");
		}

		/// <summary>
		/// Only PerSalesLinePerQuantity sets IsPerQty; it shares SalesLine with PerSalesLine, so
		/// the flag is what tells the two apart.
		/// </summary>
		public static (ProdOrderOriginType OriginType, bool IsPerQty) GetOriginType(this ProdOrderOriginTypeSetting prodOrderOriginTypeSetting)
		{
			switch (prodOrderOriginTypeSetting)
			{
				case ProdOrderOriginTypeSetting.PerConfigurationLine:
					return (ProdOrderOriginType.ConfigurationLine, false);
				case ProdOrderOriginTypeSetting.PerSalesLine:
					return (ProdOrderOriginType.SalesLine, false);
				case ProdOrderOriginTypeSetting.PerSalesLinePerQuantity:
					return (ProdOrderOriginType.SalesLine, true);
				case ProdOrderOriginTypeSetting.PerSalesLineItem:
					return (ProdOrderOriginType.SalesLineItem, false);
				default:
					throw new System.ArgumentOutOfRangeException(string.Format("{0} value not supported:  {1}.", nameof(ProdOrderOriginTypeSetting), prodOrderOriginTypeSetting));
			}
		}

		public static string Attr(this System.Xml.Linq.XElement elem, System.Xml.Linq.XName attributeName, string defaultValue = null)
		{
			var attr = elem.Attribute(attributeName);
			// A missing attribute gives defaultValue, while an attribute present with an empty
			// value gives the empty string.
			return attr != null ? attr.Value : defaultValue;
		}
	}  //  end of static class Extensions

}  //  end of namespace Renlerio.MPC.Common.Integration.MSNav
