/*
 * Retrieves NetSuite customization definitions over the SOAP proxy: custom record types, custom
 * lists, transaction body and column fields, item option, item and entity custom fields, plus a
 * single custom list by internal id. The constructor builds a Passport from the identifier's
 * account and service credentials and attaches it to one client, which every later call uses. Each
 * bag property calls a private getter, which asks the service for the customization ids of one
 * type, reads those refs in one list call chosen by the identifier's Version, and casts each
 * record to the expected type. Failed statuses become an ApplicationException carrying the joined
 * error messages, while a fault whose message exactly matches the no-data text yields an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace Renlerio.NetSuite.Core.Sdk.Svc
{
    /// <summary>
    /// Provides connectivity to NetSuite's SOAP API web-service.
    /// </summary>
    internal class ServiceData
    {
        /// <summary>
        /// Created once in the constructor and shared by every read, so all requests carry the same
        /// passport.
        /// </summary>
        private NetSuiteService _client;

        /// <summary>
        /// NetSuite login credentials.
        /// </summary>
        private Passport _passport;

        /// <summary>
        /// Reusable NetSuite user credential object useful for performing
        /// additional NetSuite logins.
        /// </summary>
        private INetSuiteIdentifier _identifier;

        /// <summary>Creates a new service connection instance.</summary>
        /// <param name="identifier">Account identifier.</param>
        public ServiceData(INetSuiteIdentifier identifier)
        {
            // Kept because every read later switches on its Version to choose between getListOld
            // and getList.
            _identifier = identifier;
            var sc =
                identifier.ServiceCredentials;

            // Account, user name and password are copied from the identifier, so a null identifier
            // or null ServiceCredentials makes the constructor throw NullReferenceException.
            _passport = new Passport
            {
                account = identifier.Account,
                email = sc.UserName,
                password = sc.Password
            };

            _client = NetSuiteService.Create(_identifier);
            // Assigned straight after creation so that every request made through this client
            // carries these credentials.
            _client.passport = _passport;
        }

        #region Public interface

        /// <summary>
        /// Gets a flat data structure for all custom record types.
        /// </summary>
        public IEnumerable<CustomRecordType> CustomRecordTypeBag
        {
            // Nothing is cached: each read of a bag property makes fresh service calls and returns
            // a new list.
            get { return getCustomRecordTypes(); }
        }

        /// <summary>
        /// Goes through getCustomizations, so both SOAP and WCF no-data faults come back as an
        /// empty sequence.
        /// </summary>
        public IEnumerable<CustomList> CustomListBag
        {
            get { return getCustomListTypes(); }
        }

        public IEnumerable<TransactionBodyCustomField> CustomTransBodyFieldsBag
        {
            get { return getCustomTransBodyFieldsBag(); }
        }

        public IEnumerable<TransactionColumnCustomField> CustomTransColumnFieldsBag
        {
            get { return getCustomTransColumnFieldsBag(); }
        }

        /// <summary>
        /// Gets a flat data structure for all item option fields.
        /// </summary>
        public IEnumerable<ItemOptionCustomField> CustomItemOptionFieldsBag
        {
            get { return getCustomItemOptionFields(); }
        }

        /// <summary>
        /// Gets a flat data structure for all item fields.
        /// </summary>
        public IEnumerable<ItemCustomField> CustomItemFieldsBag
        {
            get { return getCustomItemFields(); }
        }

        /// <summary>
        /// Gets a flat data structure for all entity fields.
        /// </summary>
        public IEnumerable<EntityCustomField> CustomEntityFieldsBag
        {
            get { return getCustomEntityFields(); }
        }

        #endregion Public interface

        #region Private interface

        /// <summary>
        /// Gets record customizations from NetSuite.
        /// </summary>
        /// <param name="getCustomizationType">The customizations type to retrieve.</param>
        private IEnumerable<ReadResponse> getRecordCustomizations(GetCustomizationType getCustomizationType)
        {
            // The Specified flag must be true, because the XML serializer leaves out an enum value
            // whose Specified companion is false.
            var customizationType = new CustomizationType() { getCustomizationType = getCustomizationType, getCustomizationTypeSpecified = true };
            // First round trip: this returns only references to the customizations, not their
            // definitions.
            var customizationIds = _client.getCustomizationId(customizationType, false);

            // A failed id lookup throws before any read is attempted.
            if (!customizationIds.status.isSuccess)
            {
                throw new ApplicationException(customizationIds.status.GetErrorMessages());
            }

            // The refs are copied to a list and then back to an array, so getList receives them in
            // the order the service returned them.
            var customRefs = customizationIds.customizationRefList.ToList();

            // Only the read step sits inside the try, so a fault raised by getCustomizationId
            // above propagates unchanged.
            try
            {
                ReadResponse[] readResponse = null;
                // Versions v2015_2 through v2017_1 call getListOld, which returns the ReadResponse
                // array directly, while any other version calls getList and unwraps its
                // readResponse member.
                switch (_identifier.Version)
                {
                    case NsVersion.v2015_2:
                    case NsVersion.v2016_1:
                    case NsVersion.v2016_2:
                    case NsVersion.v2017_1:
                        readResponse = _client.getListOld(customRefs.ToArray());
                        break;
                    default:
                        readResponse = _client.getList(customRefs.ToArray()).readResponse;
                        break;
                }

                // A single failed read fails the whole call and discards the successful ones. For
                // example, three responses where the second and third fail give one exception
                // whose message is their two error texts joined with no separator.
                if (readResponse.Any(x => !x.status.isSuccess))
                {
                    var errorString = string.Empty;
                    foreach (var response in readResponse)
                    {
                        if (!response.status.isSuccess)
                        {
                            errorString += response.status.GetErrorMessages();
                        }
                    }

                    throw new ApplicationException(errorString);
                }

                return readResponse;
            }
            catch (FaultException fec)
            {
                // Only an exact match of this message counts as empty, and any other
                // FaultException is rethrown with its stack kept by the bare throw.
                if (fec.Message == "com.netledger.common.exceptions.NLUserError: No data was found")
                    return new ReadResponse[0];
                else
                    throw;
            }
        }

        /// <summary>
        /// Gets record customizations from NetSuite.
        /// </summary>
        /// <param name="getCustomizationType">The target record type.</param>
        private IEnumerable<ReadResponse> getCustomizations(GetCustomizationType getCustomizationType)
        {
            // Same two-step flow as getRecordCustomizations, but the ref array is passed straight
            // through and SoapException is caught as well.
            var customizationType = new CustomizationType() { getCustomizationType = getCustomizationType, getCustomizationTypeSpecified = true };
            var customizationIds = _client.getCustomizationId(customizationType, false);

            if (!customizationIds.status.isSuccess)
            {
                throw new ApplicationException(customizationIds.status.GetErrorMessages());
            }

            try
            {
                ReadResponse[] readResponse = null;
                // Same version split as above: the older versions use getListOld and the rest
                // unwrap getList's readResponse.
                switch (_identifier.Version)
                {
                    case NsVersion.v2015_2:
                    case NsVersion.v2016_1:
                    case NsVersion.v2016_2:
                    case NsVersion.v2017_1:
                        readResponse = _client.getListOld(customizationIds.customizationRefList);
                        break;
                    default:
                        readResponse = _client.getList(customizationIds.customizationRefList).readResponse;
                        break;
                }

                if (readResponse.Any(x => !x.status.isSuccess))
                {
                    var errorString = string.Empty;
                    foreach (var response in readResponse)
                    {
                        if (!response.status.isSuccess)
                        {
                            errorString += response.status.GetErrorMessages();
                        }
                    }

                    throw new ApplicationException(errorString);
                }

                return readResponse;
            }
            catch (System.Web.Services.Protocols.SoapException sec)
            {
                // A SoapException with the exact no-data message also maps to an empty array, so
                // callers see the same result from either transport fault.
                if (sec.Message == "com.netledger.common.exceptions.NLUserError: No data was found")
                    return new ReadResponse[0];
                else
                    throw;
            }
            catch (FaultException fec)
            {
                if (fec.Message == "com.netledger.common.exceptions.NLUserError: No data was found")
                    return new ReadResponse[0];
                else
                    throw;
            }
        }

        /// <summary>
        /// Retrives a list from the NetSuite web service by a NetSuite record
        /// reference.
        /// </summary>
        /// <param name="listId">NetSuite list reference Id.</param>
        public CustomList GetList(string listId)
        {
            // Builds one reference typed as customList. typeSpecified is set so the type is
            // actually serialized with the internal id.
            var refx = new CustomizationRef();
            refx.type = RecordType.customList;
            refx.typeSpecified = true;
            refx.internalId = listId;

            ReadResponse[] readResponse = null;
            // No ids lookup is needed here because the caller already supplies the internal id.
            switch (_identifier.Version)
            {
                case NsVersion.v2015_2:
                case NsVersion.v2016_1:
                case NsVersion.v2016_2:
                case NsVersion.v2017_1:
                    readResponse = _client.getListOld(new[] { refx });
                    break;
                default:
                    readResponse = _client.getList(new[] { refx }).readResponse;
                    break;
            }

            // Any failed status throws with the collected messages, exactly as in the bulk
            // readers.
            if (readResponse.Any(x => !x.status.isSuccess))
            {
                var errorString = string.Empty;
                foreach (var response in readResponse)
                {
                    if (!response.status.isSuccess)
                    {
                        errorString += response.status.GetErrorMessages();
                    }
                }

                throw new ApplicationException(errorString);
            }

            // Only the first response is used, and as yields null when the record is not a
            // CustomList.
            return readResponse[0].record as CustomList;
        }

        /// <summary>
        /// Gets a flat data structure for all custom record types.
        /// </summary>
        private IList<CustomRecordType> getCustomRecordTypes()
        {
            // Uses getRecordCustomizations, so unlike the other getters a SoapException is not
            // turned into an empty result here.
            var readResponses = getRecordCustomizations(GetCustomizationType.customRecordType);
            var recordTypes = new List<CustomRecordType>();

            foreach (var rr in readResponses)
            {
                // The as cast adds null for a record of another type, so the list always has one
                // entry per response, possibly null.
                recordTypes.Add(rr.record as CustomRecordType);
            }

            return recordTypes;
        }

        private IEnumerable<CustomList> getCustomListTypes()
        {
            // An empty response array gives an empty list, not null.
            var readResponses = getCustomizations(GetCustomizationType.customList);
            var customFieldBag = new List<CustomList>();

            foreach (var rr in readResponses)
            {
                customFieldBag.Add(rr.record as CustomList);
            }

            return customFieldBag;
        }

        private IEnumerable<TransactionBodyCustomField> getCustomTransBodyFieldsBag()
        {
            // Body fields are read with the same flow, and each record is cast with as.
            var readResponses = getCustomizations(GetCustomizationType.transactionBodyCustomField);
            var customFieldBag = new List<TransactionBodyCustomField>();

            foreach (var rr in readResponses)
            {
                customFieldBag.Add(rr.record as TransactionBodyCustomField);
            }

            return customFieldBag;
        }

        private IEnumerable<TransactionColumnCustomField> getCustomTransColumnFieldsBag()
        {
            // Column fields are read the same way, and each record is cast with as.
            var readResponses = getCustomizations(GetCustomizationType.transactionColumnCustomField);
            var customFieldBag = new List<TransactionColumnCustomField>();

            foreach (var rr in readResponses)
            {
                customFieldBag.Add(rr.record as TransactionColumnCustomField);
            }

            return customFieldBag;
        }

        private IEnumerable<ItemOptionCustomField> getCustomItemOptionFields()
        {
            // Item option fields are read the same way, and each record is cast with as.
            var readResponses = getCustomizations(GetCustomizationType.itemOptionCustomField);
            var customFieldBag = new List<ItemOptionCustomField>();

            foreach (var rr in readResponses)
            {
                customFieldBag.Add(rr.record as ItemOptionCustomField);
            }

            return customFieldBag;
        }

        private IEnumerable<ItemCustomField> getCustomItemFields()
        {
            // Item fields are read the same way, and each record is cast with as.
            var readResponses = getCustomizations(GetCustomizationType.itemCustomField);
            var customFieldBag = new List<ItemCustomField>();

            foreach (var rr in readResponses)
            {
                customFieldBag.Add(rr.record as ItemCustomField);
            }

            return customFieldBag;
        }

        private IEnumerable<EntityCustomField> getCustomEntityFields()
        {
            // Entity fields are read the same way, and each record is cast with as.
            var readResponses = getCustomizations(GetCustomizationType.entityCustomField);
            var customFieldBag = new List<EntityCustomField>();

            foreach (var rr in readResponses)
            {
                customFieldBag.Add(rr.record as EntityCustomField);
            }

            // A fresh List is returned on every call, so callers may modify it without affecting
            // later reads.
            return customFieldBag;
        }

        #endregion Private interface
    }
}
