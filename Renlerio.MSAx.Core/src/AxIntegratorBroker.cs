/*
 * Wraps an IWebIntegrator4 and exposes it both as given and cast to IMSAxIntegrator. Configuration
 * saves are forwarded to the cast form, so they need an integrator that implements that interface.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Broker;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;

namespace Renlerio.MSAx.Core
{
    public class AxIntegratorBroker : IAxIntegratorBroker
    {
        private readonly IWebIntegrator4 _integrator;

        public AxIntegratorBroker(IWebIntegrator4 integrator)
        {
            _integrator = integrator;
        }

        public IWebIntegrator4 Integrator { get { return _integrator; } }

        /// <summary>
        /// The as cast returns null rather than throwing when the wrapped integrator does not
        /// implement IMSAxIntegrator.
        /// </summary>
        public IMSAxIntegrator AxIntegrator { get { return _integrator as IMSAxIntegrator; } }

        /// <summary>
        /// Forwards the flags unchanged and returns the integrator's per-record results as they
        /// come back.
        /// </summary>
        public IEnumerable<ExpAxProcessedRecordResult> SaveAxConfiguration(SaveProcessFlags processFlags)
        {
            return AxIntegrator.SaveAxConfiguration(processFlags);
        }
    }
}
