/*
 * Plays the browser's cookie store for the web review client's service proxies (part of the
 * Silverlight browser host): an endpoint behavior, named browserCookies in App.config, whose
 * inspector keeps the cookies every reply sets and sends them with each later request to that
 * server. So the sign-in cookie the authentication service sets goes with the review service's
 * calls, and signing out drops it, as the browser did for every proxy of the page.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace WebReviewHost
{
	/// <summary>Shares one cookie store among all proxies it is added to.</summary>
	public class BrowserCookies : IEndpointBehavior, IClientMessageInspector
	{
		private static readonly CookieContainer mCookies = new CookieContainer();

		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
			clientRuntime.MessageInspectors.Add(this);
		}

		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
		}

		public void Validate(ServiceEndpoint endpoint)
		{
		}

		public object BeforeSendRequest(ref Message request, IClientChannel channel)
		{
			Uri address = channel.RemoteAddress.Uri;
			object property;
			HttpRequestMessageProperty http;
			if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out property))
			{
				http = (HttpRequestMessageProperty)property;
			}
			else
			{
				http = new HttpRequestMessageProperty();
				request.Properties.Add(HttpRequestMessageProperty.Name, http);
			}
			lock (mCookies)
			{
				string cookies = mCookies.GetCookieHeader(address);
				if (cookies.Length > 0)
				{
					http.Headers[HttpRequestHeader.Cookie] = cookies;
				}
			}
			return address;
		}

		public void AfterReceiveReply(ref Message reply, object correlationState)
		{
			object property;
			if (reply != null && reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out property))
			{
				string setCookie = ((HttpResponseMessageProperty)property).Headers[HttpResponseHeader.SetCookie];
				if (!string.IsNullOrEmpty(setCookie))
				{
					lock (mCookies)
					{
						mCookies.SetCookies((Uri)correlationState, setCookie);
					}
				}
			}
		}
	}

	/// <summary>The configuration element of BrowserCookies.</summary>
	public class BrowserCookiesElement : BehaviorExtensionElement
	{
		public override Type BehaviorType
		{
			get { return typeof(BrowserCookies); }
		}

		protected override object CreateBehavior()
		{
			return new BrowserCookies();
		}
	}
}
