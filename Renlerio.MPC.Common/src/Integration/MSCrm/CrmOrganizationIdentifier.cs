using System;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
    /// <summary>
    /// Names a CRM organization by its unique (URL) name and, where known, its id. An empty name
    /// stands for the deployment's default organization; <see cref="Unspecified"/> for none chosen yet.
    /// </summary>
    [Serializable]
    public sealed class CrmOrganizationIdentifier
    {
        /// <summary> No organization chosen yet: URLs that need one come out empty. </summary>
        public static CrmOrganizationIdentifier Unspecified => new CrmOrganizationIdentifier { IsSystemDefined = true };

        public CrmOrganizationIdentifier() : this(string.Empty) { }

        public CrmOrganizationIdentifier(string name) : this(name, Guid.Empty) { }

        public CrmOrganizationIdentifier(string name, Guid id)
        {
            Name = name ?? string.Empty;
            Id = id;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("id")]
        public Guid Id { get; set; }

        [XmlAttribute("systemDefined")]
        public bool IsSystemDefined { get; set; }

        /// <summary> True when no organization name is given, so the deployment's default organization applies. </summary>
        [XmlIgnore]
        public bool IsDefault => string.IsNullOrEmpty(Name);

        public CrmOrganizationIdentifier Clone()
            => new CrmOrganizationIdentifier(Name, Id) { IsSystemDefined = IsSystemDefined };

        public override bool Equals(object obj)
            => obj is CrmOrganizationIdentifier o && o.IsSystemDefined == IsSystemDefined && o.Id == Id
               && string.Equals(o.Name, Name, StringComparison.OrdinalIgnoreCase);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Name ?? string.Empty) ^ Id.GetHashCode();

        public override string ToString() => IsSystemDefined ? "(unspecified)" : Name;
    }
}
