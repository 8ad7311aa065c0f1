using Renlerio.CalcEngine;

namespace Renlerio.MPC.Common.CalcEngine
{
	/// <summary>
	/// Special property ids used by MpcAdapter
	/// </summary>
	internal static class AdapterIds
	{
		/// <summary>
		/// Category id under which runtime per-category formula and trigger properties live, not
		/// the category they describe.
		/// </summary>
		internal const string RuntimeCatFormulasCategoryId = "__RTCATS__";
		internal const string ParentConfigTriggerPropId = "__PARENTCONFIGTRIGGER__";
		internal const string CatStatePropId_bool = "__CATSTATE_BOOL__";
		internal const string CatStatePropId_num = "__CATSTATE_NUM__";
		private const string FieldPropFormulaIdPrefix = "__FIELD__";
		private const string LookupPropFormulaIdPrefix = "__LOOKUP__";

		/// <summary>
		/// The prefix that goes on any trigger-side auto inner conditionals
		/// </summary>
		public const string TriggerSidePropIdPrefix = "__TRIGGER__";

		/// <summary>
		/// The prefix that goes on any prop value error/validation formulas
		/// </summary>
		public const string ErrorFormulaPropIdPrefix = "__ERROR__";
		/// <summary>
		/// The prefix that goes on any Match Detail
		/// </summary>
		private const string MatchPropIdPrefix = "__MATCH__";

		/// <summary>
		/// The prefix that goes on inner conditional property id for notify eval
		/// </summary>
		private const string NotifyEvalSidePropIdPrefix = "__NE_INNER__";
		/// <summary>
		/// The prefix that goes on any prop state formulas that have to store any state values
		/// </summary>
		public const string PropStatePropIdPrefix = "__PROPSTATE__";

		/// <summary>
		/// The prefix that goes on any runtime (or merged) prop value formulas
		/// </summary>
		private const string RuntimeCatFormulaPropIdPrefix = "__RTCAT__";
		/// <summary>
		/// The prefix that goes on any runtime (or merged) prop value formulas
		/// </summary>
		private const string RuntimeCatTriggerPropIdPrefix = "__RTCATTRIGGER__";

		/// <summary>
		/// The prefix that goes on any runtime (or merged) prop value formulas
		/// </summary>
		public const string RuntimeListPropIdPrefix = "__RTLIST__";

		/// <summary>
		/// checks if a given prop is a valuestate prop id.
		/// </summary>
		/// <param name="propId">the property to check</param>
		/// <returns>true if property is a value state property, false otherwise</returns>
		public static bool IsPropStatePropId(string propId) => propId.StartsWith(PropStatePropIdPrefix);
		/// <summary>
		/// checks if a given prop is a prop value error/validation property id.
		/// </summary>
		/// <param name="propId">the property to check</param>
		/// <returns>true if property is an error/validation property, false otherwise</returns>
		public static bool IsErrorFormulaPropId(string propId) => propId.StartsWith(ErrorFormulaPropIdPrefix);

		/// <summary>
		/// checks if a given prop is a runtimelist prop id.
		/// </summary>
		/// <param name="propId">the property to check</param>
		/// <returns>true if property is a runtime list property, false otherwise</returns>
		public static bool IsRuntimeListPropId(string propId) => propId.StartsWith(RuntimeListPropIdPrefix);
		/// <summary>
		/// The ids below build by string concatenation with "__" as separator, so a category or
		/// property id that itself holds "__" can give ambiguous ids. For example, catId "A" and
		/// propId "B" give "__FIELD__A__B".
		/// </summary>
		public static string MakeTriggerSidePropId(string propId) => TriggerSidePropIdPrefix + propId;
		public static PropertyReference MakeTriggerSidePropRef(string catId, string propId) =>
			new PropertyReference(catId, MakeTriggerSidePropId(propId), false);

		public static string MakeErrorFormulaPropId(string propId) => ErrorFormulaPropIdPrefix + propId;
		public static string MakeFieldPropertyFormulaId(string catId, string propId) => FieldPropFormulaIdPrefix + catId + "__" + propId;
		public static string MakeLookupPropFormulaId(string catId, string propId) => LookupPropFormulaIdPrefix + catId + "__" + propId;
		public static string MakeMatchPropertyFormulaId(string catId, string propId) => MatchPropIdPrefix + catId + "__" + propId;
		public static string MakeNotifyEvalSidePropId(string propId) => NotifyEvalSidePropIdPrefix + propId;
		/// <summary>
		/// A single "_" separator here, unlike the double one used elsewhere; for example "F1" and
		/// "7" give "F1_7".
		/// </summary>
		public static string MakeOptionFormulaPropId(string formulaId, string optionId) => formulaId + "_" + optionId;
		/// <summary>
		/// Builds the bracket reference form, for example "[CAT1.WIDTH]".
		/// </summary>
		public static string MakePropRef(string catId, string propId) => "[" + catId + "." + propId + "]";
		public static string MakePropRef(PropertyReference propRef) => "[" + propRef.CategoryKey + "." + propRef.PropertyKey + "]";

		/// <summary>
		/// creates the property id for the given property's state variable.
		/// </summary>
		/// <param name="propId">the property to check</param>
		/// <returns>the state property id</returns>
		public static string MakePropStatePropId(string propId) => PropStatePropIdPrefix + propId;
		public static string MakeRuntimeCatFormulaPropId(string catId) => RuntimeCatFormulaPropIdPrefix + catId;
		public static PropertyReference MakeRuntimeCatFormulaPropRef(string catId) =>
			new PropertyReference(RuntimeCatFormulasCategoryId, RuntimeCatFormulaPropIdPrefix + catId, false);
		/// <summary>
		/// The 1 passed here is the same fixed value for every category.
		/// </summary>
		public static SelectionPath MakeRuntimeCatFormulaSelectionPath(string categoryId) =>
			new SelectionPath(RuntimeCatFormulasCategoryId, 1, RuntimeCatFormulaPropIdPrefix + categoryId);
		public static string MakeRuntimeCatTriggerPropId(string catId) => RuntimeCatTriggerPropIdPrefix + catId;
		public static PropertyReference MakeRuntimeCatTriggerPropRef(string catId) =>
			new PropertyReference(RuntimeCatFormulasCategoryId, RuntimeCatTriggerPropIdPrefix + catId, false);
		public static SelectionPath MakeRuntimeCatTriggerSelectionPath(string catId) =>
			new SelectionPath(RuntimeCatFormulasCategoryId, 1, RuntimeCatTriggerPropIdPrefix + catId);
		public static string MakeRuntimeListPropId(string propId) =>
			RuntimeListPropIdPrefix + propId;
		/// <summary>
		/// Keeps the category of propRef and puts the runtime list prefix on the property key.
		/// </summary>
		public static PropertyReference MakeRuntimeListPropRef(PropertyReference propRef) => propRef.ChangeProperty(MakeRuntimeListPropId);
		public static string MakeRuntimeListFormulaId(string formulaId, string catId, string propId) => formulaId + "__" + catId + "__" + propId;
		/// <summary>
		/// Each category has one state property per kind, numeric or boolean, picked by isNumeric;
		/// a state formula that returnsBoolean always gets the boolean one.
		/// </summary>
		public static PropertyReference MakeCatStateFormulaPropRef(string catId, bool isNumeric = true, bool returnsBoolean = false) =>
			new PropertyReference(catId, isNumeric && !returnsBoolean ? CatStatePropId_num : CatStatePropId_bool, false);
	}
}
