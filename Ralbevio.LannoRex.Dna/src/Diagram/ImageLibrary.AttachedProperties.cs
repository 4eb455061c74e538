/*
 * Registers four read-only attached WPF properties (a name, a tag list, a file name and a
 * category) and holds a static table of library image entries that is built when the class is
 * first used. Each property is registered with a key, and because the keys are public, any caller
 * can write these values through the Set methods while the Get methods read them back through the
 * plain property. The name, file name and category default to null. The tag list defaults to one
 * shared empty read-only collection, so an object that was never tagged returns an empty list
 * rather than null. Each table entry passes a category, a resource name and a display name,
 * followed by zero or more search tags, for example "Arrows", "ArrowLeft", "Left" and then its
 * tags. FinishImageInitialization runs once: it performs one resource lookup on the current
 * application and then sets a flag under a lock, so later calls return at the first check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	/// <summary>
	/// The Dependency Properties available for an Image
	/// </summary>
	public static partial class ImageLibrary
	{
		#region Private Static

		/// <summary>
		/// An static empty list of tags
		/// </summary>
		static ReadOnlyCollection<string> mDefaultTagList = new ReadOnlyCollection<string>(new string[] {});

		#endregion

		#region Public Static Properties

		#region LibraryName

		/// <summary>
		/// An internal dependency property object key for the Name to be used when embedding images
		/// </summary>
		public static readonly DependencyPropertyKey LibraryNamePropertyKey = DependencyProperty.RegisterAttachedReadOnly("LibraryName", typeof(string), typeof(ImageLibrary), new PropertyMetadata(null));

		/// <summary>
		/// A dependency property for the Name to be used when embedding images
		/// </summary>
		public static readonly DependencyProperty LibraryNameProperty = LibraryNamePropertyKey.DependencyProperty;

		#endregion

		#region LibraryTagList

		/// <summary>
		/// An internal dependency property object key for the Tag List to be used when embedding images
		/// </summary>
		public static readonly DependencyPropertyKey LibraryTagListPropertyKey = DependencyProperty.RegisterAttachedReadOnly("LibraryTagList", typeof(ReadOnlyCollection<string>), typeof(ImageLibrary), new PropertyMetadata(mDefaultTagList));

		/// <summary>
		/// A dependency property for the Tag List to be used when embedding images
		/// </summary>
		public static readonly DependencyProperty LibraryTagListProperty = LibraryTagListPropertyKey.DependencyProperty;

		#endregion

		#region LibraryFileName

		/// <summary>
		/// An internal dependency property object key for the File Name to be used when embedding images
		/// </summary>
		public static readonly DependencyPropertyKey LibraryFileNamePropertyKey = DependencyProperty.RegisterAttachedReadOnly("LibraryFileName", typeof(string), typeof(ImageLibrary), new PropertyMetadata(null));

		/// <summary>
		/// A dependency property for the File Name to be used when embedding images
		/// </summary>
		public static readonly DependencyProperty LibraryFileNameProperty = LibraryFileNamePropertyKey.DependencyProperty;

		#endregion

		#region LibraryCategory

		/// <summary>
		/// An internal dependency property object key for the File Category Name to be used when embedding images
		/// </summary>
		public static readonly DependencyPropertyKey LibraryCategoryPropertyKey = DependencyProperty.RegisterAttachedReadOnly("LibraryCategory", typeof(string), typeof(ImageLibrary), new PropertyMetadata(null));

		/// <summary>
		/// A dependency property for the File Category Name to be used when embedding images
		/// </summary>
		public static readonly DependencyProperty LibraryCategoryProperty = LibraryCategoryPropertyKey.DependencyProperty;

		#endregion

		#endregion

		#region Private Static Methods

		#region ImageInfo Creation

		/// <summary>
		/// This object is used only as the monitor that guards the write to
		/// mFinishImageInitialization. Because it is private and never handed out, no code outside
		/// this class can take the same lock and block that write.
		/// </summary>
		private static object mImageLock = new object();
		/// <summary>
		/// This flag starts false and, in this class, only ever changes to true. It is read at the
		/// outer check without the lock and again at the inner check inside the lock. Once it is
		/// true, every later call to FinishImageInitialization does nothing.
		/// </summary>
		private static bool mFinishImageInitialization = false;

		/// <summary>
		/// Finishes creation of Image Objects - called when an Image Page is first loaded
		/// </summary>
		public static void FinishImageInitialization()
		{
			// This is the fast path. After the first call has finished, later calls skip both the
			// resource lookup and the lock, so calling the method each time an image page loads
			// costs only one field read. Until then, the lookup and the locked section run.
			if (!mFinishImageInitialization)
			{
				// The key is built from the first table entry's category and resource name plus an
				// extension: "Arrows" + "/" + "ArrowLeft" + ".png" gives "Arrows/ArrowLeft.png".
				// TryFindResource returns null instead of throwing when the key is missing, and
				// the result is discarded, so only the lookup itself has an effect here. This line
				// needs a running WPF application, because Application.Current is dereferenced
				// without a null check.
				Object _ignored = System.Windows.Application.Current.TryFindResource("Arrows/ArrowLeft.png");

				// The lock is taken before the try block, so the finally block runs only once the
				// monitor is held. That means Exit is never called for a lock this thread does not
				// own. The pattern has the same effect as a lock statement on mImageLock.
				Monitor.Enter(mImageLock);
				// The guarded section is kept to the flag write alone. The resource lookup above
				// runs outside the lock, so a slow lookup never blocks another caller that is
				// waiting on mImageLock.
				try
				{
					// The flag is checked a second time because another thread may have set it
					// between the unlocked check and taking the lock. With the second check, the
					// write happens only when the flag is still false, and the flag goes from
					// false to true exactly once.
					if (!mFinishImageInitialization)
						mFinishImageInitialization = true;
				}
				// Always do a finally so that in case of error we don't leave a lock in place.
				finally
				{
					// Monitor.Exit must run on the same thread that called Enter, or it throws
					// SynchronizationLockException. That holds here because the whole method runs
					// on one thread, and placing Exit in the finally block releases the lock even
					// if the guarded code throws.
					Monitor.Exit(mImageLock);
				}
			}
		}

		/// <summary>
		/// Private array of image info objects for the full LannoRex Image Library
		/// </summary>
		static LibraryImageInfo[] mImageInfos = new LibraryImageInfo[]
		{
			new LibraryImageInfo("Arrows", "ArrowLeft", "Left", "blue", "gray", "round", "direction", "west", "point", "arrows", "arrow", "left"),
			new LibraryImageInfo("Arrows", "ArrowUp", "Up", "blue", "gray", "round", "direction", "north", "point", "arrows", "arrow", "up"),
			new LibraryImageInfo("Arrows", "ArrowDown", "Down", "blue", "gray", "round", "direction", "south", "point", "arrows", "arrow", "down"),
			new LibraryImageInfo("Arrows", "ArrowRight", "Right", "blue", "gray", "round", "direction", "east", "point", "arrows", "arrow", "right"),
			new LibraryImageInfo("Arrows", "Symbol Arrow Left", "Left 2", "green", "direction", "west", "point", "arrows", "arrow", "left"),
			new LibraryImageInfo("Arrows", "Symbol Arrow Up", "Up 2", "green", "direction", "north", "point", "arrows", "arrow", "up"),
			new LibraryImageInfo("Arrows", "Symbol Arrow Down", "Down 2", "green", "direction", "south", "point", "arrows", "arrow", "down"),
			new LibraryImageInfo("Arrows", "Symbol Arrow Right", "Right 2", "green", "direction", "east", "point", "arrows", "arrow", "right"),
			new LibraryImageInfo("Buttons", "Power On", "On", "power", "button", "buttons", "on", "green", "switch", "round", "status", "indicator"),
			new LibraryImageInfo("Buttons", "Power Off", "Off", "power", "button", "buttons", "off", "red", "switch", "round", "status", "indicator"),
			new LibraryImageInfo("Buttons", "Symbol Stop", "Stop", "button", "buttons", "red", "round", "stop", "media", "play control", "square"),
			new LibraryImageInfo("Buttons", "Symbol Check", "Check", "button", "buttons", "green", "yes", "check", "round", "ok", "okay", "go"),
			new LibraryImageInfo("Buttons", "Symbol Cancel", "Cancel", "button", "buttons", "red", "no", "cancel", "round", "abort"),
			new LibraryImageInfo("Buttons", "Symbol Refresh", "Refresh", "button", "buttons", "green", "round", "refresh", "sync", "cycle", "synchronize", "arrows", "arrow"),
			new LibraryImageInfo("Buttons", "Symbol Add", "Add", "button", "buttons", "green", "round", "math", "plus", "add", "addition", "include"),
			new LibraryImageInfo("Buttons", "Symbol Restrict", "Subtract", "button", "buttons", "red", "round", "subtract", "minus", "subtraction", "math", "exclude", "restrict"),
			new LibraryImageInfo("Buttons", "Symbol Question", "Question", "button", "buttons", "round", "blue", "question", "help", "info"),
			new LibraryImageInfo("Buttons", "Symbol Information", "Info", "button", "buttons", "round", "blue", "info", "information", "help", "i"),
			new LibraryImageInfo("Buttons", "Symbol Error", "Error", "button", "buttons", "round", "red", "exclamation", "error", "warning", "stop", "!"),
			new LibraryImageInfo("Buttons", "Symbol Delete", "Delete", "button", "buttons", "round", "red", "delete", "x", "stop", "cancel", "abort", "error"),
			new LibraryImageInfo("Buttons", "Symbol Configuration", "Configuration", "button", "buttons", "round", "blue", "gear", "settings", "configuration", "setting", "properties", "property", "configure", "setup", "set up"),
			new LibraryImageInfo("Buttons", "Bluetooth", "Bluetooth", "button", "buttons", "status", "blue", "round", "bluetooth", "indicator"),
			new LibraryImageInfo("Buttons (Black)", "Black Left", "Black Left", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "black", "left", "west"),
			new LibraryImageInfo("Buttons (Black)", "Black Up", "Black Up", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "black", "up", "north"),
			new LibraryImageInfo("Buttons (Black)", "Black Down", "Black Down", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "black", "down", "south"),
			new LibraryImageInfo("Buttons (Black)", "Black Right", "Black Right", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "black", "right", "east"),
			new LibraryImageInfo("Buttons (Black)", "Black Skip to Start", "Black Skip to Start", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "restart", "start", "skip", "rewind", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Skip Backward", "Black Skip Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "skip", "step", "rewind", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Backward", "Black Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "rewind", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Step Left", "Black Step Left", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "frame", "reverse", "step", "rewind", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Stop", "Black Stop", "button", "buttons", "round", "media", "play control", "video", "music", "stop", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Pause", "Black Pause", "button", "buttons", "round", "media", "play control", "video", "music", "pause", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Play", "Black Play", "button", "buttons", "round", "media", "play control", "video", "music", "play", "start", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Step Right", "Black Step Right", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "ahead", "step", "frame", "advance", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Forward", "Black Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Skip Forward", "Black Skip Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "step", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Skip to End", "Black Skip to End", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "end", "finish", "step", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Refresh", "Black Refresh", "button", "buttons", "round", "refresh", "sync", "cycle", "synchronize", "black", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (Black)", "Black Redo", "Black Redo", "button", "buttons", "round", "redo", "edit", "black", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (Black)", "Black Add", "Black Add", "button", "buttons", "round", "math", "plus", "add", "addition", "include", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Restrict", "Black Subtract", "button", "buttons", "round", "subtract", "minus", "subtraction", "math", "exclude", "restrict", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Sound", "Black Sound", "button", "buttons", "round", "sound", "microphone", "mic", "audio", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Question", "Black Question", "button", "buttons", "round", "question", "help", "info", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Information", "Black Info", "button", "buttons", "round", "info", "information", "help", "i", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Error", "Black Error", "button", "buttons", "round", "exclamation", "error", "warning", "stop", "!", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Delete", "Black Delete", "button", "buttons", "round", "delete", "x", "stop", "cancel", "abort", "error", "black"),
			new LibraryImageInfo("Buttons (Black)", "Black Configuration", "Black Configuration", "button", "buttons", "round", "gear", "settings", "configuration", "setting", "properties", "property", "configure", "setup", "set up", "black"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Left", "Blue Left", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "blue", "left", "west"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Up", "Blue Up", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "blue", "up", "north"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Down", "Blue Down", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "blue", "down", "south"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Right", "Blue Right", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "blue", "right", "east"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Skip to Start", "Blue Skip to Start", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "restart", "start", "skip", "rewind", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Skip Backward", "Blue Skip Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "skip", "step", "rewind", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Backward", "Blue Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "rewind", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Step Left", "Blue Step Left", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "frame", "reverse", "step", "rewind", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Stop", "Blue Stop", "button", "buttons", "round", "media", "play control", "video", "music", "stop", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Pause", "Blue Pause", "button", "buttons", "round", "media", "play control", "video", "music", "pause", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Play", "Blue Play", "button", "buttons", "round", "media", "play control", "video", "music", "play", "start", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Step Right", "Blue Step Right", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "ahead", "step", "frame", "advance", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Forward", "Blue Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Skip Forward", "Blue Skip Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "step", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Skip to End", "Blue Skip to End", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "end", "finish", "step", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Refresh", "Blue Refresh", "button", "buttons", "round", "refresh", "sync", "cycle", "synchronize", "blue", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Redo", "Blue Redo", "button", "buttons", "round", "redo", "edit", "blue", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Add", "Blue Add", "button", "buttons", "round", "math", "plus", "add", "addition", "include", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Restrict", "Blue Subtract", "button", "buttons", "round", "subtract", "minus", "subtraction", "math", "exclude", "restrict", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Sound", "Blue Sound", "button", "buttons", "round", "sound", "microphone", "mic", "audio", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Question", "Blue Question", "button", "buttons", "round", "question", "help", "info", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Information", "Blue Info", "button", "buttons", "round", "info", "information", "help", "i", "blue"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Error", "Blue Error"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Delete", "Blue Delete"),
			new LibraryImageInfo("Buttons (Blue)", "Blue Configuration", "Blue Configuration", "button", "buttons", "round", "gear", "settings", "configuration", "setting", "properties", "property", "configure", "setup", "set up", "blue"),
			new LibraryImageInfo("Buttons (Green)", "Green Left", "Green Left", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "green", "left", "west"),
			new LibraryImageInfo("Buttons (Green)", "Green Up", "Green Up", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "green", "up", "north"),
			new LibraryImageInfo("Buttons (Green)", "Green Down", "Green Down", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "green", "down", "south"),
			new LibraryImageInfo("Buttons (Green)", "Green Right", "Green Right", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "green", "right", "east"),
			new LibraryImageInfo("Buttons (Green)", "Green Skip to Start", "Green Skip to Start", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "restart", "start", "skip", "rewind", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Skip Backward", "Green Skip Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "skip", "step", "rewind", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Backward", "Green Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "rewind", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Step Left", "Green Step Left", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "frame", "reverse", "step", "rewind", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Stop", "Green Stop", "button", "buttons", "round", "media", "play control", "video", "music", "stop", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Pause", "Green Pause", "button", "buttons", "round", "media", "play control", "video", "music", "pause", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Play", "Green Play", "button", "buttons", "round", "media", "play control", "video", "music", "play", "start", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Step Right", "Green Step Right", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "ahead", "step", "frame", "advance", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Forward", "Green Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Skip Forward", "Green Skip Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "step", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Skip to End", "Green Skip to End", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "end", "finish", "step", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Refresh", "Green Refresh", "button", "buttons", "round", "refresh", "sync", "cycle", "synchronize", "green", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (Green)", "Green Redo", "Green Redo", "button", "buttons", "round", "redo", "edit", "green", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (Green)", "Green Add", "Green Add", "button", "buttons", "round", "math", "plus", "add", "addition", "include", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Restrict", "Green Subtract", "button", "buttons", "round", "subtract", "minus", "subtraction", "math", "exclude", "restrict", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Sound", "Green Sound", "button", "buttons", "round", "sound", "microphone", "mic", "audio", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Question", "Green Question", "button", "buttons", "round", "question", "help", "info", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Information", "Green Info", "button", "buttons", "round", "info", "information", "help", "i", "green"),
			new LibraryImageInfo("Buttons (Green)", "Green Error", "Green Error"),
			new LibraryImageInfo("Buttons (Green)", "Green Delete", "Green Delete"),
			new LibraryImageInfo("Buttons (Green)", "Green Configuration", "Green Configuration", "button", "buttons", "round", "gear", "settings", "configuration", "setting", "properties", "property", "configure", "setup", "set up", "green"),
			new LibraryImageInfo("Buttons (Red)", "Red Left", "Red Left", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "red", "left", "west"),
			new LibraryImageInfo("Buttons (Red)", "Red Up", "Red Up", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "red", "up", "north"),
			new LibraryImageInfo("Buttons (Red)", "Red Down", "Red Down", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "red", "down", "south"),
			new LibraryImageInfo("Buttons (Red)", "Red Right", "Red Right", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "red", "right", "east"),
			new LibraryImageInfo("Buttons (Red)", "Red Skip to Start", "Red Skip to Start", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "restart", "start", "skip", "rewind", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Skip Backward", "Red Skip Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "skip", "step", "rewind", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Backward", "Red Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "rewind", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Step Left", "Red Step Left", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "frame", "reverse", "step", "rewind", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Stop", "Red Stop", "button", "buttons", "round", "media", "play control", "video", "music", "stop", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Pause", "Red Pause", "button", "buttons", "round", "media", "play control", "video", "music", "pause", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Play", "Red Play", "button", "buttons", "round", "media", "play control", "video", "music", "play", "start", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Step Right", "Red Step Right", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "ahead", "step", "frame", "advance", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Forward", "Red Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Skip Forward", "Red Skip Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "step", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Skip to End", "Red Skip to End", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "end", "finish", "step", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Refresh", "Red Refresh", "button", "buttons", "round", "refresh", "sync", "cycle", "synchronize", "red", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (Red)", "Red Redo", "Red Redo", "button", "buttons", "round", "redo", "edit", "red", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (Red)", "Red Add", "Red Add", "button", "buttons", "round", "math", "plus", "add", "addition", "include", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Restrict", "Red Subtract", "button", "buttons", "round", "subtract", "minus", "subtraction", "math", "exclude", "restrict", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Sound", "Red Sound", "button", "buttons", "round", "sound", "microphone", "mic", "audio", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Question", "Red Question", "button", "buttons", "round", "question", "help", "info", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Information", "Red Info", "button", "buttons", "round", "info", "information", "help", "i", "red"),
			new LibraryImageInfo("Buttons (Red)", "Red Error", "Red Error"),
			new LibraryImageInfo("Buttons (Red)", "Red Delete", "Red Delete"),
			new LibraryImageInfo("Buttons (Red)", "Red Configuration", "Red Configuration", "button", "buttons", "round", "gear", "settings", "configuration", "setting", "properties", "property", "configure", "setup", "set up", "red"),
			new LibraryImageInfo("Buttons (White)", "White Left", "White Left", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "white", "left", "west"),
			new LibraryImageInfo("Buttons (White)", "White Up", "White Up", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "white", "up", "north"),
			new LibraryImageInfo("Buttons (White)", "White Down", "White Down", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "white", "down", "south"),
			new LibraryImageInfo("Buttons (White)", "White Right", "White Right", "button", "buttons", "round", "direction", "arrow", "arrows", "point", "white", "right", "east"),
			new LibraryImageInfo("Buttons (White)", "White Skip to Start", "White Skip to Start", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "restart", "start", "skip", "rewind", "white"),
			new LibraryImageInfo("Buttons (White)", "White Skip Backward", "White Skip Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "skip", "step", "rewind", "white"),
			new LibraryImageInfo("Buttons (White)", "White Backward", "White Backward", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "reverse", "rewind", "white"),
			new LibraryImageInfo("Buttons (White)", "White Step Left", "White Step Left", "button", "buttons", "round", "media", "play control", "video", "music", "back", "backward", "backwards", "frame", "reverse", "step", "rewind", "white"),
			new LibraryImageInfo("Buttons (White)", "White Stop", "White Stop", "button", "buttons", "round", "media", "play control", "video", "music", "stop", "white"),
			new LibraryImageInfo("Buttons (White)", "White Pause", "White Pause", "button", "buttons", "round", "media", "play control", "video", "music", "pause", "white"),
			new LibraryImageInfo("Buttons (White)", "White Play", "White Play", "button", "buttons", "round", "media", "play control", "video", "music", "play", "start", "white"),
			new LibraryImageInfo("Buttons (White)", "White Step Right", "White Step Right", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "ahead", "step", "frame", "advance", "white"),
			new LibraryImageInfo("Buttons (White)", "White Forward", "White Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "white"),
			new LibraryImageInfo("Buttons (White)", "White Skip Forward", "White Skip Forward", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "step", "white"),
			new LibraryImageInfo("Buttons (White)", "White Skip to End", "White Skip to End", "button", "buttons", "round", "media", "play control", "video", "music", "forward", "fast forward", "ahead", "skip", "end", "finish", "step", "white"),
			new LibraryImageInfo("Buttons (White)", "White Refresh", "White Refresh", "button", "buttons", "round", "refresh", "sync", "cycle", "synchronize", "white", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (White)", "White Redo", "White Redo", "button", "buttons", "round", "redo", "edit", "white", "arrows", "arrow"),
			new LibraryImageInfo("Buttons (White)", "White Add", "White Add", "button", "buttons", "round", "math", "plus", "add", "addition", "include", "white"),
			new LibraryImageInfo("Buttons (White)", "White Restrict", "White Subtract", "button", "buttons", "round", "subtract", "minus", "subtraction", "math", "exclude", "restrict", "white"),
			new LibraryImageInfo("Buttons (White)", "White Sound", "White Sound", "button", "buttons", "round", "sound", "microphone", "mic", "audio", "white"),
			new LibraryImageInfo("Buttons (White)", "White Question", "White Question", "button", "buttons", "round", "question", "help", "info", "white"),
			new LibraryImageInfo("Buttons (White)", "White Information", "White Info", "button", "buttons", "round", "info", "information", "help", "i", "white"),
			new LibraryImageInfo("Buttons (White)", "White Error", "White Error"),
			new LibraryImageInfo("Buttons (White)", "White Delete", "White Delete"),
			new LibraryImageInfo("Buttons (White)", "White Configuration", "White Configuration", "button", "buttons", "round", "gear", "settings", "configuration", "setting", "properties", "property", "configure", "setup", "set up", "white"),
			new LibraryImageInfo("Date & Time", "Clock", "Clock", "time", "analog", "hour", "minute", "clock", "round", "black", "white", "hands", "hand"),
			new LibraryImageInfo("Date & Time", "Clock Plain", "Clock 2", "time", "analog", "hour", "minute", "clock", "round", "blue", "white", "hands", "hand"),
			new LibraryImageInfo("Date & Time", "Calendar 1 Day", "Calendar", "date", "calendar", "week", "blue", "white", "days", "day", "month", "schedule"),
			new LibraryImageInfo("Date & Time", "Calendar 31 Days", "Calendar 31", "date", "calendar", "week", "red", "orange", "white", "days", "day", "31", "month", "schedule"),
			new LibraryImageInfo("Devices", "Computer Black", "Computer", "device", "devices", "computer", "tower", "monitor", "pc", "screen", "display", "desktop", "system", "black", "blue"),
			new LibraryImageInfo("Devices", "LapTop", "Laptop", "device", "devices", "computer", "laptop", "monitor", "pc", "screen", "display", "system", "black", "blue", "mobile"),
			new LibraryImageInfo("Devices", "Monitor", "Monitor", "device", "devices", "computer", "monitor", "screen", "display", "black", "blue", "output"),
			new LibraryImageInfo("Devices", "Printer", "Printer", "device", "devices", "printer", "color", "photo", "photograph", "laser", "inkjet", "bubblejet", "ink", "toner", "white", "document", "output"),
			new LibraryImageInfo("Devices", "Scanner", "Scanner", "device", "devices", "scanner", "documents", "document", "white", "scan", "input"),
			new LibraryImageInfo("Devices", "Projector", "Projector", "device", "devices", "projector", "display", "output", "black", "screen", "monitor", "presentation", "meeting"),
			new LibraryImageInfo("Devices", "Wacom Tablet", "Wacom Tablet", "device", "devices", "input", "table", "wacom", "stylus", "white", "blue", "drawing", "painting", "art", "imaging", "image"),
			new LibraryImageInfo("Devices", "Camera", "Camera", "device", "devices", "camera", "film", "slr", "lens", "focus", "black", "photography"),
			new LibraryImageInfo("Devices", "Digital Camera", "Digital Camera", "device", "devices", "input", "camera", "lens", "blue", "digital", "ccd", "imaging", "photography"),
			new LibraryImageInfo("Devices", "Video Camera", "Video Camera", "device", "devices", "white", "blue", "digicam", "camcorder", "video", "input", "camera", "recording", "movies", "movie"),
			new LibraryImageInfo("Devices", "Smart Phone", "PDA", "device", "devices", "phone", "smartphone", "pda", "white", "gray", "grey", "blue", "screen", "keyboard", "handheld", "smart", "mobile"),
			new LibraryImageInfo("Devices", "PDA Mobile", "Phone", "device", "devices", "phone", "smartphone", "white", "gray", "grey", "yellow", "orange", "screen", "keyboard", "handheld", "smart", "mobile"),
			new LibraryImageInfo("Devices", "GPS Navigation", "GPS", "device", "devices", "gps", "navigation", "map", "white", "gray", "grey", "drive", "driving", "road", "roads", "travel", "traveling", "travelling", "direction", "directions", "maps", "car", "cars", "pda", "smartphone", "smart", "phone", "handheld", "mobile"),
			new LibraryImageInfo("Devices", "accessories-calculator.Brush", "Calculator", "device", "devices", "calculator", "gray", "grey", "handheld", "math", "mathematics"),
			new LibraryImageInfo("Devices", "System Monitors", "Monitors", "device", "devices", "system", "monitor", "monitors", "blue", "white", "status"),
			new LibraryImageInfo("Devices", "System Monitors Online", "Monitors On", "device", "devices", "system", "monitor", "monitors", "green", "white", "on", "status"),
			new LibraryImageInfo("Devices", "System Monitors Offline", "Monitors Off", "device", "devices", "system", "monitor", "monitors", "black", "white", "off", "status"),
			new LibraryImageInfo("Documents", "Document", "Document", "documents", "document", "papers", "paper", "blank", "sheets", "sheet", "text", "files", "file", "new", "pages", "page", "empty", "white"),
			new LibraryImageInfo("Documents", "Document Web", "Web Page", "document", "documents", "paper", "sheet", "text", "file", "page", "web page", "web", "internet", "rich text", "rich", "html", "hypertext", "layout"),
			new LibraryImageInfo("Documents", "Pen", "Pen", "pens", "pen", "writing", "write", "ink", "handheld", "office", "tool", "black", "gold"),
			new LibraryImageInfo("Documents", "Edit", "Pencil", "pencils", "pencil", "writing", "write", "lead", "graphite", "handheld", "office", "tool", "erase", "eraser", "yellow"),
			new LibraryImageInfo("Documents", "Attach Notes", "Note", "documents", "document", "attach", "paperclips", "paperclip", "clips", "clip", "sticky notes", "sticky note", "sticky", "attachments", "attachment", "yellow", "notes", "note"),
			new LibraryImageInfo("Documents", "Text Document", "Text", "documents", "document", "paper", "sheets", "sheet", "text", "files", "file", "pages", "page", "white"),
			new LibraryImageInfo("Documents", "Edit Text Document", "Edit", "documents", "document", "paper", "sheets", "sheet", "text", "files", "file", "pages", "page", "white", "edit", "pencils", "pencil", "write", "writing", "editing"),
			new LibraryImageInfo("Documents", "edit-cut.Brush", "Cut", "cut", "scissors", "red", "edit", "document", "clipboard", "move"),
			new LibraryImageInfo("Documents", "edit-copy.Brush", "Copy", "copy", "edit", "document", "paper", "white", "clipboard", "duplicate", "clone"),
			new LibraryImageInfo("Documents", "edit-paste.Brush", "Paste", "paste", "edit", "document", "paper", "white", "brown", "clipboard", "clipboards", "duplicate", "clone", "insert"),
			new LibraryImageInfo("Documents", "Document Font Text", "Font", "documents", "document", "paper", "sheets", "sheet", "text", "files", "file", "pages", "page", "white", "edit", "fonts", "font", "blue", "T", "editing"),
			new LibraryImageInfo("Documents", "Document Settings", "Document Settings", "documents", "document", "paper", "sheets", "sheet", "files", "file", "pages", "page", "white", "edit", "settings", "gears", "gear", "configuration", "properties", "property"),
			new LibraryImageInfo("Documents", "Book Dictionary", "Dictionary", "books", "book", "dictionary", "dictionaries", "words", "word", "blue", "hardcover", "letters", "letter"),
			new LibraryImageInfo("Documents", "Book Help Manual", "Manual", "books", "book", "blue", "hardcover", "?", "help", "manuals", "manual"),
			new LibraryImageInfo("Documents", "Book Write", "Book", "books", "book", "words", "word", "blue", "hardcover", "pens", "pen", "write", "writing", "edit", "editing"),
			new LibraryImageInfo("Documents", "Directory", "Directory", "books", "book", "blue", "yellow", "gold", "directory", "directories", "phone", "phone book", "phonebook"),
			new LibraryImageInfo("Documents", "1270295409.Brush", "Presentation", "presentations", "presentation", "whiteboard", "chart", "event", "display", "screen"),
			new LibraryImageInfo("Documents", "PieChart", "Pie Chart"),
			new LibraryImageInfo("Documents", "LineChart", "Line Chart"),
			new LibraryImageInfo("Documents", "ColumnChart", "Column Chart"),
			new LibraryImageInfo("Documents", "BarChart", "Bar Chart"),
			new LibraryImageInfo("File Types", "Document Code", "Code File", "files", "file", "web", "internet", "web page", "content", "page", "text", "code"),
			new LibraryImageInfo("File Types", "Document Code HTML", "HTML File", "files", "file", "web", "internet", "web page", "content", "page", "html", "hypertext"),
			new LibraryImageInfo("File Types", "Document Code XML", "XML File", "files", "file", "web", "internet", "web page", "content", "page", "xml", "data"),
			new LibraryImageInfo("File Types", "Document Code VBS", "VBS File", "files", "file", "web", "internet", "web page", "content", "page", "vbscript", "visual basic", "vbs", "vb script", "script", "scripting"),
			new LibraryImageInfo("File Types", "Document Code PHP", "PHP File", "files", "file", "web", "internet", "web page", "content", "page", "php", "script", "scripting"),
			new LibraryImageInfo("File Types", "Document Code JSP", "JSP File", "files", "file", "web", "internet", "web page", "content", "page", "javaserver page", "javaserver", "javaserver pages", "jsp", "java"),
			new LibraryImageInfo("File Types", "Document Code JS", "JS File", "files", "file", "web", "internet", "web page", "content", "page", "javascript", "java", "js", "script", "scripting"),
			new LibraryImageInfo("File Types", "Document Code CSS", "CSS File", "files", "file", "web", "internet", "web page", "content", "page", "css", "content style sheets", "content style sheet", "stylesheets", "stylesheet", "style sheet", "style sheets"),
			new LibraryImageInfo("File Types", "Document Code ASP", "ASP File", "files", "file", "web", "internet", "web page", "content", "page", "asp", "active server page", "active server pages", "script", "scripting"),
			new LibraryImageInfo("Files & Folders", "Hard Drive", "Hard Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "internal", "sata", "ide", "raid"),
			new LibraryImageInfo("Files & Folders", "External Hard Drive", "External Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "external", "usb", "sata", "ide", "raid"),
			new LibraryImageInfo("Files & Folders", "CD Drive", "CD Drive", "discs", "disc", "disks", "disk", "white", "drive", "cd drive", "dvd drive", "bluray drive", "blu-ray drive", "blu ray drive", "cd", "dvd", "bluray", "blu-ray", "blu ray", "disc drive", "disk drive", "internal", "storage", "music", "songs", "song", "files", "file", "audio", "video"),
			new LibraryImageInfo("Files & Folders", "DVD Drive", "DVD Drive", "discs", "disc", "disks", "disk", "white", "drive", "cd drive", "disc drive", "disk drive", "cd", "internal", "storage", "music", "songs", "song", "files", "file", "audio", "video"),
			new LibraryImageInfo("Files & Folders", "Floppy Drive", "Floppy Drive", "discs", "disc", "disks", "disk", "white", "floppies", "floppy", "floppy drive", "floppy disk drive", "drives", "drive", "storage", "internal"),
			new LibraryImageInfo("Files & Folders", "Music Hard Drive", "Music Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "internal", "sata", "ide", "raid", "music", "songs", "song"),
			new LibraryImageInfo("Files & Folders", "Music External Hard Drive", "External Music Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "external", "usb", "sata", "ide", "raid", "music", "songs", "song"),
			new LibraryImageInfo("Files & Folders", "Folder", "Folder", "folders", "directories", "directory", "folder", "files", "file", "empty", "beige", "yellow", "storage"),
			new LibraryImageInfo("Files & Folders", "Folder Vista Blue", "Blue Folder", "folders", "directories", "directory", "folder", "files", "file", "empty", "blue", "storage"),
			new LibraryImageInfo("Files & Folders", "Folder Favorites", "Favorites Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "favorites", "favorite", "star"),
			new LibraryImageInfo("Files & Folders", "History Folder", "History Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "history"),
			new LibraryImageInfo("Files & Folders", "Folder Secure", "Secure Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "secure", "security", "padlock", "lock"),
			new LibraryImageInfo("Files & Folders", "Document Folder", "Document Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "documents", "document"),
			new LibraryImageInfo("Files & Folders", "Photo Folder", "Picture Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "media", "photos", "photo", "pictures", "picture", "images", "image", "imaging"),
			new LibraryImageInfo("Files & Folders", "Music Folder", "Music Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "music", "songs", "song", "sounds", "sound", "media", "audio"),
			new LibraryImageInfo("Files & Folders", "Folder Contacts", "Contact Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "contacts", "contact", "people", "person"),
			new LibraryImageInfo("Files & Folders", "Folders", "Folders", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage"),
			new LibraryImageInfo("Files & Folders", "Recycle Bin", "Recycle Bin", "folders", "directories", "directory", "folder", "files", "file", "clear", "transparent", "blue", "recycling", "recycle", "recycle bin", "bin", "trash", "garbage", "empty"),
			new LibraryImageInfo("Files & Folders", "Recycle Bin Full", "Full Recycle Bin", "folders", "directories", "directory", "folder", "files", "file", "clear", "transparent", "blue", "recycling", "recycle", "recycle bin", "bin", "trash", "garbage", "full", "papers", "paper"),
			new LibraryImageInfo("Files & Folders", "Save", "Floppy", "discs", "disc", "disks", "disk", "black", "floppies", "floppy", "floppy disks", "floppy disk", "storage", "files", "file", "save"),
			new LibraryImageInfo("Files & Folders", "Shortcut", "Shortcut", "files", "file", "shortcuts", "shortcut", "arrows", "arrow", "icons", "icon"),
			new LibraryImageInfo("Files & Folders", "Search Folder", "Search Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "search", "find", "zoom", "magnifier", "magnify", "magnifying glass", "magnifying glasses"),
			new LibraryImageInfo("Files & Folders", "Search Folder Vista Blue", "Search Blue Folder", "folders", "directories", "directory", "folder", "files", "file", "blue", "storage", "search", "find", "zoom", "magnifier", "magnify", "magnifying glass", "magnifying glasses"),
			new LibraryImageInfo("Files & Folders", "Search Document Folder", "Search Document Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "search", "documents", "document", "find", "zoom", "magnifier", "magnify", "magnifying glass", "magnifying glasses"),
			new LibraryImageInfo("Files & Folders", "Search Photo Folder", "Search Picture Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "search", "find", "zoom", "magnifier", "magnify", "magnifying glass", "magnifying glasses", "media", "photos", "photo", "pictures", "picture", "images", "image", "imaging"),
			new LibraryImageInfo("Files & Folders", "Move to Folder", "Move to Folder", "folders", "directories", "directory", "folder", "files", "file", "move", "move to", "beige", "yellow", "green", "arrows", "arrow"),
			new LibraryImageInfo("Files & Folders", "Copy to Folder", "Copy to Folder", "folders", "directories", "directory", "folder", "files", "file", "copy", "copy to", "beige", "yellow", "green", "arrows", "arrow"),
			new LibraryImageInfo("Files & Folders", "Sync Hard Drive", "Sync Hard Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "files", "file", "internal", "sata", "ide", "raid", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "transferring"),
			new LibraryImageInfo("Files & Folders", "Sync External Hard Drive", "Sync External Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "files", "file", "external", "usb", "sata", "ide", "raid", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "transferring"),
			new LibraryImageInfo("Files & Folders", "Sync Music Hard Drive", "Sync Music Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "internal", "sata", "ide", "raid", "music", "songs", "song", "audio", "files", "file", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "transferring"),
			new LibraryImageInfo("Files & Folders", "Sync Music External Hard Drive", "Sync External Music Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "external", "usb", "sata", "ide", "raid", "music", "songs", "song", "audio", "files", "file", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "transferring"),
			new LibraryImageInfo("Files & Folders", "Sync Folder", "Sync Folder", "folders", "directories", "directory", "folder", "files", "file", "empty", "beige", "yellow", "storage", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "transferring"),
			new LibraryImageInfo("Files & Folders", "Sync Folders", "Sync Folders", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "transferring"),
			new LibraryImageInfo("General", "Arrow Sync", "Sync", "sync", "synchronize", "refresh", "green", "arrows", "arrow"),
			new LibraryImageInfo("General", "edit-redo.Brush", "Redo", "edit", "documents", "document", "editing", "blue"),
			new LibraryImageInfo("General", "edit-undo.Brush", "Undo", "edit", "documents", "document", "editing", "blue"),
			new LibraryImageInfo("General", "Search", "Search", "search", "find", "zoom", "magnifier", "magnify", "magnifying glass", "magnifying glasses", "clear", "transparent", "black"),
			new LibraryImageInfo("General", "Symbol Warning", "Warning", "warning", "error", "caution", "!", "exclamation", "yellow", "yield"),
			new LibraryImageInfo("General", "Symbol Settings", "Settings", "gear", "settings", "configuration", "properties", "property", "configure", "setup", "set up", "gray", "silver", "metal"),
			new LibraryImageInfo("General", "Tools", "Tools", "tools", "tool", "hammer", "wrench", "metal", "gray", "grey", "silver", "black"),
			new LibraryImageInfo("General", "Wizard Wand", "Wizard", "wands", "wand", "stars", "star", "wizard", "magic", "black", "yellow"),
			new LibraryImageInfo("General", "system-log-out.Brush", "Log Out", "exit", "log out", "logout", "sign out", "signout", "close", "leave", "red", "doors", "door", "arrows", "arrow"),
			new LibraryImageInfo("General", "preferences-desktop-accessibility.Brush", "Accessibility", "accessible", "accessibility", "handicap", "blue", "handicapped", "wheelchair"),
			new LibraryImageInfo("General", "Thumbtack_Pushpin.Brush", "Pin", "pins", "pin", "documents", "document", "notes", "note", "sticky", "stick", "tacks", "tack", "thumbtacks", "thumbtack", "pushpins", "pushpin"),
			new LibraryImageInfo("General", "Shipping Box Open", "Open Box", "boxes", "box", "open", "empty", "packing", "shipping", "package", "packaging"),
			new LibraryImageInfo("General", "Shipping Box Closed", "Box", "boxes", "box", "closed", "full", "shipping", "package", "packaging", "packing", "packed"),
			new LibraryImageInfo("General", "Shipping Boxes Closed", "Boxes", "boxes", "box", "closed", "full", "shipping", "package", "packaging", "packing", "packed"),
			new LibraryImageInfo("General", "weather-storm.Brush", "Storm", "clouds", "cloud", "lightning", "storms", "storm", "grey", "gray", "rain", "weather", "forecast"),
			new LibraryImageInfo("General", "Entertainment", "Entertainment", "entertainment", "masks", "mask", "blue", "gold", "yellow", "plays", "play", "acting", "shows", "show"),
			new LibraryImageInfo("General", "Bike", "Bike", "bike", "motorbike", "motorcycle", "vehicles", "vehicle", "wheels", "wheel", "black", "ride", "riding", "traveling", "driving", "drive"),
			new LibraryImageInfo("General", "Plane", "Plane", "vehicles", "vehicle", "wings", "wing", "white", "traveling", "plane", "airplane", "airliner", "jet", "flying", "flight", "air travel"),
			new LibraryImageInfo("General", "Construction Tractor", "Bulldozer", "vehicles", "vehicle", "wheels", "wheel", "yellow", "construction", "bulldozer", "tractor"),
			new LibraryImageInfo("General", "Ambulance", "Ambulance", "vehicles", "vehicle", "ambulance", "wheels", "wheel", "white", "medicine", "medical", "emergency", "hospitals", "hospital", "emergencies", "illness", "accident", "injury", "injuries", "ems", "911"),
			new LibraryImageInfo("General", "Gaming", "Wheel", "wheel", "steering", "steering wheel", "games", "game", "gaming", "input", "devices", "device", "racing", "race", "usb", "black"),
			new LibraryImageInfo("General", "Helmet", "Helmet", "helmet", "clothing", "clothes", "sports", "sport", "football", "red", "safety"),
			new LibraryImageInfo("General", "Home Simple", "Home", "home", "door", "roof", "white", "red", "house", "living", "dwelling", "residence", "residential"),
			new LibraryImageInfo("General", "Magnet", "Magnet", "magnet", "red", "pole", "north", "south", "magnetic", "metal"),
			new LibraryImageInfo("General", "Certificate", "Certificate", "certificate", "check", "gold", "guarantee", "assurance", "assure", "round", "satisfy", "satisfaction"),
			new LibraryImageInfo("General", "Symbol New", "Symbol 2", "certificate", "blank", "gold", "guarantee", "assurance", "assure", "round", "satisfy", "satisfaction"),
			new LibraryImageInfo("General", "Certificate Satisfaction 2", "Certificate 3", "certificate", "check", "blue", "guarantee", "assurance", "assure", "round", "satisfy", "satisfaction", "100", "100%"),
			new LibraryImageInfo("Internet & Email", "Internet", "Web", "online", "internet", "web", "www", "world wide web", "world", "globe", "blue"),
			new LibraryImageInfo("Internet & Email", "Internet Search", "Web Search", "online", "internet", "web", "www", "world wide web", "search", "find", "zoom", "magnifier", "magnify", "magnifying glass", "magnifying glasses", "search engine", "web search", "world", "globe", "blue"),
			new LibraryImageInfo("Internet & Email", "Internet Secure", "Web Security", "online", "internet", "web", "www", "world wide web", "security", "padlock", "lock", "secure", "web security", "world", "globe", "blue"),
			new LibraryImageInfo("Internet & Email", "Online Directory", "Web Directory", "online", "internet", "web", "www", "world wide web", "directory", "directories", "web directory", "listing", "world", "globe", "blue"),
			new LibraryImageInfo("Internet & Email", "Web System", "Web System", "online", "internet", "web", "www", "world wide web", "systems", "system", "monitors", "monitor", "web systems", "web system", "remote systems", "remote system", "remote", "world", "globe", "blue"),
			new LibraryImageInfo("Internet & Email", "Web Folder", "Web Folder", "online", "internet", "web", "www", "world wide web", "folders", "directories", "directory", "folder", "files", "file", "web folders", "web folder", "remote folders", "remote folder", "world", "globe", "blue", "beige", "yellow"),
			new LibraryImageInfo("Internet & Email", "Downloads", "Downloads", "online", "internet", "web", "www", "world wide web", "downloads", "download", "files", "file", "downloading", "world", "globe", "blue"),
			new LibraryImageInfo("Internet & Email", "History", "History", "internet", "web", "www", "world wide web", "history", "web history", "yellow", "gold"),
			new LibraryImageInfo("Internet & Email", "Favorites", "Favorites", "favorites", "favorite", "stars", "star", "yellow", "gold"),
			new LibraryImageInfo("Internet & Email", "Email", "Email", "email", "mail", "envelopes", "envelope", "letters", "letter", "blue", "white", "new", "unopened", "unread"),
			new LibraryImageInfo("Internet & Email", "Email Orange", "Email 2", "email", "mail", "envelopes", "envelope", "letters", "letter", "yellow", "white", "new", "unopened", "unread"),
			new LibraryImageInfo("Internet & Email", "Email Read", "Read Email", "email", "mail", "envelopes", "envelope", "letters", "letter", "blue", "white", "old", "read", "opened"),
			new LibraryImageInfo("Internet & Email", "Email Read Orange", "Read Email 2", "email", "mail", "envelopes", "envelope", "letters", "letter", "yellow", "white", "old", "read", "opened"),
			new LibraryImageInfo("Internet & Email", "Attach Document", "Attachment", "documents", "document", "email", "attachment", "clip", "paper clip", "white", "blank"),
			new LibraryImageInfo("Internet & Email", "Search Email", "Search Email", "email", "mail", "envelopes", "envelope", "letters", "letter", "blue", "white", "search", "find", "zoom", "magnifier", "magnify", "magnifying glass", "magnifying glasses"),
			new LibraryImageInfo("Internet & Email", "Search Email Orange", "Search Email 2", "email", "mail", "envelopes", "envelope", "letters", "letter", "yellow", "white", "search", "find", "zoom", "magnifier", "magnify", "magnifying glass", "magnifying glasses"),
			new LibraryImageInfo("Internet & Email", "Sync Email", "Sync Email", "email", "mail", "envelopes", "envelope", "letters", "letter", "blue", "white", "sync", "synchronize", "refresh", "green", "arrows", "arrow"),
			new LibraryImageInfo("Internet & Email", "Sync Email Orange", "Sync Email 2", "email", "mail", "envelopes", "envelope", "letters", "letter", "yellow", "white", "sync", "synchronize", "refresh", "green", "arrows", "arrow"),
			new LibraryImageInfo("Internet & Email", "Email Send to Many Blue", "Emails", "email", "mail", "envelopes", "envelope", "letters", "letter", "blue", "white", "emails", "send to many", "reply to all", "reply all"),
			new LibraryImageInfo("Internet & Email", "Email Send to Many Orange", "Emails 2", "email", "mail", "envelopes", "envelope", "letters", "letter", "yellow", "white", "emails", "send to many", "reply to all", "reply all"),
			new LibraryImageInfo("Internet & Email", "Web Mail Blue", "Webmail", "online", "email", "mail", "envelopes", "envelope", "letters", "letter", "white", "internet", "web", "www", "world wide web", "world", "globe", "blue", "webmail", "web mail"),
			new LibraryImageInfo("Internet & Email", "Web Mail Orange", "Webmail 2", "online", "email", "mail", "envelopes", "envelope", "letters", "letter", "white", "internet", "web", "www", "world wide web", "world", "globe", "yellow", "webmail", "web mail"),
			new LibraryImageInfo("Media", "Photograph", "Photo", "media", "photos", "photo", "pictures", "picture", "images", "image", "imaging", "landscape", "green", "blue"),
			new LibraryImageInfo("Media", "Photograph 2", "Photo 2", "media", "photos", "photo", "pictures", "picture", "images", "image", "imaging", "flowers", "flower", "yellow"),
			new LibraryImageInfo("Media", "Picture", "Image", "media", "photos", "photo", "pictures", "picture", "images", "image", "imaging"),
			new LibraryImageInfo("Media", "applications-graphics.Brush", "Paintbrush", "brushes", "brush", "paintbrushes", "paintbrush", "paint", "drawing", "painting", "media", "tools", "tool"),
			new LibraryImageInfo("Media", "Volume", "Volume", "media", "audio", "sound", "volume", "speakers", "speaker", "white", "gray", "grey", "output"),
			new LibraryImageInfo("Media", "Volume Music", "Music Volume", "media", "audio", "sound", "volume", "speakers", "speaker", "music", "treble clef", "treble", "white", "gray", "grey", "blue", "output"),
			new LibraryImageInfo("Media", "media-flash.Brush", "SD Card", "storage", "memory", "black", "gold", "flash", "flash cards", "flash card", "sd cards", "sd card", "cards", "card", "mobile", "portable", "cameras", "camera", "phones", "phone"),
			new LibraryImageInfo("Media", "CD Disc 2", "Disc", "media", "discs", "disc", "disks", "disk", "cd", "dvd", "bluray", "blu-ray", "blu ray", "storage", "files", "file", "music", "songs", "song", "audio", "video"),
			new LibraryImageInfo("Media", "CD Disc", "CD", "media", "discs", "disc", "disks", "disk", "cd", "storage", "music", "audio", "songs", "song", "files", "file"),
			new LibraryImageInfo("Media", "DVD Disc", "DVD", "media", "discs", "disc", "disks", "disk", "dvd", "video", "storage", "movies", "movie", "files", "file", "songs", "song", "music", "audio"),
			new LibraryImageInfo("Media", "DVD R Disc", "DVD-R", "media", "discs", "disc", "disks", "disk", "dvd", "video", "storage", "movies", "movie", "files", "file", "songs", "song", "music", "audio", "dvd-r", "dvd r"),
			new LibraryImageInfo("Media", "DVD RW Disc", "DVD-RW", "media", "discs", "disc", "disks", "disk", "dvd", "video", "storage", "movies", "movie", "files", "file", "songs", "song", "music", "audio", "dvd-rw", "dvd rw"),
			new LibraryImageInfo("Media", "DVD RAM", "DVD-RAM", "media", "discs", "disc", "disks", "disk", "dvd", "video", "storage", "movies", "movie", "files", "file", "songs", "song", "music", "audio", "dvd-ram", "dvd ram"),
			new LibraryImageInfo("Media", "Music", "Music", "media", "audio", "sound", "music", "treble clef", "treble", "orange", "black", "notes", "note"),
			new LibraryImageInfo("Networking", "Network Hard Drive", "Network Hard Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "internal", "sata", "ide", "raid", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network External Hard Drive", "Network External Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "external", "usb", "sata", "ide", "raid", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Folder", "Network Folder", "folders", "directories", "directory", "folder", "files", "file", "empty", "beige", "yellow", "storage", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Picture Folder", "Network Picture Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "media", "photos", "photo", "pictures", "picture", "images", "image", "imaging", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Music Media Folder", "Network Music Folder", "folders", "directories", "directory", "folder", "files", "file", "beige", "yellow", "storage", "music", "songs", "song", "sounds", "sound", "media", "audio", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Recycle Bin", "Network Recycle Bin", "folders", "directories", "directory", "folder", "files", "file", "clear", "transparent", "blue", "recycling", "recycle", "recycle bin", "bin", "trash", "garbage", "empty", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Recycle Bin Full", "Network Full Recycle Bin", "folders", "directories", "directory", "folder", "files", "file", "clear", "transparent", "blue", "recycling", "recycle", "recycle bin", "bin", "trash", "garbage", "full", "papers", "paper", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Computer", "Network Computer", "device", "devices", "computer", "monitor", "pc", "screen", "display", "system", "black", "blue", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Monitor", "Network Monitor", "device", "devices", "computer", "monitor", "screen", "display", "black", "blue", "output", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Windows", "Network Window", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "panes", "pane", "right", "screens", "screen", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Scanner", "Network Scanner", "device", "devices", "scanner", "documents", "document", "white", "scan", "input", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Projector", "Network Projector", "device", "devices", "projector", "display", "output", "black", "screen", "monitor", "presentation", "meeting", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Imaging and Video", "Network Video", "device", "devices", "white", "blue", "digicam", "camcorder", "video", "input", "camera", "recording", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Wacom Pad", "Network Wacom Tablet", "device", "devices", "input", "table", "wacom", "stylus", "white", "blue", "drawing", "painting", "art", "imaging", "image", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Monitors", "Network Monitors", "device", "devices", "system", "monitor", "monitors", "blue", "white", "status", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Monitors Online", "Network Monitors On", "device", "devices", "system", "monitor", "monitors", "green", "white", "on", "status", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Network Monitors Offline", "Network Monitors Off", "device", "devices", "system", "monitor", "monitors", "black", "white", "off", "status", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Sync Network Hard Drive", "Sync Network Hard Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "files", "file", "internal", "sata", "ide", "raid", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "transferring", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Sync Network External Hard Drive", "Sync Network External Drive", "hard drives", "hard drive", "discs", "disc", "disks", "disk", "storage", "drives", "drive", "hdd", "hd", "white", "files", "file", "external", "usb", "sata", "ide", "raid", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "transferring", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Sync Network Folder", "Sync Network Folder", "folders", "directories", "directory", "folder", "files", "file", "empty", "beige", "yellow", "storage", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "transferring", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Sync Network Computer", "Sync Network Computer", "device", "devices", "computer", "monitor", "pc", "screen", "display", "system", "black", "blue", "sync", "synchronize", "refresh", "green", "arrows", "arrow", "files", "file", "transferring", "network", "remote", "communications", "networking"),
			new LibraryImageInfo("Networking", "Wi-Fi Blue", "Wi-Fi", "wi-fi", "wifi", "signals", "signal", "strong", "full", "bars", "bar", "network", "remote", "communications", "networking", "connection", "connecting", "blue", "4 bars", "4"),
			new LibraryImageInfo("Networking", "Wi-Fi Blue Low", "Wi-Fi Low", "wi-fi", "wifi", "signals", "signal", "weak", "low", "bars", "bar", "network", "remote", "communications", "networking", "connection", "connecting", "blue", "1 bar", "1"),
			new LibraryImageInfo("Networking", "Wi-Fi Green", "Wi-Fi 2", "wi-fi", "wifi", "signals", "signal", "strong", "full", "bars", "bar", "network", "remote", "communications", "networking", "connection", "connecting", "green", "4 bars", "4"),
			new LibraryImageInfo("Networking", "Wi-Fi Green Low Signal", "Wi-Fi Low 2", "wi-fi", "wifi", "signals", "signal", "weak", "low", "bars", "bar", "network", "remote", "communications", "networking", "connection", "connecting", "green", "1 bar", "1"),
			new LibraryImageInfo("People", "Business Lady Black Female", "Woman", "person", "people", "business", "offices", "office", "suits", "suit", "black", "woman", "women", "females", "female"),
			new LibraryImageInfo("People", "Business Lady Blue Female", "Woman 2", "person", "people", "business", "offices", "office", "suits", "suit", "blue", "woman", "women", "females", "female"),
			new LibraryImageInfo("People", "Business Lady Red Female", "Woman 3", "person", "people", "business", "offices", "office", "suits", "suit", "red", "woman", "women", "females", "female"),
			new LibraryImageInfo("People", "Business Man Black", "Man", "person", "people", "business", "offices", "office", "suits", "suit", "black", "men", "man", "males", "male"),
			new LibraryImageInfo("People", "Business User Blue Male", "Man 2", "person", "people", "business", "offices", "office", "suits", "suit", "blue", "men", "man", "males", "male"),
			new LibraryImageInfo("People", "Office Male White Shirt", "Man 3", "person", "people", "business", "offices", "office", "suits", "suit", "white", "men", "man", "males", "male"),
			new LibraryImageInfo("People", "Casual Blue Male", "Casual Man", "person", "people", "casual", "blue", "men", "man", "males", "male"),
			new LibraryImageInfo("People", "Casual Man Red Male", "Casual Man 2", "person", "people", "casual", "red", "men", "man", "males", "male"),
			new LibraryImageInfo("People", "Tech Support Leader Lady Black Female", "Headset Woman", "person", "people", "business", "offices", "office", "suits", "suit", "black", "woman", "women", "females", "female", "headset", "technical", "tech", "support", "tech support", "technical support", "leader", "manager", "supervisor"),
			new LibraryImageInfo("People", "Tech Support Lady Blue Female", "Headset Woman 2", "person", "people", "business", "offices", "office", "suits", "suit", "blue", "woman", "women", "females", "female", "headset", "technical", "tech", "support", "tech support", "technical support", "leader", "manager", "supervisor"),
			new LibraryImageInfo("People", "Tech Support Lady Red Female", "Headset Woman 3", "person", "people", "business", "offices", "office", "suits", "suit", "red", "woman", "women", "females", "female", "headset", "technical", "tech", "support", "tech support", "technical support", "leader", "manager", "supervisor"),
			new LibraryImageInfo("People", "Tech Support Senior Business Man Black", "Headset Man", "person", "people", "business", "offices", "office", "suits", "suit", "black", "men", "man", "males", "male", "headset", "technical", "tech", "support", "tech support", "technical support", "leader", "manager", "supervisor"),
			new LibraryImageInfo("People", "Tech Support User Blue Male", "Headset Man 2", "person", "people", "business", "offices", "office", "suits", "suit", "blue", "men", "man", "males", "male", "headset", "technical", "tech", "support", "tech support", "technical support", "leader", "manager", "supervisor"),
			new LibraryImageInfo("People", "Tech Support Office Male White Shirt", "Headset Man 3", "person", "people", "business", "offices", "office", "suits", "suit", "white", "men", "man", "males", "male", "headset", "technical", "tech", "support", "tech support", "technical support", "leader", "manager", "supervisor"),
			new LibraryImageInfo("People", "Tech Support Casual Blue Male", "Headset Casual Man 2", "person", "people", "casual", "blue", "men", "man", "males", "male", "headset", "technical", "tech", "support", "tech support", "technical support", "leader", "manager", "supervisor"),
			new LibraryImageInfo("People", "Tech Support Casual Man Red Male", "Headset Casual Man", "person", "people", "casual", "red", "men", "man", "males", "male", "headset", "technical", "tech", "support", "tech support", "technical support", "leader", "manager", "supervisor"),
			new LibraryImageInfo("People", "Online Business Female Black", "Online Woman", "person", "people", "business", "offices", "office", "suits", "suit", "black", "woman", "women", "females", "female", "online", "internet", "web", "www", "world wide web", "world", "globe", "blue", "connected", "remote", "communications"),
			new LibraryImageInfo("People", "Online Business Female Blue", "Online Woman 2", "person", "people", "business", "offices", "office", "suits", "suit", "blue", "woman", "women", "females", "female", "online", "internet", "web", "www", "world wide web", "world", "globe", "connected", "remote", "communications"),
			new LibraryImageInfo("People", "Online Business Man Black", "Online Man", "person", "people", "business", "offices", "office", "suits", "suit", "black", "men", "man", "males", "male", "online", "internet", "web", "www", "world wide web", "world", "globe", "blue", "connected", "remote", "communications"),
			new LibraryImageInfo("People", "Online Business Man Blue", "Online Man 2", "person", "people", "business", "offices", "office", "suits", "suit", "blue", "men", "man", "males", "male", "online", "internet", "web", "www", "world wide web", "world", "globe", "connected", "remote", "communications"),
			new LibraryImageInfo("People", "Business Meeting Blue Female Black Male", "Meeting 1", "person", "people", "business", "offices", "office", "suits", "suit", "blue", "woman", "women", "females", "female", "black", "men", "man", "males", "male", "meetings", "meeting", "groups", "group", "conferences", "conference", "partners"),
			new LibraryImageInfo("People", "Business Partners Blue Male Red Female", "Meeting 2", "person", "people", "business", "offices", "office", "suits", "suit", "red", "woman", "women", "females", "female", "blue", "men", "man", "males", "male", "meetings", "meeting", "groups", "group", "conferences", "conference", "partners"),
			new LibraryImageInfo("People", "Business Meeting Black Male Blue Male", "Meeting 1 3", "person", "people", "business", "offices", "office", "suits", "suit", "black", "men", "man", "males", "male", "blue", "meetings", "meeting", "groups", "group", "conferences", "conference", "partners"),
			new LibraryImageInfo("People", "Business Meeting Black Male Blue Female", "Meeting 4", "person", "people", "business", "offices", "office", "suits", "suit", "black", "men", "man", "males", "male", "blue", "woman", "women", "females", "female", "meetings", "meeting", "groups", "group", "conferences", "conference", "partners"),
			new LibraryImageInfo("People", "Online Business Conference Black Male Blue Female", "Online Meeting", "person", "people", "business", "offices", "office", "suits", "suit", "black", "men", "man", "males", "male", "blue", "woman", "women", "females", "female", "meetings", "meeting", "groups", "group", "conferences", "conference", "partners", "online", "internet", "web", "www", "world wide web", "world", "globe", "connected", "remote", "communications"),
			new LibraryImageInfo("People", "Contact Card Blue Female", "Female Contact", "person", "people", "business", "offices", "office", "suits", "suit", "red", "woman", "women", "females", "female", "blue", "contacts", "contact", "cards", "card", "contact cards", "contact card", "information"),
			new LibraryImageInfo("People", "Contact Card Blue Male", "Male Contact", "person", "people", "business", "offices", "office", "suits", "suit", "blue", "men", "man", "males", "male", "contacts", "contact", "cards", "card", "contact cards", "contact card", "information"),
			new LibraryImageInfo("People", "Contact Card Blue Anonymous", "Blue Contact", "person", "people", "blue", "contacts", "contact", "cards", "card", "contact cards", "contact card", "information"),
			new LibraryImageInfo("People", "Contact Card Anonymous", "Yellow Contact", "person", "people", "yellow", "contacts", "contact", "cards", "card", "contact cards", "contact card", "information"),
			new LibraryImageInfo("People", "Contact Card Red Anonymous", "Red Contact", "person", "people", "red", "contacts", "contact", "cards", "card", "contact cards", "contact card", "information"),
			new LibraryImageInfo("Security", "Secure", "Padlock", "gold", "security", "padlock", "lock", "secure"),
			new LibraryImageInfo("Security", "Shield Security", "Shield", "security", "shield", "windows", "window", "uac", "user account control"),
			new LibraryImageInfo("Security", "Shield Security Blue", "Shield 2", "security", "shield", "windows", "window", "uac", "user account control"),
			new LibraryImageInfo("Security", "Security Check", "Security Check", "security", "shield", "windows", "window", "uac", "user account control", "check", "ok", "okay", "secure"),
			new LibraryImageInfo("Security", "Security Risk", "Security Risk", "security", "shield", "windows", "window", "uac", "user account control", "insecure", "risk", "warning", "error", "x"),
			new LibraryImageInfo("Security", "Security Warning", "Security Warning", "security", "shield", "windows", "window", "uac", "user account control", "insecure", "risk", "warning", "error", "!", "exclamation"),
			new LibraryImageInfo("Security", "Security Doubtful", "Security Doubtful", "security", "shield", "windows", "window", "uac", "user account control", "insecure", "risk", "warning", "doubtful", "unknown", "help", "?"),
			new LibraryImageInfo("Software", "Software Box Vista White", "White Software", "software", "box", "packaging", "package", "retail", "unit", "sku", "white"),
			new LibraryImageInfo("Software", "Software Box Vista Blue", "Blue Software", "software", "box", "packaging", "package", "retail", "unit", "sku", "blue"),
			new LibraryImageInfo("Software", "Custom Software Box Vista White", "Logo Software", "software", "box", "packaging", "package", "retail", "unit", "sku", "white", "logo"),
			new LibraryImageInfo("Software", "IT Software Box Vista Black", "IT Software", "software", "box", "packaging", "package", "retail", "unit", "sku", "black", "it"),
			new LibraryImageInfo("Software", "Software Box CD Vista White", "White Software CD", "software", "box", "packaging", "package", "retail", "unit", "sku", "white", "disc", "disk", "cd", "dvd", "blu-ray", "blu ray", "bluray"),
			new LibraryImageInfo("Software", "Software Box with CD Vista Blue", "Blue Software CD", "software", "box", "packaging", "package", "retail", "unit", "sku", "blue", "disc", "disk", "cd", "dvd", "blu-ray", "blu ray", "bluray"),
			new LibraryImageInfo("Software", "Custom Software Box CD", "Logo Software CD", "software", "box", "packaging", "package", "retail", "unit", "sku", "white", "logo", "disc", "disk", "cd", "dvd", "blu-ray", "blu ray", "bluray"),
			new LibraryImageInfo("Software", "Photo Software Vista White", "Photo Software", "software", "box", "packaging", "package", "retail", "unit", "sku", "white", "logo", "camera", "photography", "imaging", "image", "editing"),
			new LibraryImageInfo("Status", "Battery Green Full", "Battery Full", "status", "battery", "indicator", "display", "green", "full", "laptop", "handheld", "mobile"),
			new LibraryImageInfo("Status", "Battery Green Half Full", "Battery Middle", "status", "battery", "indicator", "display", "green", "middle", "laptop", "handheld", "mobile"),
			new LibraryImageInfo("Status", "Battery Green Low", "Battery Low", "status", "battery", "indicator", "display", "green", "low", "laptop", "handheld", "mobile"),
			new LibraryImageInfo("Status", "Battery Green Empty", "Battery Empty", "status", "battery", "indicator", "display", "green", "empty", "laptop", "handheld", "mobile"),
			new LibraryImageInfo("Status", "Battery Orange Full", "Battery Full 2", "status", "battery", "indicator", "display", "yellow", "full", "laptop", "handheld", "mobile"),
			new LibraryImageInfo("Status", "Battery Orange Half Full", "Battery Middle 2", "status", "battery", "indicator", "display", "yellow", "middle", "laptop", "handheld", "mobile"),
			new LibraryImageInfo("Status", "Battery Orange Low", "Battery Low ", "status", "battery", "indicator", "display", "yellow", "low", "laptop", "handheld", "mobile"),
			new LibraryImageInfo("Status", "Battery Orange Empty", "Battery Empty 2", "status", "battery", "indicator", "display", "yellow", "empty", "laptop", "handheld", "mobile"),
			new LibraryImageInfo("Status", "Volume High", "Volume High", "status", "media", "audio", "sound", "volume", "speakers", "speaker", "high"),
			new LibraryImageInfo("Status", "Volume Center", "Volume Middle", "status", "media", "audio", "sound", "volume", "speakers", "speaker", "middle"),
			new LibraryImageInfo("Status", "Volume Low", "Volume Low", "status", "media", "audio", "sound", "volume", "speakers", "speaker", "low"),
			new LibraryImageInfo("Status", "Symbol Progress Green", "Progress", "status", "progress", "green", "middle", "working", "indicator", "feedback"),
			new LibraryImageInfo("Status", "Symbol Progress Orange", "Progress 2", "status", "progress", "yellow", "middle", "working", "indicator", "feedback"),
			new LibraryImageInfo("Windows", "Window", "Window", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen"),
			new LibraryImageInfo("Windows", "Window Internet Browser Online", "Browser Window", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen", "online", "internet", "web", "www", "world wide web", "world", "globe", "blue", "browsers", "browser", "web browsers", "web browser"),
			new LibraryImageInfo("Windows", "Window History", "History Window", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen", "internet", "web", "www", "world wide web", "history", "web history", "yellow", "gold"),
			new LibraryImageInfo("Windows", "Window Command Prompt", "Command Window", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen", "command", "prompt", "command prompt", "dos", "unix", "code", "shell"),
			new LibraryImageInfo("Windows", "Window Settings", "Settings Window", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen", "gear", "settings", "configuration", "properties", "property", "configure", "setup", "set up"),
			new LibraryImageInfo("Windows", "Window Progress", "Progress Window", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen", "status", "progress", "green", "middle", "working", "indicator", "feedback"),
			new LibraryImageInfo("Windows", "Window Search Properties", "Search Window", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen", "search", "find", "zoom", "magnifier", "magnify", "magnifying glass", "magnifying glasses"),
			new LibraryImageInfo("Windows", "Sync Window", "Sync Window", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen", "sync", "synchronize", "refresh", "green", "arrows", "arrow"),
			new LibraryImageInfo("Windows", "Window Right Pane", "Right Pane", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen", "panes", "pane", "right"),
			new LibraryImageInfo("Windows", "Window Left Pane", "Left Pane", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "screens", "screen", "panes", "pane", "left"),
			new LibraryImageInfo("Windows", "Window Zoom In", "Window Zoom In", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "zoom in", "zoom", "enlarge", "grow"),
			new LibraryImageInfo("Windows", "Window Zoom Out", "Window Zoom Out", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "zoom out", "zoom", "shrink"),
			new LibraryImageInfo("Windows", "Window Cascade", "Cascade Windows", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "cascade", "arrange", "layout"),
			new LibraryImageInfo("Windows", "Window Tile", "Tile Windows", "windows", "window", "ui", "interfaces", "interface", "users", "user", "user interfaces", "uis", "user interface", "dialogs", "dialog", "tile", "arrange", "layout"),
		};

		#endregion

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Sets LibraryName on <paramref name="source"/> to <paramref name="value"/>.
		/// </summary>
		/// <remarks>
		/// Set the name and parent group for Library Images.
		/// </remarks>
		/// <param name="source">
		/// The object on which to set the Library Name.
		/// </param>
		/// <param name="value">
		/// The value to set on LibraryName
		/// </param>
		public static void SetLibraryName(DependencyObject source, String value) => source.SetValue(LibraryNamePropertyKey, value);
		/// <summary>
		/// Gets LibraryName from <paramref name="source"/>.
		/// </summary>
		/// <remarks>
		/// Get the name and parent group for Library Images.
		/// </remarks>
		/// <param name="source">
		/// The object from which to retrieve the Library Name.
		/// </param>
		public static string GetLibraryName(DependencyObject source) => (string) source.GetValue(LibraryNameProperty);
		/// <summary>
		/// Sets LibraryTagList on <paramref name="source"/> to <paramref name="value"/>.
		/// </summary>
		/// <remarks>
		/// Set search tags for Library Images.
		/// </remarks>
		/// <param name="source">
		/// The object on which to set the Library Tag List.
		/// </param>
		/// <param name="value">
		/// The value to set on LibraryTagList
		/// </param>
		public static void SetLibraryTagList(DependencyObject source, ReadOnlyCollection<string> value) => source.SetValue(LibraryTagListPropertyKey, value);
		/// <summary>
		/// Gets LibraryTagList from <paramref name="source"/>.
		/// </summary>
		/// <remarks>
		/// Get search tags for Library Images.
		/// </remarks>
		/// <param name="source">
		/// The object from which to retrieve the Library Tag List.
		/// </param>
		public static ReadOnlyCollection<string> GetLibraryTagList(DependencyObject source) => (ReadOnlyCollection<string>) source.GetValue(LibraryTagListProperty);
		/// <summary>
		/// Sets LibraryFileName on <paramref name="source"/> to <paramref name="value"/>.
		/// </summary>
		/// <remarks>
		/// Set library File Name for Library Images.
		/// </remarks>
		/// <param name="source">
		/// The object on which to set the Library File Name.
		/// </param>
		/// <param name="value">
		/// The value to set on LibraryFileName
		/// </param>
		public static void SetLibraryFileName(DependencyObject source, String value) => source.SetValue(LibraryFileNamePropertyKey, value);
		/// <summary>
		/// Gets LibraryFileName from <paramref name="source"/>.
		/// </summary>
		/// <remarks>
		/// Get library File Name for Library Images.
		/// </remarks>
		/// <param name="source">
		/// The object from which to retrieve the Library File Name.
		/// </param>
		public static string GetLibraryFileName(DependencyObject source) => (string) source.GetValue(LibraryFileNameProperty);
		/// <summary>
		/// Sets LibraryCategory on <paramref name="source"/> to <paramref name="value"/>.
		/// </summary>
		/// <remarks>
		/// Set library File Type Name for Library Images.
		/// </remarks>
		/// <param name="source">
		/// The object on which to set the Library Category.
		/// </param>
		/// <param name="value">
		/// The value to set on LibraryCategory
		/// </param>
		public static void SetLibraryCategory(DependencyObject source, String value) => source.SetValue(LibraryCategoryPropertyKey, value);
		/// <summary>
		/// Gets LibraryCategory from <paramref name="source"/>.
		/// </summary>
		/// <remarks>
		/// Get library File Type Name for Library Images.
		/// </remarks>
		/// <param name="source">
		/// The object from which to retrieve the Library Category.
		/// </param>
		public static string GetLibraryCategory(DependencyObject source) => (string) source.GetValue(LibraryCategoryProperty);

		#endregion
	}
}
