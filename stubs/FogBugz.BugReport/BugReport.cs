/*
 * Stand-in for the FogBugz BugReport class (the BugzScout crash-report sender) that the program's
 * unhandled-exception path fills and submits. It gathers the description, the exception text and
 * the loaded assemblies, and Submit posts them as a form to the scout address over HTTP. The
 * address comes from the program's "BugReportUrl" app setting when that is set (a loopback address
 * on a test machine), else from the address the caller passed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace FogBugz
{
	/// <summary>
	/// One crash report, sent to a FogBugz scout submission page.
	/// </summary>
	public class BugReport
	{
		/// <summary>Name of the app setting that overrides the submission address.</summary>
		public const string UrlSettingName = "BugReportUrl";

		private string mUrl;
		private string mUserName;

		public BugReport(string url, string userName)
		{
			mUrl = url;
			mUserName = userName;
			ExtraInformation = string.Empty;
			Email = string.Empty;
			DefaultMessage = string.Empty;
		}

		public string Project { get; set; }
		public string Area { get; set; }
		public string Description { get; set; }
		public string ExtraInformation { get; set; }
		public string Email { get; set; }
		public string DefaultMessage { get; set; }
		public bool ForceNewBug { get; set; }
		public IWebProxy WebProxy { get; set; }

		/// <summary>The server's answer to the last Submit, or null.</summary>
		public string Response { get; private set; }

		/// <summary>
		/// Puts the exception (and with <paramref name="includeInner"/> its inner exceptions) into
		/// the extra information. The description gets the exception type and, formatted with
		/// <paramref name="versionFormat"/> ({0}..{3} = major, minor, build, revision), the version
		/// of the entry assembly, so reports of one crash in one version land in one case.
		/// </summary>
		public void SetException(Exception exception, bool includeInner, string versionFormat)
		{
			if (exception == null)
				throw new ArgumentNullException("exception");

			StringBuilder text = new StringBuilder();
			for (Exception e = exception; e != null; e = includeInner ? e.InnerException : null)
			{
				if (text.Length > 0)
					text.Append("\n\nInner exception:\n");
				text.Append(e.GetType().FullName).Append(": ").Append(e.Message).Append('\n');
				text.Append(e.StackTrace);
			}

			string version = string.Empty;
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry != null && !string.IsNullOrEmpty(versionFormat))
			{
				Version v = entry.GetName().Version;
				version = string.Format(versionFormat, v.Major, v.Minor, v.Build, v.Revision);
			}

			Description = string.Format("{0} {1}: {2}", version, exception.GetType().Name, Description ?? exception.Message).Trim();
			ExtraInformation = AppendLine(ExtraInformation, text.ToString());
		}

		/// <summary>Adds the name and version of every loaded assembly to the extra information.</summary>
		public void AppendAssemblyList()
		{
			StringBuilder text = new StringBuilder("Loaded assemblies:\n");
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				text.Append(assembly.FullName).Append('\n');
			ExtraInformation = AppendLine(ExtraInformation, text.ToString());
		}

		/// <summary>
		/// Posts the report as an HTML form to the submission address and keeps the answer in
		/// Response. A failure to reach the server throws WebException.
		/// </summary>
		public void Submit()
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields["ScoutUserName"] = mUserName;
			fields["ScoutProject"] = Project;
			fields["ScoutArea"] = Area;
			fields["Description"] = Description;
			fields["Extra"] = ExtraInformation;
			fields["Email"] = Email;
			fields["ScoutDefaultMessage"] = DefaultMessage;
			fields["ForceNewBug"] = ForceNewBug ? "1" : "0";
			fields["FriendlyResponse"] = "0";

			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> field in fields)
			{
				if (body.Length > 0)
					body.Append('&');
				body.Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value ?? string.Empty));
			}
			byte[] data = Encoding.UTF8.GetBytes(body.ToString());

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SubmitUrl);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = data.Length;
			if (WebProxy != null)
				request.Proxy = WebProxy;
			using (Stream stream = request.GetRequestStream())
				stream.Write(data, 0, data.Length);
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				Response = reader.ReadToEnd();
		}

		/// <summary>The address Submit posts to: the app setting when present, else the given one.</summary>
		public string SubmitUrl
		{
			get
			{
				string configured = ConfigurationManager.AppSettings[UrlSettingName];
				return string.IsNullOrEmpty(configured) ? mUrl : configured;
			}
		}

		private static string AppendLine(string text, string line)
		{
			return string.IsNullOrEmpty(text) ? line : text + "\n\n" + line;
		}
	}
}
