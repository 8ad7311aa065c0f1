using System;
using System.Collections.Generic;

namespace Renlerio.MPC.Common
{
	// Note: The flags here are for 64-bit numbers.
	// If new flags require going past 64-bits,
    // then the variables will need to be changed
    // to something that goes beyond 64-bits,
    // such as 'Decimal' or 'BigInteger'.

	[CLSCompliant(false)]
	public static class PropSheetFlag
	{
		// ------------------------------------------
		// Attributes

        public const long None = 0;

		/// <summary>
		/// Each flag is a distinct power of two, so any set of flags ORs into one long and is
		/// tested with a bitwise AND.
		/// </summary>
		public const long Text = 1;
		public const long Number = 2;
		public const long Boolean = 4;

		// ------------------------------------------
		// Sources

		public const long SrcConstant = 8;
		/// <summary>
		/// The source flags run from 8 to 2048 and are combined in AllPropertySources; a new source
		/// flag must also be added there.
		/// </summary>
		public const long SrcField = 16;
		public const long SrcQuery = 32;
		public const long SrcInput = 64;
		public const long SrcList = 128;	// Used when a property is not necessarily a source but is associated with a list of names (List Behavior)
		public const long SrcRange = 256;	// List has numeric alternatives (Number, Range, Spec Prop)
		public const long SrcFormula = 512;
		public const long SrcLookup = 1024;	// joint determination has to account for lookup and match combined, or thru entry exit in rule script
		public const long SrcMatch = 2048;

		/// <summary>
		/// DepList and Mult are not part of AllPropertySources, so masking with it leaves them out.
		/// </summary>
		public const long DepList = 4096;	// list should be populated from other prop value
		public const long Mult = 8192;		// multselect list

		// ------------------------------------------
		// Category/Prop time/date

		public const long DateOnly = 16384;
		/// <summary>
		/// Only one of DateOnly, TimeOnly and DateTime is expected to describe a date kind, but
		/// nothing here enforces that.
		/// </summary>
		public const long TimeOnly = 32768;
		public const long DateTime = 65536;

		// ------------------------------------------
		// Category flags (use properties where possible!)

		public const long AllCat = 131072;
		/// <summary>
		/// Category flags share the same 64-bit space as the property flags, so a category and a
		/// property mask can be compared directly.
		/// </summary>
		public const long Hide = 262144;
		public const long Calc = 524288;
		public const long VisCalc = 1048576;
		public const long IsCategory = 2097152;

		// ------------------------------------------
		// Miscellaneous flags

		public const long UpdateName = 4194304;			// Set if the component name should be updated upon value chg
		public const long Required = 8388608;			// Set if the prop is required
		public const long Previewable = 16777216;		// Set if the image can be captured for preview
		public const long ErrorFormula = 33554432;		// Set if formula should be used to evaluate error condition
		public const long PropStateFormula = 67108864;	// Set if formula should be used to evaluate Visible, Enabled, and Required state of control
		public const long CatStateFormula = 134217728;	// Set if formula should be used to evaluate Visible, Enabled of a tab or hyperlink object
		public const long TextTemplate = 268435456;		// Set if source is formula to be used as a text template
		public const long NoPrint = 536870912;			// Set if property should be excluded when processing a print request
		// ** Extra flags needed because of proper pasting into PropSheet **
		public const long AffectsRuleFlag = 1073741824;	// Used to flag properties that affect rules
		/// <summary>
		/// 2147483648 is 2^31 and does not fit in an int; it compiles here only because the
		/// constant is typed long.
		/// </summary>
		public const long DynamicQuery = 2147483648;	// Used during GenerateData to flag dynamic queries - were static in original class model

		// ------------------------------------------
		// Configuration Behavior

