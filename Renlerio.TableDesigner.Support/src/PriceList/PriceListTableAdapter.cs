 /*
  * Validates price lists and passes price-list and price-property work to a storage provider
  * chosen by connection string: an Access database or file path gets the Mdb provider, and
  * anything else gets the SQL provider. Create, update, copy and new-list saves first run the
  * shared name and description checks, which trim the name in place and reject duplicates. Changes
  * to the price-property columns check the provider's property schema first and limit the number
  * of columns. The schema sync compares the defined price-list-specific properties with the actual
  * columns and drops or adds columns to match.
  */
 using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.TableDesigner.Support.Exceptions;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.PriceList.Model;
using Renlerio.TableDesigner.Support.PriceList.Providers;

namespace Renlerio.TableDesigner.Support.PriceList {
    /// <summary>
    /// Wraps one provider given at construction; nearly every public member delegates to it, with
    /// ordering, validation or column limits added where the provider call alone would not apply
    /// them.
    /// </summary>
    public sealed class PriceListTableAdapter {
        /// <summary>
        /// Upper limit on price-property columns, checked only when a column that does not exist
        /// yet is added; renames and sync removals do not count against it.
        /// </summary>
        private const int MaxPriceListPropCount = 30;

        #region Constructor
        public PriceListTableAdapter(PriceListTableProviderBase provider) {
            if (provider == null) {
                throw new ArgumentNullException("provider");
            }
            _provider = provider;
        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// Picks Access when the string is either an Access connection string or an Access file
        /// path; every other string, including a malformed one, falls through to the SQL provider.
        /// </summary>
        public static PriceListTableProviderBase SelectPriceListTableProvider(int publishSetId, string connectionString) {
            if (DataUtil.IsAccessDbConnectionString(connectionString) || DataUtil.IsAccessDbFilePath(connectionString)) {
                return new MdbPriceListTableProvider(publishSetId, connectionString);
            }
            return new SqlPriceListTableProvider(publishSetId, connectionString);
        }

        public static PriceListTableProviderBase SelectPriceListTableProvider(Guid publishSetGuid, string connectionString) {
            if (DataUtil.IsAccessDbConnectionString(connectionString) || DataUtil.IsAccessDbFilePath(connectionString)) {
                return new MdbPriceListTableProvider(publishSetGuid, connectionString);
            }
            return new SqlPriceListTableProvider(publishSetGuid, connectionString);
        }

        public List<ConfigPriceList> GetPriceLists() {
            List<ConfigPriceList> lists = _provider.GetPriceLists();

            // Puts "all products" lists first, in the order the provider returned them, then every
            // other list sorted by name; for example [B, All, A] becomes [All, A, B].
            var allProdLists = lists.Where(p => p.IsAllProducts);
            var otherLists = lists.Where(p => !p.IsAllProducts).OrderBy(p => p.Name);

            return allProdLists.Concat(otherLists).ToList();
        }

        public ConfigPriceList GetPriceListByName(string name) {
            // A whitespace-only name is rejected here, so the name check in checkPriceListFields
            // must trim and test for empty before it calls this lookup.
            if (string.IsNullOrWhiteSpace(name)) {
                throw new ArgumentNullException("name", "You must provide a name to retrieve a price list by name.");
            }
            return _provider.GetPriceListByName(name);
        }

        public void CreatePriceList(ConfigPriceList newList) {
            checkPriceListFields(newList, true);

            _provider.CreatePriceList(newList);
        }

        public void DeletePriceList(ConfigPriceList pricelist) {
            _provider.DeletePriceList(pricelist);
        }

        public void UpdatePriceList(ConfigPriceList priceList) {
            checkPriceListFields(priceList, false);

            _provider.UpdatePriceList(priceList);
        }

        public List<ConfigPriceListItem> GetPriceListItems(int priceListId, TableViewFilter[] idFilters = null) {
            return _provider.GetPriceListItems(priceListId, idFilters);
        }

        public List<ConfigPriceListItem> GetActualPriceListItems(int priceListId) {
            return _provider.GetActualPriceListItems(priceListId);
        }

        public void SavePriceListItemChanges(IEnumerable<ConfigPriceListItem> insertItems, IEnumerable<ConfigPriceListItem> updateItems, IEnumerable<ConfigPriceListItem> deleteItems, List<string> priceListPropIds = null) {
            // Checks the property schema before any items are written, so items that use
            // price-list properties find their columns present.
            _provider.CheckPriceListPropSchema(priceListPropIds);

            _provider.SavePriceListItemChanges(insertItems, updateItems, deleteItems);
        }
        
        public List<PriceListOptionAssociation> GetPriceListOptionAssociations(string modelId, string optionId) {
            return _provider.GetPriceListOptionAssociations(modelId, optionId);
        }

        public int? GetDefaultGlobalPriceListId() {
            return _provider.GetGlobalDefaultPriceListId();
        }

        public string GetDefaultGlobalPriceListName() {
            return _provider.GetGlobalDefaultPriceListName();
        }

        public void UpdateDefaultPriceList(int priceListId) {
            _provider.UpdateDefaultPriceList(priceListId);
        }

        public void SavePriceListCopy(int srcPriceListId, ConfigPriceList copy) {
            checkPriceListFields(copy, true);
            // A copy passes no property IDs to the schema check, unlike SaveNewPriceList, which
            // passes the caller's list.
            _provider.CheckPriceListPropSchema(null);

            _provider.SavePriceListCopy(srcPriceListId, copy);
        }

        public ConfigPriceListItem GetEffectivePrice(DateTime asOfDate, int priceListId, string modelId, string optionId) {
            return _provider.GetEffectivePrice(asOfDate, priceListId, modelId, optionId);
        }
    
        public string GetModelDescription(string modelId) {
            return _provider.GetModelDescription(modelId);
        }

        #endregion Methods

        #region Price List Validation

        /// <summary>
        /// Check order matters: null name, then trim, then empty, then lengths of at most 255, then
        /// uniqueness. A name of "  " is trimmed to "" and fails as empty instead of reaching the
        /// lookup, which would throw ArgumentNullException. A null Description is allowed.
        /// </summary>
        private void checkPriceListFields(ConfigPriceList priceList, bool creating) {
            if (priceList.Name == null) {
                throw new UserNotifyException("You cannot have a price list with no name.");
            }
            // The trim is written back to the caller's object, so the stored name and the
            // uniqueness lookup both use the trimmed value; " Retail " is saved as "Retail".
            priceList.Name = priceList.Name.Trim();
            if (priceList.Name == "") {
                throw new UserNotifyException("You cannot have a price list with no name.");
            }
            if (priceList.Name.Length > 255) {
                throw new UserNotifyException(Messages.NameTooLong(priceList.Name.Length, 255));
            }
            if ((priceList.Description != null) && (priceList.Description.Length > 255)) {
                throw new UserNotifyException(String.Format("The description length of {0} exceeds maximum length of {1}.", priceList.Description.Length, 255));
            }
            // check for name uniqueness:
            var existingPriceList = GetPriceListByName(priceList.Name);
            // With && binding tighter than ||, a create fails on any existing list with this name,
            // and an update fails only when the match has a different PriceListID, so a list may
            // keep its own name.
            if (creating && (existingPriceList != null) || (existingPriceList != null) && (existingPriceList.PriceListID != priceList.PriceListID)) {
                throw new ConfigTableAdapterException(String.Format("Given name conflicts with existing Price List:  \"{0}\".", priceList.Name));
            }
        }

        #endregion Price List Validation

        public void SaveNewPriceList(ConfigPriceList priceList, List<string> priceListPropIds, IEnumerable<ConfigPriceListItem> priceListItems) {
            checkPriceListFields(priceList, true);
            _provider.CheckPriceListPropSchema(priceListPropIds);
            _provider.SaveNewPriceList(priceList, priceListItems);
        }

        public bool PriceListItemExists(int priceListId, string seriesId, string modelId, string optionId, DateTime effectiveDate) {
            return _provider.PriceListItemExists(priceListId, seriesId, modelId, optionId, effectiveDate);
        }

        public List<string> GetAllPriceListSpecificPropNames() {
            return _provider.GetAllPriceListSpecificPropNames().ToList();
        }

        public ConfigPropertyInfo[] GetAssignedPriceListSpecificProps() {
            return _provider.GetAssignedPriceListSpecificProps();
        }

        public void ClearAssignedPriceListSpecificPropCache() {
            _provider.ClearAssignedPriceListSpecificPropCache();
        }

        public List<string> GetPriceListPropColumns() {
            // A missing property table is reported as zero columns rather than an error, so the
            // column cap and the schema sync treat it as empty.
            if (!_provider.PriceListPropTableExists()) {
                return new List<string>();
            }
            return _provider.GetPriceListPropColumns();
        }
        
        public void AddPriceListPropColumn(string propId) {
            _provider.CheckPriceListPropSchema(null);

            // Adding a column that already exists does nothing and skips the limit check, so
            // calling this again for the same property is harmless even at 30 columns.
            if (!_provider.PriceListPropColumnExists(propId)) {
                // The count is read fresh from the provider, so columns removed earlier in the
                // same sync no longer count; with 30 columns present a new one throws.
                if (GetPriceListPropColumns().Count >= MaxPriceListPropCount) {
                    throw new InvalidOperationException(String.Format("The maximum number of price-list properties is already defined ({0}).", MaxPriceListPropCount));
                }
                _provider.AddPriceListPropColumn(propId);
            }
        }

        public void RemovePriceListPropData(string catId, IEnumerable<string> propIds) {
            if (_provider.PriceListPropTableExists()) {
                var propIdsList = propIds.ToList();

                // If even one requested property has no column, nothing is cleared for any of
                // them; the method returns quietly instead of doing a partial clear.
                if (propIdsList.Any(propId => !_provider.PriceListPropColumnExists(propId))) {
                    return;
                }

                _provider.ClearPriceListPropDataForCategory(catId, propIdsList);
                // After clearing the category's values, rows whose remaining property columns are
                // all empty are deleted, judged against the current column list.
                _provider.DeleteEmptyPriceListPropRows(GetPriceListPropColumns());
            }
        }

        public void RemovePriceListPropColumn(string propId) {
            if (_provider.PriceListPropTableExists() && _provider.PriceListPropColumnExists(propId)) {
                _provider.DeletePriceListPropColumn(propId);
                // The column list is read after the drop, so the empty-row cleanup looks only at
                // the columns that remain.
                _provider.DeleteEmptyPriceListPropRows(GetPriceListPropColumns());
            }
        }

        public bool IsPriceListPropDefault(string propId) {
            return _provider.IsPriceListPropDefault(propId);
        }

        public HashSet<string> GetPriceListCatsForProp(string propId) {
            // Wrapping the provider results in a HashSet removes duplicate IDs before callers test
            // membership.
            return new HashSet<string>(_provider.GetPriceListCatsForProp(propId));
        }

        public HashSet<string> GetPriceListPropsForCat(string catId) {
            return new HashSet<string>(_provider.GetPriceListPropsForCat(catId));
        }

        public HashSet<string> GetPriceListItemsForCat(string catId) {
            return new HashSet<string>(_provider.GetPriceListItemsForCat(catId));
        }

        public int GetPriceListItemsCountForCatAndAssignLevelS(string catId) {
            return _provider.GetPriceListItemsCountForCatAndAssignLevelS(catId);
        }

        public int GetPriceListItemsCountForCatAndAssignLevelM(string catId) {
            return _provider.GetPriceListItemsCountForCatAndAssignLevelM(catId);
        }

        public void RemovePriceListItemsForCatAndAssignLevelS(string catId) {
            _provider.RemovePriceListItemsForCatAndAssignLevelS(catId);
        }

        public void RemovePriceListItemsForCatAndAssignLevelM(string catId) {
            _provider.RemovePriceListItemsForCatAndAssignLevelM(catId);
        }

        public void RemovePriceListItemsInvalidForAssignLevelS() {
            _provider.RemovePriceListItemsInvalidForAssignLevelS();
        }

        public void RemovePriceListItemsInvalidForAssignLevelM() {
            _provider.RemovePriceListItemsInvalidForAssignLevelM();
        }

        public void RenamePriceListPropColumn(string oldPropId, string newPropId) {
            _provider.RenamePriceListPropColumn(oldPropId, newPropId);
        }
        
        /// <summary>
        /// Both lists are read once before any change, so the Except results below are computed
        /// from that snapshot even though the loops change the schema.
        /// </summary>
        public void SyncPriceExtSchema() {
            var expectedCols = GetAllPriceListSpecificPropNames();
            var actualCols = GetPriceListPropColumns();

            // Columns with no defined property are dropped, and properties that are defined but
            // have no column are added. Removal runs first, so the orphaned columns no longer
            // count against the 30-column cap when the new ones are added.
            var stalePropIds = expectedCols.Except(actualCols);
            var orphanedIds = actualCols.Except(expectedCols);

            foreach (var propId in orphanedIds) {
                RemovePriceListPropColumn(propId);
            }
            // Each add checks the column limit again, so if more than 30 properties are defined
            // the sync throws partway through, after the orphan removals and any earlier additions
            // have already taken effect.
            foreach (var propId in stalePropIds) {
                AddPriceListPropColumn(propId);
            }
        }

        #region Member Variables
        /// <summary>
        /// Set only in the constructor and never null after it.
        /// </summary>
        private readonly PriceListTableProviderBase _provider;
        #endregion Member Variables
    }
}
