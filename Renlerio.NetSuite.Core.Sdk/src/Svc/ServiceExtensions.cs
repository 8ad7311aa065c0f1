using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core.Reflection;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace Renlerio.NetSuite.Core.Sdk.Svc
{
    /// <summary>
    /// Helpers over the SuiteTalk proxy: logins, the older call shapes, status messages, search
    /// columns, record type names and the configuration custom record.
    /// </summary>
    public static class ServiceExtensions
    {
        public const string ConfigIdField = "custrecordexp_configid";
        public const string ConfigTypeField = "custrecordexp_configtype";
        public const string ConfigXmlField = "custrecordexp_configxml";

        /// <summary>
        /// Logs in with email, password, account and role; returns the roles the user may take.
        /// </summary>
        public static IEnumerable<NsRoleRef> WebServiceLogin(this NetSuiteService client, Passport passport)
        {
            return toRoles(client.login(passport));
        }

        /// <summary>
        /// Logs in through a partner's single sign-on token; returns the roles the user may take.
        /// </summary>
        public static IEnumerable<NsRoleRef> WebServiceSSOLogin(this NetSuiteService client, SsoPassport ssoPassport)
        {
            return toRoles(client.ssoLogin(ssoPassport));
        }

        private static IEnumerable<NsRoleRef> toRoles(SessionResponse response)
        {
            if (!response.status.isSuccess)
            {
                throw new ApplicationException(response.status.GetErrorMessages());
            }
            return (response.wsRoleList ?? new WsRole[0])
                .Select(r => new NsRoleRef(r.role.internalId, r.role.name))
                .ToList();
        }

        /// <summary>
        /// The getList call as versions 2015.2 to 2017.1 shaped it: the read responses alone. A
        /// failed call with no responses throws.
        /// </summary>
        public static ReadResponse[] getListOld(this NetSuiteService client, BaseRef[] baseRefs)
        {
            var list = client.getList(baseRefs);
            if (list.readResponse == null && list.status != null && !list.status.isSuccess)
            {
                throw new ApplicationException(list.status.GetErrorMessages());
            }
            return list.readResponse ?? new ReadResponse[0];
        }

        /// <summary>
        /// The delete call of versions before deletion reasons.
        /// </summary>
        public static WriteResponse deleteOld(this NetSuiteService client, BaseRef baseRef)
        {
            return client.delete(baseRef, null);
        }

        /// <summary>
        /// One line per status detail, "CODE: message".
        /// </summary>
        public static string GetErrorMessages(this Status status)
        {
            if (status?.statusDetail == null || status.statusDetail.Length == 0)
            {
                return "NetSuite reported a failure without details.";
            }
            return string.Join(Environment.NewLine, status.statusDetail.Select(d => $"{d.code}: {d.message}"));
        }

        /// <summary>
        /// The first non-empty value of a search column, or null.
        /// </summary>
        public static string GetSearchValue(SearchColumnStringField[] column)
        {
            return column?.Select(c => c.searchValue).FirstOrDefault(v => !string.IsNullOrEmpty(v));
        }

        public static NsRecordType ToNsRecordType(this RecordType recordType)
        {
            return (NsRecordType)Enum.Parse(typeof(NsRecordType), recordType.ToString(), true);
        }

        /// <summary>
        /// OpportunityRecord and InvtPart are other names of opportunity and inventoryItem; kinds
        /// without a SuiteTalk record type throw.
        /// </summary>
        public static RecordType ToRecordType(this NsRecordType nsRecordType)
        {
            switch (nsRecordType)
            {
                case NsRecordType.OpportunityRecord:
                    return RecordType.opportunity;
                case NsRecordType.InvtPart:
                    return RecordType.inventoryItem;
            }
            RecordType recordType;
            if (!Enum.TryParse(nsRecordType.ToString(), true, out recordType))
            {
                throw new NotSupportedException($"{nsRecordType} has no NetSuite record type.");
            }
            return recordType;
        }

        /// <summary>
        /// The configuration XML kept on a configuration custom record, or null.
        /// </summary>
        public static string ReadConfig(this CustomRecord record)
        {
            return record.customFieldList?
                .OfType<StringCustomFieldRef>()
                .FirstOrDefault(f => ConfigXmlField.Equals(f.scriptId ?? f.internalId, StringComparison.OrdinalIgnoreCase))?
                .value;
        }

        /// <summary>
        /// Fills a configuration custom record: the XML and the internal id and type of the record
        /// it belongs to, which LoadExpConfig searches by.
        /// </summary>
        public static void WriteConfigInfo(this CustomRecord record, NsVersion version, string configXml, string parentInternalId, string parentRecordType)
        {
            var byInternalId = version.NamesCustomFieldsByInternalId();
            Func<string, string, StringCustomFieldRef> field = (id, value) => byInternalId
                ? new StringCustomFieldRef { internalId = id, value = value }
                : new StringCustomFieldRef { scriptId = id, value = value };

            record.name = $"{parentRecordType} {parentInternalId}";
            record.customFieldList = new CustomFieldRef[]
            {
                field(ConfigIdField, parentInternalId),
                field(ConfigTypeField, parentRecordType),
                field(ConfigXmlField, configXml)
            };
        }
    }
}