		public const long PromptOnChange = 4294967296;	// Set if the user should be prompted (prerule and postrule) when the value changes
		public const long ClearOnHide = 8589934592;		// Clears the value when a prop/cat is hidden (prerulehide and prerulecatenabled)
		public const long ReInitOnLoad = 17179869184;	// When an existing configuration is loaded initialize (rerun query or st
		public const long Overridable = 34359738368;	// Indicates whether a user can manually enter value even when "Choices Only" 
														// list behavior is set. This will create an override entry in the PropCharge table.

		// ------------------------------------------
		// Price Calculator Behavior
		public const long OverrideAsList = 68719476736;		//If prop is overridable and used as list because of was same thing as List Behavior.
															//There was an issue with OVERRIDE setting being lost during East west.Now this is overloaded to mean Override List Behavior

		// ------------------------------------------
		// ME behavior

		public const long NotifyEval = 137438953472;		// Indicates whether for a given setProperty, whether notify eval should be set or not

		// Used in conjunction with List Behavior #2
		// IPROP has a SourceType of "list" and a populated PROPVALUE table (but it's EXPR is empty so it can't get material cost).
		// So what happens to the value in the iProp when App sends a setProperty with a value not in the existing list?
		public const long ListBehaviorRetain = 274877906944;// Value Not in List: retain old value.  send back rejection message.
		/// <summary>
		/// ListBehaviorRetain and ListBehaviorBlank are separate bits, so code that reads them has
		/// to decide what happens when both are set.
		/// </summary>
		public const long ListBehaviorBlank = 549755813888;	// Value Not in List: clears value if not found. send back rejection message.

		// Nulls are used in MPC a-lot to "remove" no longer applicable values from props.
		//   the thing to note is that you cannot "circumvent" this behavior by using 
		//   back door sqls to set null values.  That is, user input contained in a setpropertyrequest
		//   to set null is applied to the component.  The user may enter or paste values that cause 
		//   a null value to go out to SetPropertyRequest; this is the only way that this flag will kick-in.
		public const long AllowNulls = 1099511627776;		// Indicates whether to allow nulls in the SetPropertyRequest

		/// <summary>
		/// Static is bit 41.
		/// </summary>
		public const long Static = 2199023255552;					// Not allowed to change.  Used to have value tag
																	// even if it is not visible on the layout.

		public const long Unused = 4398046511104;					// Not currently used, check ME code for details

		public const long ChildConfigTrigger = 8796093022208;		// Indicates the property should trigger a child config during a setprop request

		public const long IsProperty = 17592186044416;					// Indicates whether this item is an actual property or not
		//Price List Flags
		public const long IsPriceListProp = 35184372088832;				// Indicates whether this item is an Price List Property or not
		public const long HasParentRef = 70368744177664;				// add or update?
		public const long HasChildRef = 140737488355328;				// add or update?
		public const long TimeZoneIndependent = 281474976710656;		// Field should be independent of TimeZone
		public const long RuntimeOnly = 562949953421312;				// Indicates property is runtime only
		/// <summary>
		/// HasRef has no entry in Descriptions.
		/// </summary>
		public const long HasRef = 1125899906842624;

		/// <summary>
		/// The InputSync flags sit at bits 51 to 53, which leaves 10 free bits before the sign bit
		/// of a signed long.
		/// </summary>
		public const long InputSync = 2251799813685248;				// INPUTSYNC causes this field to send data updates
		public const long InputSyncDependent = 4503599627370496;	// INPUTSYNCDEPENDENT represents field that updates dependent on initial data (eg Size of product changes when start date or lead time changes
		public const long InputSyncCondition = 9007199254740992;	// INPUTSYNCCONDITIONAL represents field that updates is updated based on condition

		/// <summary>
		/// This mask spans 8 through 2048, that is 8+16+...+2048 = 4088, and lets callers test
		/// whether any source bit is set.
		/// </summary>
		public const long AllPropertySources = (
			SrcConstant | SrcField | SrcQuery | SrcInput | SrcList | SrcRange | SrcFormula | SrcLookup | SrcMatch
		);

