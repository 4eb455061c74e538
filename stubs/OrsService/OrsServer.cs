/*
 * Stand-in for the online review web service (its HTTPS front end): the five SOAP 1.1 endpoints the
 * program's WCF clients (BasicHttpBinding, transport security) call under the OrsUrl base address,
 * /AuthSvc.svc, /AccountSvc.svc, /Services/AuthorSvc.svc, /Services/PublishReviewSvc.svc (MTOM,
 * streamed) and /Services/ReviewSvc.svc. It listens on 127.0.0.1 only and speaks HTTPS itself with
 * a self-signed certificate for 127.0.0.1/localhost that it makes on first start and keeps in the
 * given folder. Requests are read by hand (HTTP/1.1 with keep-alive, chunked bodies, MTOM parts);
 * ReviewStore does the work. The services under /Services/ need the .ASPXAUTH cookie Login sets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace OnlineReviewService
{
	/// <summary>
	/// A loopback HTTPS server answering the online review service's SOAP operations.
	/// </summary>
	public class OrsServer
	{
		static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace Xop = "http://www.w3.org/2004/08/xop/include";
		const string CookieName = ".ASPXAUTH";
		const string CertificateName = "OrsService";

		readonly string mCertificateFolder;
		readonly ReviewStore mStore = new ReviewStore();
		readonly List<TcpClient> mClients = new List<TcpClient>();
		X509Certificate2 mCertificate;
		TcpListener mListener;
		Thread mThread;
		int mPort;

		/// <summary>
		/// Creates a server that keeps its certificate (OrsService.pfx and OrsService.cer) in certificateFolder.
		/// </summary>
		public OrsServer(string certificateFolder)
		{
			mCertificateFolder = certificateFolder;
		}

		/// <summary>
		/// Where the mails the service would send (address validation, password reset, invitations)
		/// and error reports are written; null writes nothing.
		/// </summary>
		public TextWriter Log
		{
			get { return mStore.Log; }
			set { mStore.Log = value; }
		}

		/// <summary>
		/// Gets the base address clients use (the program's OrsUrl setting), or null while stopped.
		/// </summary>
		public string Url
		{
			get { return mListener == null ? null : "https://127.0.0.1:" + mPort.ToString(CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// Gets the path of the server's certificate without its key (.cer), for trusting it.
		/// </summary>
		public string CertificatePath
		{
			get { return Path.Combine(mCertificateFolder, CertificateName + ".cer"); }
		}

		/// <summary>
		/// Starts listening on 127.0.0.1 at port, making the certificate first if there is none.
		/// </summary>
		public void Start(int port)
		{
			if (mListener != null)
			{
				throw new InvalidOperationException("The server is already running.");
			}
			mCertificate = loadCertificate();
			mListener = new TcpListener(IPAddress.Loopback, port);
			mListener.Start();
			mPort = ((IPEndPoint)mListener.LocalEndpoint).Port;
			mStore.BaseUrl = Url;
			mThread = new Thread(acceptLoop);
			mThread.IsBackground = true;
			mThread.Start(mListener);
		}

		/// <summary>
		/// Stops listening and closes the open connections.
		/// </summary>
		public void Stop()
		{
			if (mListener == null)
			{
				return;
			}
			mListener.Stop();
			mThread.Join();
			lock (mClients)
			{
				foreach (TcpClient client in mClients)
				{
					client.Close();
				}
				mClients.Clear();
			}
			mListener = null;
		}

		#region Certificate

		X509Certificate2 loadCertificate()
		{
			string pfxPath = Path.Combine(mCertificateFolder, CertificateName + ".pfx");
			if (!File.Exists(pfxPath))
			{
				Directory.CreateDirectory(mCertificateFolder);
				using (RSACryptoServiceProvider rsa = makeKey())
				{
					X509Certificate2 made;
					try
					{
						made = requestCertificate(rsa);
					}
					catch (Exception e) when (e is PlatformNotSupportedException || e is TypeLoadException)
					{
						// Mono has no CertificateRequest: the same certificate is encoded by hand.
						made = new X509Certificate2(encodeCertificate(rsa)).CopyWithPrivateKey(rsa);
					}
					File.WriteAllBytes(pfxPath, made.Export(X509ContentType.Pfx, string.Empty));
					File.WriteAllBytes(CertificatePath, made.Export(X509ContentType.Cert));
				}
			}
			return new X509Certificate2(pfxPath, string.Empty, X509KeyStorageFlags.Exportable);
		}

		/// <summary>
		/// A 2048-bit key none of whose private numbers begins with a zero byte: Mono writes such a
		/// number into the .pfx unshortened, and its TLS then finds no private key to answer with.
		/// </summary>
		static RSACryptoServiceProvider makeKey()
		{
			while (true)
			{
				RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);
				RSAParameters key = rsa.ExportParameters(true);
				if (new[] { key.D, key.P, key.Q, key.DP, key.DQ, key.InverseQ }.All(n => n[0] != 0))
				{
					return rsa;
				}
				rsa.Dispose();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static X509Certificate2 requestCertificate(RSA rsa)
		{
			CertificateRequest request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
			names.AddIpAddress(IPAddress.Loopback);
			names.AddDnsName("localhost");
			request.CertificateExtensions.Add(names.Build());
			return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
		}

		/// <summary>
		/// DER encoding of a self-signed X.509 v3 certificate for CN=127.0.0.1 with the subject
		/// alternative names 127.0.0.1 and localhost, signed with SHA-256/RSA.
		/// </summary>
		static byte[] encodeCertificate(RSA rsa)
		{
			RSAParameters key = rsa.ExportParameters(false);
			byte[] algorithm = der(0x30, der(6, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 1, 1, 11), new byte[] { 5, 0 });
			byte[] name = der(0x30, der(0x31, der(0x30, der(6, 0x55, 4, 3), der(0x0c, Encoding.ASCII.GetBytes("127.0.0.1")))));
			byte[] validity = der(0x30, derTime(DateTime.UtcNow.AddDays(-1)), derTime(DateTime.UtcNow.AddYears(5)));
			byte[] publicKey = der(0x30, der(0x30, der(6, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 1, 1, 1), new byte[] { 5, 0 }),
				der(3, new byte[] { 0 }, der(0x30, derInteger(key.Modulus), derInteger(key.Exponent))));
			byte[] altNames = der(0x30, der(6, 0x55, 29, 17), der(4, der(0x30, der(0x87, 127, 0, 0, 1), der(0x82, Encoding.ASCII.GetBytes("localhost")))));
			byte[] serial = derInteger(Guid.NewGuid().ToByteArray());
			byte[] toBeSigned = der(0x30, der(0xa0, derInteger(new byte[] { 2 })), serial, algorithm, name, validity, name, publicKey, der(0xa3, der(0x30, altNames)));
			byte[] signature = ((RSACryptoServiceProvider)rsa).SignData(toBeSigned, "SHA256");
			return der(0x30, toBeSigned, algorithm, der(3, new byte[] { 0 }, signature));
		}

		static byte[] der(int tag, params byte[] content)
		{
			return der(tag, new byte[][] { content });
		}

		static byte[] der(int tag, params byte[][] parts)
		{
			byte[] content = parts.SelectMany(p => p).ToArray();
			List<byte> result = new List<byte> { (byte)tag };
			if (content.Length < 0x80)
			{
				result.Add((byte)content.Length);
			}
			else
			{
				List<byte> length = new List<byte>();
				for (int n = content.Length; n > 0; n >>= 8)
				{
					length.Insert(0, (byte)n);
				}
				result.Add((byte)(0x80 | length.Count));
				result.AddRange(length);
			}
			result.AddRange(content);
			return result.ToArray();
		}

		static byte[] derInteger(byte[] value)
		{
			return (value[0] & 0x80) == 0 ? der(2, value) : der(2, new byte[] { 0 }, value);
		}

		static byte[] derTime(DateTime time)
		{
			return der(0x17, Encoding.ASCII.GetBytes(time.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z"));
		}

		#endregion

		#region HTTP

		void acceptLoop(object listener)
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = ((TcpListener)listener).AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				lock (mClients)
				{
					mClients.Add(client);
				}
				Thread thread = new Thread(serveConnection);
				thread.IsBackground = true;
				thread.Start(client);
			}
		}

		void serveConnection(object state)
		{
			TcpClient client = (TcpClient)state;
			try
			{
				using (SslStream ssl = new SslStream(client.GetStream(), false))
				{
					ssl.AuthenticateAsServer(mCertificate, false, SslProtocols.Tls12, false);
					BufferedStream stream = new BufferedStream(ssl);
					while (serveRequest(stream))
					{
					}
				}
			}
			catch (Exception)
			{
				// A dropped or unreadable connection ends only that connection.
			}
			finally
			{
				lock (mClients)
				{
					mClients.Remove(client);
				}
				client.Close();
			}
		}

		/// <summary>
		/// Reads one request from stream and answers it; false when the connection is to close.
		/// </summary>
		bool serveRequest(Stream stream)
		{
			string requestLine = readLine(stream);
			if (string.IsNullOrEmpty(requestLine))
			{
				return false;
			}
			string[] request = requestLine.Split(' ');
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (string line = readLine(stream); !string.IsNullOrEmpty(line); line = readLine(stream))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
			}
			if (header(headers, "Expect").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
			{
				writeAscii(stream, "HTTP/1.1 100 Continue\r\n\r\n");
				stream.Flush();
			}
			byte[] body = readBody(stream, headers);

			string path = request.Length > 1 ? request[1] : "/";
			string query = string.Empty;
			if (path.Contains("?"))
			{
				query = path.Substring(path.IndexOf('?') + 1);
				path = path.Substring(0, path.IndexOf('?'));
			}
			bool mtom = path.Equals("/Services/PublishReviewSvc.svc", StringComparison.OrdinalIgnoreCase);
			string setCookie = null;
			int status;
			string contentType;
			byte[] reply;
			if (request[0] == "GET" && path.Equals("/Validate", StringComparison.OrdinalIgnoreCase))
			{
				bool done = mStore.ValidateEmail(queryValue(query, "key"), queryValue(query, "token"));
				status = done ? 200 : 404;
				contentType = "text/plain; charset=utf-8";
				reply = Encoding.UTF8.GetBytes(done ? "The e-mail address is confirmed." : "Unknown or used link.");
			}
			else if (request[0] != "POST" || !ReviewStore.Contracts.ContainsKey(path))
			{
				status = 404;
				contentType = "text/plain; charset=utf-8";
				reply = Encoding.UTF8.GetBytes("Not found.");
			}
			else
			{
				XElement envelope;
				status = 200;
				try
				{
					envelope = invoke(path, header(headers, "SOAPAction").Trim('"'), header(headers, "Content-Type"), body, header(headers, "Cookie"), out setCookie);
				}
				catch (OrsFaultException e)
				{
					status = 500;
					envelope = faultEnvelope(e.Message);
				}
				catch (Exception e) when (e is System.Xml.XmlException || e is FormatException || e is InvalidDataException || e is InvalidOperationException)
				{
					status = 500;
					envelope = faultEnvelope("The request could not be read: " + e.Message);
				}
				reply = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
				contentType = "text/xml; charset=utf-8";
				if (mtom)
				{
					mtomReply(ref reply, ref contentType);
				}
			}

			StringBuilder response = new StringBuilder();
			response.AppendFormat(CultureInfo.InvariantCulture, "HTTP/1.1 {0} {1}\r\n", status, status == 200 ? "OK" : status == 404 ? "Not Found" : "Internal Server Error");
			response.Append("Content-Type: " + contentType + "\r\n");
			response.AppendFormat(CultureInfo.InvariantCulture, "Content-Length: {0}\r\n", reply.Length);
			if (setCookie != null)
			{
				response.Append("Set-Cookie: " + setCookie + "\r\n");
			}
			bool close = header(headers, "Connection").Equals("close", StringComparison.OrdinalIgnoreCase);
			response.Append(close ? "Connection: close\r\n\r\n" : "\r\n");
			writeAscii(stream, response.ToString());
			stream.Write(reply, 0, reply.Length);
			stream.Flush();
			return !close;
		}

		static string header(Dictionary<string, string> headers, string name)
		{
			string value;
			return headers.TryGetValue(name, out value) ? value : string.Empty;
		}

		static string queryValue(string query, string name)
		{
			foreach (string pair in query.Split('&'))
			{
				if (pair.StartsWith(name + "=", StringComparison.Ordinal))
				{
					return Uri.UnescapeDataString(pair.Substring(name.Length + 1));
				}
			}
			return string.Empty;
		}

		static string readLine(Stream stream)
		{
			List<byte> line = new List<byte>();
			int b;
			while ((b = stream.ReadByte()) >= 0 && b != '\n')
			{
				if (b != '\r')
				{
					line.Add((byte)b);
				}
			}
			if (b < 0 && line.Count == 0)
			{
				return null;
			}
			return Encoding.ASCII.GetString(line.ToArray());
		}

		static byte[] readBody(Stream stream, Dictionary<string, string> headers)
		{
			MemoryStream body = new MemoryStream();
			if (header(headers, "Transfer-Encoding").IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				while (true)
				{
					string sizeLine = readLine(stream) ?? throw new IOException("The connection closed inside a request.");
					int size = int.Parse(sizeLine.Split(';')[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					if (size == 0)
					{
						while (!string.IsNullOrEmpty(readLine(stream)))
						{
						}
						break;
					}
					copy(stream, body, size);
					readLine(stream);
				}
			}
			else
			{
				string length = header(headers, "Content-Length");
				copy(stream, body, length.Length == 0 ? 0 : int.Parse(length, CultureInfo.InvariantCulture));
			}
			return body.ToArray();
		}

		static void copy(Stream from, Stream to, int count)
		{
			byte[] buffer = new byte[8192];
			while (count > 0)
			{
				int read = from.Read(buffer, 0, Math.Min(buffer.Length, count));
				if (read <= 0)
				{
					throw new IOException("The connection closed inside a request.");
				}
				to.Write(buffer, 0, read);
				count -= read;
			}
		}

		static void writeAscii(Stream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		#endregion

		#region SOAP

		/// <summary>
		/// Reads the SOAP request, runs the operation and returns the reply envelope.
		/// </summary>
		XElement invoke(string path, string action, string contentType, byte[] body, string cookie, out string setCookie)
		{
			setCookie = null;
			Dictionary<string, byte[]> attachments = new Dictionary<string, byte[]>();
			if (contentType.StartsWith("multipart/related", StringComparison.OrdinalIgnoreCase))
			{
				body = readMtom(contentType, body, attachments);
			}
			XElement envelope = XElement.Parse(Encoding.UTF8.GetString(body).TrimStart('\uFEFF'));
			XElement header = envelope.Element(Soap + "Header") ?? new XElement(Soap + "Header");
			XElement request = envelope.Element(Soap + "Body")?.Elements().FirstOrDefault() ?? throw new InvalidDataException("The SOAP body is empty.");
			// An MTOM body refers to its binary parts; they are put back inline as base64.
			foreach (XElement include in request.Descendants(Xop + "Include").ToList())
			{
				string id = Uri.UnescapeDataString(((string)include.Attribute("href") ?? string.Empty).Replace("cid:", string.Empty));
				byte[] data;
				if (!attachments.TryGetValue(id, out data))
				{
					throw new InvalidDataException("Missing MTOM part " + id + ".");
				}
				include.Parent.Value = Convert.ToBase64String(data);
			}

			string contract = ReviewStore.Contracts[path];
			int slash = action.LastIndexOf('/');
			string operation = slash < 0 ? string.Empty : action.Substring(slash + 1);
			XNamespace ns = contract == "AuthenticationService" ? ReviewStore.AspNet : ReviewStore.Tempuri;
			if (action != ns.NamespaceName + (contract == "AuthenticationService" ? "/" : string.Empty) + contract + "/" + operation)
			{
				throw new OrsFaultException("Unknown action " + action + " at " + path + ".");
			}

			string session = null;
			foreach (string part in cookie.Split(';'))
			{
				if (part.Trim().StartsWith(CookieName + "=", StringComparison.Ordinal))
				{
					session = part.Trim().Substring(CookieName.Length + 1);
				}
			}
			XElement result = mStore.Invoke(path, operation, request, header, session, out setCookie);
			if (setCookie != null)
			{
				setCookie = setCookie.Length == 0
					? CookieName + "=; expires=Mon, 11-Oct-1999 00:00:00 GMT; path=/; HttpOnly"
					: CookieName + "=" + setCookie + "; path=/; HttpOnly";
			}
			XElement response = new XElement(ns + (operation + "Response"));
			if (result != null)
			{
				result.Name = ns + (operation + "Result");
				response.Add(result);
			}
			return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap.NamespaceName), new XElement(Soap + "Body", response));
		}

		static XElement faultEnvelope(string message)
		{
			return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap.NamespaceName),
				new XElement(Soap + "Body",
					new XElement(Soap + "Fault",
						new XElement("faultcode", "s:Client"),
						new XElement("faultstring", message),
						new XElement("detail", new XElement(ReviewStore.DataContracts + "OrsFault", new XElement(ReviewStore.DataContracts + "Content", message))))));
		}

		/// <summary>
		/// Splits an MTOM (multipart/related) body: returns the root part and fills attachments by Content-ID.
		/// </summary>
		static byte[] readMtom(string contentType, byte[] body, Dictionary<string, byte[]> attachments)
		{
			string boundary = contentTypeParameter(contentType, "boundary");
			if (boundary.Length == 0)
			{
				// Mono's encoder puts the MIME headers, with the boundary, at the start of the body.
				int headEnd = indexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0);
				foreach (string line in Encoding.ASCII.GetString(body, 0, Math.Max(headEnd, 0)).Split('\n'))
				{
					if (line.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))
					{
						contentType = line.Substring(line.IndexOf(':') + 1).Trim();
					}
				}
				boundary = contentTypeParameter(contentType, "boundary");
			}
			string start = contentTypeParameter(contentType, "start").Trim('<', '>');
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			byte[] root = null;
			int position = indexOf(body, delimiter, 0);
			while (position >= 0)
			{
				int partStart = position + delimiter.Length;
				if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-')
				{
					break;
				}
				int headersEnd = indexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
				int next = indexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary), headersEnd);
				if (headersEnd < 0 || next < 0)
				{
					throw new InvalidDataException("Broken MTOM message.");
				}
				string id = string.Empty;
				foreach (string line in Encoding.ASCII.GetString(body, partStart, headersEnd - partStart).Split('\n'))
				{
					if (line.Trim().StartsWith("Content-ID:", StringComparison.OrdinalIgnoreCase))
					{
						id = line.Substring(line.IndexOf(':') + 1).Trim().Trim('<', '>');
					}
				}
				byte[] content = new byte[next - headersEnd - 4];
				Array.Copy(body, headersEnd + 4, content, 0, content.Length);
				if (root == null && (id == start || start.Length == 0))
				{
					root = content;
				}
				else
				{
					attachments[id] = content;
				}
				position = next + 2;
			}
			return root ?? throw new InvalidDataException("The MTOM message has no root part.");
		}

		static string contentTypeParameter(string contentType, string name)
		{
			foreach (string parameter in contentType.Split(';'))
			{
				string p = parameter.Trim();
				if (p.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
				{
					return p.Substring(name.Length + 1).Trim('"');
				}
			}
			return string.Empty;
		}

		static int indexOf(byte[] data, byte[] pattern, int from)
		{
			if (from < 0)
			{
				return -1;
			}
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
				{
					j++;
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Wraps a reply envelope as a one-part MTOM message, as the publish endpoint's MTOM encoder expects.
		/// </summary>
		static void mtomReply(ref byte[] reply, ref string contentType)
		{
			string boundary = "uuid:" + Guid.NewGuid().ToString();
			string head = "--" + boundary + "\r\nContent-ID: <http://tempuri.org/0>\r\nContent-Transfer-Encoding: 8bit\r\n"
				+ "Content-Type: application/xop+xml;charset=utf-8;type=\"text/xml\"\r\n\r\n";
			byte[] start = Encoding.ASCII.GetBytes(head);
			byte[] end = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
			reply = start.Concat(reply).Concat(end).ToArray();
			contentType = "multipart/related; type=\"application/xop+xml\"; start=\"<http://tempuri.org/0>\"; boundary=\""
				+ boundary + "\"; start-info=\"text/xml\"";
		}

		#endregion
	}
}
