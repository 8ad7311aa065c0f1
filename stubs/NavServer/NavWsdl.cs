// Stands for the WSDL documents that Microsoft Dynamics NAV / Business Central serves for each published
// page and codeunit (document/literal, one port type {Name}_Port, binding {Name}_Binding, service {Name}_Service).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Renlerio.Stubs.NavServer
{
    public static class NavWsdl
    {
        static readonly XNamespace W = "http://schemas.xmlsoap.org/wsdl/";
        static readonly XNamespace S = "http://schemas.xmlsoap.org/wsdl/soap/";
        static readonly XNamespace X = "http://www.w3.org/2001/XMLSchema";

        public static string PageNamespace(string name) => "urn:microsoft-dynamics-schemas/page/" + name.ToLowerInvariant();

        public static XDocument ForPage(NavPageDef page, string location)
        {
            var tns = PageNamespace(page.Name);
            var types = new List<XElement>();
            foreach (var def in new[] { page }.Concat(page.Parts.Select(p => p.Value)))
            {
                foreach (var f in def.Fields.Where(f => f.XsdType == "option"))
                    types.Add(enumType(f.Name, f.Options));
                var fields = new List<XElement> { el("Key", "xsd:string", 0) };
                fields.AddRange(def.Fields.Select(f => el(f.Name, f.XsdType == "option" ? "tns:" + f.Name : "xsd:" + f.XsdType, 0)));
                if (def == page) fields.AddRange(page.Parts.Select(p => el(p.Key, "tns:" + p.Value.Name + "_List", 0)));
                types.Add(new XElement(X + "complexType", new XAttribute("name", def.Name), new XElement(X + "sequence", fields)));
                types.Add(new XElement(X + "complexType", new XAttribute("name", def.Name + "_List"),
                    new XElement(X + "sequence", el(def.Name, "tns:" + def.Name, 1, "unbounded"))));
            }
            types.Add(enumType(page.Name + "_Fields", page.Fields.Select(f => f.Name)));
            types.Add(new XElement(X + "complexType", new XAttribute("name", page.Name + "_Filter"),
                new XElement(X + "sequence", el("Field", "tns:" + page.Name + "_Fields", 1), el("Criteria", "xsd:string", 1))));

            var ops = new List<(string name, XElement[] input, XElement[] output)>
            {
                ("Read", page.KeyFields.Select(k => el(k, page.Field(k).XsdType == "option" ? "xsd:string" : "xsd:" + page.Field(k).XsdType, 1)).ToArray(), new[] { el(page.Name, "tns:" + page.Name, 0) }),
                ("ReadByRecId", new[] { el("recId", "xsd:string", 1) }, new[] { el(page.Name, "tns:" + page.Name, 0) }),
                ("ReadMultiple", new[] { el("filter", "tns:" + page.Name + "_Filter", 1, "unbounded"), el("bookmarkKey", "xsd:string", 0), el("setSize", "xsd:int", 1) },
                    new[] { el("ReadMultiple_Result", "tns:" + page.Name + "_List", 0) }),
                ("IsUpdated", new[] { el("Key", "xsd:string", 1) }, new[] { el("return_value", "xsd:boolean", 1) }),
                ("GetRecIdFromKey", new[] { el("Key", "xsd:string", 1) }, new[] { el("return_value", "xsd:string", 1) }),
                ("Create", new[] { el(page.Name, "tns:" + page.Name, 1) }, new[] { el(page.Name, "tns:" + page.Name, 1) }),
                ("CreateMultiple", new[] { el(page.Name + "_List", "tns:" + page.Name + "_List", 1) }, new[] { el(page.Name + "_List", "tns:" + page.Name + "_List", 1) }),
                ("Update", new[] { el(page.Name, "tns:" + page.Name, 1) }, new[] { el(page.Name, "tns:" + page.Name, 1) }),
                ("UpdateMultiple", new[] { el(page.Name + "_List", "tns:" + page.Name + "_List", 1) }, new[] { el(page.Name + "_List", "tns:" + page.Name + "_List", 1) }),
                ("Delete", new[] { el("Key", "xsd:string", 1) }, new[] { el("return_value", "xsd:boolean", 1) }),
            };
            ops.AddRange(page.Parts.Select(p => ("Delete_" + p.Key, new[] { el(p.Key + "_Key", "xsd:string", 1) }, new[] { el("return_value", "xsd:boolean", 1) })));
            return document(page.Name, tns, location, types, ops);
        }

        public static XDocument ForCodeunit(NavCodeunitDef cu, string location)
        {
            var ops = cu.Functions.Select(f => (f.Name,
                f.Parameters.Select(p => el(p.Name, "xsd:" + p.XsdType, 1)).ToArray(),
                (f.ReturnType == null ? new XElement[0] : new[] { f.ReturnType == "string[]" ? el("return_value", "xsd:string", 0, "unbounded") : el("return_value", "xsd:" + f.ReturnType, 1) })
                    .Concat(f.Parameters.Where(p => p.IsVar).Select(p => el(p.Name, "xsd:" + p.XsdType, 1))).ToArray())).ToList();
            return document(cu.Name, cu.Namespace, location, new List<XElement>(), ops);
        }

        static XDocument document(string name, string tns, string location, List<XElement> types, List<(string name, XElement[] input, XElement[] output)> ops)
        {
            foreach (var op in ops)
            {
                types.Add(new XElement(X + "element", new XAttribute("name", op.name), new XElement(X + "complexType", new XElement(X + "sequence", op.input))));
                types.Add(new XElement(X + "element", new XAttribute("name", op.name + "_Result"), new XElement(X + "complexType", new XElement(X + "sequence", op.output))));
            }
            XNamespace t = tns;
            return new XDocument(new XElement(W + "definitions",
                new XAttribute("targetNamespace", tns), new XAttribute(XNamespace.Xmlns + "tns", tns),
                new XAttribute(XNamespace.Xmlns + "wsdl", W), new XAttribute(XNamespace.Xmlns + "soap", S), new XAttribute(XNamespace.Xmlns + "xsd", X),
                new XElement(W + "types", new XElement(X + "schema", new XAttribute("elementFormDefault", "qualified"), new XAttribute("targetNamespace", tns), types)),
                ops.SelectMany(op => new[] {
                    new XElement(W + "message", new XAttribute("name", op.name), new XElement(W + "part", new XAttribute("name", "parameters"), new XAttribute("element", "tns:" + op.name))),
                    new XElement(W + "message", new XAttribute("name", op.name + "_Result"), new XElement(W + "part", new XAttribute("name", "parameters"), new XAttribute("element", "tns:" + op.name + "_Result"))) }),
                new XElement(W + "portType", new XAttribute("name", name + "_Port"), ops.Select(op => new XElement(W + "operation", new XAttribute("name", op.name),
                    new XElement(W + "input", new XAttribute("name", op.name), new XAttribute("message", "tns:" + op.name)),
                    new XElement(W + "output", new XAttribute("name", op.name + "_Result"), new XAttribute("message", "tns:" + op.name + "_Result"))))),
                new XElement(W + "binding", new XAttribute("name", name + "_Binding"), new XAttribute("type", "tns:" + name + "_Port"),
                    new XElement(S + "binding", new XAttribute("transport", "http://schemas.xmlsoap.org/soap/http")),
                    ops.Select(op => new XElement(W + "operation", new XAttribute("name", op.name),
                        new XElement(S + "operation", new XAttribute("soapAction", tns + ":" + op.name), new XAttribute("style", "document")),
                        new XElement(W + "input", new XAttribute("name", op.name), new XElement(S + "body", new XAttribute("use", "literal"))),
                        new XElement(W + "output", new XAttribute("name", op.name + "_Result"), new XElement(S + "body", new XAttribute("use", "literal")))))),
                new XElement(W + "service", new XAttribute("name", name + "_Service"),
                    new XElement(W + "port", new XAttribute("name", name + "_Port"), new XAttribute("binding", "tns:" + name + "_Binding"),
                        new XElement(S + "address", new XAttribute("location", location))))));
        }

        static XElement el(string name, string type, int min, string max = "1") =>
            new XElement(X + "element", new XAttribute("minOccurs", min), new XAttribute("maxOccurs", max), new XAttribute("name", name), new XAttribute("type", type));

        static XElement enumType(string name, IEnumerable<string> values) =>
            new XElement(X + "simpleType", new XAttribute("name", name),
                new XElement(X + "restriction", new XAttribute("base", "xsd:string"), values.Select(v => new XElement(X + "enumeration", new XAttribute("value", v)))));
    }
}
