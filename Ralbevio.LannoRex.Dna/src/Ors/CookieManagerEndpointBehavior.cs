/*
 * Attaches the single shared cookie inspector to a client endpoint. Every proxy configured with
 * this behavior therefore sends and receives cookies through one process-wide cookie list. The
 * binding, dispatch and validation hooks do nothing.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Ralbevio.LannoRex.Dna.Ors {
    class CookieManagerEndpointBehavior : IEndpointBehavior {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) {
            // do nothing
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) {
            // add the cookie inspector
            clientRuntime.MessageInspectors.Add(CookieManagerMessageInspector.Instance);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) {
            // do nothing
        }

        public void Validate(ServiceEndpoint endpoint) {
            // do nothing
        }
    }
}
