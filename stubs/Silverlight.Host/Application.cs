/*
 * Stand-in for the Silverlight-only parts of the application model: Application.RootVisual,
 * Application.Host (the plug-in: the address the application came from and its display area),
 * Application.UnhandledException with ApplicationUnhandledExceptionEventArgs,
 * StartupEventArgs.InitParams, and Deployment.Current with a Dispatcher taking an Action.
 * Here the root visual is shown as the content of the application's main window (one is made when
 * there is none); UnhandledException is fed from WPF's DispatcherUnhandledException; InitParams
 * are the start arguments of the form key=value (separated by blanks or commas); the host address
 * is HtmlPage.Document.DocumentUri, else https://localhost/.
 */
using System.Collections.Generic;
using System.Windows.Browser;
using System.Windows.Threading;

namespace System.Windows
{
	/// <summary>Carries an exception no code handled.</summary>
	public class ApplicationUnhandledExceptionEventArgs : EventArgs
	{
		public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
		{
			ExceptionObject = ex;
			Handled = handled;
		}

		public Exception ExceptionObject { get; set; }

		public bool Handled { get; set; }
	}

	/// <summary>The plug-in hosting the application.</summary>
	public class SilverlightHost
	{
		private readonly Content mContent = new Content();
		private Uri mSource;

		/// <summary>Where the application was loaded from.</summary>
		public Uri Source
		{
			get
			{
				if (mSource != null) return mSource;
				Uri page = HtmlPage.Document.DocumentUri;
				return page != null && page.IsAbsoluteUri ? page : new Uri("https://localhost/");
			}
			set { mSource = value; }
		}

		public Content Content
		{
			get { return mContent; }
		}
	}

	/// <summary>The display area of the plug-in: the application's main window.</summary>
	public class Content
	{
		private WindowState mWindowedState = WindowState.Normal;

		public bool IsFullScreen
		{
			get
			{
				Window window = mainWindow();
				return window != null && window.WindowStyle == WindowStyle.None && window.WindowState == WindowState.Maximized;
			}
			set
			{
				Window window = mainWindow();
				if (window == null || value == IsFullScreen) return;
				if (value)
				{
					mWindowedState = window.WindowState;
					window.WindowStyle = WindowStyle.None;
					window.WindowState = WindowState.Maximized;
				}
				else
				{
					window.WindowStyle = WindowStyle.SingleBorderWindow;
					window.WindowState = mWindowedState;
				}
			}
		}

		public double ActualWidth
		{
			get
			{
				FrameworkElement content = rootElement();
				return content != null ? content.ActualWidth : SystemParameters.PrimaryScreenWidth;
			}
		}

		public double ActualHeight
		{
			get
			{
				FrameworkElement content = rootElement();
				return content != null ? content.ActualHeight : SystemParameters.PrimaryScreenHeight;
			}
		}

		private static Window mainWindow()
		{
			return Application.Current != null ? Application.Current.MainWindow : null;
		}

		private static FrameworkElement rootElement()
		{
			Window window = mainWindow();
			return window != null ? window.Content as FrameworkElement : null;
		}
	}

	/// <summary>The running application package.</summary>
	public class Deployment : DependencyObject
	{
		private static Deployment mCurrent;

		public static Deployment Current
		{
			get
			{
				if (mCurrent == null)
				{
					mCurrent = new Deployment();
				}
				return mCurrent;
			}
		}
	}

	/// <summary>Silverlight members of the WPF application types.</summary>
	public static class SilverlightApplicationExtensions
	{
		private static UIElement mRootVisual;
		private static readonly SilverlightHost mHost = new SilverlightHost();
		private static EventHandler<ApplicationUnhandledExceptionEventArgs> mUnhandledException;
		private static bool mUnhandledExceptionHooked;

		extension(Application application)
		{
			/// <summary>The application's main user interface, shown in the main window.</summary>
			public UIElement RootVisual
			{
				get { return mRootVisual; }
				set
				{
					mRootVisual = value;
					if (application.MainWindow == null)
					{
						application.MainWindow = new Window { Width = 1024, Height = 768 };
						application.MainWindow.Content = value;
						application.MainWindow.Show();
					}
					else
					{
						application.MainWindow.Content = value;
					}
				}
			}

			/// <summary>The plug-in hosting the application.</summary>
			public SilverlightHost Host
			{
				get { return mHost; }
			}

			/// <summary>Handlers of exceptions no code handled (combine with +=, remove with -=).</summary>
			public EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException
			{
				get { return mUnhandledException; }
				set
				{
					mUnhandledException = value;
					if (!mUnhandledExceptionHooked)
					{
						mUnhandledExceptionHooked = true;
						application.DispatcherUnhandledException += Application_DispatcherUnhandledException;
					}
				}
			}
		}

		extension(StartupEventArgs e)
		{
			/// <summary>The initialisation parameters, from start arguments of the form key=value.</summary>
			public IDictionary<string, string> InitParams
			{
				get
				{
					Dictionary<string, string> initParams = new Dictionary<string, string>();
					foreach (string arg in e.Args)
					{
						foreach (string pair in arg.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						{
							int equals = pair.IndexOf('=');
							if (equals > 0)
							{
								initParams[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1).Trim();
							}
						}
					}
					return initParams;
				}
			}
		}

		/// <summary>Queues an action on the dispatcher's thread.</summary>
		public static DispatcherOperation BeginInvoke(this Dispatcher dispatcher, Action action)
		{
			return dispatcher.BeginInvoke(action);
		}

		private static void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			EventHandler<ApplicationUnhandledExceptionEventArgs> handler = mUnhandledException;
			if (handler != null)
			{
				ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(e.Exception, false);
				handler(sender, args);
				e.Handled = args.Handled;
			}
		}
	}
}
