/*
 * Declares the data shapes that describe a category for inspection, with every value wrapped in
 * InspectVal. A category carries a type tag, a set of attributes, and its properties as qualified
 * property references. The rule variant adds the rules that refer to the category in their premise
 * or in their conclusion.
 */
using System;

using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration;
using static Renlerio.MPC.Common.StateManagement.UserState;
using Renlerio.MPC.WebComponents.Configurator.Diag;

namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
    #region InspectCategory

    internal class InspectCategory
    {
        #region Fields

        #region objectType

        /// <summary>
        /// Set to the tag Category for every instance, including the rule variant, which does not
        /// change it.
        /// </summary>
        public InspectVal<String> objectType = new InspectVal<String>("Category");

        #endregion objectType

        #region attributes

        /// <summary>
        /// Left null until assigned, because nothing in these types fills it in.
        /// </summary>
        public InspectVal<InspectCategoryAttributes> attributes;

        #endregion attributes

        #region properties

        /// <summary>
        /// Wrapped twice: each qualified property reference is wrapped on its own, and the array as
        /// a whole is wrapped again.
        /// </summary>
        public InspectVal<InspectVal<InspectQualifiedPropertyRef>[]> properties;

        #endregion properties

        #endregion Fields                            
    }

    #endregion InspectCategory

    #region InspectRuleCategory

    /// <summary>
    /// Inherits the base fields unchanged, so its objectType is still Category.
    /// </summary>
    internal class InspectRuleCategory : InspectCategory
    {
        #region rulesWhereInPremise

        /// <summary>
        /// Uses the same nested wrapping as properties, but holds qualified object references to
        /// rules.
        /// </summary>
        public InspectVal<InspectVal<InspectQualifiedObjectRef>[]> rulesWhereInPremise;

        #endregion rulesWhereInPremise

        #region rulesWhereInConclusion

        public InspectVal<InspectVal<InspectQualifiedObjectRef>[]> rulesWhereInConclusion;

        #endregion rulesWhereInConclusion
    }

    #endregion InspectRuleCategory

    #region InspectCategoryAttributes

    /// <summary>
    /// A flat set of wrapped attribute values: seqNo and selCount are integers, the is-flags are
    /// booleans and the rest are strings. Fields that are never set stay null.
    /// </summary>
    internal class InspectCategoryAttributes
    {
        #region id

        public InspectVal<String> id;

        #endregion id

        #region clientId

        public InspectVal<String> clientId;

        #endregion clientId

        #region desc

        public InspectVal<String> desc;

        #endregion desc

        #region seqNo

        public InspectVal<Int32> seqNo;

        #endregion seqNo

        #region runtimeType

        public InspectVal<String> runtimeType;

        #endregion runtimeType

        #region tab

        public InspectVal<String> tab;

        #endregion tab

        #region superCat

        public InspectVal<String> superCat;

        #endregion superCat

        #region selMode

        public InspectVal<String> selMode;

        #endregion selMode

        #region selCount

        public InspectVal<Int32> selCount;

        #endregion selCount

        #region displayState

        public InspectVal<String> displayState;

        #endregion displayState

        #region isConfigurable

        public InspectVal<Boolean> isConfigurable;

        #endregion isConfigurable

        #region isExcluded

        public InspectVal<Boolean> isExcluded;

        #endregion isExcluded

        #region isRequired

        public InspectVal<Boolean> isRequired;

        #endregion isRequired

        #region isError

        public InspectVal<Boolean> isError;

        #endregion isError

        #region isMetaCategory

        public InspectVal<Boolean> isMetaCategory;

        #endregion isMetaCategory

        #region isInRule

        public InspectVal<Boolean> isInRule;

        #endregion isInRule
    }

    #endregion InspectCategoryAttributes
}
