/*
 * Declares the NetSuite operations Renlerio relies on, grouped as session and credentials,
 * configuration storage, generic records and metadata, item lookup and paging, and manufacturing
 * routing. Configuration XML is read and saved by internal id and linked to or unlinked from a
 * record, while generic records move as NsRecord and NsBaseRef values. ExecuteAction and
 * ExecuteFunc take arbitrary work as delegates.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.NetSuite.Core
{
    /// <summary>
    /// NetSuite as Renlerio sees it: login, configuration storage, generic records, metadata and
    /// the item catalogue.
    /// </summary>
    public interface INsServiceProxy
    {
        NsServiceCredential Credential { get; }
        void SetCredentials(NsServiceCredential credential);
        void RefreshToken(NsServiceCredential credential);
        void ValidateSso();
        IEnumerable<NsRoleRef> GetAvailableUserRoles();
        string GetNetSuiteUrl();
        int GetRenlerioUserCount();

        string GetCustomRecordTypeId(string recordTypeName);
        string GetConfigInternalId(NsRecord record);
        string GetConfig(NsRecordRef recordRef);
        /// <summary>
        /// This overload also hands back the configuration's internal id, which fits SaveConfig's
        /// configInternalId parameter.
        /// </summary>
        string GetConfig(NsRecordRef recordRef, out string configInternalId);
        string SaveConfig(string configXml, string configInternalId, NsRecordRef parentRecordRef);
        /// <summary>
        /// UpdateConfigReference attaches a configuration id to a record, and RemoveConfigReference
        /// detaches it.
        /// </summary>
        void UpdateConfigReference(NsRecord record, string configId);
        void RemoveConfigReference(NsRecord record);

        NsRecord Load(NsBaseRef baseRef);
        NsRecordRef Save(NsRecord record);
        NsRecord CreateRecord(NsRecordType recordType);
        void Delete(NsBaseRef baseRef);
        NsProperty CreateLineItem(NsRecordType nsRecordType, NsRecordRef nsRecordRef, long expLineNumber, string expNestedLineNumber, string expRecordId, string propertyName);
        NsMetaDataRecord GetPropertyMetaData(NsRecordType nsRecordType);
        IEnumerable<NsListOrRecordRef> GetListReferences();
        NsList GetList(NsListOrRecordRef listRef);

        NsRecord GetItem(string itemId);
        NsObject[] GetItems();
        NsObject[] GetItems(IEnumerable<NsSearchFilter> filters);
        /// <summary>
        /// searchId is passed by ref, so whatever value the call leaves there is what the caller
        /// passes into the next page request.
        /// </summary>
        NsObject[] GetItemsPage(int pageSize, int pageIndex, ref string searchId);
        NsObject[] GetItemsPage(int pageSize, int pageIndex, ref string searchId, IEnumerable<NsSearchFilter> filters);
        /// <summary>
        /// These three lookups differ only in which kind of identifier the strings hold.
        /// </summary>
        NsObject[] GetItemsByItemId(IEnumerable<string> itemIds);
        NsObject[] GetItemsByInternalId(IEnumerable<string> internalIds);
        NsObject[] GetItemsByExternalId(IEnumerable<string> externalIds);
        IEnumerable<string> GetLinkedTransactions(string internalId, string recordType);

        string GetRouteIdByItemInternalIdAndName(string itemInternalId, string name);
        void ApplyManufacturingRoutingToWorkOrder(string workOrderId, string routeId);

        void ExecuteAction(Action action);
        T ExecuteFunc<T>(Func<T> function);
    }
}
