/*
 * Declares the contract of a calculation sheet addressed by integer row and column. Callers read
 * cell values as text, decimal, boolean, date or raw object, write values as strings, and query
 * per-row flags, data types, info and display states. Properties can also be reached by a string
 * property code, which GetCellRow maps to a row. Initialization, rule-flag loading and
 * recalculation are separate members, with the BeforeRecalculate and AfterRecalculate events
 * declared alongside Recalculate.
 */
namespace Renlerio.MPC.Common
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Renlerio.Core.Mpc.DataAccess;
	using Renlerio.Core.Mpc.DataAccess.Identifiers;
	using Renlerio.Common;
	using static PropSheet;

	public interface IPropSheetCalc
	{
		/// <summary>
		/// Each of the three display-state getters defaults the column to 3, so a call such as
		/// GetPropertyDisplayStateDirect(r) reads column 3 of row r; ResetCalculatedProperty,
		/// GetPropData, IsHidden, IsReadOnly and TriggerFormula use the same default.
		/// </summary>
		ClientDisplayState GetPropertyDisplayStateDirect(int r, int c = 3);
		ClientDisplayState GetOptionDisplayStateDirect(int r, int c = 3);
		int GetChildControlDisplayStateDirect(int r, int c = 3);
		/// <summary>
		/// Takes and returns object, so callers must check the runtime type of the result; row and
		/// column have no defaults here.
		/// </summary>
		object ProcessPropValue(object val, int r, int c);
		void ResetCalculatedProperty(int r, int c = 3);
		/// <summary>
		/// The three overloads share the same row arguments and differ in the identifier and data
		/// source: a model identifier alone, or a series identifier with a DataConnectionInfo or
		/// with an MpcQuery.
		/// </summary>
		void LoadRuleFlagProps(string catId, PriceListModelIdentifier modelId, int r, int rf, int optionRow, int priceRow);
		void LoadRuleFlagProps(string catId, SeriesIdentifier seriesId, int r, int rf, int optionRow, int priceRow, DataConnectionInfo db);
		void LoadRuleFlagProps(string catId, SeriesIdentifier seriesId, int r, int rf, int optionRow, int priceRow, MpcQuery dcDb);
		void LoadCalculatedRuleFlagProps(UserCategory cat);
		void Initialize();
		void InitRuntimeCategoryProps();
		void InitRuleFlagProps();
		void InitRuleFlagInitPropVals();
		void InitializeRuleFormulas();
		void InitializeRuleFormulaValues();
		void InitializeRuleFlags();
		void ResetState();
		void EmitInitComplete();
		void EmitLoadComplete();
		void EmitEngineInitialized();
		event EventHandler BeforeRecalculate;
		event EventHandler AfterRecalculate;
		void Recalculate();
		/// <summary>
		/// The block is given as a start cell plus row and column counts, not as an end cell.
		/// </summary>
		object[,] GetArray(int row, int column, int rowCount, int columnCount);
		string FileName { get; }
		int RecalcMaximumIterations { get; set; }
		bool AllowCustomFunctionRecalc { get; set; }
		decimal TotalPrice { get; }
		/// <summary>
		/// FormulaTop, FormulaBottom and CategoryBottom can be set, but CategoryTop is read-only,
		/// so the category start cannot be moved through this interface.
		/// </summary>
		int FormulaTop { get; set; }
		int FormulaBottom { get; set; }
		int CategoryTop { get; }
		int CategoryBottom { get; set; }
		string GetText(int row, int column);
		/// <summary>
		/// Create and row lookup accept either a SystemProperty value or a string id.
		/// </summary>
		void CreateSystemProperty(int r, SystemProperty sysProp, long flags);
		void CreateSystemProperty(int r, string propId, long flags);
		/// <summary>
		/// Returns whether a row was found and passes the row back through result.
		/// </summary>
		bool TryGetSystemPropertyRow(SystemProperty sysProp, out int result);
		bool TryGetSystemPropertyRow(string sysPropId, out int result);
		/// <summary>
		/// Every SetSystemProperty overload returns a bool, and the out r variants also hand back
		/// the row, which spares a separate TryGetSystemPropertyRow call.
		/// </summary>
		bool SetSystemProperty(SystemProperty sysProp, bool val);
		bool SetSystemProperty(SystemProperty sysProp, string val);
		bool SetSystemProperty(string propId, string val);
		bool SetSystemProperty(SystemProperty sysProp, bool val, out int r);
		bool SetSystemProperty(SystemProperty sysProp, string val, out int r);
		bool SetSystemProperty(string propId, string val, out int r);
		string GetSystemProperty(SystemProperty sysProp);
		/// <summary>
		/// The generic form lets the caller choose the result type, while the non-generic form
		/// returns string.
		/// </summary>
		T GetSystemProperty<T>(SystemProperty sysProp);
		IEnumerable<PropSheetRowDebugInfo> EnumPropSheetRowsForDebug();
		string GetConfigDisplayName();
		CustomFunctions.CustomFunctionBase GetCustomFunctionByName(string name);
		void AllocateColumn(int c);
		void SetPropRef(string propCode, int r);
		void AddPropRef(string propCode, string propRef);
		void DeleteSelection(string categoryId, StateManagement.CategoryPropSheetInfo cpsi, int col, int selCount);
		string GetPropId(int r);
		string GetPropSource(int r);
		string GetInfo(int r);
		string GetListInfo(int r);
		DateTime? GetPropDateTime(int r, int c);
		decimal GetPropDecimal(int r, int c);
		/// <summary>
		/// Unlike GetPropDecimal, this reader can report the absence of a value as null.
		/// </summary>
		decimal? GetNullablePropDecimal(int r, int c);
		decimal GetPropDecimalWithDateTimeCheck(int r, int c);
		bool GetPropBoolean(int r, int c);
		string GetPropText(int r, int c);
		string GetPropTextUnformatted(int r, int c);
		/// <summary>
		/// The overloads that take a propCode string address a property by code instead of by row
		/// and column.
		/// </summary>
		string GetPropTextUnformatted(string propCode);
		string GetPropValueFormatted(string propCode);
		string GetPropValueFormatted(int r, int c);
		object GetPropValue(int r, int c);
		object GetPropValue(string propCode);
		PropSheetAbstractions.ICalcReference GetPropReference(int r, int c);
		PropSheetAbstractions.ICalcReference GetPropReference(string propCode);
		string GetPropDataType(string propCode);
		string GetPropDataType(int r);
		int GetRowForDynamicQuery(int r);
		string GetPropDynamicQueryKey(int r, int c);
		/// <summary>
		/// Row data types and flags are both long values, matching the long dataType parameter of
		/// SetProperty and GetEmptyValue.
		/// </summary>
		long RowDataType(int r);
		int GetPropDataRow(PropData propData, int r);
		object GetPropData(PropData propData, int r, int c = 3);
		bool IsHidden(int r, int c = 3);
		bool IsReadOnly(int r, int c = 3);
		bool HasOverrideValue(int r, int c);
		/// <summary>
		/// Both SetProperty overloads and SetPropertyFromUser take the new value as a string and
		/// report the outcome as a bool.
		/// </summary>
		bool SetProperty(string val, int r, int c);
		bool SetPropertyFromUser(UserProperty prop, string val, ISelection sel = null);
		bool SetProperty(string val, int r, int c, long dataType);
		/// <summary>
		/// Changed cells come back as (row, column) pairs, one entry per cell.
		/// </summary>
		ICollection<(int, int)> GetModifiedRowsForCategory(IUserCategory cat);
		ICollection<(int, int)> GetModifiedRowsForSelection(ISelection sel);
		void ResetModifiedProps();
		object GetEmptyValue(long dataType, bool forFormula = false);
		bool IsProperty(int r);
		void SetEmptyProperty(int r);
		/// <summary>
		/// allowRangeCheck defaults to true and allowNullCheck to false, so
		/// ConvertPropertyValue(val, r) applies the range check but not the null check.
		/// </summary>
		object ConvertPropertyValue(string val, int r, bool allowRangeCheck = true, bool allowNullCheck = false);
		void AddFlag(int row, long flag);
		long GetFlags(int row);
		bool HasFlag(IEnumerable<int> rowsToScan, long flag);
		bool HasFlag(int row, long flag);
		bool HasAnyFlag(int row, long flag);
		void AddInfo(int row, string info);
		/// <summary>
		/// A row can be found by category id plus property id, or by a single property code.
		/// </summary>
		int GetCellRow(string catId, string propId);
		int GetCellRow(string propCode);
		void IncrementChildConfigTriggerValue(int r, int c);
		void IncrementParentConfigTriggerValue();
		string GetFormulaID(int r);
		bool FormulaValue(int r);
		void TriggerFormula(int r, int c = 3);
		void UpdateFlagsForDateTimeFormat(int r, string format, string formatDescriptor);
		void InitCol(int c, int r1, int r2);
		void ClearRow(int r, int c);
		void InitRuleFlagCol(int r, int rf, int cf, int nRows);
		/// <summary>
		/// The four overloads build a client control id from a selection and row, a selection and
		/// property, a row alone, or a raw type code character plus client id.
		/// </summary>
		string GetClientPropertyControlId(Selection selection, int propRow);
		string GetClientPropertyControlId(Selection selection, UserProperty prop);
		string GetClientPropertyControlId(int propRow);
		string GetClientPropertyControlId(char propControlTypeCode, string propClientId);
		char GetClientPropertyControlTypeCode(int row);
		string GetClientPropertyControlType(int row);
		string PopulateTextTemplate(string template, ISelection sel = null);
		ClientDisplayState GetCategoryDisplayStateDirect(int r);
		StateManagement.RuntimeListCacheItem FindRuntimeCacheItemForList(string listId);
		/// <summary>
		/// T must be a reference type implementing IDynamicQueryCacheItem; the second overload also
		/// takes a runtime category.
		/// </summary>
		T GetCachedDynamicQueryResult<T>(string cacheKey) where T : class, StateManagement.IDynamicQueryCacheItem;
		T GetCachedDynamicQueryResult<T>(string cacheKey, IUserCategory runtimeCat) where T : class, StateManagement.IDynamicQueryCacheItem;
		/// <summary>
		/// Takes object, so any cell value, such as the result of GetPropValue, can be tested.
		/// </summary>
		bool IsPropSheetError(object val);
	}
}
