/*
 * Builds WCF clients for five RenlerioServices service contracts of an Ax2012 instance, and adds
 * helpers that set an action on dynamic entities and rebuild a line's note collection. Each client
 * family has three overloads that all end in the string overload. That overload pairs a new
 * binding from GetAxProxyBinding with an endpoint from getEndpoint, then copies domain, user name
 * and password onto the client's Windows credential. The user name does two jobs: it becomes the
 * credential user and it drives the endpoint's SPN identity. UpdateNotes reads and writes note
 * objects by property name, and it builds the final collection through Activator from
 * caller-supplied types.
 */
using Renlerio.Common.Diagnostics;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Ax2012RenlerioServices;
using Renlerio.MSAx.Core.Sdk.Ax2012;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Xml;

namespace Renlerio.MSAx.Core.Sdk.Ax2012
{
    /// <summary>
    /// Builds WCF clients for the RenlerioServices endpoints of an Ax2012 instance, each over a
    /// Windows-authenticated, encrypted and signed net.tcp binding.
    /// </summary>
    public static class Ax2012ProxyGenerator
    {
        /// <summary>
        /// A new binding is built on every call, so one client's changes cannot leak into
        /// another's. Buffers, received message size and reader quotas are raised to their
        /// maximums, so large payloads are not rejected by the smaller default limits.
        /// </summary>
        public static NetTcpBinding GetAxProxyBinding()
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
            binding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            // TimeSpan(0, 15, 0) is hours, minutes, seconds, so each of the four timeouts here is
            // 15 minutes.
            binding.OpenTimeout = new TimeSpan(0, 15, 0);
            binding.ReceiveTimeout = new TimeSpan(0, 15, 0);
            binding.SendTimeout = new TimeSpan(0, 15, 0);
            binding.CloseTimeout = new TimeSpan(0, 15, 0);
            return binding;
        }

        /// <summary>
        /// An SPN identity is attached only when both the user name and WebServiceServer are
        /// non-empty; for example, user "svc" and server "axhost" give "svc@axhost". Otherwise the
        /// identity is null, so the parameterless overloads, which pass an empty user name, never
        /// get an explicit identity.
        /// </summary>
        static EndpointAddress getEndpoint(AxIdentifier axIdentifier, string username)
        {
            SpnEndpointIdentity endpointIdentity = null;
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(axIdentifier.WebServiceServer))
            {
                endpointIdentity = new SpnEndpointIdentity(username + "@" + axIdentifier.WebServiceServer);
            }

