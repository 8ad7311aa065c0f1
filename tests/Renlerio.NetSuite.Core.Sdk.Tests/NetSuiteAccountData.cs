/*
 * Builds the account that the SuiteTalk tests log into; each call makes a new NetSuiteAccount, so
 * each server gets its own records. SuiteTalkClientTests uses the account id, email and password
 * constants here in its service URL and passports. The customizations include a custom record
 * type, body, column and item-option fields, and a custom list.
 */
using NetSuiteServer;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace Renlerio.NetSuite.Core.Sdk.Tests
{
    /// <summary>
    /// A small NetSuite account on the replacement server: one user with two roles and a token,
    /// the configuration custom record type, custom fields and a list, five items, a customer, an
    /// estimate, an assembly routing, a work order and three employees.
    /// </summary>
    internal static class NetSuiteAccountData
    {
        public const string AccountId = "TSTDRV1";
        public const string Email = "ann@example.com";
        public const string Password = "s3cret";

        public static NetSuiteAccount Create()
        {
            var account = new NetSuiteAccount(AccountId);
            // Administrator is the default role and is added first; the login test expects the
            // roles in this order.
            account.AddUser(Email, Password,
                new WsRole { role = new RecordRef { internalId = "3", name = "Administrator" }, isDefault = true },
                new WsRole { role = new RecordRef { internalId = "1001", name = "Sales" } });
            account.AddToken(Email, "ck", "cs", "tk", "ts");
            // The only custom record type; the configuration tests look up its id and write
            // records of it.
            account.AddCustomization(new CustomRecordType { scriptId = "customrecordexp_config", recordName = "Renlerio Configuration" });
            // Each field sets fieldTypeSpecified, without which the SOAP serializer leaves
            // fieldType out.
            account.AddCustomization(new TransactionBodyCustomField { scriptId = "custbody_region", label = "Region", fieldType = CustomizationFieldType._listRecord, fieldTypeSpecified = true, bodySale = true, selectRecordType = new RecordRef { internalId = "7" } });
            account.AddCustomization(new TransactionBodyCustomField { scriptId = "custbodyexp_config", label = "Configuration", fieldType = CustomizationFieldType._listRecord, fieldTypeSpecified = true, bodySale = true });
            account.AddCustomization(new TransactionBodyCustomField { scriptId = "custbody_scan", label = "Scan", fieldType = CustomizationFieldType._document, fieldTypeSpecified = true, bodySale = true });
            account.AddCustomization(new TransactionColumnCustomField { scriptId = "custcol_color", label = "Color", fieldType = CustomizationFieldType._freeFormText, fieldTypeSpecified = true, colSale = true });
            account.AddCustomization(new TransactionColumnCustomField { scriptId = "custcolexp_linenumber", label = "Line", fieldType = CustomizationFieldType._integerNumber, fieldTypeSpecified = true, colSale = true });
            account.AddCustomization(new ItemOptionCustomField { scriptId = "custcol_size", label = "Size", fieldType = CustomizationFieldType._integerNumber, fieldTypeSpecified = true, colSale = true, isMandatory = true });
            // The list values carry explicit ids, 1 and 2.
            account.AddCustomization(new CustomList { scriptId = "customlist_colors", name = "Colors", customValueList = new CustomListCustomValueList { customValue = new[] {
                new CustomListCustomValue { value = "Red", valueId = 1, valueIdSpecified = true },
                new CustomListCustomValue { value = "Blue", valueId = 2, valueIdSpecified = true } } } });
            account.AddSavedItemSearch("customsearchexp_itemsearch");

            // The items differ in which descriptions and external id they carry.
            account.AddRecord(new InventoryItem { itemId = "CHAIR-1", displayName = "Chair oak", salesDescription = "Oak chair", externalId = "X-CH1" });
            account.AddRecord(new InventoryItem { itemId = "CHAIR-2", displayName = "Chair pine", purchaseDescription = "Pine chair" });
            account.AddRecord(new InventoryItem { itemId = "LAMP-1", displayName = "Lamp" });
            account.AddRecord(new NonInventorySaleItem { itemId = "SERVICE-1", displayName = "Assembly service" });
            account.AddRecord(new AssemblyItem { itemId = "DESK-1", displayName = "Desk" });
            account.AddRecord(new Customer { entityId = "Acme", companyName = "Acme Ltd" });
            // Three employees, two with the custentityrenleriouser checkbox set. entityId is built
            // from the flag, so two employees share "ETrue" and one is "EFalse".
            foreach (var renlerioUser in new[] { true, true, false })
            {
                account.AddRecord(new Employee { entityId = "E" + renlerioUser, customFieldList = new CustomFieldRef[] {
                    new BooleanCustomFieldRef { scriptId = "custentityrenleriouser", value = renlerioUser } } });
            }
            return account;
        }
    }
}
