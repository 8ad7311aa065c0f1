/*
 * Parses a CSDL document and returns one C# source string that holds every schema. Generate first
 * indexes entity types by qualified name, keeps the entity sets that were asked for, and walks
 * their base-type chains to find which entity types to emit. It then writes each schema element in
 * document order through writeEnum, writeClass and writeContainer. clrType maps each property's
 * type and drops properties whose type is neither an Edm primitive nor a generated type. All
 * helpers share the known and enums sets built in Generate, so type references resolve only to
 * types that are actually emitted.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Renlerio.MPC.Utilities.DynamicServiceProxy
{
    /// <summary>
    /// Turns an OData v4 CSDL document into C# source for the OData client: one class an entity
    /// or complex type, one enum an enum type (each in "ODataClient." plus its schema namespace),
    /// and for each entity container a DataServiceContext with a query property and an AddTo
    /// method an entity set. Entity properties raise PropertyChanged so tracked collections send
    /// only what was set.
    /// </summary>
    public static class ODataCodeGenerator
    {
        /// <summary>
        /// Used both for each emitted namespace and for the global:: references in base lists,
        /// property types and context members, so these always agree.
        /// </summary>
        public const string NamespacePrefix = "ODataClient.";
        /// <summary>
        /// Only used by id to test identifier validity.
        /// </summary>
        private static readonly CodeDomProvider _csharp = CodeDomProvider.CreateProvider("CSharp");

        public static string Generate(string csdl, IEnumerable<string> usedEntitySets)
        {
            var doc = XDocument.Parse(csdl);
            var schemas = doc.Descendants().Where(e => e.Name.LocalName == "Schema").ToList();
            // A null list is treated as empty, and an empty list keeps every entity set.
            var used = new HashSet<string>(usedEntitySets ?? Enumerable.Empty<string>());

            // ToDictionary throws if two schemas declare the same qualified entity type name.
            var entityTypes = schemas.SelectMany(s => s.Elements().Where(e => e.Name.LocalName == "EntityType").Select(e => (s, e)))
                .ToDictionary(t => qualified(t.s, t.e), t => t);
            // Each kept entry carries its schema, container and EntitySet element, so
            // writeContainer can later pick out the sets of one container.
            var sets = schemas.SelectMany(s => s.Elements().Where(e => e.Name.LocalName == "EntityContainer").Select(c => (s, c)))
                .SelectMany(t => t.c.Elements().Where(e => e.Name.LocalName == "EntitySet").Select(es => (t.s, t.c, es)))
                .Where(t => used.Count == 0 || used.Contains((string)t.es.Attribute("Name")))
                .ToList();

            // The entity types the kept sets hold, with their base types.
            var neededTypes = new HashSet<string>();
            foreach (var set in sets)
            {
                var typeName = (string)set.es.Attribute("EntityType");
                // Walks from the set's type up its BaseType chain. The walk stops at a type
                // outside this document or at a type already added, so shared bases are visited
                // once and a cyclic chain still ends.
                while (typeName != null && entityTypes.TryGetValue(typeName, out var et) && neededTypes.Add(typeName))
                    typeName = (string)et.e.Attribute("BaseType");
            }
            // When several sets hold the same type, only the first set's name is used for the
            // EntitySet attribute. Types reached only as bases get no attribute.
            var entitySetOf = sets.GroupBy(t => (string)t.es.Attribute("EntityType")).ToDictionary(g => g.Key, g => (string)g.First().es.Attribute("Name"));
            // Entity types outside the kept sets are left out, so clrType drops properties and
            // base references that point to them.
            var known = new HashSet<string>(neededTypes.Concat(schemas.SelectMany(s => s.Elements()
                .Where(e => e.Name.LocalName == "ComplexType" || e.Name.LocalName == "EnumType").Select(e => qualified(s, e)))));
            var enums = new HashSet<string>(schemas.SelectMany(s => s.Elements().Where(e => e.Name.LocalName == "EnumType").Select(e => qualified(s, e))));

            var sb = new StringBuilder();
            foreach (var schema in schemas)
            {
                var ns = (string)schema.Attribute("Namespace");
                sb.AppendLine("namespace " + NamespacePrefix + ns + " {");
                foreach (var e in schema.Elements())
                {
                    switch (e.Name.LocalName)
                    {
                        case "EnumType":
                            writeEnum(sb, e);
                            break;
                        case "ComplexType":
                            writeClass(sb, schema, e, null, known, enums, null);
                            break;
                        case "EntityType":
                            if (neededTypes.Contains(qualified(schema, e)))
                                writeClass(sb, schema, e, keys(e, entityTypes), known, enums, entitySetOf.TryGetValue(qualified(schema, e), out var setName) ? setName : null);
                            break;
                        case "EntityContainer":
                            // A container whose sets were all filtered out still gets a context
                            // class with only its constructor.
                            writeContainer(sb, e, sets.Where(t => t.c == e).Select(t => t.es).ToList());
                            break;
                    }
                }
                sb.AppendLine("}");
            }
            return sb.ToString();
        }

        /// <summary>
        /// For example, schema "Sales" and type "Order" give "Sales.Order". This is the form
        /// matched against the EntityType, BaseType and Type attributes.
        /// </summary>
        private static string qualified(XElement schema, XElement e) => (string)schema.Attribute("Namespace") + "." + (string)e.Attribute("Name");

        private static string id(string name) => _csharp.IsValidIdentifier(name) ? name : "@" + name;

        private static List<string> keys(XElement entityType, Dictionary<string, (XElement s, XElement e)> all)
        {
            // The ?? string.Empty keeps a null BaseType from reaching TryGetValue, which throws on
            // a null key. An unknown base ends the loop.
            for (var e = entityType; e != null; e = all.TryGetValue((string)e.Attribute("BaseType") ?? string.Empty, out var b) ? b.e : null)
            {
                var key = e.Elements().FirstOrDefault(x => x.Name.LocalName == "Key");
                if (key != null)
                    return key.Elements().Select(p => (string)p.Attribute("Name")).ToList();
            }
            // An empty but non-null list still makes writeClass treat the type as an entity, so it
            // derives from BaseEntityType, but no Key attribute is written.
            return new List<string>();
        }

        private static void writeEnum(StringBuilder sb, XElement e)
        {
            if ((bool?)e.Attribute("IsFlags") == true)
                sb.AppendLine("  [global::System.Flags]");
            sb.AppendLine("  public enum " + id((string)e.Attribute("Name")) + " {");
            long next = 0;
            foreach (var m in e.Elements().Where(x => x.Name.LocalName == "Member"))
            {
                // Members without a Value continue from the previous one. For example, A (none) =
                // 0, B Value="5" = 5, C (none) = 6.
                var value = (long?)m.Attribute("Value") ?? next;
                next = value + 1;
                sb.AppendLine($"    {id((string)m.Attribute("Name"))} = {value},");
            }
            sb.AppendLine("  }");
        }

        private static void writeClass(StringBuilder sb, XElement schema, XElement e, List<string> keyNames, HashSet<string> known, HashSet<string> enums, string entitySet)
        {
            var name = id((string)e.Attribute("Name"));
            var baseType = (string)e.Attribute("BaseType");
            if (keyNames != null && keyNames.Count > 0)
                sb.AppendLine("  [global::Microsoft.OData.Client.Key(" + string.Join(", ", keyNames.Select(k => "\"" + k + "\"")) + ")]");
            if (entitySet != null)
                sb.AppendLine("  [global::Microsoft.OData.Client.EntitySet(\"" + entitySet + "\")]");
            // A type with a generated base inherits that class. A root entity derives from
            // BaseEntityType and implements INotifyPropertyChanged. A complex type only implements
            // the interface.
            var bases = baseType != null && known.Contains(baseType) ? "global::" + NamespacePrefix + baseType
                : keyNames != null ? "global::Microsoft.OData.Client.BaseEntityType, global::System.ComponentModel.INotifyPropertyChanged"
                : "global::System.ComponentModel.INotifyPropertyChanged";
            sb.AppendLine($"  public partial class {name} : {bases} {{");

            foreach (var p in e.Elements().Where(x => x.Name.LocalName == "Property"))
            {
                // A missing Nullable attribute counts as nullable.
                var type = clrType((string)p.Attribute("Type"), (bool?)p.Attribute("Nullable") ?? true, known, enums);
                // Properties whose type is not generated are omitted entirely, with no field or
                // accessor.
                if (type == null)
                    continue;
                var propName = id((string)p.Attribute("Name"));
                // The field and the change notification use the raw CSDL name. Only the property
                // name is escaped.
                var field = "_" + (string)p.Attribute("Name");
                sb.AppendLine($"    private {type} {field};");
                sb.AppendLine($"    public {type} {propName} {{ get {{ return this.{field}; }} set {{ this.{field} = value; this.OnPropertyChanged(\"{(string)p.Attribute("Name")}\"); }} }}");
            }

            // Only root classes declare the event and OnPropertyChanged. Derived classes call the
            // inherited protected method from their setters.
            if (!(baseType != null && known.Contains(baseType)))
            {
                sb.AppendLine("    public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;");
                sb.AppendLine("    protected virtual void OnPropertyChanged(string property) { var handler = this.PropertyChanged; if (handler != null) handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(property)); }");
            }
            sb.AppendLine("  }");
        }

        private static void writeContainer(StringBuilder sb, XElement container, List<XElement> sets)
        {
            var name = id((string)container.Attribute("Name"));
            sb.AppendLine($"  public partial class {name} : global::Microsoft.OData.Client.DataServiceContext {{");
            sb.AppendLine($"    public {name}(global::System.Uri serviceRoot) : base(serviceRoot) {{ }}");
            foreach (var set in sets)
            {
                var setName = (string)set.Attribute("Name");
                var type = "global::" + NamespacePrefix + (string)set.Attribute("EntityType");
                sb.AppendLine($"    private global::Microsoft.OData.Client.DataServiceQuery<{type}> _{setName};");
                // The query is created on first access and cached in the backing field, so later
                // reads return the same DataServiceQuery instance.
                sb.AppendLine($"    public global::Microsoft.OData.Client.DataServiceQuery<{type}> {id(setName)} {{ get {{ if (this._{setName} == null) this._{setName} = base.CreateQuery<{type}>(\"{setName}\"); return this._{setName}; }} }}");
                // Registers a new entity with the context under this set's name.
                sb.AppendLine($"    public void AddTo{setName}({type} entity) {{ base.AddObject(\"{setName}\", entity); }}");
            }
            sb.AppendLine("  }");
        }

        /// <summary>
        /// The C# type of an Edm type reference; null for types not generated (navigation targets
        /// left out, spatial types).
        /// </summary>
        private static string clrType(string edmType, bool nullable, HashSet<string> known, HashSet<string> enums)
        {
            if (edmType.StartsWith("Collection(", StringComparison.Ordinal))
            {
                // Removes "Collection(" (11 characters) and the closing parenthesis, so
                // "Collection(Edm.Int32)" gives "Edm.Int32". Elements are mapped as non-nullable,
                // giving ObservableCollection<int>. If the element type is not generated, the
                // whole property is dropped.
                var element = clrType(edmType.Substring(11, edmType.Length - 12), false, known, enums);
                return element == null ? null : $"global::System.Collections.ObjectModel.ObservableCollection<{element}>";
            }

            string type;
            bool isValueType = true;
            switch (edmType)
            {
                case "Edm.String": type = "string"; isValueType = false; break;
                case "Edm.Binary": type = "byte[]"; isValueType = false; break;
                case "Edm.Boolean": type = "bool"; break;
                case "Edm.Byte": type = "byte"; break;
                case "Edm.SByte": type = "sbyte"; break;
                case "Edm.Int16": type = "short"; break;
                case "Edm.Int32": type = "int"; break;
                case "Edm.Int64": type = "long"; break;
                case "Edm.Decimal": type = "decimal"; break;
                case "Edm.Double": type = "double"; break;
                case "Edm.Single": type = "float"; break;
                case "Edm.Guid": type = "global::System.Guid"; break;
                case "Edm.Date": type = "global::System.DateTime"; break;
                case "Edm.DateTimeOffset": type = "global::System.DateTimeOffset"; break;
                case "Edm.TimeOfDay":
                case "Edm.Duration": type = "global::System.TimeSpan"; break;
                default:
                    // Spatial and other unlisted Edm types, and names outside known, yield null.
                    if (!known.Contains(edmType))
                        return null;
                    type = "global::" + NamespacePrefix + edmType;
                    // Enums are value types and can be wrapped in Nullable. Complex and entity
                    // classes are reference types.
                    isValueType = enums.Contains(edmType);
                    break;
            }

            // For example, nullable Edm.Int32 gives global::System.Nullable<int>, while Edm.String
            // stays string whatever Nullable says.
            return isValueType && nullable ? $"global::System.Nullable<{type}>" : type;
        }
    }
}
