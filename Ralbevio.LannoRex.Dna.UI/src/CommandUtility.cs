/*
 * Registers ribbon labels, descriptions, icons and keyboard gestures for the WPF built-in
 * commands, and freezes the images of the providers exposed by the tool's own command classes. It
 * also turns any ICommand into display text, builds gesture collections, and turns image sub-paths
 * into pack URIs that point into the application's resources. The static CommandExecuted event is
 * fed by two sources: the first handler added lazily subscribes to CommandTunneler and
 * CommandTable, and NotifyCommandExecuted lets callers raise it directly. All three paths meet in
 * OnCommandExecuted, which reads the shared delegate field that the event accessors change under a
 * single lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Stateless apart from the event plumbing at the end, so every member can be called without
	/// setting anything up first.
	/// </summary>
	internal static class CommandUtility
	{
		#region Methods

		#region Public Methods

		/// <summary>
		/// Each standard command gets a provider whose images are frozen before registration, and
		/// some also get extra key gestures. Gestures are added to the static command objects
		/// themselves, so each call of this method appends another copy of them.
		/// </summary>
		public static void RegisterStandardCommands()
		{
			// The 32-pixel image goes in the second argument and the plain one in the third; null
			// leaves that slot empty, so Back and Forward carry only a large image and most
			// editing commands only a small one.
			RibbonCommandUIManager.Register(NavigationCommands.BrowseBack, processProvider(new RibbonCommandUIProvider(Resources.NavigationCommands_Back_Name, MakeResourcePath("/Images/Commands/Back32.png"), null, Resources.NavigationCommands_Back_Description)));
			RibbonCommandUIManager.Register(NavigationCommands.BrowseForward, processProvider(new RibbonCommandUIProvider(Resources.NavigationCommands_Forward_Name, MakeResourcePath("/Images/Commands/Forward32.png"), null, Resources.NavigationCommands_Forward_Description)));
			RibbonCommandUIManager.Register(ComponentCommands.MoveUp, processProvider(new RibbonCommandUIProvider(Resources.ComponentCommands_MoveUp_Name, null, MakeResourcePath("/Images/Commands/MoveUp.png"), Resources.ComponentCommands_MoveUp_Description)));
			// Clear drops whatever gestures the command already carries, so Alt+Shift+Up becomes
			// its only shortcut; the same pattern repeats for the other three Move commands.
			ComponentCommands.MoveUp.InputGestures.Clear();
			ComponentCommands.MoveUp.InputGestures.Add(new KeyGesture(Key.Up, ModifierKeys.Alt | ModifierKeys.Shift));
			RibbonCommandUIManager.Register(ComponentCommands.MoveDown, processProvider(new RibbonCommandUIProvider(Resources.ComponentCommands_MoveDown_Name, null, MakeResourcePath("/Images/Commands/MoveDown.png"), Resources.ComponentCommands_MoveDown_Description)));
			ComponentCommands.MoveDown.InputGestures.Clear();
			ComponentCommands.MoveDown.InputGestures.Add(new KeyGesture(Key.Down, ModifierKeys.Alt | ModifierKeys.Shift));
			RibbonCommandUIManager.Register(ComponentCommands.MoveLeft, processProvider(new RibbonCommandUIProvider(Resources.ComponentCommands_MoveLeft_Name, null, MakeResourcePath("/Images/Commands/MoveLeft.png"), Resources.ComponentCommands_MoveLeft_Description)));
			ComponentCommands.MoveLeft.InputGestures.Clear();
			ComponentCommands.MoveLeft.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Alt | ModifierKeys.Shift));
			RibbonCommandUIManager.Register(ComponentCommands.MoveRight, processProvider(new RibbonCommandUIProvider(Resources.ComponentCommands_MoveRight_Name, null, MakeResourcePath("/Images/Commands/MoveRight.png"), Resources.ComponentCommands_MoveRight_Name)));
			ComponentCommands.MoveRight.InputGestures.Clear();
			ComponentCommands.MoveRight.InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.Alt | ModifierKeys.Shift));
			RibbonCommandUIManager.Register(ApplicationCommands.New, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_New_Name, MakeResourcePath("/Images/Commands/New32.png"), MakeResourcePath("/Images/Commands/New.png"), Resources.ApplicationCommands_New_Description)));
			RibbonCommandUIManager.Register(ApplicationCommands.Open, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Open_Name, MakeResourcePath("/Images/Commands/Open32.png"), MakeResourcePath("/Images/Commands/Open.png"), Resources.ApplicationCommands_Open_Description)));
			RibbonCommandUIManager.Register(ApplicationCommands.Save, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Save_Name, MakeResourcePath("/Images/Commands/Save32.png"), MakeResourcePath("/Images/Commands/Save.png"), Resources.ApplicationCommands_Save_Description)));
			// Unlike the Move commands, gestures here are appended with Add, so any gestures the
			// command already has stay active alongside the new one.
			ApplicationCommands.Save.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));
			RibbonCommandUIManager.Register(ApplicationCommands.SaveAs, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_SaveAs_Name, MakeResourcePath("/Images/Commands/SaveAs32.png"), MakeResourcePath("/Images/Commands/SaveAs.png"), Resources.ApplicationCommands_SaveAs_Description)));
			RibbonCommandUIManager.Register(ApplicationCommands.Properties, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Properties_Name, MakeResourcePath("/Images/Commands/Preferences32.png"), MakeResourcePath("/Images/Commands/Preferences.png"), Resources.ApplicationCommands_Properties_Description)));
			RibbonCommandUIManager.Register(ApplicationCommands.Close, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Close_Name, MakeResourcePath("/Images/Commands/Close32.png"), MakeResourcePath("/Images/Commands/Close.png"), Resources.ApplicationCommands_Close_Description)));
			RibbonCommandUIManager.Register(ApplicationCommands.Cut, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Cut_Name, null, MakeResourcePath("/Images/Commands/Cut.png"), Resources.ApplicationCommands_Cut_Description)));
			RibbonCommandUIManager.Register(ApplicationCommands.Copy, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Copy_Name, null, MakeResourcePath("/Images/Commands/Copy.png"), Resources.ApplicationCommands_Copy_Description)));
			RibbonCommandUIManager.Register(ApplicationCommands.Paste, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Paste_Name, MakeResourcePath("/Images/Commands/Paste32.png"), MakeResourcePath("/Images/Commands/Paste.png"), Resources.ApplicationCommands_Paste_Description)));
			RibbonCommandUIManager.Register(EditingCommands.ToggleBold, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_ToggleBold_Name, null, MakeResourcePath("/Images/Commands/Bold.png"), Resources.EditingCommands_ToggleBold_Description)));
			EditingCommands.ToggleBold.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));
			RibbonCommandUIManager.Register(EditingCommands.ToggleItalic, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_ToggleItalic_Name, null, MakeResourcePath("/Images/Commands/Italic.png"), Resources.EditingCommands_ToggleItalic_Description)));
			EditingCommands.ToggleItalic.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));
			RibbonCommandUIManager.Register(EditingCommands.ToggleUnderline, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_ToggleUnderline_Name, null, MakeResourcePath("/Images/Commands/Underline.png"), Resources.EditingCommands_ToggleUnderline_Description)));
			EditingCommands.ToggleUnderline.InputGestures.Add(new KeyGesture(Key.U, ModifierKeys.Control));
			RibbonCommandUIManager.Register(EditingCommands.ToggleSubscript, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_ToggleSubscript_Name, null, MakeResourcePath("/Images/Commands/Subscript.png"), Resources.EditingCommands_ToggleSubscript_Description)));
			// Subscript and Superscript share the OemPlus key and differ only by Shift: Ctrl+=
			// gives subscript, Ctrl+Shift+= gives superscript.
			EditingCommands.ToggleSubscript.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.Control));
			RibbonCommandUIManager.Register(EditingCommands.ToggleSuperscript, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_ToggleSuperscript_Name, null, MakeResourcePath("/Images/Commands/Superscript.png"), Resources.EditingCommands_ToggleSuperscript_Description)));
			EditingCommands.ToggleSuperscript.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.Control | ModifierKeys.Shift));
			RibbonCommandUIManager.Register(EditingCommands.IncreaseFontSize, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_IncreaseFontSize_Name, null, MakeResourcePath("/Images/Commands/IncreaseFontSize.png"), Resources.EditingCommands_IncreaseFontSize_Description)));
			// Ctrl+Shift+OemPeriod grows the font and Ctrl+Shift+OemComma shrinks it, pairing the
			// period and comma keys.
			EditingCommands.IncreaseFontSize.InputGestures.Add(new KeyGesture(Key.OemPeriod, ModifierKeys.Control | ModifierKeys.Shift));
			RibbonCommandUIManager.Register(EditingCommands.DecreaseFontSize, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_DecreaseFontSize_Name, null, MakeResourcePath("/Images/Commands/DecreaseFontSize.png"), Resources.EditingCommands_DecreaseFontSize_Description)));
			EditingCommands.DecreaseFontSize.InputGestures.Add(new KeyGesture(Key.OemComma, ModifierKeys.Control | ModifierKeys.Shift));
			RibbonCommandUIManager.Register(EditingCommands.ToggleBullets, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_ToggleBullets_Name, null, MakeResourcePath("/Images/Commands/Bullets.png"), Resources.EditingCommands_ToggleBullets_Description)));
			RibbonCommandUIManager.Register(EditingCommands.ToggleNumbering, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_ToggleNumbering_Name, null, MakeResourcePath("/Images/Commands/Numbering.png"), Resources.EditingCommands_ToggleNumbering_Description)));
			RibbonCommandUIManager.Register(EditingCommands.IncreaseIndentation, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_IncreaseIndentation_Name, null, MakeResourcePath("/Images/Commands/IncreaseIndent.png"), Resources.EditingCommands_IncreaseIndentation_Description)));
			EditingCommands.IncreaseIndentation.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Control));
			RibbonCommandUIManager.Register(EditingCommands.DecreaseIndentation, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_DecreaseIndentation_Name, null, MakeResourcePath("/Images/Commands/DecreaseIndent.png"), Resources.EditingCommands_DecreaseIndentation_Description)));
			EditingCommands.DecreaseIndentation.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Control | ModifierKeys.Shift));
			RibbonCommandUIManager.Register(EditingCommands.AlignLeft, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_AlignLeft_Name, null, MakeResourcePath("/Images/Commands/AlignLeft.png"), Resources.EditingCommands_AlignLeft_Description)));
			EditingCommands.AlignLeft.InputGestures.Add(new KeyGesture(Key.L, ModifierKeys.Control));
			RibbonCommandUIManager.Register(EditingCommands.AlignCenter, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_AlignCenter_Name, null, MakeResourcePath("/Images/Commands/AlignCenter.png"), Resources.EditingCommands_AlignCenter_Description)));
			EditingCommands.AlignCenter.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control));
			RibbonCommandUIManager.Register(EditingCommands.AlignRight, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_AlignRight_Name, null, MakeResourcePath("/Images/Commands/AlignRight.png"), Resources.EditingCommands_AlignRight_Description)));
			EditingCommands.AlignRight.InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Control));
			RibbonCommandUIManager.Register(EditingCommands.AlignJustify, processProvider(new RibbonCommandUIProvider(Resources.EditingCommands_AlignJustify_Name, null, MakeResourcePath("/Images/Commands/AlignJustify.png"), Resources.EditingCommands_AlignJustify_Description)));
			EditingCommands.AlignJustify.InputGestures.Add(new KeyGesture(Key.J, ModifierKeys.Control));
			RibbonCommandUIManager.Register(ApplicationCommands.Print, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Print_Name, MakeResourcePath("/Images/Commands/Print32.png"), MakeResourcePath("/Images/Commands/Print.png"), Resources.ApplicationCommands_Print_Description)));
			ApplicationCommands.Print.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Control));
			RibbonCommandUIManager.Register(ApplicationCommands.PrintPreview, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_PrintPreview_Name, MakeResourcePath("/Images/Commands/PrintPreview32.png"), MakeResourcePath("/Images/Commands/PrintPreview.png"), Resources.ApplicationCommands_PrintPreview_Description)));
			ApplicationCommands.PrintPreview.InputGestures.Add(new KeyGesture(Key.F2, ModifierKeys.Control));
			RibbonCommandUIManager.Register(ApplicationCommands.Find, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Find_Name, null, MakeResourcePath("/Images/Commands/Find.png"), Resources.ApplicationCommands_Find_Description)));
			RibbonCommandUIManager.Register(ApplicationCommands.Replace, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Replace_Name, null, MakeResourcePath("/Images/Commands/Replace.png"), Resources.ApplicationCommands_Replace_Description)));
			RibbonCommandUIManager.Register(ApplicationCommands.Help, processProvider(new RibbonCommandUIProvider(Resources.ApplicationCommands_Help_Name, null, MakeResourcePath("/Images/Commands/Help16.png"), Resources.ApplicationCommands_Help_Description)));
			ApplicationCommands.Help.InputGestures.Add(new KeyGesture(Key.F1));

			// These types are scanned by reflection rather than listed by hand: only their public
			// static provider properties are read, and their images are frozen.
			processCommands(typeof(DocumentCommands));
			processCommands(typeof(GridCommands));
			processCommands(typeof(ProjectCommands));
			processCommands(typeof(RelatedRequirementsCommands));
			processCommands(typeof(SnapshotComparisonCommands));
			processCommands(typeof(SpecCommands));
			processCommands(typeof(UICommands));
		}

		public static string MakeResourcePath(string subPath)
		{
			// Ordinal comparison checks the literal slash with no culture rules; the branch
			// decides whether a separator must be inserted after the authority.
			if (subPath.StartsWith("/", StringComparison.Ordinal))
				return "pack://application:,,," + subPath;
			else
				return "pack://application:,,,/" + subPath;
		}

		/// <summary>
		/// Tries the most specific source of text first and falls back step by step, ending with
		/// the runtime type name, so it returns a string for any non-null command.
		/// </summary>
		public static string GetCommandText(ICommand command)
		{
			// A null command gives an empty string instead of an exception, so callers can pass an
			// unset command straight through.
			if (command == null)
				return string.Empty;

			RoutedUICommand routedUICommand = command as RoutedUICommand;
			if (routedUICommand != null)
			{
				// A label registered with the ribbon manager wins over the command's own Text, so
				// the resource strings set in RegisterStandardCommands are what users see.
				IRibbonCommandUIProvider provider = RibbonCommandUIManager.GetUIProvider(command);
				if ((provider != null) && !string.IsNullOrEmpty(provider.Label))
					return provider.Label;

				// Reached when no provider is registered or its label is null or empty.
				return routedUICommand.Text;
			}

			RibbonCommand ribbonCommand = command as RibbonCommand;
			if (ribbonCommand != null)
				return ribbonCommand.Label;

			// Checked after RoutedUICommand because RoutedUICommand derives from RoutedCommand;
			// this branch therefore only sees commands that have a Name but no Text.
			RoutedCommand routedCommand = command as RoutedCommand;
			if (routedCommand != null)
				return routedCommand.Name;

			// Last resort for any other ICommand implementation: the short class name without
			// namespace.
			return command.GetType().Name;
		}

		/// <summary>
		/// Lets gesture lists be written inline as arguments, for example Gestures(new
		/// KeyGesture(Key.S, ModifierKeys.Control)) gives a collection of one gesture.
		/// </summary>
		public static InputGestureCollection Gestures(params InputGesture[] gestures)
		{
			// A null array or an empty argument list both give null, not an empty collection, so
			// callers must allow for a null result.
			if ((gestures != null) && (gestures.Length > 0))
				return new InputGestureCollection((IList)gestures);
			else
				return null;
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Lets code outside the two hooked sources raise CommandExecuted by hand. It does not hook
		/// those sources itself, so it reaches only handlers that were already added.
		/// </summary>
		internal static void NotifyCommandExecuted(ICommand command, object parameter)
		{
			// A null command is refused here, before any handler sees it.
			if (command == null)
				throw new ArgumentNullException("command");

			OnCommandExecuted(new CommandEventArgs(command, parameter));
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Returns the same provider it was given so the call can wrap a constructor inline inside
		/// Register.
		/// </summary>
		private static IRibbonCommandUIProvider processProvider(IRibbonCommandUIProvider provider)
		{
			// Freezing makes a WPF image read-only, so the same image can be shared by many ribbon
			// controls and used from other threads; images that are null or cannot be frozen are
			// left as they are.
			if ((provider.ImageSourceSmall != null) && provider.ImageSourceSmall.CanFreeze)
				provider.ImageSourceSmall.Freeze();

			if ((provider.ImageSourceLarge != null) && provider.ImageSourceLarge.CanFreeze)
				provider.ImageSourceLarge.Freeze();

			return provider;
		}

		/// <summary>
		/// Reads every public static property of the given type whose type can be treated as
		/// IRibbonCommandUIProvider and freezes its images; instance or non-public properties and
		/// properties of other types are ignored.
		/// </summary>
		private static void processCommands(Type type)
		{
			foreach (PropertyInfo propertyInfo in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				// IsAssignableFrom also accepts properties declared as a type derived from the
				// provider interface. GetValue gets null as both target and index because the
				// properties are static and take no index.
				if (typeof(IRibbonCommandUIProvider).IsAssignableFrom(propertyInfo.PropertyType))
					processProvider((IRibbonCommandUIProvider)propertyInfo.GetValue(null, null));
			}
		}
		#endregion

		#endregion
		#region Events
		#region CommandExecuted

		/// <summary>
		/// Occurs after any routed command is executed by the main Window.
		/// </summary>
		public static event EventHandler<CommandEventArgs> CommandExecuted
		{
			// The first add hooks the two outside command sources before storing the handler, so
			// handlers hear commands run through either of them.
			add
			{
				// Called before taking the lock; it takes the same lock itself, and C# locks can
				// be entered again by the thread that holds them.
				ensureCommandHandlers();

				// The lock serializes changes to the delegate field, since multicast delegates are
				// replaced, not changed in place, and two unguarded updates could lose one.
				lock (mCommandHandlerLock)
				{
					mCommandExecuted += value;
				}
			}
			// Removing does not unhook CommandTunneler or CommandTable; those subscriptions stay
			// for the life of the process.
			remove
			{
				lock (mCommandHandlerLock)
				{
					if (mCommandExecuted != null)
						mCommandExecuted -= value;
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="CommandExecuted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="CommandEventArgs"/> that contains the event data.</param>
		private static void OnCommandExecuted(CommandEventArgs e)
		{
			// Copying the field to a local first means a handler removed on another thread between
			// the null check and the call cannot cause a NullReferenceException.
			var handler = mCommandExecuted;
			// With no handlers the event args are dropped. Sender is null because the event is
			// static.
			if (handler != null)
				handler(null, e);
		}

		/// <summary>
		/// Double-checked initialization: the outer test skips the lock once set, and the inner
		/// test stops two threads that both passed the outer test from subscribing twice.
		/// </summary>
		private static void ensureCommandHandlers()
		{
			if (!mInitializedCommandHandlers)
			{
				lock (mCommandHandlerLock)
				{
					if (!mInitializedCommandHandlers)
					{
						CommandTunneler.CommandExecuted += CommandTunneler_CommandExecuted;
						CommandTable.CommandExecuted += CommandTable_CommandExecuted;
						// The flag is set only after both subscriptions succeed, so if either one
						// throws, the next add tries again.
						mInitializedCommandHandlers = true;
					}
				}
			}
		}

		/// <summary>
		/// Passes the args on unchanged, so listeners get the same command and parameter the source
		/// reported.
		/// </summary>
		private static void CommandTable_CommandExecuted(object sender, CommandEventArgs e)
		{
			OnCommandExecuted(e);
		}

		/// <summary>
		/// Same forwarding as the CommandTable handler; listeners cannot tell the two sources
		/// apart.
		/// </summary>
		private static void CommandTunneler_CommandExecuted(object sender, CommandEventArgs e)
		{
			OnCommandExecuted(e);
		}
		#endregion
		#endregion
		#region Fields

		/// <summary>
		/// Guards both the initialization flag and the delegate field; it is never replaced, so
		/// every thread locks the same object.
		/// </summary>
		private static object mCommandHandlerLock     = new object();
		/// <summary>
		/// False until the first handler is added, then stays true.
		/// </summary>
		private static bool   mInitializedCommandHandlers;
		/// <summary>
		/// Backing store for the custom CommandExecuted event; it is read in OnCommandExecuted and
		/// written only inside the accessors.
		/// </summary>
		private static EventHandler<CommandEventArgs> mCommandExecuted;

		#endregion
	}
}
