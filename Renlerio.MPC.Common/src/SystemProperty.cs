/*
 * Names the system properties of a configuration in lower case. They cover pricing, user, series
 * and model, header, configuration numbering, publish set, timestamps, state flags, child
 * configuration lineage, currency, lock state and forward state.
 */
namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Identifies the system properties of a configuration.
    /// </summary>
    public enum SystemProperty
    {
        /// <summary>
        /// Members are numbered from totalprice = 0 in declaration order, so inserting a member
        /// shifts every later value.
        /// </summary>
        totalprice = 0,
        userid,
        userculture,
        userlanguage,
        seriesid,
        seriesdesc,
        modelid,
        modeldesc,
        nomenclature,
        headertype,
        headerid,
        configno,
        newconfigno,
        nestedconfigno,
        portaluserid,
        portalcompanyid,
        hostsystem,
        orgname,
        publishsetid,
        publishsetguid,
        publishsetname,
        configcreatedon,
        configmodifiedon,
        configupdatedon,
        configeffectiveon,
        configrevision,
        documentrevision,
        haserrors,
        renleriourl,
        hostsystemurl,
        loadcomplete,
        configpricelistid,
        isdraft,
        ischildconfig,
        isuserinteractive,
        environmentname,
        parentcategoryid,
        parentoptionid,
        modelvariantid,
        modelvariantdesc,
        isbasemodel,
        configdepth,
        autoconfigheadertype,
        currency,
        lockstate,
        forwardstate,
    }
}
