// Stands for a Salesforce org: its SObject schema (fields, child relationships) and its records,
// kept in memory. Used by SalesforceServer, which is the stand-in for Salesforce's REST API.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SalesforceServer
{
    public class SObjectField
    {
        public string Name;
        public string Type;
        public bool Createable;
        public bool Updateable;
    }

    public class ChildRelationship
    {
        public string Name;          // e.g. Renlerio__ConfigurationChunks__r
        public string ChildObject;   // e.g. Renlerio__ConfigurationChunk__c
        public string Field;         // the child's field holding the parent id
        public bool CascadeDelete;
    }

    public class SObjectType
    {
        public string Name;
        public string KeyPrefix;
        public readonly List<SObjectField> Fields = new List<SObjectField>();
        public readonly List<ChildRelationship> Children = new List<ChildRelationship>();
        public bool Custom => Name.EndsWith("__c", StringComparison.OrdinalIgnoreCase);

        public SObjectField Field(string name) => Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Schema and records; every member locks, so requests may run concurrently.</summary>
    public class Org
    {
        private readonly Dictionary<string, SObjectType> _types = new Dictionary<string, SObjectType>(StringComparer.OrdinalIgnoreCase);
        // type name -> records in creation order; each record holds "Id" and its fields.
        private readonly Dictionary<string, List<JObject>> _records = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private int _nextId = 1;
        public readonly object Lock = new object();

        public string OrgId { get; } = "00D000000000001AAA";

        /// <summary>
        /// Defines an SObject. Each field is "Name:type", with "!" after the type for a read-only
        /// (system or formula) field. Id, CreatedDate and LastModifiedDate come with every object.
        /// </summary>
        public SObjectType Define(string name, string keyPrefix, params string[] fields)
        {
            var type = new SObjectType { Name = name, KeyPrefix = keyPrefix };
            // Only these three system fields are added here. Salesforce objects also carry others,
            // such as CreatedById, LastModifiedById and SystemModstamp, which this stub never
            // defines.
            foreach (var spec in new[] { "Id:id!", "CreatedDate:datetime!", "LastModifiedDate:datetime!" }.Concat(fields))
            {
                var parts = spec.Split(':');
                var readOnly = parts[1].EndsWith("!");
                type.Fields.Add(new SObjectField { Name = parts[0], Type = parts[1].TrimEnd('!'), Createable = !readOnly, Updateable = !readOnly });
            }
            lock (Lock)
            {
                _types[name] = type;
                _records[name] = new List<JObject>();
            }
            return type;
        }

        public void Relate(string parent, string relationshipName, string child, string field, bool cascadeDelete)
        {
            Type(parent).Children.Add(new ChildRelationship { Name = relationshipName, ChildObject = child, Field = field, CascadeDelete = cascadeDelete });
        }

        public SObjectType Type(string name)
        {
            lock (Lock)
            {
                SObjectType type;
                if (!_types.TryGetValue(name, out type)) throw new ApiError(404, "NOT_FOUND", "The requested resource does not exist");
                return type;
            }
        }

        public IEnumerable<SObjectType> Types { get { lock (Lock) return _types.Values.ToList(); } }

        /// <summary>Every record of a type; copies, so callers may read them outside the lock.</summary>
        public List<JObject> Records(string typeName)
        {
            lock (Lock)
            {
                Type(typeName);
                return _records[typeName].Select(r => (JObject)r.DeepClone()).ToList();
            }
        }

        public JObject Find(string typeName, string id)
        {
            lock (Lock)
            {
                var record = _records[Type(typeName).Name].FirstOrDefault(r => (string)r["Id"] == id);
                if (record == null) throw new ApiError(404, "NOT_FOUND", "The requested resource does not exist");
                return (JObject)record.DeepClone();
            }
        }

        /// <summary>Creates a record as the API does: only known, createable fields.</summary>
        public string Insert(string typeName, JObject fields)
        {
            lock (Lock)
            {
                var type = Type(typeName);
                var record = new JObject();
                foreach (var prop in fields.Properties())
                {
                    var field = checkedField(type, prop.Name);
                    if (!field.Createable) throw new ApiError(400, "INVALID_FIELD_FOR_INSERT_UPDATE", "Unable to create/update fields: " + prop.Name + ". Please check the security settings of this field.");
                    // Values are stored as sent, with no check against the field's declared type
                    // and no check for required fields. Salesforce refuses such input, for example
                    // text sent for a double field or an Account created without Name.
                    record[field.Name] = prop.Value;
                }
                // One counter serves every type, so ids run on across objects. If the first insert
                // is an Account, its id is 001000000000001AAA. Salesforce ids are not running
                // numbers, and their last three characters encode the letter case of the first
                // fifteen; here they are always AAA.
                var id = type.KeyPrefix + (_nextId++).ToString("D12") + "AAA";
                var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fff+0000");
                record["Id"] = id;
                record["CreatedDate"] = now;
                record["LastModifiedDate"] = now;
                _records[type.Name].Add(record);
                return id;
            }
        }

        public void Update(string typeName, string id, JObject fields)
        {
            lock (Lock)
            {
                var type = Type(typeName);
                var record = _records[type.Name].FirstOrDefault(r => (string)r["Id"] == id);
                if (record == null) throw new ApiError(404, "NOT_FOUND", "The requested resource does not exist");
                foreach (var prop in fields.Properties())
                {
                    var field = checkedField(type, prop.Name);
                    if (!field.Updateable) throw new ApiError(400, "INVALID_FIELD_FOR_INSERT_UPDATE", "Unable to create/update fields: " + prop.Name + ". Please check the security settings of this field.");
                    record[field.Name] = prop.Value;
                }
                record["LastModifiedDate"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fff+0000");
            }
        }

        /// <summary>Deletes a record and, through cascading relationships, its children.</summary>
        public void Delete(string typeName, string id)
        {
            lock (Lock)
            {
                var type = Type(typeName);
                if (_records[type.Name].RemoveAll(r => (string)r["Id"] == id) == 0) throw new ApiError(404, "ENTITY_IS_DELETED", "entity is deleted");
                foreach (var rel in type.Children.Where(c => c.CascadeDelete))
                {
                    foreach (var child in _records[rel.ChildObject].Where(r => (string)r[rel.Field] == id).ToList())
                    {
                        Delete(rel.ChildObject, (string)child["Id"]);
                    }
                }
            }
        }

        private static SObjectField checkedField(SObjectType type, string name)
        {
            var field = type.Field(name);
            if (field == null) throw new ApiError(400, "INVALID_FIELD", "No such column '" + name + "' on sobject of type " + type.Name);
            return field;
        }

        /// <summary>The schema the configurator's Salesforce package and its standard objects need.</summary>
        public static Org CreateDefault()
        {
            var org = new Org();
            org.Define("User", "005", "Username:string", "Name:string", "Email:email", "TimeZoneSidKey:string", "LocaleSidKey:string", "LanguageLocaleKey:string");
            org.Define("UserLogin", "060", "UserId:reference", "IsFrozen:boolean");
            org.Define("PermissionSet", "0PS", "Name:string", "Label:string");
            org.Define("PermissionSetAssignment", "0Pa", "AssigneeId:reference", "PermissionSetId:reference");
            org.Define("Account", "001", "Name:string");
            org.Define("Product2", "01t", "Name:string", "ProductCode:string", "Description:textarea", "IsActive:boolean");
            org.Define("Pricebook2", "01s", "Name:string", "IsActive:boolean", "IsStandard:boolean");
            org.Define("PricebookEntry", "01u", "Pricebook2Id:reference", "Product2Id:reference", "ProductCode:string", "UnitPrice:currency", "IsActive:boolean");
            org.Define("Opportunity", "006", "Name:string", "AccountId:reference", "StageName:picklist", "CloseDate:date", "Pricebook2Id:reference");
            org.Define("OpportunityLineItem", "00k", "OpportunityId:reference", "PricebookEntryId:reference", "Quantity:double", "UnitPrice:currency",
                       "Renlerio__RecordId__c:string", "Renlerio__LineNumber__c:double", "Renlerio__NestedLineNumber__c:double");
            org.Relate("Opportunity", "OpportunityLineItems", "OpportunityLineItem", "OpportunityId", true);
            org.Define("Renlerio__Configuration__c", "a00", "Renlerio__ObjectId__c:string", "Renlerio__ObjectType__c:string", "Renlerio__ChunkCount__c:double",
                       "Renlerio__CompressedLength__c:double", "Renlerio__ConfigCount__c:double", "Renlerio__RevisionNumber__c:double", "Renlerio__TotalLength__c:double");
            org.Define("Renlerio__ConfigurationChunk__c", "a01", "Renlerio__Configuration__c:reference", "Renlerio__RevisionNumber__c:double",
                       "Renlerio__SeqNo__c:double", "Renlerio__ChunkData__c:textarea");
            org.Relate("Renlerio__Configuration__c", "Renlerio__ConfigurationChunks__r", "Renlerio__ConfigurationChunk__c", "Renlerio__Configuration__c", true);
            return org;
        }
    }

    /// <summary>An error answer in Salesforce's shape: [{"message", "errorCode"}].</summary>
    public class ApiError : Exception
    {
        public ApiError(int status, string code, string message) : base(message)
        {
            Status = status;
            Code = code;
        }

        public int Status { get; }
        public string Code { get; }
    }
}
