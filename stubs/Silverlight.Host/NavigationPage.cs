/*
 * Stand-in for the Silverlight navigation page (System.Windows.Controls.Page of the Silverlight
 * SDK, whose name WPF already uses) and the URI mapping of its Frame (UriMapper, UriMapping).
 * The page is a WPF page that calls OnNavigatedTo once it has been navigated to and loaded (the
 * event data is not available then and is passed as null). UriMapper.Mapper, set on a WPF Frame,
 * turns short addresses such as /Review into the page addresses they map to.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace System.Windows.Controls.Navigation
{
	/// <summary>A page of a navigation frame that is told when it is navigated to.</summary>
	public class Page : System.Windows.Controls.Page
	{
		private bool mNavigatedTo;

		public Page()
		{
			Loaded += Page_Loaded;
			Unloaded += Page_Unloaded;
		}

		/// <summary>Called when the page has become the frame's content.</summary>
		protected virtual void OnNavigatedTo(NavigationEventArgs e)
		{
		}

		/// <summary>Called when the page stops being the frame's content.</summary>
		protected virtual void OnNavigatedFrom(NavigationEventArgs e)
		{
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			if (!mNavigatedTo && NavigationService != null)
			{
				mNavigatedTo = true;
				OnNavigatedTo(null);
			}
		}

		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			if (mNavigatedTo)
			{
				mNavigatedTo = false;
				OnNavigatedFrom(null);
			}
		}
	}

	/// <summary>Maps one address pattern ({name} parts match any segment) to a page address.</summary>
	public class UriMapping
	{
		public Uri Uri { get; set; }

		public Uri MappedUri { get; set; }

		/// <summary>The mapped address, or null when the address does not match.</summary>
		public Uri MapUri(Uri uri)
		{
			if (Uri == null || MappedUri == null || uri == null)
			{
				return null;
			}
			// A frame may report the address resolved against the application (pack://application:,,,/Review).
			string address = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
			string pattern = "^" + Regex.Replace(Regex.Escape(Uri.OriginalString), @"\\\{(\w+)}", "(?<$1>[^/?]*)") + "$";
			Match match = Regex.Match(address, pattern, RegexOptions.IgnoreCase);
			if (!match.Success)
			{
				return null;
			}
			string mapped = Regex.Replace(MappedUri.OriginalString, @"\{(\w+)}", m => match.Groups[m.Groups[1].Value].Value);
			return new Uri(mapped, UriKind.RelativeOrAbsolute);
		}
	}

	/// <summary>The address mappings of a navigation frame.</summary>
	[ContentProperty("UriMappings")]
	public class UriMapper
	{
		public static readonly DependencyProperty MapperProperty = DependencyProperty.RegisterAttached(
			"Mapper", typeof(UriMapper), typeof(UriMapper), new PropertyMetadata(null, OnMapperChanged));

		private readonly Collection<UriMapping> mUriMappings = new Collection<UriMapping>();

		public Collection<UriMapping> UriMappings
		{
			get { return mUriMappings; }
		}

		public static UriMapper GetMapper(DependencyObject frame)
		{
			return (UriMapper)frame.GetValue(MapperProperty);
		}

		public static void SetMapper(DependencyObject frame, UriMapper mapper)
		{
			frame.SetValue(MapperProperty, mapper);
		}

		/// <summary>The address the first matching mapping gives, else the address itself.</summary>
		public Uri MapUri(Uri uri)
		{
			foreach (UriMapping mapping in mUriMappings)
			{
				Uri mapped = mapping.MapUri(uri);
				if (mapped != null)
				{
					return mapped;
				}
			}
			return uri;
		}

		private static void OnMapperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Frame frame = d as Frame;
			if (frame != null)
			{
				frame.Navigating -= Frame_Navigating;
				if (e.NewValue != null)
				{
					frame.Navigating += Frame_Navigating;
				}
			}
		}

		private static void Frame_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			Frame frame = (Frame)sender;
			UriMapper mapper = GetMapper(frame);
			if (mapper == null || e.Uri == null)
			{
				return;
			}
			Uri mapped = mapper.MapUri(e.Uri);
			if (!ReferenceEquals(mapped, e.Uri))
			{
				e.Cancel = true;
				frame.Dispatcher.BeginInvoke(new Action(() => frame.Navigate(mapped)));
			}
		}
	}
}
