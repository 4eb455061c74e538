/*
 * Stands in for Actipro's ribbon command types (ActiproSoftware.Windows.Controls.Ribbon.Input):
 * RibbonCommand is a RoutedUICommand that also carries the label, images and screen tip a ribbon
 * control shows for it; RibbonCommandUIProvider carries the same for a command that is not a
 * RibbonCommand, and RibbonCommandUIManager keeps those providers by command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ActiproSoftware.Windows.Controls.Ribbon.Input
{
	/// <summary>What a ribbon control shows for a command.</summary>
	public interface IRibbonCommandUIProvider
	{
		string Label { get; }

		ImageSource ImageSourceLarge { get; }

		ImageSource ImageSourceSmall { get; }

		string ScreenTipHeader { get; }

		string ScreenTipDescription { get; }

		string ScreenTipFooter { get; }

		Uri ScreenTipHelpUri { get; }

		ImageSource ScreenTipImageSource { get; }
	}

	/// <summary>Label, images and screen tip for a command, with images given as URI strings.</summary>
	public class RibbonCommandUIProvider : IRibbonCommandUIProvider
	{
		private readonly string mImageSourceLargePath;
		private readonly string mImageSourceSmallPath;
		private ImageSource mImageSourceLarge;
		private ImageSource mImageSourceSmall;
		private bool mImageSourceLargeSet;
		private bool mImageSourceSmallSet;

		public RibbonCommandUIProvider() { }

		public RibbonCommandUIProvider(string label, string imageSourceLargePath, string imageSourceSmallPath, string screenTipDescription)
		{
			this.Label = label;
			mImageSourceLargePath = imageSourceLargePath;
			mImageSourceSmallPath = imageSourceSmallPath;
			this.ScreenTipHeader = label;
			this.ScreenTipDescription = screenTipDescription;
		}

		public string Label { get; set; }

		/// <summary>The large image, loaded from its path when first asked for.</summary>
		public ImageSource ImageSourceLarge
		{
			get
			{
				if (!mImageSourceLargeSet)
				{
					mImageSourceLarge = LoadImage(mImageSourceLargePath);
					mImageSourceLargeSet = true;
				}
				return mImageSourceLarge;
			}
			set { mImageSourceLarge = value; mImageSourceLargeSet = true; }
		}

		/// <summary>The small image, loaded from its path when first asked for.</summary>
		public ImageSource ImageSourceSmall
		{
			get
			{
				if (!mImageSourceSmallSet)
				{
					mImageSourceSmall = LoadImage(mImageSourceSmallPath);
					mImageSourceSmallSet = true;
				}
				return mImageSourceSmall;
			}
			set { mImageSourceSmall = value; mImageSourceSmallSet = true; }
		}

		public string ScreenTipHeader { get; set; }

		public string ScreenTipDescription { get; set; }

		public string ScreenTipFooter { get; set; }

		public Uri ScreenTipHelpUri { get; set; }

		public ImageSource ScreenTipImageSource { get; set; }

		/// <summary>Loads an image from a URI string; no path, or an image that can't be loaded, gives none.</summary>
		internal static ImageSource LoadImage(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			try
			{
				BitmapImage image = new BitmapImage();
				image.BeginInit();
				image.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.EndInit();
				return image;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

	/// <summary>A routed UI command carrying what ribbon controls show for it.</summary>
	public class RibbonCommand : RoutedUICommand, IRibbonCommandUIProvider, INotifyPropertyChanged
	{
		private readonly RibbonCommandUIProvider mProvider;

		public RibbonCommand(string name, Type ownerType)
			: this(name, ownerType, name, null, null, null, null) { }

		public RibbonCommand(string name, Type ownerType, string label)
			: this(name, ownerType, label, null, null, null, null) { }

		public RibbonCommand(string name, Type ownerType, string label, string imageSourceLargePath, string imageSourceSmallPath)
			: this(name, ownerType, label, imageSourceLargePath, imageSourceSmallPath, null, null) { }

		public RibbonCommand(string name, Type ownerType, string label, string imageSourceLargePath, string imageSourceSmallPath, string screenTipDescription)
			: this(name, ownerType, label, imageSourceLargePath, imageSourceSmallPath, screenTipDescription, null) { }

		public RibbonCommand(string name, Type ownerType, string label, string imageSourceLargePath, string imageSourceSmallPath, string screenTipDescription, InputGestureCollection inputGestures)
			: base(label ?? name, name, ownerType, inputGestures)
		{
			mProvider = new RibbonCommandUIProvider(label, imageSourceLargePath, imageSourceSmallPath, screenTipDescription);
		}

		/// <summary>The text ribbon controls show; it is also the command's Text.</summary>
		public string Label
		{
			get { return mProvider.Label; }
			set { mProvider.Label = value; this.Text = value ?? string.Empty; NotifyPropertyChanged("Label"); }
		}

		public ImageSource ImageSourceLarge
		{
			get { return mProvider.ImageSourceLarge; }
			set { mProvider.ImageSourceLarge = value; }
		}

		public ImageSource ImageSourceSmall
		{
			get { return mProvider.ImageSourceSmall; }
			set { mProvider.ImageSourceSmall = value; }
		}

		public string ScreenTipHeader
		{
			get { return mProvider.ScreenTipHeader; }
			set { mProvider.ScreenTipHeader = value; }
		}

		public string ScreenTipDescription
		{
			get { return mProvider.ScreenTipDescription; }
			set { mProvider.ScreenTipDescription = value; }
		}

		public string ScreenTipFooter
		{
			get { return mProvider.ScreenTipFooter; }
			set { mProvider.ScreenTipFooter = value; }
		}

		public Uri ScreenTipHelpUri
		{
			get { return mProvider.ScreenTipHelpUri; }
			set { mProvider.ScreenTipHelpUri = value; }
		}

		public ImageSource ScreenTipImageSource
		{
			get { return mProvider.ScreenTipImageSource; }
			set { mProvider.ScreenTipImageSource = value; }
		}

		/// <summary>Free data the program keeps with the command.</summary>
		public object Tag { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Raises PropertyChanged for the named property.</summary>
		protected void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>Keeps the UI providers registered for commands that are not RibbonCommands.</summary>
	public static class RibbonCommandUIManager
	{
		private static readonly Dictionary<ICommand, IRibbonCommandUIProvider> mProviders = new Dictionary<ICommand, IRibbonCommandUIProvider>();

		public static void Register(ICommand command, IRibbonCommandUIProvider provider)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			lock (mProviders)
			{
				if (provider == null)
					mProviders.Remove(command);
				else
					mProviders[command] = provider;
			}
		}

		/// <summary>The provider for a command: the one registered, else a RibbonCommand itself, else null.</summary>
		public static IRibbonCommandUIProvider GetUIProvider(ICommand command)
		{
			if (command == null)
				return null;
			lock (mProviders)
			{
				IRibbonCommandUIProvider provider;
				if (mProviders.TryGetValue(command, out provider))
					return provider;
			}
			return command as IRibbonCommandUIProvider;
		}
	}
}
