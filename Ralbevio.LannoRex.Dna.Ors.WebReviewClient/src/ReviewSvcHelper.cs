/*
 * Builds WCF proxies for the review and authentication services on the server that served the
 * application. Each proxy takes the scheme, host and port of the application's source URI, appends
 * the service path, loads the named endpoint configuration and switches its basic HTTP binding to
 * transport security. Each call returns a new proxy that the caller owns.
 */
using System;
using System.ServiceModel;
using System.Windows;

using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    class ReviewSvcHelper
    {
        internal static ReviewSvcClient GetReviewSvcClient()
        {
            // Only the scheme and server are kept, so the application's own path and query are
            // dropped. The review service sits under Services, while the authentication service
            // sits at the root.
            string baseAddress = string.Format("{0}/Services/ReviewSvc.svc", Application.Current.Host.Source.GetComponents(
                                               UriComponents.SchemeAndServer,
                                               UriFormat.Unescaped));

            // The configuration name selects binding settings from the client configuration, and
            // the address given here overrides that configuration's endpoint address.
            ReviewSvcClient svcProxy = new ReviewSvcClient("BasicHttpBinding_IReviewSvc", baseAddress);

            (svcProxy.Endpoint.Binding as BasicHttpBinding).Security.Mode = BasicHttpSecurityMode.Transport;

            return svcProxy;
        }

        internal static AuthenticationServiceClient GetAuthenticationServiceClient()
        {
            string baseAddress = string.Format("{0}/AuthSvc.svc", Application.Current.Host.Source.GetComponents(
                                                              UriComponents.SchemeAndServer,
                                                              UriFormat.Unescaped));

            AuthenticationServiceClient svcProxy = new AuthenticationServiceClient("BasicHttpBinding_AuthenticationService", baseAddress);

            (svcProxy.Endpoint.Binding as BasicHttpBinding).Security.Mode = BasicHttpSecurityMode.Transport;

            return svcProxy;
        }
    }
}
