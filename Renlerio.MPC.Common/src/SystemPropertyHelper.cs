/*
 * Maps the configuration's built-in (system) property ids to their canonical display names and to
 * the name of the data type each one holds. Each lookup has two overloads. The string overload
 * screens the id, parses it case-insensitively into a SystemProperty value and passes it to the
 * enum overload, whose switch gives the answer or null. IsSystemProperty is built on GetDataType,
 * so a property counts as a system property exactly when the type switch has a case for it. The
 * helper keeps no state, and its static methods can be called in any order.
 */
using System;

namespace Renlerio.MPC.Common {

    /// <summary>
    /// Adding a system property takes a SystemProperty member, a constant here, and a case in both
    /// ToDisplayString and GetDataType. Without the GetDataType case, IsSystemProperty reports
    /// false for it and GetDataType returns null for it.
    /// </summary>
    public static class SystemPropertyHelper {

        #region PROPERTY IDENTIFIERS

        /// <summary>
        /// Each constant holds the canonical spelling that ToDisplayString returns. The field names
        /// are the lowercase forms that match the SystemProperty member names used in the switches
        /// below.
        /// </summary>
        public const string totalprice = "TotalPrice";
        public const string userid = "UserID";
        public const string userculture = "UserCulture";
        public const string userlanguage = "UserLanguage";
        public const string seriesid = "SeriesID";
        public const string seriesdesc = "SeriesDesc";
        public const string modelid = "ModelID";
        public const string modeldesc = "ModelDesc";
        public const string nomenclature = "Nomenclature";
        public const string headertype = "HeaderType";
        public const string headerid = "HeaderID";
        public const string configno = "ConfigNo";
        public const string newconfigno = "NewConfigNo";
        public const string nestedconfigno = "NestedConfigNo";
        public const string portaluserid = "PortalUserID";
        public const string portalcompanyid = "PortalCompanyID";
        public const string hostsystem = "HostSystem";
        public const string orgname = "OrgName";
        public const string publishsetid = "PublishSetID";
        public const string publishsetguid = "PublishSetGUID";
        public const string publishsetname = "PublishSetName";
        public const string configcreatedon = "ConfigCreatedOn";
        public const string configmodifiedon = "ConfigModifiedOn";
        public const string configupdatedon = "ConfigUpdatedOn";
        public const string configeffectiveon = "ConfigEffectiveOn";
        public const string configrevision = "ConfigRevision";
        public const string documentrevision = "DocumentRevision";
        public const string haserrors = "HasErrors";
        public const string renleriourl = "RenlerioUrl";
        public const string hostsystemurl = "HostSystemUrl";
        public const string loadcomplete = "LoadComplete";
        public const string configpricelistid = "ConfigPriceListID";
        public const string isdraft = "IsDraft";
        public const string ischildconfig = "IsChildConfig";
        public const string isuserinteractive = "IsUserInteractive";
        public const string environmentname = "EnvironmentName";
        public const string parentcategoryid = "ParentCategoryID";
        public const string parentoptionid = "ParentOptionID";
        public const string modelvariantid = "ModelVariantID";
        public const string modelvariantdesc = "ModelVariantDesc";
        public const string isbasemodel = "IsBaseModel";
        public const string configdepth = "ConfigDepth";
        public const string autoconfigheadertype = "AutoConfigHeaderType";
        public const string currency = "Currency";
        public const string lockstate = "LockState";
        public const string forwardstate = "ForwardState";

        #endregion

        #region IsSystemProperty

        /// <summary>
        /// Determine if a property id is a system property
        /// </summary>
        /// <param name="propId"></param>
        /// <returns></returns>
        public static bool IsSystemProperty( string propId ) {
            // True only for ids that GetDataType resolves. An empty or null id, one that starts
            // with a digit, or a name that is no SystemProperty member gives false.
            return GetDataType( propId ) != null;
        }

        /// <summary>
        /// Determine if a property id is a system property
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        public static bool IsSystemProperty( SystemProperty prop ) {
            // An enum value with no case in GetDataType's switch gives false here, even though it
            // is typed as SystemProperty, for example an out-of-range number cast to the enum.
            return GetDataType( prop ) != null;
        }

        #endregion

        #region ToDisplayString

        /// <summary>
        /// Translate a property id into a display string,
        /// in the case of system properties the display string is
        /// the same as the property id, in the case of user
        /// properties, the display string is null
        /// </summary>
        /// <param name="propId"></param>
        /// <returns></returns>
        public static string ToDisplayString( string propId ) {
            // Ids that start with a digit are rejected before parsing because Enum.TryParse also
            // accepts numeric text. For example, "3" would otherwise parse to the member whose
            // value is 3, or even to an undefined value, and a numeric user property id could pass
            // as a system property.
            if( string.IsNullOrEmpty( propId ) || char.IsDigit( propId[ 0 ] ) ) {
                // Null, rather than an exception, lets callers pass any property id, user or
                // system, and test the result.
                return null;
            }

            // Parsing ignores case, so "seriesid", "SeriesID" and "SERIESID" all resolve to
            // SystemProperty.seriesid and come back as the canonical "SeriesID". This is how the
            // method normalizes the casing of an id.
            if( Enum.TryParse<SystemProperty>( propId, true, out var prop ) ) {
                // Delegates to the enum overload, so both overloads share one mapping and cannot
                // give different names for the same property.
                return ToDisplayString( prop );
            }

            // Reached by any name that is not a member of SystemProperty, such as an ordinary user
            // property id.
            return null;
        }