            // The service URL is built for "RenlerioServices", which matches the ServiceName used
            // by the dynamic proxy.
            return new System.ServiceModel.EndpointAddress(new Uri(axIdentifier.GetNetTcpServiceUrl("RenlerioServices")), endpointIdentity);
        }

        /// <summary>
        /// Passes empty strings for domain, user name and password, so the client carries empty
        /// Windows credential fields and no SPN identity.
        /// </summary>
        public static Exp_ConfigurationServiceClient GenerateConfigurationProxy(AxIdentifier axIdentifier)
        {
            return GenerateConfigurationProxy(axIdentifier, String.Empty, String.Empty, String.Empty);
        }
        /// <summary>
        /// networkCredential is dereferenced directly, so a null credential throws
        /// NullReferenceException before any client is built.
        /// </summary>
        public static Exp_ConfigurationServiceClient GenerateConfigurationProxy(AxIdentifier axIdentifier, NetworkCredential networkCredential)
        {
            return GenerateConfigurationProxy(axIdentifier, networkCredential.Domain, networkCredential.UserName, networkCredential.Password);
        }
        /// <summary>
        /// The returned client has not been opened, and the caller is responsible for closing or
        /// disposing it.
        /// </summary>
        public static Exp_ConfigurationServiceClient GenerateConfigurationProxy(AxIdentifier axIdentifier, string domain, string username, string password)
        {
            var client = new Exp_ConfigurationServiceClient(GetAxProxyBinding(), getEndpoint(axIdentifier, username));
            client.ClientCredentials.Windows.ClientCredential.Domain = domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = username;
            client.ClientCredentials.Windows.ClientCredential.Password = password;
            return client;
        }

        /// <summary>
        /// Same three-overload pattern as GenerateConfigurationProxy, applied to the config header
        /// service client.
        /// </summary>
        public static Exp_ConfigHeaderServiceClient GenerateConfigHeaderProxy(AxIdentifier axIdentifier)
        {
            return GenerateConfigHeaderProxy(axIdentifier, String.Empty, String.Empty, String.Empty);
        }
        public static Exp_ConfigHeaderServiceClient GenerateConfigHeaderProxy(AxIdentifier axIdentifier, NetworkCredential networkCredential)
        {
            return GenerateConfigHeaderProxy(axIdentifier, networkCredential.Domain, networkCredential.UserName, networkCredential.Password);
        }
        public static Exp_ConfigHeaderServiceClient GenerateConfigHeaderProxy(AxIdentifier axIdentifier, string domain, string username, string password)
        {
            var client = new Exp_ConfigHeaderServiceClient(GetAxProxyBinding(), getEndpoint(axIdentifier, username));
            client.ClientCredentials.Windows.ClientCredential.Domain = domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = username;
            client.ClientCredentials.Windows.ClientCredential.Password = password;
            return client;
        }

        /// <summary>
        /// Same three-overload pattern as GenerateConfigurationProxy, applied to the bills of
        /// materials service client.
        /// </summary>
        public static Exp_BomBillsofMaterialsServiceClient GenerateBomProxy(AxIdentifier axIdentifier)
        {
            return GenerateBomProxy(axIdentifier, String.Empty, String.Empty, String.Empty);
        }
        public static Exp_BomBillsofMaterialsServiceClient GenerateBomProxy(AxIdentifier axIdentifier, NetworkCredential networkCredential)
        {
            return GenerateBomProxy(axIdentifier, networkCredential.Domain, networkCredential.UserName, networkCredential.Password);
        }
        public static Exp_BomBillsofMaterialsServiceClient GenerateBomProxy(AxIdentifier axIdentifier, string domain, string username, string password)
        {
            var client = new Exp_BomBillsofMaterialsServiceClient(GetAxProxyBinding(), getEndpoint(axIdentifier, username));
            client.ClientCredentials.Windows.ClientCredential.Domain = domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = username;
            client.ClientCredentials.Windows.ClientCredential.Password = password;
            return client;
        }

        /// <summary>
        /// Same three-overload pattern as GenerateConfigurationProxy, applied to the item
        /// validation service client.
        /// </summary>
        public static Exp_ItemValidationServiceClient GenerateItemValidationProxy(AxIdentifier axIdentifier)
        {
            return GenerateItemValidationProxy(axIdentifier, String.Empty, String.Empty, String.Empty);
        }
        public static Exp_ItemValidationServiceClient GenerateItemValidationProxy(AxIdentifier axIdentifier, NetworkCredential networkCredential)
        {
            return GenerateItemValidationProxy(axIdentifier, networkCredential.Domain, networkCredential.UserName, networkCredential.Password);
        }
        public static Exp_ItemValidationServiceClient GenerateItemValidationProxy(AxIdentifier axIdentifier, string domain, string username, string password)
        {
            var client = new Exp_ItemValidationServiceClient(GetAxProxyBinding(), getEndpoint(axIdentifier, username));
            client.ClientCredentials.Windows.ClientCredential.Domain = domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = username;
            client.ClientCredentials.Windows.ClientCredential.Password = password;
            return client;
        }

        /// <summary>
        /// Same three-overload pattern as GenerateConfigurationProxy, applied to the BOM config
        /// service client.
        /// </summary>
        public static Exp_BomConfigServiceClient GenerateBomConfigProxy(AxIdentifier axIdentifier)
        {
            return GenerateBomConfigProxy(axIdentifier, String.Empty, String.Empty, String.Empty);
        }
        public static Exp_BomConfigServiceClient GenerateBomConfigProxy(AxIdentifier axIdentifier, NetworkCredential networkCredential)
        {
            return GenerateBomConfigProxy(axIdentifier, networkCredential.Domain, networkCredential.UserName, networkCredential.Password);
        }
        public static Exp_BomConfigServiceClient GenerateBomConfigProxy(AxIdentifier axIdentifier, string domain, string username, string password)
        {
            var client = new Exp_BomConfigServiceClient(GetAxProxyBinding(), getEndpoint(axIdentifier, username));
            client.ClientCredentials.Windows.ClientCredential.Domain = domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = username;
            client.ClientCredentials.Windows.ClientCredential.Password = password;
            return client;
        }
    }

    public static class Ax2012Extensions
    {
        /// <summary>
        /// A null or empty sequence returns at once. Entities that lack an "action" property are
        /// skipped rather than given a new one.
        /// </summary>
        public static void SetAction(this IEnumerable<DynamicEntity> entities, string value)
        {
            if (entities == null || !entities.Any())
                return;

            foreach (var entity in entities)
            {
                if (entity.Properties.Contains("action"))
                    entity.SetValue("action", value, true);
            }
        }
        /// <summary>
        /// The existing notes are carried over first, then the parsed new notes are added, and the
        /// combined list replaces newLine's note collection. Example: existing notes with line ids
        /// 7 and 9, axConfigId 7, and text that parses to two notes give four entries: the id-7
        /// note marked delete, the id-9 note marked update, and two create notes stamped with id 7.
        /// </summary>
        public static void UpdateNotes(this DynamicEntity newLine, DynamicEntity existingLine, Type noteCollectionType, Type noteType, string notesPropertyName, string noteText, int axConfigId)
        {
            List<object> newNotes = new List<object>();
            // The value is null when existingLine is null, when it lacks the property, or when the
            // property value is not an IEnumerable<object>; in each of these cases only the new
            // notes are kept.
            var existingNoteEntities = existingLine != null && existingLine.Properties.Contains(notesPropertyName) ? existingLine.Properties[notesPropertyName] as IEnumerable<object> : null;
            
            //Set all the existing notes for modification, flag for original line to delete
            if (existingNoteEntities != null)
            {
                foreach (var note in existingNoteEntities)
                {
                    // Each action value is paired with its *Specified flag set to true, so the
                    // optional field is flagged as present when serialized.
                    note.SetPropertyValue("action", "update");
                    note.SetPropertyValue("actionSpecified", true);

                    // The line id is compared only when it is flagged as specified; a note without
                    // a specified id stays marked "update".
                    if (note.GetPropertyValue<bool>("ExpConfigLineIdSpecified"))
                    {
                        int existingLineId = note.GetPropertyValue<int>("ExpConfigLineId");
                        if (existingLineId == axConfigId) //This note was already defined with the original line, remove it
                        {
                            note.SetPropertyValue("action", "delete");
                        }
                    }
                    newNotes.Add(note);
                }
            }
			
            //Add the new notes for creation
            var prodNotes = ExpDocuRef.Parse(noteText, AxSettings.NoteDelimiter);
            // Each entry parsed from noteText with AxSettings.NoteDelimiter becomes exactly one
            // create note.
            foreach (var prodNote in prodNotes)
            {
                // Activator.CreateInstance(Type) needs a public parameterless constructor on
                // noteType; without one it throws MissingMethodException.
                object axNote = Activator.CreateInstance(noteType);
                axNote.SetPropertyValue("Name", prodNote.Name);
                axNote.SetPropertyValue("Notes", prodNote.Note);
                axNote.SetPropertyValue("ExpConfigLineId", axConfigId);
                axNote.SetPropertyValue("ExpConfigLineIdSpecified", true);
                axNote.SetPropertyValue("Restriction", "External");
                axNote.SetPropertyValue("RestrictionSpecified", true);
                axNote.SetPropertyValue("TypeId", prodNote.TypeId);
                axNote.SetPropertyValue("action", "create");
                axNote.SetPropertyValue("actionSpecified", true);

                newNotes.Add(axNote);
            }

            // noteCollectionType must have a constructor that takes one int, and the result must
            // be assignable to IList<object>. It is filled by index, so it must already hold Count
            // slots, as an array of that length does; an array of the note type works through
            // array covariance.
            var noteCollection = Activator.CreateInstance(noteCollectionType, newNotes.Count) as IList<object>;
            //fill the note collection
            for (int i = 0; i < newNotes.Count; i++)
            {
                var newNote = newNotes[i];
                noteCollection[i] = newNote;
            }

            //set the line note collection
            newLine.Properties[notesPropertyName] = noteCollection;
        }

        /// <summary>
        /// Returns null for a null object instead of throwing NullReferenceException.
        /// </summary>
        public static String SafeToString(this object obj)
        {
            return obj != null ? obj.ToString() : null;
        }
    }
}
