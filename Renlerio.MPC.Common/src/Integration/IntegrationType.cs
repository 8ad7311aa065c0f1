using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    ///     Identifies integration types; not to be confused with <see cref="IntegratorType"/>.
    /// </summary>
    /// <seealso cref="IntegratorType"/>
    public static class IntegrationType
    {
        /// <summary>Microsoft Dynamics CRM.</summary>
        public const string ID_MSCRM = "MSCRM";

        /// <summary>Microsoft Dynamics NAV</summary>
        public const string ID_MSNAV = "MSNAV";

        /// <summary>Microsoft Dynamics AX</summary>
        public const string ID_MSAX = "MSAX";

        /// <summary>Microsoft Dynamics GP</summary>
        public const string ID_MSGP = "MSGP";

        /// <summary>NetSuite</summary>
        public const string ID_NETSUITE = "NS";

        /// <summary>Salesforce</summary>
        public const string ID_SALESFORCE = "SF";

        /// <summary>Custom integration.</summary>
        public const string ID_CUSTOM = "CUSTOM";



        /// <summary>Microsoft Dynamics CRM.</summary>
        public const string DESC_MSCRM = "Microsoft Dynamics CRM";

        /// <summary>Microsoft Dynamics NAV</summary>
        public const string DESC_MSNAV = "Microsoft Dynamics NAV";

        /// <summary>Microsoft Dynamics AX</summary>
        public const string DESC_MSAX = "Microsoft Dynamics AX";

        /// <summary>Microsoft Dynamics GP</summary>
        public const string DESC_MSGP = "Microsoft Dynamics GP";

        /// <summary>NetSuite</summary>
        public const string DESC_NETSUITE = "NetSuite";

        /// <summary>Salesforce</summary>
        public const string DESC_SALESFORCE = "Salesforce";

        /// <summary>Custom integration.</summary>
        public const string DESC_CUSTOM = "Custom Integration";



        /// <summary>
        /// The third argument is not the listing order: EnumBuiltInIntegrations yields CRM, NAV,
        /// AX, GP, NetSuite, Salesforce while these numbers run 1, 3, 0, 2, 4, 5, and Custom takes
        /// 99 so it stays apart from the built-in values.
        /// </summary>
        public static readonly IntegrationInfo MSCrm = new IntegrationInfo(ID_MSCRM, DESC_MSCRM, 1);
        public static readonly IntegrationInfo MSNav = new IntegrationInfo(ID_MSNAV, DESC_MSNAV, 3);
        public static readonly IntegrationInfo MSAx = new IntegrationInfo(ID_MSAX, DESC_MSAX, 0);
        public static readonly IntegrationInfo MSGp = new IntegrationInfo(ID_MSGP, DESC_MSGP, 2);
        public static readonly IntegrationInfo NetSuite = new IntegrationInfo(ID_NETSUITE, DESC_NETSUITE, 4);
        public static readonly IntegrationInfo Salesforce = new IntegrationInfo(ID_SALESFORCE, DESC_SALESFORCE, 5);
        public static readonly IntegrationInfo Custom = new IntegrationInfo(ID_CUSTOM, DESC_CUSTOM, 99);



        /// <summary>
        /// Unlike GetDesc and GetId, an unknown or null id throws ArgumentException here instead of
        /// being passed back unchanged.
        /// </summary>
        public static IntegrationInfo GetIntegrationInfo(string id)
        {
            // Matching is ordinal and case-sensitive, so "mscrm" is not recognised and falls to
            // the default branch.
            switch (id)
            {
                case ID_MSCRM:
                    return MSCrm;
                case ID_MSNAV:
                    return MSNav;
                case ID_MSAX:
                    return MSAx;
                case ID_MSGP:
                    return MSGp;
                case ID_NETSUITE:
                    return NetSuite;
                case ID_SALESFORCE:
                    return Salesforce;
                case ID_CUSTOM:
                    return Custom;
                default:
                    throw new System.ArgumentException("Unexpected integration type: " + (id ?? "[NULL]"), "id");
            }
        }

        /// <summary>Maps an ID value to its corresponding description value, if the given ID value matches an existing description value.</summary>
        /// <param name="id">ID value from one of the integration type values.</param>
        /// <returns>If the given <paramref name="id"/> value matches an existing description value then that value is returned; otherwise <paramref name="id"/> is returned.</returns>
        /// <remarks>Under the wrong circumstances, there could be no distinction between some "ID" values and some "Description" values, and this method could result in hard-to-track bugs; when in doubt it may be better (but more complicated) to use <see cref="GetIntegrationInfo"/>.</remarks>
        public static string GetDesc(string id)
        {
            switch (id)
            {
                case ID_MSCRM:
                    return DESC_MSCRM;
                case ID_MSNAV:
                    return DESC_MSNAV;
                case ID_MSAX:
                    return DESC_MSAX;
                case ID_MSGP:
                    return DESC_MSGP;
                case ID_NETSUITE:
                    return DESC_NETSUITE;
                case ID_SALESFORCE:
                    return DESC_SALESFORCE;
                case ID_CUSTOM:
                    return DESC_CUSTOM;
                default:
                    // Unknown ids, including null, come back unchanged, so a caller cannot tell
                    // "no match" from a description that happens to equal the input.
                    return id;
            }
        }

        /// <summary>Reverse form of <see cref="GetDesc"/>, maps a description value to its corresponding ID value.</summary>
        /// <param name="desc">Description value from one of the integration type values.</param>
        /// <returns>If the given <paramref name="desc"/> value matches an existing ID value then that value is returned; otherwise <paramref name="desc"/> is returned.</returns>
        /// <remarks>Under the wrong circumstances, there could be no distinction between some "ID" values and some "Description" values, and this method could result in hard-to-track bugs; when in doubt it may be better (but more complicated) to use <see cref="GetIntegrationInfo"/>.</remarks>
        public static string GetId(string desc)
        {
            switch (desc)
            {
                case DESC_MSCRM:
                    return ID_MSCRM;
                case DESC_MSNAV:
                    return ID_MSNAV;
                case DESC_MSAX:
                    return ID_MSAX;
                case DESC_MSGP:
                    return ID_MSGP;
                case DESC_NETSUITE:
                    return ID_NETSUITE;
                case DESC_SALESFORCE:
                    return ID_SALESFORCE;
                case DESC_CUSTOM:
                    return ID_CUSTOM;
                default:
                    // Unknown descriptions, including null, come back unchanged, so
                    // GetId(GetDesc(x)) returns x for any x.
                    return desc;
            }
        }

        /// <summary>
        /// Custom is left out on purpose; IsBuiltInIntegration depends on this list, so adding
        /// Custom here would make custom integrations count as built-in.
        /// </summary>
        public static IEnumerable<IntegrationInfo> EnumBuiltInIntegrations()
        {
            yield return MSCrm;
            yield return MSNav;
            yield return MSAx;
            yield return MSGp;
            yield return NetSuite;
            yield return Salesforce;
        }

        /// <summary>
        /// Yields the built-in types in their listed order and then Custom last, so Custom always
        /// appears at the end.
        /// </summary>
        public static IEnumerable<IntegrationInfo> EnumAllIntegrations()
        {
            foreach (IntegrationInfo integration in EnumBuiltInIntegrations())
                yield return integration;

            yield return Custom;
        }

        /// <param name="integrationType">The <see cref="IntegrationInfo.Id"/> value identifying the integration type.</param>
        /// <returns>true if <paramref name="integrationType"/> identifies an Renlerio built-in integration; otherwise false.</returns>
        public static bool IsBuiltInIntegration(string integrationType)
        {
            // The comparison goes through AreEqual rather than the switch matching above, so its
            // case and null handling follow that helper.
            return EnumBuiltInIntegrations().Any(x => x.Id.AreEqual(integrationType));
        }
    }
}