		// ------------------------------------------
		// Row flags: the names the property sheet reads a row's flags cell by. They are the bits
		// above, so sheets compiled before these names keep their meaning.

		public const long RowPropertyText = Text;
		public const long RowPropertyNum = Number;
		public const long RowPropertyBool = Boolean;
		public const long RowPropertyDate = DateOnly;
		public const long RowPropertyTime = TimeOnly;
		public const long RowPropertyTimespanDays = DateTime;
		public const long RowPropertyMask = RowPropertyText | RowPropertyNum | RowPropertyBool | RowPropertyDate | RowPropertyTime | RowPropertyTimespanDays;
		public const long RowPropertyCore = IsProperty;				// A property row (as opposed to a category header or a state row)
		public const long RowCatProperty = IsCategory;				// A category header row
		public const long RowHasCR = SrcInput;						// The client can enter a value
		public const long RowTimeZoneIndependent = TimeZoneIndependent;
		public const long RowIsNullable = AllowNulls;
		public const long RowHasError = ErrorFormula;				// An error state row follows
		public const long RowHasDynamicQuery = DynamicQuery;		// A dynamic list/query state row follows
		public const long RowHasChildConfigurationTrigger = ChildConfigTrigger;
		public const long RowHasNotify = NotifyEval;
		public const long RowHasRuleFlag = AffectsRuleFlag;

		/// <summary>
		/// Flags without an older bit take the bits above InputSyncCondition (54 upwards).
		/// </summary>
		public const long IgnorePropertyChange = 18014398509481984;	// Changes of the value don't run the application rules (bit 54)
		public const long TouchOnEnter = 36028797018963968;			// Compile-time mark of a row already visited (bit 55)
		public const long RowCase3PropertyText = 72057594037927936;	// Always-tracked text property kept once, at the value column (bit 56)
		public const long CanMakeConstant = 144115188075855872;		// A configuration may turn the value into a constant (bit 57)
		public const long CalculatedByList = 288230376151711744;	// The value is set by its list (bit 58)
		public const long ReadOnlyAfterQuote = 576460752303423488;	// Read-only once the configuration is quoted (bit 59)

		// ------------------------------------------
		// Machine Element Flags

		public static string[] Descriptions =
		{
			"None",

			"Text",					// 1
			"Number",				// 2
			"Boolean",				// 3
			"SrcConstant",			// 4
			"SrcField",				// 5
			"SrcQuery",				// 6
			"SrcInput",				// 7
			"SrcList",				// 8
			"SrcRange",				// 9
			"SrcFormula",			// 10
			"SrcLookup",			// 11
			"SrcMatch",				// 12
			"DepList",				// 13
			"Mult",					// 14
			"DateOnly",				// 15
			"TimeOnly",				// 16
			"DateTime",				// 17
			"AllCat",				// 18
			"Hide",					// 19
			"Calc",					// 20 - VCategory.Calc
			"VisCalc",				// 21
			"IsCategory",			// 22
			"UpdateName",			// 23
			"Required",				// 24
			"Previewable",			// 25
			"ErrorFormula",			// 26
			"PropStateFormula",		// 27
			"CatStateFormula",		// 28
			"TextTemplate",			// 29
			"NoPrint",				// 30
			"AffectsRuleFlag",		// 31
			"DynamicQuery",			// 32
			"PromptOnChange",		// 33
			"ClearOnHide",			// 34
			"ReInitOnLoad",			// 35
			"Overridable",			// 36
			"OverrideAsList",		// 37
			"NotifyEval",			// 38
			"ListBehaviorRetain",	// 39
			"ListBehaviorBlank",	// 40
			"AllowNulls",			// 41
			"Static",				// 42
			"Unused",				// 43
			"ChildConfigTrigger",	// 44
			"IsProperty",			// 45
			"IsPriceListProp",		// 46
			"HasParentRef",			// 47
			"HasChildRef",			// 48
			"TimeZoneIndependent"	// 49
		};
	}
}
