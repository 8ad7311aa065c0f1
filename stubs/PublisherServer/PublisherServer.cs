// Stands for Renlerio's Publisher service: the WCF service that a configurator site runs at
// /renlerio.services/publisher/publish.svc (contract IPublish, namespace
// http://services.renlerio.com/2011/07/publisher). This replacement hosts the contract as 001 declares
// it on a loopback BasicHttpBinding endpoint (and an MTOM one, see MtomEncoding.cs); its state (configs, site files, publish archives,
// published publish sets, the operation queue and the log) is kept for real under a root folder.
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Renlerio.MPC.Common.Network.Services;

namespace Renlerio.Stubs.PublisherServer
{
    public sealed class PublisherServer : IDisposable
    {
        public const string ServicePath = "/renlerio.services/publisher/publish.svc";

        private readonly ServiceHost _host;

        public PublisherService Service { get; }

        /// <summary> The service's address, http://127.0.0.1:port/renlerio.services/publisher/publish.svc. </summary>
        public Uri Address { get; }

        /// <summary> The same service for MTOM clients, http://127.0.0.1:port/mtom/renlerio.services/publisher/publish.svc. </summary>
        public Uri MtomAddress { get; }

        private PublisherServer(PublisherService service, Uri address)
        {
            Service = service;
            Address = address;
            MtomAddress = new Uri(address, "/mtom" + ServicePath);
            _host = new ServiceHost(service, address);
            _host.AddServiceEndpoint(typeof(IPublish), CreateBinding(), "");
            _host.AddServiceEndpoint(typeof(IPublish), new CustomBinding(new MtomEncodingBindingElement(),
                new HttpTransportBindingElement { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue }), MtomAddress);
            _host.Open();
        }

        /// <summary> Starts the service on 127.0.0.1 (a free port when <paramref name="port"/> is 0) over <paramref name="rootDirectory"/>. </summary>
        public static PublisherServer Start(string rootDirectory, int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new PublisherServer(new PublisherService(rootDirectory), new Uri($"http://127.0.0.1:{port}{ServicePath}"));
        }

        /// <summary> The binding the service and its clients use: SOAP 1.1 over plain HTTP, large messages allowed. </summary>
        public static BasicHttpBinding CreateBinding()
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                SendTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(5)
            };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            return binding;
        }

        public void Dispose()
        {
            Service.Dispose();
            try { _host.Close(); } catch (CommunicationException) { _host.Abort(); }
        }
    }
}
