/*
 * Stand-in for System.Windows.Browser (Silverlight's bridge to the hosting web page): HtmlPage with
 * its Window, Document, Plugin and BrowserInformation, and the ScriptableMember attribute. There is
 * no browser here: the host program registers the page's script functions with
 * HtmlPage.Window.RegisterFunction, and Invoke calls them (an unknown function throws, as a missing
 * script function does in the browser). Objects given to RegisterScriptableObject are kept for the
 * host to call. The query string is read from the address set in HtmlPage.Document.DocumentUri.
 */
using System;
using System.Collections.Generic;

namespace System.Windows.Browser
{
	/// <summary>Marks a member the hosting page's script may call.</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	public sealed class ScriptableMemberAttribute : Attribute
	{
	}

	/// <summary>The hosting page.</summary>
	public static class HtmlPage
	{
		private static readonly HtmlWindow mWindow = new HtmlWindow();
		private static readonly HtmlDocument mDocument = new HtmlDocument();
		private static readonly HtmlElement mPlugin = new HtmlElement();
		private static readonly BrowserInformation mBrowserInformation = new BrowserInformation();
		private static readonly Dictionary<string, object> mScriptableObjects = new Dictionary<string, object>();

		public static HtmlWindow Window
		{
			get { return mWindow; }
		}

		public static HtmlDocument Document
		{
			get { return mDocument; }
		}

		/// <summary>The element that hosts the application.</summary>
		public static HtmlElement Plugin
		{
			get { return mPlugin; }
		}

		public static BrowserInformation BrowserInformation
		{
			get { return mBrowserInformation; }
		}

		/// <summary>Makes an object's scriptable members callable by the page under a name.</summary>
		public static void RegisterScriptableObject(string scriptKey, object instance)
		{
			if (string.IsNullOrEmpty(scriptKey)) throw new ArgumentNullException("scriptKey");
			if (instance == null) throw new ArgumentNullException("instance");
			mScriptableObjects[scriptKey] = instance;
		}

		/// <summary>The object registered under a name, or null.</summary>
		public static object GetScriptableObject(string scriptKey)
		{
			object instance;
			return mScriptableObjects.TryGetValue(scriptKey, out instance) ? instance : null;
		}
	}

	/// <summary>The page's script window.</summary>
	public class HtmlWindow
	{
		private readonly Dictionary<string, Func<object[], object>> mFunctions = new Dictionary<string, Func<object[], object>>();

		/// <summary>Evaluates script; here only a registered "eval" function can run it.</summary>
		public object Eval(string code)
		{
			return Invoke("eval", code);
		}

		/// <summary>Calls a global script function of the page.</summary>
		public object Invoke(string name, params object[] args)
		{
			Func<object[], object> function;
			if (!mFunctions.TryGetValue(name, out function))
			{
				throw new InvalidOperationException("The hosting page has no script function '" + name + "'.");
			}
			return function(args ?? new object[0]);
		}

		/// <summary>Registers a global script function of the page (done by the host program).</summary>
		public void RegisterFunction(string name, Func<object[], object> function)
		{
			mFunctions[name] = function;
		}
	}

	/// <summary>The page's document.</summary>
	public class HtmlDocument
	{
		private Uri mDocumentUri;
		private readonly Dictionary<string, string> mQueryString = new Dictionary<string, string>();

		/// <summary>The address of the page; setting it fills QueryString.</summary>
		public Uri DocumentUri
		{
			get { return mDocumentUri; }
			set
			{
				mDocumentUri = value;
				mQueryString.Clear();
				if (value == null || !value.IsAbsoluteUri) return;
				string query = value.Query.TrimStart('?');
				foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int equals = pair.IndexOf('=');
					string key = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
					string text = equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
					mQueryString[key] = text;
				}
			}
		}

		public IDictionary<string, string> QueryString
		{
			get { return mQueryString; }
		}
	}

	/// <summary>An element of the page.</summary>
	public class HtmlElement
	{
		/// <summary>Gives the element keyboard focus: here the host's main window is activated.</summary>
		public void Focus()
		{
			Application application = Application.Current;
			if (application != null && application.MainWindow != null)
			{
				application.MainWindow.Activate();
			}
		}
	}

	/// <summary>Describes the browser.</summary>
	public class BrowserInformation
	{
		/// <summary>The host's product name (no browser: the desktop host).</summary>
		public string ProductName
		{
			get { return "WPF"; }
		}
	}
}
