namespace Renlerio.MPC.Common
{
	/// <summary>
	/// The row flags as a selection reads them; the same bits as <see cref="PropSheetFlag"/>.
	/// </summary>
	internal static class RowDataFlags
	{
		public const long DateOnly = PropSheetFlag.DateOnly;
		public const long Time = PropSheetFlag.TimeOnly;
		public const long DateTime = PropSheetFlag.DateTime;
		public const long OffsetTimeZone = PropSheetFlag.TimeZoneIndependent;	// passed on as "time zone independent"
		public const long Static = PropSheetFlag.Static;
		public const long Runtime = PropSheetFlag.RuntimeOnly;
		public const long Calculated = PropSheetFlag.Calc;
		public const long AppRulesIgnore = PropSheetFlag.IgnorePropertyChange;
	}

	/// <summary>
	/// The data types <see cref="PropSheet.RowDataType(int)"/> returns for date and time rows.
	/// </summary>
	internal static class RowDataType
	{
		public const long TDateOnly = PropSheetFlag.RowPropertyDate;
		public const long TDateTime = PropSheetFlag.RowPropertyTimespanDays;
	}

	/// <summary>
	/// The row flags as a property reads them, grouped by what they control; the same bits as
	/// <see cref="PropSheetFlag"/>.
	/// </summary>
	internal static class PropSheetFlags
	{
		internal static class BitMask
		{
			public const long Hidden = PropSheetFlag.Hide;
			public const long IsPropPreviewable = PropSheetFlag.Previewable;
			public const long IsNonPrintable = PropSheetFlag.NoPrint;
			public const long IsOverridable = PropSheetFlag.Overridable;
			public const long IsPriceListSpecific = PropSheetFlag.IsPriceListProp;
			public const long PromptOnChange = PropSheetFlag.PromptOnChange;
			public const long HasPropDisplayStateFormula = PropSheetFlag.PropStateFormula;
			public const long Protect = PropSheetFlag.SrcInput;				// the client enters the value
			public const long BlankIsNull = PropSheetFlag.AllowNulls;

			internal static class DisableFlags
			{
				public const long AlwaysRequired = PropSheetFlag.Required;
			}

			internal static class StaticTextFlags
			{
				public const long IsStatic = PropSheetFlag.Static;
				public const long TextTemplate = PropSheetFlag.TextTemplate;
			}

			internal static class ValidationFlags
			{
				public const long IsCalculated = PropSheetFlag.Calc;
				public const long IsConstant = PropSheetFlag.SrcConstant;
			}

			internal static class BrowseButtonFlags
			{
				public const long InputSync = PropSheetFlag.InputSync;
				public const long InputSyncDependency = PropSheetFlag.InputSyncDependent;
				public const long InputSyncWithCondition = PropSheetFlag.InputSyncCondition;
			}
		}
	}

	/// <summary>
	/// The row flags as the series compiler writes them into a property sheet; the same bits as
	/// <see cref="PropSheetFlag"/>, which the runtime reads.
	/// </summary>
	internal static class flg
	{
		// Data type of a property or state row
		public const long T = PropSheetFlag.Text;
		public const long N = PropSheetFlag.Number;
		public const long D = PropSheetFlag.Boolean;

		// Category header rows
		public const long CatRow = PropSheetFlag.IsCategory;
		public const long ValueStateCat = PropSheetFlag.CatStateFormula;

		// Property rows
		public const long SetPropBehaviors = PropSheetFlag.IsProperty;
		public const long OverrideState = PropSheetFlag.Hide;						// state rows under a property, and static properties: never shown
		public const long DqSource = PropSheetFlag.DynamicQuery;
		public const long ExpandOnDemand = PropSheetFlag.Mult;
		public const long ShowSetting = PropSheetFlag.Previewable;
		public const long NotPrintable = PropSheetFlag.NoPrint;
		public const long AttributeRequired = PropSheetFlag.Required;
		public const long FormulaOnlyUpdate = PropSheetFlag.Calc;
		public const long AdvCalcProp = PropSheetFlag.SrcFormula;
		public const long PromptOnChange = PropSheetFlag.PromptOnChange;
		public const long ReInitOnLoad = PropSheetFlag.ReInitOnLoad;
		public const long RuntimeOnly = PropSheetFlag.RuntimeOnly;
		public const long PublishReadOnly = PropSheetFlag.Static;
		public const long BlankIsNull = PropSheetFlag.AllowNulls;
		public const long ModelSpecific = PropSheetFlag.IsPriceListProp;
		public const long IgnorePropertyChange = PropSheetFlag.IgnorePropertyChange;
		public const long OverrideFormula = PropSheetFlag.Overridable;
		public const long OverrideAsList = PropSheetFlag.OverrideAsList;
		public const long ErrorStateFormula = PropSheetFlag.ErrorFormula;
		public const long HiddenStateFormula = PropSheetFlag.PropStateFormula;
		public const long ClearOnHide = PropSheetFlag.ClearOnHide;
		public const long ValueTrigger = PropSheetFlag.ChildConfigTrigger;
		public const long ListRetainPrevVal = PropSheetFlag.ListBehaviorRetain;
		public const long ListSelectNoItem = PropSheetFlag.ListBehaviorBlank;
		public const long TouchOnEnter = PropSheetFlag.TouchOnEnter;
	}
}