        /// <summary>
        /// Translate a property id into a display string,
        /// in the case of system properties the display string is
        /// the same as the property id, in the case of user
        /// properties, the display string is null
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        public static string ToDisplayString( SystemProperty prop ) {
            // Stays null for any value without a case below, including a number cast to
            // SystemProperty that matches no member.
            string result = null;

            // Each case returns the constant of the same name. Display names therefore follow the
            // constants' spelling, for example "PublishSetGUID" or "RenlerioUrl", rather than the
            // lowercase enum member names.
            switch( prop ) {
                case SystemProperty.totalprice:
                    result = SystemPropertyHelper.totalprice;
                    break;
                case SystemProperty.userid:
                    result = SystemPropertyHelper.userid;
                    break;
                case SystemProperty.userculture:
                    result = SystemPropertyHelper.userculture;
                    break;
                case SystemProperty.userlanguage:
                    result = SystemPropertyHelper.userlanguage;
                    break;
                case SystemProperty.seriesid:
                    result = SystemPropertyHelper.seriesid;
                    break;
                case SystemProperty.seriesdesc:
                    result = SystemPropertyHelper.seriesdesc;
                    break;
                case SystemProperty.modelid:
                    result = SystemPropertyHelper.modelid;
                    break;
                case SystemProperty.modeldesc:
                    result = SystemPropertyHelper.modeldesc;
                    break;
                case SystemProperty.nomenclature:
                    result = SystemPropertyHelper.nomenclature;
                    break;
                case SystemProperty.headertype:
                    result = SystemPropertyHelper.headertype;
                    break;
                case SystemProperty.headerid:
                    result = SystemPropertyHelper.headerid;
                    break;
                case SystemProperty.configno:
                    result = SystemPropertyHelper.configno;
                    break;
                case SystemProperty.newconfigno:
                    result = SystemPropertyHelper.newconfigno;
                    break;
                case SystemProperty.nestedconfigno:
                    result = SystemPropertyHelper.nestedconfigno;
                    break;
                case SystemProperty.portaluserid:
                    result = SystemPropertyHelper.portaluserid;
                    break;
                case SystemProperty.portalcompanyid:
                    result = SystemPropertyHelper.portalcompanyid;
                    break;
                case SystemProperty.hostsystem:
                    result = SystemPropertyHelper.hostsystem;
                    break;
                case SystemProperty.orgname:
                    result = SystemPropertyHelper.orgname;
                    break;
                case SystemProperty.publishsetid:
                    result = SystemPropertyHelper.publishsetid;
                    break;
                case SystemProperty.publishsetguid:
                    result = SystemPropertyHelper.publishsetguid;
                    break;
                case SystemProperty.publishsetname:
                    result = SystemPropertyHelper.publishsetname;
                    break;
                case SystemProperty.configcreatedon:
                    result = SystemPropertyHelper.configcreatedon;
                    break;
                case SystemProperty.configmodifiedon:
                    result = SystemPropertyHelper.configmodifiedon;
                    break;
                case SystemProperty.configupdatedon:
                    result = SystemPropertyHelper.configupdatedon;
                    break;
                case SystemProperty.configeffectiveon:
                    result = SystemPropertyHelper.configeffectiveon;
                    break;
                case SystemProperty.configrevision:
                    result = SystemPropertyHelper.configrevision;
                    break;
                case SystemProperty.documentrevision:
                    result = SystemPropertyHelper.documentrevision;
                    break;
                case SystemProperty.haserrors:
                    result = SystemPropertyHelper.haserrors;
                    break;
                case SystemProperty.renleriourl:
                    result = SystemPropertyHelper.renleriourl;
                    break;
                case SystemProperty.hostsystemurl:
                    result = SystemPropertyHelper.hostsystemurl;
                    break;
                case SystemProperty.loadcomplete:
                    result = SystemPropertyHelper.loadcomplete;
                    break;
                case SystemProperty.configpricelistid:
                    result = SystemPropertyHelper.configpricelistid;
                    break;
                case SystemProperty.isdraft:
                    result = SystemPropertyHelper.isdraft;
                    break;
                case SystemProperty.ischildconfig:
                    result = SystemPropertyHelper.ischildconfig;
                    break;
                case SystemProperty.isuserinteractive:
                    result = SystemPropertyHelper.isuserinteractive;
                    break;
                case SystemProperty.environmentname:
                    result = SystemPropertyHelper.environmentname;
                    break;
                case SystemProperty.parentcategoryid:
                    result = SystemPropertyHelper.parentcategoryid;
                    break;
                case SystemProperty.parentoptionid:
                    result = SystemPropertyHelper.parentoptionid;
                    break;
                case SystemProperty.modelvariantid:
                    result = SystemPropertyHelper.modelvariantid;
                    break;
                case SystemProperty.modelvariantdesc:
                    result = SystemPropertyHelper.modelvariantdesc;
                    break;
                case SystemProperty.isbasemodel:
                    result = SystemPropertyHelper.isbasemodel;
                    break;
                case SystemProperty.configdepth:
                    result = SystemPropertyHelper.configdepth;
                    break;
                case SystemProperty.autoconfigheadertype:
                    result = SystemPropertyHelper.autoconfigheadertype;
                    break;
                case SystemProperty.currency:
                    result = SystemPropertyHelper.currency;
                    break;
                case SystemProperty.lockstate:
                    result = SystemPropertyHelper.lockstate;
                    break;
                case SystemProperty.forwardstate:
                    result = SystemPropertyHelper.forwardstate;
                    break;
            }

            // Null here tells the caller the value is not a known system property, the same answer
            // the string overload gives for an unparseable id.
            return result;
        }

