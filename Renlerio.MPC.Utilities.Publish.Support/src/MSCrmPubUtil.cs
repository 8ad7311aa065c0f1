using System;
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MSCrm.Core;
using Renlerio.MSCrm.Core.Types;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    /// <summary>
    /// Helpers for checking CRM access before publishing.
    /// </summary>
    internal static class MSCrmPubUtil
    {
        /// <summary> Gets the CRM user id of the current user from the specified CRM </summary>
        public static Guid WhoAmI(CrmIdentifier crmId)
        {
            // Creating the proxy authenticates, so connection or credential failures surface here
            // as exceptions.
            return CrmServiceProxyFactory.CreateServiceProxy(crmId).UserId;
        }

        /// <summary> Determines if we have rights to check metadata </summary>
        public static void CheckMetadataQueryAccess(CrmIdentifier crmId)
        {
            // The result is discarded. The call exists to throw when the user lacks rights to read
            // quote metadata.
            CrmServiceProxyFactory.CreateMetadataServiceProxy(crmId)
                .GetEntityMetadata(CrmName.quote, CrmMetadataItems.Entity | CrmMetadataItems.Relationships);
        }

        /// <summary>
        /// Owns a metadata proxy, so it must be disposed after use.
        /// </summary>
        internal class CrmFieldUtil : IDisposable
        {
            private readonly CrmMetadataServiceProxy _proxy;

            /// <summary> Instantiate a new instance. The provided CRM Id can not be used outside of this instance's use (as the CRM Id implementation backs each internal instance with the same performance counter).
            /// This usage is intended to help prevent threading issues. </summary>
            /// <param name="crmId"> CRM Identifier </param>
            public CrmFieldUtil(CrmIdentifier crmId)
            {
                // The clone is need to prevent threading issues, as each CRM Id has the same performance counter.
                _proxy = CrmServiceProxyFactory.CreateMetadataServiceProxy(crmId.Clone());
            }

            /// <summary> Cleanup resource </summary>
            public void Dispose()
            {
                ((IDisposable)_proxy).Dispose();
            }

            /// <summary> Enumerates all of the field names within the provided <paramref name="entityName" /> </summary>
            internal IEnumerable<string> EnumFields(string entityName)
            {
                // The fetch happens in a try block outside the loop, because C# does not allow a
                // yield return inside a try that has a catch.
                CrmEntityMetadata eResp;
                try
                {
                    // Because this is an iterator, the metadata request runs on the first MoveNext
                    // rather than when EnumFields is called.
                    eResp = _proxy.GetEntityMetadata(new CrmName(entityName), CrmMetadataItems.Entity | CrmMetadataItems.Attributes);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format("An error occurred enumerating fields for the CRM '{0}' entity.", entityName), ex);
                }

                foreach (var attrMetadata in eResp.Attributes)
                {
                    // Yields logical names only, in the order the metadata returns them.
                    yield return attrMetadata.LogicalName;
                }
            }
        }
    }
}
