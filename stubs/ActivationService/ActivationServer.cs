/*
 * Stand-in for the product activation web service (an ASP.NET SOAP 1.1 service, ProductActivation.asmx)
 * that ProductActivator.NetworkActivate calls. It listens on the loopback address only and answers
 * every Activate request (SOAP action http://talvinor.com/ProductActivation/Activate) with a
 * well-formed reply whose result element has status="invalidLicense": it never activates anything.
 * Requests it can't read as an Activate call get a SOAP fault.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using LoopbackHttp;

namespace ActivationService
{
	/// <summary>
	/// A loopback HTTP server answering the activation service's Activate operation, always refusing.
	/// </summary>
	public class ActivationServer : LoopbackHttpServer
	{
		/// <summary>
		/// XML namespace of the activation service.
		/// </summary>
		public const string ServiceNamespace = "http://talvinor.com/ProductActivation/";
		const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
		/// <summary>
		/// Path of the service on this server, as in the service's own address.
		/// </summary>
		public const string ServicePath = "/ProductActivation/ProductActivation.asmx";


		/// <summary>
		/// Gets the address clients use (ProductActivator.Url), or null while stopped.
		/// </summary>
		public string Url
		{
			get { return IsRunning ? string.Format("http://127.0.0.1:{0}{1}", Port, ServicePath) : null; }
		}

		/// <summary>
		/// Gets the number of Activate requests answered since the server started.
		/// </summary>
		public int RequestCount { get; private set; }

		protected override void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			if (request.HttpMethod != "POST" || !string.Equals(request.Url.AbsolutePath, ServicePath, StringComparison.OrdinalIgnoreCase))
			{
				reply(context.Response, 404, "text/plain; charset=utf-8", "Not found");
				return;
			}

			string action = (request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
			XmlElement call = null;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				using (StreamReader sr = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					doc.LoadXml(sr.ReadToEnd());
				}
				XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
				ns.AddNamespace("soap", SoapNamespace);
				ns.AddNamespace("pa", ServiceNamespace);
				call = doc.SelectSingleNode("/soap:Envelope/soap:Body/pa:Activate", ns) as XmlElement;
			}
			catch (XmlException)
			{
			}

			if (call == null || action != ServiceNamespace + "Activate")
			{
				reply(context.Response, 500, "text/xml; charset=utf-8", fault("soap:Client", "The request is not an Activate call."));
				return;
			}

			string licenseKey = childText(call, "licenseKey");
			string pcIdentifier = childText(call, "pcIdentifier");
			string version = childText(call, "version");
			RequestCount++;
			Console.WriteLine("Activate: key '{0}', computer '{1}', version '{2}' -> invalidLicense", licenseKey, pcIdentifier, version);

			reply(context.Response, 200, "text/xml; charset=utf-8", refusal());
		}

		static string childText(XmlElement parent, string name)
		{
			XmlNode node = parent[name, ServiceNamespace];
			return node == null ? string.Empty : node.InnerText;
		}

		/// <summary>
		/// The reply to Activate: the result element carries status="invalidLicense".
		/// </summary>
		static string refusal()
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<soap:Envelope xmlns:soap=\"" + SoapNamespace + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
				"<soap:Body>" +
				"<ActivateResponse xmlns=\"" + ServiceNamespace + "\">" +
				"<ActivateResult><Activation xmlns=\"\" status=\"invalidLicense\" /></ActivateResult>" +
				"</ActivateResponse>" +
				"</soap:Body>" +
				"</soap:Envelope>";
		}

		static string fault(string code, string message)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<soap:Envelope xmlns:soap=\"" + SoapNamespace + "\">" +
				"<soap:Body><soap:Fault><faultcode>" + code + "</faultcode><faultstring>" +
				System.Security.SecurityElement.Escape(message) + "</faultstring></soap:Fault></soap:Body>" +
				"</soap:Envelope>";
		}

		static void reply(HttpListenerResponse response, int status, string contentType, string body)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.OutputStream.Close();
		}
	}
}
