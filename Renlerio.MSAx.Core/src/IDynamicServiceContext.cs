/*
 * Gathers what a save extension reads and writes while the parent service saves a configuration to
 * AX. Settable members such as the data bridge, identifiers, line item id, existing lines,
 * document hash, record id, person and worker ids, flags and save context carry state between the
 * parent and its extensions. Read-only members expose company settings, the execution context,
 * type ids and OAuth headers. The methods supply credentials, a call context, the extension
 * message channel and per-series mapped-property registries.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Renlerio.Core.Network.Security;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MSAx.Core;
using Renlerio.MSAx.Core.Ax2012RenlerioServices;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk;

namespace Renlerio.MSAx.Core
{
    /// <summary>
    /// Interface for parent service to implement so extensions can use in the process of save integration
    /// </summary>
    public interface IDynamicServiceContext
    {
        AxDataBridge AxDataBridge { get; set; }
        
        AxIdentifier AxIdentifier { get; set; }

        Int32 AxLineItemId { get; set; }
        
        IAxCompanySettings CompanySettings { get; }

        AxEntityIdentifier EntityIdentifier { get; set; }

        WebIntegratorExecutionContext ExecutionContext { get; }
        
        IEnumerable<MSAxEntity> ExistingLines { get; set; }

        String ExpConfigDocumentHash { get; set; }
        
        Nullable<Int64> ExpConfigRecId { get; set; }
        
        AxWebIntegratorExtensionBase Extension { get; }

        String HcmWorkerId { get; set; }

        MSAxConfigurableType LineTypeId { get; }

        String OAuthHeader { get; }

        String ServiceAccountOAuthHeader { get; }

        String UsedOAuthHeader { get; }

        Type ParentEntityType { get; set; }

        String PersonId { get; set; }

        /// <summary>
        /// Getter-only but a mutable List, so entries can be added directly as well as through
        /// AddProcessedRecord.
        /// </summary>
        List<ExpAxProcessedRecordResult> ProcessedRecords { get; }

        SaveProcessFlags ProcessFlags { get; set; }

        ISaveContext SaveContext { get; set; }

        MSAxConfigurableType TypeId { get; }

        [Obsolete("Please use IDynamicServiceContext.WhoAmI instead.")]
        String UserId { get; }
        
        AxWhoAmI WhoAmI { get; }

        /// <summary>
        /// success defaults to true and message to null, so a call with only the first three
        /// arguments records a successful result with no message.
        /// </summary>
        void AddProcessedRecord(MSAxEntity entity, String entityKey, ExpAxResultType resultType, Boolean success = true, String message = null);

        CallContext GetCallContext();

        NetworkCredential GetCredentials();

        IAuthCredential GetAuthCredentials();

        WebIntegratorMessageChannels GetExtensionMessageChannel();
        
        AxMappedPropertyRegistry GetMappedPropRegistryForSeries(String seriesId);

        void InitMappedPropertiesForSeries(String seriesId);
    }
}
