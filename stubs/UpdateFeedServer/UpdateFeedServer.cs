/*
 * Stand-in for the update feed server the program's update check (Updater, through the updater
 * library's UpdateController) reads. It listens on the loopback address only and serves, below any
 * path, "updates.xml" built afresh from the packages folder on every request, and the package files
 * themselves. A package is a file named NAME-VERSION.EXT (e.g. LannoRexDna-3.1.0.0.msi, any
 * extension but .txt); its feed entry takes the version from the name, the posted date and size
 * from the file, and the release notes from NAME-VERSION.txt beside it when there is one:
 * <updates><update version="3.1.0.0" posted="2009-01-31T10:00:00Z" size="1234"
 * file="LannoRexDna-3.1.0.0.msi">notes</update>...</updates>. Started with a user and password, it
 * answers every request without that user's Basic credentials with 401 and a Basic challenge (a
 * "DOMAIN\user" name, as sent when the program is given a domain, counts as the user).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using LoopbackHttp;

namespace UpdateFeedServer
{
	/// <summary>
	/// A loopback HTTP server for the update feed and its packages, computed from a folder.
	/// </summary>
	public class UpdateFeedServer : LoopbackHttpServer
	{
		/// <summary>
		/// The port the README's testerupdatelocation.txt names.
		/// </summary>
		public const int DefaultPort = 18084;

		/// <summary>
		/// The feed's file name below the update location, as the UpdateController asks for it.
		/// </summary>
		public const string FeedName = "updates.xml";

		static readonly Regex PackageName = new Regex(@"^.+-(\d+(\.\d+){1,3})$");

		readonly string mFolder;
		readonly string mUserName;
		readonly string mPassword;

		/// <summary>
		/// Serves the packages of folder; with a user name, only to that user and password.
		/// </summary>
		public UpdateFeedServer(string folder, string userName, string password)
		{
			mFolder = Path.GetFullPath(folder);
			mUserName = string.IsNullOrEmpty(userName) ? null : userName;
			mPassword = password ?? string.Empty;
		}

		/// <summary>
		/// Gets the update location (first line of testerupdatelocation.txt), or null while stopped.
		/// </summary>
		public string Url
		{
			get { return BaseUrl; }
		}

		protected override void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			if (!isAuthorized(request))
			{
				response.AddHeader("WWW-Authenticate", "Basic realm=\"127.0.0.1\"");
				respond(response, 401, "text/plain", Encoding.UTF8.GetBytes("Credentials required."));
				return;
			}
			if (request.HttpMethod != "GET" && request.HttpMethod != "HEAD")
			{
				respond(response, 405, "text/plain", Encoding.UTF8.GetBytes("Only GET is served."));
				return;
			}
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
			string name = path.Substring(path.LastIndexOf('/') + 1);
			bool head = request.HttpMethod == "HEAD";
			if (string.Equals(name, FeedName, StringComparison.OrdinalIgnoreCase))
			{
				byte[] feed = buildFeed();
				respond(response, 200, "text/xml; charset=utf-8", head ? null : feed, feed.Length);
				return;
			}
			foreach (FileInfo package in packages())
			{
				if (string.Equals(package.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					response.StatusCode = 200;
					response.ContentType = "application/octet-stream";
					response.ContentLength64 = package.Length;
					if (!head)
					{
						using (FileStream stream = package.OpenRead())
						{
							stream.CopyTo(response.OutputStream);
						}
					}
					response.Close();
					return;
				}
			}
			respond(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found: " + name));
		}

		/// <summary>
		/// True when no user is set, or the request carries that user's Basic credentials.
		/// </summary>
		bool isAuthorized(HttpListenerRequest request)
		{
			if (mUserName == null)
			{
				return true;
			}
			string authorization = request.Headers["Authorization"];
			if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			string[] pair;
			try
			{
				pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new[] { ':' }, 2);
			}
			catch (FormatException)
			{
				return false;
			}
			if (pair.Length != 2)
			{
				return false;
			}
			string user = pair[0].Substring(pair[0].LastIndexOf('\\') + 1);
			return user == mUserName && pair[1] == mPassword;
		}

		/// <summary>
		/// The package files now in the folder: NAME-VERSION.EXT, notes (.txt) excluded.
		/// </summary>
		List<FileInfo> packages()
		{
			List<FileInfo> result = new List<FileInfo>();
			foreach (FileInfo file in new DirectoryInfo(mFolder).GetFiles())
			{
				if (!string.Equals(file.Extension, ".txt", StringComparison.OrdinalIgnoreCase) &&
					!string.Equals(file.Name, FeedName, StringComparison.OrdinalIgnoreCase) &&
					PackageName.IsMatch(Path.GetFileNameWithoutExtension(file.Name)))
				{
					result.Add(file);
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the feed of the packages now in the folder.
		/// </summary>
		byte[] buildFeed()
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			settings.Indent = true;
			using (MemoryStream buffer = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(buffer, settings))
				{
					writer.WriteStartElement("updates");
					foreach (FileInfo package in packages())
					{
						string baseName = Path.GetFileNameWithoutExtension(package.Name);
						string notes = Path.Combine(mFolder, baseName + ".txt");
						writer.WriteStartElement("update");
						writer.WriteAttributeString("version", PackageName.Match(baseName).Groups[1].Value);
						writer.WriteAttributeString("posted",
							package.LastWriteTimeUtc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
						writer.WriteAttributeString("size", package.Length.ToString(CultureInfo.InvariantCulture));
						writer.WriteAttributeString("file", Uri.EscapeDataString(package.Name));
						if (File.Exists(notes))
						{
							writer.WriteString(File.ReadAllText(notes));
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				return buffer.ToArray();
			}
		}

		static void respond(HttpListenerResponse response, int status, string contentType, byte[] body)
		{
			respond(response, status, contentType, body, body.Length);
		}

		static void respond(HttpListenerResponse response, int status, string contentType, byte[] body, long length)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = length;
			if (body != null)
			{
				response.OutputStream.Write(body, 0, body.Length);
			}
			response.Close();
		}
	}
}
