/*
 * Stand-in for a team site's SOAP 1.1 web services under /_vti_bin/: Lists.asmx (GetListCollection,
 * GetList, GetListItems), Views.asmx (GetViewCollection) and Authentication.asmx (Login, forms
 * logon setting a login cookie). A loopback-only HttpListener server over a SiteData. When the site
 * has a user, the Lists and Views calls need the login cookie or that user's Basic credentials
 * (anything else is answered 401 with a Basic challenge); without a user the site is open and Login
 * answers NotInFormsAuthenticationMode. Calls it can't serve get a SOAP fault.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using LoopbackHttp;
using System.Xml.Linq;

namespace SharepointServer
{
	/// <summary>
	/// A loopback HTTP server answering the Lists, Views and Authentication services of one site.
	/// </summary>
	public class SiteServer : LoopbackHttpServer
	{
		static readonly XNamespace SoapEnvelope = "http://schemas.xmlsoap.org/soap/envelope/";
		/// <summary>
		/// Name of the login cookie Login sets.
		/// </summary>
		public const string CookieName = "FedAuth";

		readonly SiteData mSite;
		readonly HashSet<string> mTokens = new HashSet<string>();

		/// <summary>
		/// Serves the lists of the given data file.
		/// </summary>
		public SiteServer(string dataFile)
		{
			mSite = new SiteData(dataFile);
		}

		/// <summary>
		/// Gets the data file shipped beside the server, SharepointLists.xml.
		/// </summary>
		public static string DefaultDataFile
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(SiteServer).Assembly.Location), "SharepointLists.xml"); }
		}

		/// <summary>
		/// Gets the site's lists and logon user, which may be changed before Start.
		/// </summary>
		public SiteData Site
		{
			get { return mSite; }
		}

		/// <summary>
		/// Gets the site address a user types (the services are under _vti_bin/ below it), or null
		/// while stopped.
		/// </summary>
		public string Url
		{
			get { return BaseUrl; }
		}

		protected override void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			string service = path.EndsWith("/_vti_bin/Lists.asmx", StringComparison.OrdinalIgnoreCase) ? "Lists"
				: path.EndsWith("/_vti_bin/Views.asmx", StringComparison.OrdinalIgnoreCase) ? "Views"
				: path.EndsWith("/_vti_bin/Authentication.asmx", StringComparison.OrdinalIgnoreCase) ? "Authentication"
				: null;
			if (request.HttpMethod != "POST" || service == null)
			{
				reply(context.Response, 404, "text/plain; charset=utf-8", "Not found");
				return;
			}

			XElement call = null;
			try
			{
				string body;
				using (StreamReader sr = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					body = sr.ReadToEnd();
				}
				XElement soapBody = XDocument.Parse(body).Root.Element(SoapEnvelope + "Body");
				call = soapBody == null ? null : soapBody.Elements().FirstOrDefault();
			}
			catch (XmlException)
			{
			}
			string action = (request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
			if (call == null || call.Name.Namespace != SiteData.Soap || action != SiteData.Soap.NamespaceName + call.Name.LocalName)
			{
				reply(context.Response, 500, "text/xml; charset=utf-8", fault("soap:Client", "The request is not a call of this service."));
				return;
			}

			string operation = call.Name.LocalName;
			Console.WriteLine("{0}.{1}", service, operation);
			if (service != "Authentication" && !isAuthorized(request))
			{
				context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"127.0.0.1\"");
				reply(context.Response, 401, "text/plain; charset=utf-8", "Unauthorized");
				return;
			}

			object result;
			try
			{
				result = invoke(service, operation, call, context.Response);
			}
			catch (ArgumentException e)
			{
				reply(context.Response, 500, "text/xml; charset=utf-8", fault("soap:Server", e.Message));
				return;
			}
			if (result == null)
			{
				reply(context.Response, 500, "text/xml; charset=utf-8", fault("soap:Client", service + ".asmx has no operation " + operation + "."));
				return;
			}

			XElement envelope = new XElement(SoapEnvelope + "Envelope",
				new XAttribute(XNamespace.Xmlns + "soap", SoapEnvelope.NamespaceName),
				new XElement(SoapEnvelope + "Body",
					new XElement(SiteData.Soap + (operation + "Response"), new XElement(SiteData.Soap + (operation + "Result"), result))));
			reply(context.Response, 200, "text/xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting));
		}

		/// <summary>
		/// Runs one operation and returns the content of its Result element, or null when the
		/// service has no such operation.
		/// </summary>
		object invoke(string service, string operation, XElement call, HttpListenerResponse response)
		{
			switch (service + "." + operation)
			{
				case "Lists.GetListCollection":
					return mSite.GetListCollection();
				case "Lists.GetList":
					return mSite.GetList(parameter(call, "listName"));
				case "Views.GetViewCollection":
					return mSite.GetViewCollection(parameter(call, "listName"));
				case "Lists.GetListItems":
					XElement viewFields = call.Element(SiteData.Soap + "viewFields");
					List<string> fieldNames = viewFields == null ? null
						: viewFields.Descendants().Where(e => e.Name.LocalName == "FieldRef").Select(e => (string)e.Attribute("Name")).ToList();
					int rowLimit;
					XElement options = call.Element(SiteData.Soap + "queryOptions");
					bool dateInUtc = options != null && options.Descendants().Any(e => e.Name.LocalName == "DateInUtc" && string.Equals(e.Value.Trim(), "TRUE", StringComparison.OrdinalIgnoreCase));
					return mSite.GetListItems(parameter(call, "listName"), parameter(call, "viewName"), fieldNames,
						int.TryParse(parameter(call, "rowLimit"), out rowLimit) && rowLimit > 0 ? rowLimit : (int?)null, dateInUtc);
				case "Authentication.Login":
					return login(parameter(call, "username"), parameter(call, "password"), response);
				default:
					return null;
			}
		}

		/// <summary>
		/// Forms logon: with the site's user name and password, sets a fresh login cookie and
		/// reports its name; else reports why not.
		/// </summary>
		XElement[] login(string userName, string password, HttpListenerResponse response)
		{
			string error;
			string cookieName = null;
			if (string.IsNullOrEmpty(mSite.UserName))
			{
				error = "NotInFormsAuthenticationMode";
			}
			else if (userName != mSite.UserName || password != mSite.Password)
			{
				error = "PasswordNotMatch";
			}
			else
			{
				error = "NoError";
				cookieName = CookieName;
				string token = Guid.NewGuid().ToString("N");
				lock (mTokens)
				{
					mTokens.Add(token);
				}
				response.AddHeader("Set-Cookie", CookieName + "=" + token + "; path=/; HttpOnly");
			}
			return new[] {
				new XElement(SiteData.Soap + "CookieName", cookieName),
				new XElement(SiteData.Soap + "ErrorCode", error),
				new XElement(SiteData.Soap + "TimeoutSeconds", 1800) };
		}

		/// <summary>
		/// True when the site has no user, or the request carries a login cookie Login gave out,
		/// or Basic credentials of the site's user.
		/// </summary>
		bool isAuthorized(HttpListenerRequest request)
		{
			if (string.IsNullOrEmpty(mSite.UserName))
			{
				return true;
			}
			Cookie cookie = request.Cookies[CookieName];
			if (cookie != null)
			{
				lock (mTokens)
				{
					if (mTokens.Contains(cookie.Value))
					{
						return true;
					}
				}
			}
			string authorization = request.Headers["Authorization"];
			if (authorization != null && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new[] { ':' }, 2);
				// A domain given with the user name (DOMAIN\user) is not checked.
				string user = pair[0].Substring(pair[0].IndexOf('\\') + 1);
				return pair.Length == 2 && user == mSite.UserName && pair[1] == mSite.Password;
			}
			return false;
		}

		static string parameter(XElement call, string name)
		{
			XElement element = call.Element(SiteData.Soap + name);
			return element == null ? null : element.Value;
		}

		static string fault(string code, string message)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<soap:Envelope xmlns:soap=\"" + SoapEnvelope.NamespaceName + "\">" +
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