        #endregion

        #region GetDataType

        /// <summary>
        /// Get the data type for a system property,
        /// if the id is not a system property then null is returned
        /// </summary>
        /// <param name="propId"></param>
        /// <returns></returns>
        public static string GetDataType( string propId ) {
            // Same screening as in ToDisplayString(string). A null, empty or digit-led id gives
            // null without parsing, so a numeric id can never reach a member through its numeric
            // value.
            if( string.IsNullOrEmpty( propId ) || char.IsDigit( propId[ 0 ] ) ) {
                return null;
            }

            // Case-insensitive, so "ConfigDepth" and "configdepth" both resolve to
            // SystemProperty.configdepth and yield "Number".
            if( Enum.TryParse<SystemProperty>( propId, true, out var prop ) ) {
                // The string and enum overloads share one table through this call, and
                // IsSystemProperty(string) depends on this path to decide membership.
                return GetDataType( prop );
            }

            return null;
        }

        /// <summary>
        /// Get the data type for a system property,
        /// if the id is not a system property then null is returned
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        public static string GetDataType( SystemProperty prop ) {
            // Null is the "not a system property" answer that IsSystemProperty tests for, so every
            // property meant to count as a system property needs a case below.
            string result = null;
            // Only three type names come back: "Text", "Number" and "Boolean". Callers comparing
            // the result must use these exact spellings, since the strings are returned as
            // written.
            switch( prop ) {
                case SystemProperty.userid:
                case SystemProperty.userculture:
                case SystemProperty.userlanguage:
                case SystemProperty.seriesid:
                case SystemProperty.seriesdesc:
                case SystemProperty.modelid:
                case SystemProperty.modeldesc:
                case SystemProperty.nomenclature:
                case SystemProperty.headertype:
                case SystemProperty.headerid:
                case SystemProperty.nestedconfigno:
                case SystemProperty.portaluserid:
                case SystemProperty.portalcompanyid:
                case SystemProperty.hostsystem:
                case SystemProperty.orgname:
                case SystemProperty.publishsetguid:
                case SystemProperty.publishsetname:
                case SystemProperty.renleriourl:
                case SystemProperty.hostsystemurl:
                case SystemProperty.environmentname:
                case SystemProperty.parentcategoryid:
                case SystemProperty.parentoptionid:
                case SystemProperty.modelvariantid:
                case SystemProperty.modelvariantdesc:
                case SystemProperty.autoconfigheadertype:
                case SystemProperty.currency:
                case SystemProperty.forwardstate:
                    // Identifiers, descriptions, the user's culture and language, URLs, the
                    // currency and the forward state are text. This includes ids such as HeaderID,
                    // NestedConfigNo and PublishSetGUID, which are kept as text rather than
                    // numbers.
                    result = @"Text"; break;
                case SystemProperty.totalprice:
                case SystemProperty.configno:
                case SystemProperty.newconfigno:
                case SystemProperty.publishsetid:
                case SystemProperty.configcreatedon:
                case SystemProperty.configmodifiedon:
                case SystemProperty.configupdatedon:
                case SystemProperty.configeffectiveon:
                case SystemProperty.configrevision:
                case SystemProperty.documentrevision:
                case SystemProperty.configpricelistid:
                case SystemProperty.configdepth:
                case SystemProperty.lockstate:
                    // The price, the config and new-config numbers, the publish set id, the four
                    // config dates (created, modified, updated, effective), both revisions, the
                    // price list id, the depth and the lock state are all typed Number here.
                    result = @"Number"; break;
                case SystemProperty.haserrors:
                case SystemProperty.loadcomplete:
                case SystemProperty.isdraft:
                case SystemProperty.ischildconfig:
                case SystemProperty.isuserinteractive:
                case SystemProperty.isbasemodel:
                    // The six flag properties (HasErrors, LoadComplete, IsDraft, IsChildConfig,
                    // IsUserInteractive and IsBaseModel) are the boolean ones.
                    result = @"Boolean"; break;
            }
            // Null when no case matched; the string overload and both IsSystemProperty overloads
            // pass that null straight on.
            return result;
        }
        #endregion

    }

}
