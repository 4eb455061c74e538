/*
 * Stand-in for a FogBugz server, for the two parts of the program that talk to one: the FogBugz
 * import (FogBugzSource), which reads api.xml to find the API page, signs in (cmd=logon), lists and
 * saves filters (listFilters, saveFilter), searches with a list of columns (search) and signs off
 * (logoff), and the crash-report sender (FogBugz.BugReport), which posts the BugzScout form to
 * scoutSubmit.asp. It listens on the loopback address only and holds its cases in memory: those of
 * the data file it is given (see FogBugzCases.xml, which also names the one user account and the
 * saved filters) plus every crash report received. Search results are built from the stored cases,
 * kept by the current filter, with one element per requested column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using LoopbackHttp;

namespace FogBugzServer
{
	/// <summary>
	/// A loopback HTTP server answering the FogBugz XML API commands the program uses and the
	/// BugzScout crash-report form.
	/// </summary>
	public class FogBugzApiServer : LoopbackHttpServer
	{
		/// <summary>
		/// The port the program's BugReportUrl app setting names.
		/// </summary>
		public const int DefaultPort = 18082;

		/// <summary>
		/// A saved filter: keeps the cases whose field has the value, or all cases when it names no field.
		/// </summary>
		class Filter
		{
			public string Id;
			public string Name;
			public string Field;
			public string Value;
		}

		readonly object mLock = new object();
		readonly List<Dictionary<string, string>> mCases = new List<Dictionary<string, string>>();
		readonly List<Filter> mFilters = new List<Filter>();
		readonly HashSet<string> mTokens = new HashSet<string>();
		string mUserEmail;
		string mUserName;
		string mPassword;
		string mCurrentFilter;

		/// <summary>
		/// Loads the user account, the saved filters and the cases from the data file.
		/// </summary>
		public FogBugzApiServer(string dataFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(dataFile);
			XmlElement user = (XmlElement)doc.SelectSingleNode("/fogbugz/user");
			mUserEmail = user.GetAttribute("email");
			mUserName = user.GetAttribute("name");
			mPassword = user.GetAttribute("password");
			foreach (XmlElement element in doc.SelectNodes("/fogbugz/filters/filter"))
			{
				Filter filter = new Filter();
				filter.Id = element.GetAttribute("sFilter");
				filter.Name = element.InnerText;
				filter.Field = element.GetAttribute("field");
				filter.Value = element.GetAttribute("value");
				mFilters.Add(filter);
				if (element.GetAttribute("current") == "true")
				{
					mCurrentFilter = filter.Id;
				}
			}
			foreach (XmlElement element in doc.SelectNodes("/fogbugz/cases/case"))
			{
				Dictionary<string, string> fields = new Dictionary<string, string>();
				foreach (XmlNode field in element.ChildNodes)
				{
					if (field is XmlElement)
					{
						fields[field.LocalName] = field.InnerText;
					}
				}
				mCases.Add(fields);
			}
		}

		/// <summary>
		/// Gets the server address the user types into the import (api.xml is read below it), or
		/// null while stopped.
		/// </summary>
		public string Url
		{
			get { return BaseUrl; }
		}

		/// <summary>
		/// Gets the crash-report address (the BugReportUrl app setting), or null while stopped.
		/// </summary>
		public string ScoutUrl
		{
			get { return IsRunning ? Url + "scoutSubmit.asp" : null; }
		}

		protected override void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			int query = request.RawUrl.IndexOf('?');
			Dictionary<string, string> form = parseForm(query < 0 ? string.Empty : request.RawUrl.Substring(query + 1));
			if (request.HttpMethod == "POST")
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					foreach (KeyValuePair<string, string> field in parseForm(reader.ReadToEnd()))
					{
						form[field.Key] = field.Value;
					}
				}
			}

			string body;
			lock (mLock)
			{
				if (string.Equals(path, "/api.xml", StringComparison.OrdinalIgnoreCase))
				{
					// The API page's address is followed directly by the command text, hence the '?'.
					body = "<response><version>8</version><minversion>1</minversion><url>api.asp?</url></response>";
				}
				else if (string.Equals(path, "/api.asp", StringComparison.OrdinalIgnoreCase))
				{
					body = command(form);
				}
				else if (string.Equals(path, "/scoutSubmit.asp", StringComparison.OrdinalIgnoreCase))
				{
					body = scoutSubmit(form);
				}
				else
				{
					reply(context.Response, 404, "Not found");
					return;
				}
			}
			reply(context.Response, 200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + body);
		}

		/// <summary>
		/// Answers one API command with the inner XML of its response element.
		/// </summary>
		string command(Dictionary<string, string> form)
		{
			string cmd = field(form, "cmd");
			if (cmd == "logon")
			{
				string email = field(form, "email");
				if ((email == mUserEmail || email == mUserName) && field(form, "password") == mPassword)
				{
					string token = Guid.NewGuid().ToString("N");
					mTokens.Add(token);
					Console.WriteLine("logon: {0}", email);
					return element("response", element("token", text(token)));
				}
				return error(1, "Incorrect password or username");
			}
			if (!mTokens.Contains(field(form, "token")))
			{
				return error(3, "Not logged on");
			}
			switch (cmd)
			{
				case "logoff":
					mTokens.Remove(field(form, "token"));
					return "<response></response>";
				case "listFilters":
					StringBuilder filters = new StringBuilder();
					foreach (Filter filter in mFilters)
					{
						filters.AppendFormat("<filter type=\"saved\" sFilter=\"{0}\"{1}>{2}</filter>",
							text(filter.Id), filter.Id == mCurrentFilter ? " status=\"current\"" : string.Empty, text(filter.Name));
					}
					return element("response", element("filters", filters.ToString()));
				case "saveFilter":
					if (findFilter(field(form, "sFilter")) == null)
					{
						return error(4, "Unknown filter");
					}
					mCurrentFilter = field(form, "sFilter");
					Console.WriteLine("saveFilter: {0}", mCurrentFilter);
					return "<response></response>";
				case "search":
					return search(field(form, "cols"));
				default:
					return error(2, "Unknown command");
			}
		}

		/// <summary>
		/// Lists the cases the current filter keeps, each with one element per requested column
		/// (empty when the case has no such field).
		/// </summary>
		string search(string columns)
		{
			Filter filter = findFilter(mCurrentFilter);
			string[] names = columns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			StringBuilder cases = new StringBuilder();
			int count = 0;
			foreach (Dictionary<string, string> fields in mCases)
			{
				if (filter != null && !string.IsNullOrEmpty(filter.Field) && field(fields, filter.Field) != filter.Value)
				{
					continue;
				}
				count++;
				cases.AppendFormat("<case ixBug=\"{0}\">", text(field(fields, "ixBug")));
				foreach (string name in names)
				{
					cases.Append(element(name.Trim(), text(field(fields, name.Trim()))));
				}
				cases.Append("</case>");
			}
			Console.WriteLine("search: {0} case(s)", count);
			return element("response", string.Format("<cases count=\"{0}\">{1}</cases>", count, cases));
		}

		/// <summary>
		/// Files a crash report: a new open case, or one more occurrence of the open case with the
		/// same scout description unless a new case is forced.
		/// </summary>
		string scoutSubmit(Dictionary<string, string> form)
		{
			if (field(form, "ScoutUserName") != mUserName)
			{
				return element("Error", text("The user name '" + field(form, "ScoutUserName") + "' is unknown."));
			}
			string description = field(form, "Description");
			string now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
			Dictionary<string, string> report = null;
			if (field(form, "ForceNewBug") != "1")
			{
				foreach (Dictionary<string, string> fields in mCases)
				{
					if (field(fields, "fOpen") == "true" && field(fields, "sScoutDescription") == description)
					{
						report = fields;
					}
				}
			}
			if (report != null)
			{
				report["cOccurrences"] = (int.Parse(field(report, "cOccurrences"), CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				int last = 0;
				foreach (Dictionary<string, string> fields in mCases)
				{
					int number;
					if (int.TryParse(field(fields, "ixBug"), NumberStyles.None, CultureInfo.InvariantCulture, out number))
					{
						last = Math.Max(last, number);
					}
				}
				report = new Dictionary<string, string>();
				report["ixBug"] = (last + 1).ToString(CultureInfo.InvariantCulture);
				report["sTitle"] = description;
				report["sScoutDescription"] = description;
				report["fOpen"] = "true";
				report["sStatus"] = "Active";
				report["ixStatus"] = "1";
				report["sCategory"] = "Bug";
				report["ixCategory"] = "1";
				report["sProject"] = field(form, "ScoutProject");
				report["sArea"] = field(form, "ScoutArea");
				report["sPersonAssignedTo"] = mUserName;
				report["sEmailAssignedTo"] = mUserEmail;
				report["sCustomerEmail"] = field(form, "Email");
				report["dtOpened"] = now;
				report["cOccurrences"] = "1";
				report["fSubscribed"] = "false";
				mCases.Add(report);
			}
			report["dtLastUpdated"] = now;
			report["sLatestTextSummary"] = field(form, "Extra");
			Console.WriteLine("scoutSubmit: case {0} ({1} occurrence(s)): {2}", report["ixBug"], report["cOccurrences"], description);
			string message = field(form, "ScoutDefaultMessage");
			return element("Success", text(message.Length > 0 ? message : "Thank you for the report (case " + report["ixBug"] + ")."));
		}

		Filter findFilter(string id)
		{
			foreach (Filter filter in mFilters)
			{
				if (filter.Id == id)
				{
					return filter;
				}
			}
			return null;
		}

		/// <summary>
		/// Splits name=value pairs joined by '&amp;', unescaping both ('+' is a space).
		/// </summary>
		static Dictionary<string, string> parseForm(string text)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int equals = pair.IndexOf('=');
				string name = equals < 0 ? pair : pair.Substring(0, equals);
				string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
				form[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
			}
			return form;
		}

		static string field(Dictionary<string, string> fields, string name)
		{
			string value;
			return fields.TryGetValue(name, out value) ? value : string.Empty;
		}

		static string element(string name, string content)
		{
			return "<" + name + ">" + content + "</" + name + ">";
		}

		static string text(string value)
		{
			return System.Security.SecurityElement.Escape(value);
		}

		static string error(int code, string message)
		{
			return element("response", "<error code=\"" + code + "\">" + text(message) + "</error>");
		}

		static void reply(HttpListenerResponse response, int status, string body)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			response.StatusCode = status;
			response.ContentType = "text/xml; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.OutputStream.Close();
		}
	}
}
