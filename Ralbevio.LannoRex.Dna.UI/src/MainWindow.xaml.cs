/*
 * Hosts the ribbon main window. It creates the application context and a pane manager that tracks
 * document panes, which open and close dynamically, and fixed tool-window panes. Global commands
 * go through a command tunneler, so the active pane answers before the global scope. The
 * constructor's order matters: context and tunneler first, then XAML, then the manager's ribbon
 * hooks, the command bindings and the fixed panes. Project open and close events add or remove the
 * project tree, repoint the ribbon galleries and close panes. Ribbon, recent-document and
 * window-placement settings are restored at startup and saved on closing, and the last contextual
 * tab is remembered across active-pane changes.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Controls.Ribbon.UI;
using ActiproSoftware.Windows.DocumentManagement;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Ralbevio.LannoRex.Dna.UI.Diagram;
using Ralbevio.LannoRex.Dna.UI.Properties;
using UI = Ralbevio.LannoRex.Dna.UI;
using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
using ComboBox = ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox;
using TextBox = ActiproSoftware.Windows.Controls.Ribbon.Controls.TextBox;
using PopupButton = ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton;
using SplitButton = ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton;
using ControlBase = ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase;
using MenuItem = System.Windows.Controls.MenuItem;
using Separator = System.Windows.Controls.Separator;

#endregion

namespace Ralbevio.LannoRex.Dna.UI
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal sealed partial class MainWindow : RibbonWindow, IDisposable
	{
		#region Private Classes

		// Manages the content panes of the main window.
		private class ContentPaneManager : IContentPaneManager, INotifyPropertyChanged, IInterfaceScope
		{
			#region Private Converters

			// Converts controls into an opacity value based on whether they are the active pane.
			private class ActivePaneToOpacityConverter : IValueConverter
			{
				/// <summary>
				/// Compares by reference, because both arguments are typed object. It returns full
				/// opacity only when the bound value is the very object passed as parameter.
				/// Example: value pane A with parameter pane A gives 1.0; value pane B gives 0.5.
				/// </summary>
				public object Convert(
				  object value,
				  Type targetType,
				  object parameter,
				  CultureInfo culture)
				{
					return (value == parameter) ? 1.0d : 0.5;
				}

				/// <summary>
				/// The converter is one-way. Returning Binding.DoNothing keeps opacity changes from
				/// ever being written back to the source.
				/// </summary>
				public object ConvertBack(
				  object value,
				  Type targetType,
				  object parameter,
				  CultureInfo culture)
				{
					return Binding.DoNothing;
				}
				/// <summary>
				/// Shared instance. The converter holds no state, so one object can serve every
				/// binding.
				/// </summary>
				public static readonly ActivePaneToOpacityConverter Default = new ActivePaneToOpacityConverter();
			}

			#endregion
			#region Data

			/// <summary>
			/// Owner whose ribbon focus drives the override logic, whose Context is exposed, and
			/// whose add/remove methods create and destroy the docking windows of dynamic panes.
			/// </summary>
			private MainWindow mOwner;
			/// <summary>
			/// Tool-window panes registered through AddFixedPane. ClosePane and CloseAllPanes leave
			/// them open; only RemoveFixedPane takes them out.
			/// </summary>
			private List<ContentPaneActivator> mFixedPanes;
			/// <summary>
			/// Document panes created by ShowPane, each wrapped by a DocumentWindowActivator from
			/// the owner. GetAllPanes yields them after the fixed panes.
			/// </summary>
			private List<ContentPaneActivator> mDynamicPanes;
			/// <summary>
			/// Pane whose IsActive last turned true, or null once that pane deactivates and no
			/// other pane reports IsActive.
			/// </summary>
			private ContentPane? mActivePane = null;
			/// <summary>
			/// Stored flag read by the ActivePane getter. While it is true, the getter falls back
			/// to mOverrideActivePane when no pane is really active.
			/// </summary>
			private bool mOverrideIsActive = false;
			/// <summary>
			/// Last non-null value given to the ActivePane setter. Clearing mActivePane leaves it
			/// as is, so the previous pane can still be reported while the ribbon holds keyboard
			/// focus.
			/// </summary>
			private ContentPane? mOverrideActivePane = null;
			/// <summary>
			/// First fixed pane ever added. ClosePane shows it when closing a document leaves
			/// nothing active.
			/// </summary>
			private ContentPaneActivator? mDefaultPane = null;

			#endregion

			#region Entities

			public ApplicationContext Context
			{
				get
				{
					return mOwner.Context;
				}
			}

			#endregion

			#region Overrides

			/// <summary>
			/// The setter snapshots the effective ActivePane before flipping the flag and raises
			/// events only if the reported pane differs afterwards. Example: mActivePane is null
			/// and the remembered pane is document X; the flag goes false to true, ActivePane goes
			/// from null to X, and both notifications fire.
			/// </summary>
			private bool OverrideIsActive
			{
				get
				{
					return mOwner.ribbon.IsKeyboardFocusWithin;
				}
				set
				{
					if (value != mOverrideIsActive)
					{
						ContentPane? oldActive = ActivePane;
						mOverrideIsActive = value;
						if (ActivePane != oldActive)
						{
							OnActivePaneChanged(new ActivePaneChangedEventArgs(oldActive, ActivePane));
							OnPropertyChanged("ActivePane");
						}
					}
				}
			}

			#endregion
			#region Public Methods

			/// <summary>
			/// Starts with empty lists. Initialize must run after the owner's XAML is loaded,
			/// because it subscribes to the owner's ribbon.
			/// </summary>
			public ContentPaneManager(MainWindow owner)
			{
				mOwner = owner;
				mFixedPanes = new List<ContentPaneActivator>();
				mDynamicPanes = new List<ContentPaneActivator>();
			}

			public ContentPane? ActivePane
			{
				get
				{
					// A really active pane always wins over the remembered one.
					if (mActivePane != null)
					{
						return mActivePane;
					}
					else
					{
						// The remembered pane counts only while the override flag is set, and only
						// if it is still in one of the lists. A pane that has since been closed is
						// not returned.
						if (mOverrideIsActive && (mOverrideActivePane != null))
						{
							foreach (ContentPane pane in GetAllPanes())
							{
								if (mOverrideActivePane == pane)
								{
									return pane;
								}
							}
						}
						return null;
					}
				}
				// Every non-null value is also stored as the remembered pane. Setting null leaves
				// that memory alone, so moving focus into the ribbon keeps commands aimed at the
				// last pane. Events fire on the effective value only: if X is cleared while the
				// override flag is on and X is still registered, ActivePane stays X and nothing is
				// raised.
				private set
				{
					if (value != mActivePane)
					{
						ContentPane? oldActive = mActivePane;
						mActivePane = value;
						if (mActivePane != null)
						{
							mOverrideActivePane = mActivePane;
						}
						if (ActivePane != oldActive)
						{
							OnActivePaneChanged(new ActivePaneChangedEventArgs(oldActive, ActivePane));
							OnPropertyChanged("ActivePane");
						}
					}
				}
			}

			/// <summary>
			/// Syncs the flag once at startup, since focus may already be inside the ribbon before
			/// any focus event arrives.
			/// </summary>
			internal void Initialize()
			{
				mOwner.ribbon.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(ribbon_GotKeyboardFocus);
				mOwner.ribbon.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(ribbon_LostKeyboardFocus);
				OverrideIsActive = mOwner.ribbon.IsKeyboardFocusWithin;
			}

			/// <summary>
			/// Both focus handlers re-read IsKeyboardFocusWithin rather than assuming in or out.
			/// Focus moving between two ribbon children raises these events while focus stays
			/// within the ribbon.
			/// </summary>
			private void ribbon_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
			{
				OverrideIsActive = mOwner.ribbon.IsKeyboardFocusWithin;
			}
			private void ribbon_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
			{
				OverrideIsActive = mOwner.ribbon.IsKeyboardFocusWithin;
			}

			/// <summary>
			/// Looks in three places in turn: a dynamic pane matching the creator exactly, then (if
			/// sharing is enabled for this creator type) any dynamic pane of the same type, and
			/// only then a new pane. The wait cursor is restored in finally to whatever override
			/// was in place, even when creation throws.
			/// </summary>
			public ContentPane ShowPane(ContentPaneCreator creator)
			{
				if (creator == null)
				{
					throw new ArgumentNullException("creator");
				}
				Cursor originalCursor = Mouse.OverrideCursor;
				try
				{
					Mouse.OverrideCursor = Cursors.Wait;

					// See if already exists as dynamic pane.
					foreach (ContentPaneActivator activator in mDynamicPanes)
					{
						// An exact match is reused as is: the creator only updates it through
						// InitializeMatchingPane, and its window is brought forward without
						// creating a new one.
						if (activator.Pane.Creator.Matches(creator))
						{
							creator.InitializeMatchingPane(Context, activator.Pane);
							activator.Show();
							return activator.Pane;
						}
					}

					// See if we want to share windows.
					if (checkShareWindow(creator))
					{
						// Snag first matching pane.
						ContentPaneActivator? share = null;
						// Sharing reuses the first pane of the same type. Unlike an exact match,
						// it is reinitialized through InitializeNewPane, so it takes on the new
						// creator's content.
						foreach (ContentPaneActivator activator in mDynamicPanes)
						{
							if (activator.Pane.Creator.MatchesPaneType(creator))
							{
								share = activator;
								break;
							}
						}

						// If one exists...
						if (share != null)
						{
							// Update it.
							creator.InitializeNewPane(Context, share.Pane);
							share.Show();
							return share.Pane;
						}
					}

					// Create new dynamic pane.
					ContentPane pane = creator.CreatePane(Context);
					// The IsActive hook goes on before the owner wraps the pane. addDynamicPane
					// activates the new DocumentWindow, and that activation must already reach
					// pane_IsActiveChanged to make the pane the ActivePane.
					hookPane(pane);
					ContentPaneActivator newActivator = mOwner.addDynamicPane(pane);
					mDynamicPanes.Add(newActivator);
					creator.InitializeNewPane(Context, pane);
					newActivator.Show();
					return pane;
				}
				finally
				{
					Mouse.OverrideCursor = originalCursor;
				}
			}

			/// <summary>
			/// Derives a per-type setting name from the creator's class name. Example: a class
			/// named CategoryGridPaneCreator gives "ShareWindows_CategoryGrid"; a class without the
			/// exact, case-sensitive suffix keeps its full name. The result is true only when such
			/// a setting exists and holds boolean true; a missing or non-bool setting means no
			/// sharing.
			/// </summary>
			private static bool checkShareWindow(ContentPaneCreator creator)
			{
				string typeName = creator.GetType().Name;
				if (typeName.EndsWith("PaneCreator", StringComparison.Ordinal))
				{
					typeName = typeName.Substring(0, typeName.Length - "PaneCreator".Length);
				}
				string settingName = "ShareWindows_" + typeName;
				object? setting = (Settings.Default.Properties[settingName] != null) ? Settings.Default[settingName] : null;
				return (setting != null) && (setting is bool) && (bool)setting;
			}

			/// <summary>
			/// Lazy iterator over the live lists, fixed panes first. A caller that closes panes
			/// during the loop must copy the sequence first, because ClosePane removes from the
			/// list being enumerated.
			/// </summary>
			public IEnumerable<ContentPane> GetAllPanes()
			{
				foreach (ContentPaneActivator activator in mFixedPanes)
				{
					yield return activator.Pane;
				}

				foreach (ContentPaneActivator activator in mDynamicPanes)
				{
					yield return activator.Pane;
				}
			}

			/// <summary>
			/// Only dynamic panes are found here; a fixed pane passed in is ignored. The window is
			/// removed and the IsActive hook dropped before the pane closes, so closing does not
			/// feed back into pane_IsActiveChanged. The break is needed because the list was just
			/// changed inside its own foreach. If nothing is active afterwards, the default fixed
			/// pane is shown.
			/// </summary>
			public void ClosePane(ContentPane pane)
			{
				foreach (ContentPaneActivator activator in mDynamicPanes)
				{
					if (activator.Pane == pane)
					{
						mOwner.removeDynamicPane(pane);
						unhookPane(pane);
						pane.Close();
						mDynamicPanes.Remove(activator);
						if (pane == mActivePane)
						{
							ActivePane = null;
						}
						if (ActivePane == null)
						{
							mDefaultPane!.Show();
						}
						break;
					}
				}
			}

			/// <summary>
			/// Closes every dynamic pane and leaves fixed panes alone. The loop does not change the
			/// list, which is cleared only afterwards. Clearing the remembered pane keeps the
			/// ActivePane getter from falling back to a pane that is now closed.
			/// </summary>
			public void CloseAllPanes()
			{
				foreach (ContentPaneActivator activator in mDynamicPanes)
				{
					mOwner.removeDynamicPane(activator.Pane);
					unhookPane(activator.Pane);
					activator.Pane.Close();
				}
				ContentPane? oldActive = ActivePane;
				mOverrideActivePane = null;
				mDynamicPanes.Clear();
				if (ActivePane != oldActive)
				{
					OnPropertyChanged("ActivePane");
					OnActivePaneChanged(new ActivePaneChangedEventArgs(oldActive, ActivePane));
				}
			}

			#endregion
			#region Internal Methods

			/// <summary>
			/// The first fixed pane added becomes the default pane. A pane already active when
			/// registered is taken as ActivePane at once, because its earlier IsActive change
			/// happened before the hook existed.
			/// </summary>
			internal void AddFixedPane(ContentPaneActivator activator)
			{
				if (activator == null)
				{
					throw new ArgumentNullException("activator");
				}
				if (mDefaultPane == null)
				{
					mDefaultPane = activator;
				}
				mFixedPanes.Add(activator);
				if (activator.Pane.IsActive)
				{
					ActivePane = activator.Pane;
				}
				hookPane(activator.Pane);
			}

			/// <summary>
			/// If the pane was active, the reference is cleared and focus goes to the main window,
			/// so keyboard focus does not stay in a closed pane. The break is required because the
			/// list is modified inside the foreach.
			/// </summary>
			internal void RemoveFixedPane(ContentPane pane)
			{
				if (pane == null)
				{
					throw new ArgumentNullException("pane");
				}
				foreach (ContentPaneActivator activator in mFixedPanes)
				{
					if (activator.Pane == pane)
					{
						if (pane == mActivePane)
						{
							ActivePane = null;
							mOwner.Focus();
						}
						unhookPane(pane);
						pane.Close();
						mFixedPanes.Remove(activator);
						break;
					}
				}
			}

			/// <summary>
			/// AddValueChanged keeps a strong reference to the handler, so every hooked pane must
			/// be unhooked when it leaves the manager, as ClosePane, CloseAllPanes and
			/// RemoveFixedPane do.
			/// </summary>
			private void hookPane(ContentPane pane)
			{
				DependencyPropertyDescriptor descriptor
					= DependencyPropertyDescriptor.FromProperty(ContentPane.IsActiveProperty, typeof(ContentPane));
				descriptor.AddValueChanged(pane, new EventHandler(pane_IsActiveChanged));
			}
			private void unhookPane(ContentPane pane)
			{
				DependencyPropertyDescriptor descriptor
					= DependencyPropertyDescriptor.FromProperty(ContentPane.IsActiveProperty, typeof(ContentPane));
				// Removal matches on target and method, so a fresh delegate instance removes the
				// one added in hookPane. Any locally set Opacity is also cleared from the pane.
				descriptor.RemoveValueChanged(pane, new EventHandler(pane_IsActiveChanged));
				pane.ClearValue(UIElement.OpacityProperty);
			}

			/// <summary>
			/// Handles both directions, whatever order the panes report in. When the current active
			/// pane deactivates, the manager first clears it, then takes the first pane (fixed
			/// before dynamic) that still reports IsActive. When another pane activates, that pane
			/// simply becomes ActivePane. If the deactivation arrives after the new pane was
			/// already chosen, the first branch does not apply.
			/// </summary>
			private void pane_IsActiveChanged(object? sender, EventArgs e)
			{
				ContentPane pane = (ContentPane)sender!;
				if ((pane == mActivePane) && !pane.IsActive)
				{
					ActivePane = null;
					foreach (ContentPane paneTest in GetAllPanes())
					{
						if (paneTest.IsActive)
						{
							ActivePane = paneTest;
							break;
						}
					}
				}
				if ((pane != mActivePane) && pane.IsActive)
				{
					ActivePane = pane;
				}
			}

			#endregion

			#region Events

			public event EventHandler<ActivePaneChangedEventArgs>? ActivePaneChanged;
			protected virtual void OnActivePaneChanged(ActivePaneChangedEventArgs e)
			{
				EventHandler<ActivePaneChangedEventArgs>? handler = ActivePaneChanged;
				// Handlers are copied to a local first, so a subscriber removed during the call
				// cannot null the field between test and invoke.
				handler?.Invoke(this, e);
			}

			public event PropertyChangedEventHandler? PropertyChanged;
			/// <summary>
			/// String overload used by the setters. Listeners receive the property name
			/// "ActivePane".
			/// </summary>
			protected void OnPropertyChanged(string propertyName)
			{
				OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
			}
			protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
			{
				PropertyChangedEventHandler? handler = PropertyChanged;
				handler?.Invoke(this, e);
			}

			#endregion

			#region IInterfaceScope

			/// <summary>
			/// Both command calls go to ActivePane, so while the ribbon has focus they still reach
			/// the remembered pane. Without an active pane, neither can execute nor handle
			/// anything.
			/// </summary>
			public bool CanExecuteCommand(ICommand command, object? parameter)
			{
				return ((ActivePane != null) && ActivePane.CanExecuteCommand(command, parameter));
			}

			public bool ExecuteCommand(ICommand command, object? parameter)
			{
				return ((ActivePane != null) && ActivePane.ExecuteCommand(command, parameter));
			}

			public bool IsFinalInterfaceScope(ICommand command)
			{
				// Returns false for every command, so this scope never declares itself the last
				// one asked.
				return false;
			}

			#endregion
		}

		// Activates the window that hosts a ContentPane.
		private abstract class ContentPaneActivator
		{
			/// <summary>
			/// Pairs a pane with the docking window that hosts it, so the manager can bring the
			/// pane forward without knowing whether it is docked as a tool window or a document.
			/// </summary>
			private ContentPane mPane;

			public ContentPaneActivator(ContentPane pane)
			{
				if (pane == null)
				{
					throw new ArgumentNullException("pane");
				}
				mPane = pane;
			}

			public ContentPane Pane
			{
				get
				{
					return mPane;
				}
			}

			/// <summary>
			/// Each subclass shows the pane by activating its host window.
			/// </summary>
			public abstract void Show();
		}

		// Provides a ToolWindow adapter for a ContentPane.
		private class ToolWindowActivator : ContentPaneActivator
		{
			/// <summary>
			/// Several panes can share one ToolWindow: requirementPane and sectionPane both use
			/// infoPane. Showing either of them activates that same window.
			/// </summary>
			private ToolWindow mWindow;

			public ToolWindowActivator(ContentPane pane, ToolWindow window)
				: base(pane)
			{
				if (window == null)
				{
					throw new ArgumentNullException("window");
				}
				mWindow = window;
			}

			public override void Show()
			{
				mWindow.Activate();
			}
		}

		// Provides a DocumentWindow adapter for a ContentPane.
		private class DocumentWindowActivator : ContentPaneActivator
		{
			/// <summary>
			/// Created by addDynamicPane for each document pane. Its window is what
			/// mainPane.DocumentWindows lists and what removeDynamicPane later closes.
			/// </summary>
			private DocumentWindow mWindow;

			public DocumentWindowActivator(ContentPane pane, DocumentWindow window)
				: base(pane)
			{
				if (window == null)
				{
					throw new ArgumentNullException("window");
				}
				mWindow = window;
			}

			public override void Show()
			{
				mWindow.Activate();
			}
		}

		// Creator factory for the project tree.
		private class ProjectExplorerTreeCreator : ContentPaneCreator
		{
			/// <summary>
			/// Creator given to the project tree through SetCreator. It builds a bare tree, needs
			/// no setup, and is valid in any context.
			/// </summary>
			[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
			protected override ContentPane CreatePaneCore(ApplicationContext context)
			{
				return new ProjectExplorerTree();
			}

			protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane)
			{
				// do nothing
			}

			protected override bool IsValidCore(ApplicationContext context)
			{
				return true;
			}
		}

		// Generates menu items.
		private class CloseAllButThisMenuItem : MenuItem
		{
			private IContentPaneManager mManager;
			private ContentPane mPane;

			/// <summary>
			/// Keeps the manager and the pane whose context menu was opened. The header text comes
			/// from the resource strings.
			/// </summary>
			public CloseAllButThisMenuItem(IContentPaneManager manager, ContentPane pane)
			{
				mManager = manager;
				mPane = pane;
				Header = UI.Properties.Resources.Window_CloseAllButThis;
			}

			protected override void OnClick()
			{
				// Base.
				base.OnClick();

				// Loop through all panes and close the ones that aren't this one.
				List<ContentPane> panes = new List<ContentPane>(mManager.GetAllPanes());
				foreach (ContentPane pane in panes)
				{
					if (pane != mPane)
					{
						mManager.ClosePane(pane);
					}
				}
			}
		}

		// Wraps the active pane's requirement in the facade that the info pane's requirement part edits.
		private class RequirementFacadeConverter : IValueConverter
		{
			/// <summary>
			/// Anything that is not a Requirement, including null, gives null, which leaves the
			/// requirement editor with nothing to show. ConvertBack returns DoNothing, so the
			/// binding carries values from the pane to the editor only.
			/// </summary>
			public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				Requirement? requirement = value as Requirement;
				return (requirement != null) ? FacadeBuilder.GetBindingFacade(requirement) : null;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return Binding.DoNothing;
			}
		}

		// Generates menu items.
		private class CloseAllMenuItem : MenuItem
		{
			private IContentPaneManager mManager;

			/// <summary>
			/// Closes every dynamic pane through the manager; tool windows are unaffected.
			/// </summary>
			public CloseAllMenuItem(IContentPaneManager manager)
			{
				mManager = manager;
				Header = UI.Properties.Resources.Window_CloseAll;
			}

			protected override void OnClick()
			{
				// Base.
				base.OnClick();

				// Do it.
				mManager.CloseAllPanes();
			}
		}

		#endregion
		#region Data

		// Information.
		private CommandTunneler mCommandTunneler;
		// Saving out of the contextual tab.
		private Tab? mSavedContextualTab = null;
		/// <summary>
		/// Id the active pane reported for the saved tab's special context. this_TargetUpdated
		/// compares it with Equals before reselecting the tab.
		/// </summary>
		private object? mSavedContextualTabObjectId = null;

		/// <summary>
		/// Started in initializeUpdater, disposed in OnClosing when closing goes ahead, and checked
		/// in Dispose.
		/// </summary>
		private Updater mUpdater;

		/// <summary>
		/// Set only while removeDynamicPane closes a DocumentWindow. mainPane_WindowClosed uses it
		/// to tell its own close from a close made by the user.
		/// </summary>
		private ContentPane? mClosingPane = null;

		/// <summary>
		/// Project explorer for the open project, created in mContext_ProjectOpened and disposed
		/// and set to null in mContext_ProjectClosed.
		/// </summary>
		private ProjectExplorerTree mProjectTree;

		// The active pane's own ribbon and the tabs of it shown in the main ribbon.
		private Ribbon? mPaneRibbon = null;
		/// <summary>
		/// Empty array rather than null, so showPaneRibbonTabs can loop over it without a check.
		/// Whenever it holds tabs, mPaneRibbon is the ribbon they came from.
		/// </summary>
		private Tab[] mPaneRibbonTabs = new Tab[0];

		#endregion

		#region Dependency Properties

		/// <summary>
		/// Bound to the active pane's SpecialContexts with NotifyOnTargetUpdated, so each change
		/// raises TargetUpdated for this_TargetUpdated. It falls back to None when no pane is
		/// active.
		/// </summary>
		public static readonly DependencyProperty SpecialContextsProperty
			= DependencyProperty.Register(
				"SpecialContexts", typeof(SpecialContexts), typeof(MainWindow),
				new FrameworkPropertyMetadata(
					SpecialContexts.None));

		public SpecialContexts SpecialContexts
		{
			get
			{
				return (SpecialContexts)GetValue(SpecialContextsProperty);
			}
			set
			{
				SetValue(SpecialContextsProperty, value);
			}
		}

		/// <summary>
		/// Text for the global requirement search. It binds two-way by default, and each cloned
		/// search box and search button binds to it.
		/// </summary>
		public static readonly DependencyProperty SearchTextProperty
			= DependencyProperty.Register(
				"SearchText", typeof(string), typeof(MainWindow),
				new FrameworkPropertyMetadata(
					string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		#endregion

		#region Entities

		/// <summary>
		/// The context is stored as the attached ContentPane context on this window by the
		/// constructor; Dispose sets it back to null.
		/// </summary>
		private ApplicationContext Context
		{
			get
			{
				return ContentPane.GetContext(this)!;
			}
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// The order of steps matters. The context exists before InitializeComponent because
		/// initializeUpdater reads it. manager.Initialize comes after the XAML because it uses the
		/// ribbon. The bindings are copied to the ribbon only once all have been added. The fixed
		/// panes come last because they are XAML-named elements.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public MainWindow()
		{
			// Set the license.
			Aspose.Words.License license = new Aspose.Words.License();
			// The license comes from an embedded resource, and the using block disposes the stream
			// once SetLicense has read it.
			using (Stream? licenseStream = GetType().Assembly.GetManifestResourceStream("Ralbevio.LannoRex.Dna.UI.Aspose.Words.lic"))
			{
				license.SetLicense(licenseStream!);
			}

			Northwoods.GoXam.Diagram.LicenseKey = "YOUR_GOXAM_LICENSE_KEY";

			// Don't know a better way of doing this.
			fixExportedTableBorders();

			// Create real ContentPaneManager.
			ContentPaneManager manager = new ContentPaneManager(this);

			// Set IInterfaceScope that frames and contextual tabs belong to.
			ContentPane.SetContext(this, new ApplicationContext(manager, this));

			// Subscribed before manager.Initialize and the fixed panes are added, so activations
			// during setup already rebind SpecialContexts, move ribbon tabs and join the info
			// pane.
			Context.ContentPaneManager.ActivePaneChanged += new EventHandler<ActivePaneChangedEventArgs>(ContentPaneManager_ActivePaneChanged);

			// Create CommandTunneler.
			mCommandTunneler = new CommandTunneler(manager, Context.GlobalScope);

			// Initialize diagram image generation.
			Diagram.ImageHelper.Init(Context, Dispatcher);

			// Allow regeneration of diagram images.
			DiagramInfo.ReconstructionNeeded += new EventHandler<ReconstructionEventArgs<DiagramInfo>>(DiagramInfo_ReconstructionNeeded);

			// Initialize updater.
			initializeUpdater();

			// Initialize from XAML.
			InitializeComponent();

			// Initialize pane manager.
			manager.Initialize();

			// Set default style for scroll bars contained withing controls
			Resources.Add(
				typeof(ScrollBar),
				new Style(
					typeof(ScrollBar),
					(Style)FindResource(RibbonStyles.ScrollBarKey)));

			// Target the dock site for ribbon content.
			ribbon.TargetContentContainer = mainPane;

			// Hook up window closed.
			mainPane.WindowClosed += new EventHandler<DockingWindowEventArgs>(mainPane_WindowClosed);

			// Hook up the common pieces
			hookContext();

			// Provide context as our data context too.
			DataContext = Context;

			// Hook up command the old-fashioned way because we don't want these to propagate everywhere
			//	other things won't know what to do with it and we can save the effort of checking all the time.
			CommandBindings.Add(new CommandBinding(UICommands.ActivateSpecialContext, uiCommands_ActivateSpecialContext_Executed));

			// Route each global command (New, Open, Save, Import, Generate, Options...) through the
			// tunneler: the active pane answers first, then GlobalInterfaceScope.
			foreach (ICommand command in ((GlobalInterfaceScope)Context.GlobalScope).HandledCommands)
			{
				// One binding per command the global scope declares. Both Execute and CanExecute
				// go to the tunneler rather than straight to the global scope.
				CommandBindings.Add(new CommandBinding(command, command_Execute, command_CanExecute));
			}

			// Hook up target updated to restore contextual tabs.
			base.TargetUpdated += new EventHandler<DataTransferEventArgs>(this_TargetUpdated);
			// Hook up command executed for saving the focused element.
			AddHandler(CommandManager.ExecutedEvent, new ExecutedRoutedEventHandler(this_CommandExecuted));
			// Hook up command tunnel executed to pick up other window-level commands executed e.g. new document.
			CommandUtility.CommandExecuted += new EventHandler<CommandEventArgs>(CommandUtility_CommandExecuted);

			// Share our command bindings with the ribbon.
			foreach (CommandBinding binding in CommandBindings)
			{
				// The ribbon gets the same bindings, so commands raised by ribbon controls find
				// handlers on the ribbon itself.
				ribbon.CommandBindings.Add(binding);
			}

			// Hook up handler.
			Loaded += new RoutedEventHandler(OnLoaded);

			// Register the fixed tool window panes.
			initializeToolWindows(manager);
		}
		/// <summary>
		/// Patches a private static table inside the rich-edit export library by reflection. The
		/// table is shared by the process, so every later export maps the None border style to the
		/// "nil" value. If the field is missing or has another type, nothing changes and no error
		/// is raised.
		/// </summary>
		private void fixExportedTableBorders()
		{
			// Map the "none" border style to "nil" in exported documents.
			FieldInfo? field = typeof(DevExpress.XtraRichEdit.Export.OpenXml.WordProcessingMLBaseExporter).GetField("borderLineStyleTable", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField);
			if (field != null)
			{
				Dictionary<DevExpress.XtraRichEdit.Model.BorderLineStyle, DevExpress.XtraRichEdit.Export.OpenXml.WordProcessingMLValue>? table = field.GetValue(null) as Dictionary<DevExpress.XtraRichEdit.Model.BorderLineStyle, DevExpress.XtraRichEdit.Export.OpenXml.WordProcessingMLValue>;
				if (table != null)
				{
					table[DevExpress.XtraRichEdit.Model.BorderLineStyle.None] = new DevExpress.XtraRichEdit.Export.OpenXml.WordProcessingMLValue("nil");
				}
			}
		}

		/// <summary>
		/// Runs on the image library's dispatcher thread. Calls from other threads are re-sent with
		/// a blocking Invoke, so e.Image is set before the code that raised the event continues.
		/// The diagram is rendered at the requested size and DPI, encoded as PNG and loaded as a
		/// GDI+ image.
		/// </summary>
		private void DiagramInfo_ReconstructionNeeded(object? sender, ReconstructionEventArgs<DiagramInfo> e)
		{
			if (Ralbevio.LannoRex.Dna.Diagram.ImageLibrary.Dispatcher.Thread != Thread.CurrentThread)
			{
				Ralbevio.LannoRex.Dna.Diagram.ImageLibrary.Dispatcher.Invoke(new Action<object?, ReconstructionEventArgs<DiagramInfo>>(DiagramInfo_ReconstructionNeeded), sender, e);
				return;
			}
			DiagramInfo diagram = e.Attachment;

			BitmapSource source = DiagramUI.GetDiagramImage(diagram, e.Width, e.Height, e.DpiX, true);

			MemoryStream ms = new MemoryStream();
			try
			{
				PngBitmapEncoder encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(source));
				encoder.Save(ms);
				// The encoder leaves the stream positioned at its end, so it is rewound before
				// being read back.
				ms.Seek(0, SeekOrigin.Begin);
				// On success the stream is not disposed: a GDI+ image loaded from a stream needs
				// that stream open for as long as the image is used. It is disposed only on the
				// failure path, and the exception is rethrown.
				e.Image = System.Drawing.Image.FromStream(ms);
			}
			catch
			{
				ms?.Dispose();
				throw;
			}
		}

		// Initializes our tool windows.
		private void initializeToolWindows(ContentPaneManager manager)
		{
			// Both fixed panes live in the same infoPane tool window. requirementPane is added
			// first, so it becomes the manager's default pane.
			manager.AddFixedPane(
				new ToolWindowActivator(
					requirementPane, infoPane));
			manager.AddFixedPane(
				new ToolWindowActivator(
					sectionPane, infoPane));
		}

		/// <summary>
		/// Starts the background check while the window is still being built. The updater is
		/// disposed in OnClosing when closing is not cancelled, and again in Dispose if present.
		/// </summary>
		private void initializeUpdater()
		{
			mUpdater = Updater.GetUpdater();
			mUpdater.Context = Context;
			mUpdater.InitiateBackgroundCheck(true);
		}

		private void hookContext()
		{
			// Project lifecycle events drive the tree, galleries and panes. Save and
			// controller-state events only clear the remembered contextual tab.
			Context.ProjectOpened += new EventHandler(mContext_ProjectOpened);
			Context.ProjectClosing += new CancelEventHandler(mContext_ProjectClosing);
			Context.ProjectClosed += new EventHandler(mContext_ProjectClosed);
			Context.ControllerStateChanged += new EventHandler(mContext_ControllerStateChanged);
			Context.ProjectSaved += new EventHandler(mContext_ProjectSaved);

			Context.PropertyChanged += new PropertyChangedEventHandler(mContext_PropertyChanged);
		}

		// Notify others of executed commands.
		private void this_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Forwards every routed command executed in this window, so
			// CommandUtility_CommandExecuted clears the remembered contextual tab after any
			// command.
			CommandUtility.NotifyCommandExecuted(e.Command, e.Parameter);
		}

		/// <summary>
		/// Restores the quick access toolbar from settings. If the stored XAML fails to parse or
		/// names a missing file, the setting is cleared and the default items are added instead.
		/// The flag is set only after a successful restore, so an empty or broken setting both fall
		/// back to the defaults.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			// Track whether we had any QAT items saved
			bool savedQatItemsExist = false;

			// Restore the ribbon
			if (!string.IsNullOrEmpty(Settings.Default.MainWindow_QatItems))
			{
				try
				{
					ribbon.DeserializeQuickAccessToolBarItems(Settings.Default.MainWindow_QatItems);
					// Set flag to true for only successful restores
					savedQatItemsExist = true;

				}
				catch (System.Windows.Markup.XamlParseException)
				{
					Debug.Fail("Ralbevio.LannoRex.Dna.UI.MainWindow.OnInitialized() - Invalid settings value cleared for Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.MainWindow_QatItems - XAMLParseException");
					Settings.Default.MainWindow_QatItems = null;
				}
				catch (System.IO.FileNotFoundException)
				{
					Debug.Fail("Ralbevio.LannoRex.Dna.UI.MainWindow.OnInitialized() - Invalid settings value cleared for Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.MainWindow_QatItems - FileNotFoundException");
					Settings.Default.MainWindow_QatItems = null;
				}
			}
			// Check for no saved Qat items, create a set of commonly used button for the user
			if (!savedQatItemsExist)
			{
				// Adds clones of the ribbon's common items with these ids, in this order.
				this.addQatCommonItem("Save");
				this.addQatCommonItem("Undo");
				this.addQatCommonItem("Redo");
				this.addQatCommonItem("DocumentUndo");
				this.addQatCommonItem("DocumentRedo");
			}

			// Restore recent projects
			loadRecentDocuments();

			// Hook up propertychanged notification.
			Settings.Default.PropertyChanged
				+= new PropertyChangedEventHandler(Settings_PropertyChanged);

			// Total documents.
			recentDocuments.Manager.MaxDocumentCount = Settings.Default.MainWindow_MaxRecentDocuments;

			// Initialize locations.
			if (Settings.Default.MainWindow_IsQatBelowRibbon)
			{
				// The toolbar location is changed only when the saved value says below; otherwise
				// the XAML default stays.
				ribbon.QuickAccessToolBarLocation = QuickAccessToolBarLocation.BelowRibbon;
			}
			ribbon.IsMinimized = Settings.Default.MainWindow_IsRibbonMinimized;

			base.OnInitialized(e);
		}

		/// <summary>
		/// A null or empty property name means several settings changed at once, so the recent list
		/// is reloaded in that case too.
		/// </summary>
		private void Settings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Null for more than one property.
			if (string.IsNullOrEmpty(e.PropertyName) || (e.PropertyName == "MainWindow_RecentDocuments"))
			{
				loadRecentDocuments();
			}
		}

		// Restore recent documents
		private void loadRecentDocuments()
		{
			// An empty setting clears the list instead of leaving whatever entries it held, so
			// clearing the setting also empties the menu.
			if (!string.IsNullOrEmpty(Settings.Default.MainWindow_RecentDocuments))
			{
				recentDocuments.Manager.Deserialize(Settings.Default.MainWindow_RecentDocuments);
			}

			// None - clear still.
			else
			{
				recentDocuments.Manager.Documents.Clear();
			}
		}

		// Restore saved window position.
		protected override void OnSourceInitialized(EventArgs e)
		{
			// Runs once the window handle exists, which the Win32 placement calls need. When no
			// placement was saved, the window keeps its XAML size and state.
			base.OnSourceInitialized(e);
			// Retrieve placement.
			string value = Settings.Default.MainWindow_Placement;
			if (!string.IsNullOrEmpty(value))
			{
				NativeMethods.WINDOWPLACEMENT? placement = null;
				try
				{
					// Bad base64 is caught and treated like a size mismatch: both leave placement
					// null.
					placement = placementFromBytes(Convert.FromBase64String(value));
				}
				catch (FormatException)
				{
				}
				nint hWnd = new WindowInteropHelper(this).Handle;
				NativeMethods.WINDOWPLACEMENT p;
				if (placement != null)
				{
					p = (NativeMethods.WINDOWPLACEMENT)placement;
				}
				else
				{
					// Fallback: the current placement is read and set to open maximized.
					p = new NativeMethods.WINDOWPLACEMENT();
					NativeMethods.GetWindowPlacement(new HandleRef(this, hWnd), out p);
					p.showCmd = NativeMethods.ShowWindowCommand.SW_SHOWMAXIMIZED;
				}
				// Win32 requires length to hold the struct size, and flags are zeroed so no
				// special restore behaviour is requested.
				p.length = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
				p.flags = 0;
				// Only normal and maximized are allowed, so the window never starts minimized.
				// Example: a saved minimized state becomes shown normal.
				if ((p.showCmd != NativeMethods.ShowWindowCommand.SW_SHOWNORMAL) &&
					(p.showCmd != NativeMethods.ShowWindowCommand.SW_SHOWMAXIMIZED))
				{
					p.showCmd = NativeMethods.ShowWindowCommand.SW_SHOWNORMAL;
				}
				NativeMethods.SetWindowPlacement(new HandleRef(this, hWnd), ref p);
			}
		}

		// Converts a window placement to bytes for storage.
		private static byte[] placementToBytes(NativeMethods.WINDOWPLACEMENT placement)
		{
			// Copies the struct's raw marshaled bytes through unmanaged memory, which finally
			// frees even if copying throws. The bytes only round-trip under the same struct
			// layout.
			int size = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
			byte[] bytes = new byte[size];
			IntPtr buffer = Marshal.AllocHGlobal(size);
			try
			{
				Marshal.StructureToPtr(placement, buffer, false);
				Marshal.Copy(buffer, bytes, 0, size);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
			return bytes;
		}

		// Restores a window placement from stored bytes.
		private static NativeMethods.WINDOWPLACEMENT? placementFromBytes(byte[] bytes)
		{
			int size = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
			// A stored value of a different size is rejected instead of being read into the
			// struct.
			if (bytes.Length != size)
			{
				return null;
			}
			IntPtr buffer = Marshal.AllocHGlobal(size);
			try
			{
				Marshal.Copy(bytes, 0, buffer, size);
				return (NativeMethods.WINDOWPLACEMENT)Marshal.PtrToStructure(buffer, typeof(NativeMethods.WINDOWPLACEMENT))!;
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		// Adds a clone of each common QAT item with the given id.
		private void addQatCommonItem(string id)
		{
			// Adds a clone for every common item whose Id matches. Items that are not ribbon
			// controls are skipped, and an id with no match adds nothing.
			ControlBase? controlBase;
			foreach (UIElement uiElement in ribbon.QuickAccessToolBarCommonItems)
			{
				controlBase = uiElement as ControlBase;
				if (controlBase != null)
				{
					if (controlBase.Id == id)
					{
						ribbon.QuickAccessToolBarItems.Add((UIElement)CloneService.CreateClone(uiElement));
					}
				}
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Detaches itself, so this handler runs for the first Loaded event only.
			Loaded -= new RoutedEventHandler(OnLoaded);
		}

		/// <summary>
		/// CloseProject may prompt through mContext_ProjectClosing. If it fails, closing is
		/// cancelled and nothing is saved. Otherwise toolbar items and position, ribbon state, the
		/// recent list and the window placement are written, and any exception from saving is
		/// swallowed so the window still closes. The updater is disposed only when closing
		/// proceeds.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void OnClosing(CancelEventArgs e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}

			// Auto-close if possible.
			if (!Context.CloseProject())
			{
				e.Cancel = true;
			}
			else
			{
				// Save qat items.
				string qatItems = ribbon.SerializeQuickAccessToolBarItems();
				Settings.Default.MainWindow_QatItems = qatItems;

				// Save qat location.
				bool qatLocation = (ribbon.QuickAccessToolBarLocation == QuickAccessToolBarLocation.BelowRibbon);
				Settings.Default.MainWindow_IsQatBelowRibbon = qatLocation;

				// Save ribbon layout.
				Settings.Default.MainWindow_IsRibbonMinimized = ribbon.IsMinimized;

				// Save recent documents.
				Settings.Default.MainWindow_RecentDocuments = recentDocuments.Manager.Serialize();
				Settings.Default.MainWindow_MaxRecentDocuments = recentDocuments.Manager.MaxDocumentCount;

				NativeMethods.WINDOWPLACEMENT placement;
				placement = new NativeMethods.WINDOWPLACEMENT();
				nint hWnd = new WindowInteropHelper(this).Handle;
				NativeMethods.GetWindowPlacement(new HandleRef(this, hWnd), out placement);
				// Stored as base64 of the raw struct bytes, the form OnSourceInitialized decodes.
				Settings.Default.MainWindow_Placement = Convert.ToBase64String(placementToBytes(placement));
				try
				{
					Settings.Default.Save();
				}
				catch (Exception)
				{
				}
			}

			if (!e.Cancel && (mUpdater != null))
			{
				mUpdater.Dispose();
			}

			base.OnClosing(e);
		}

		private void mContext_ProjectOpened(object sender, EventArgs e)
		{
			// A new tree is built for each project and registered as a fixed pane in
			// projectTreeWindow, with its own context and creator. setRibbonProject then resets
			// the list toggle styles to the built-in defaults, and the category grid is shown as
			// the first document.
			mProjectTree = new ProjectExplorerTree();
			((ContentPaneManager)Context.ContentPaneManager).AddFixedPane(
				new ToolWindowActivator(
					mProjectTree, projectTreeWindow));
			ContentPane.SetContext(mProjectTree, Context);

			mProjectTree.SetCreator(
				new ProjectExplorerTreeCreator());
			projectTreeWindow.Content = mProjectTree;
			setRibbonProject();

			// Regenerate categories.
			GridSetupMenuCollection.Instance.DirectProjectSettings = Context.DirectProjectSettings;

			// Show grid.
			CategoryGridPaneCreator creator = new CategoryGridPaneCreator(null, null);

			Context.ContentPaneManager.ShowPane(creator);

			DocumentListStyle? defaultStyle = null;
			DocumentListStyle? defaultBulletStyle = null;
			DocumentListStyle? defaultMultilevelListStyle = null;
			// Picks the first simple bullet style, the first simple non-bullet style and the first
			// multilevel style. Styles with no IsSimpleList value, or simple styles whose level 0
			// has no type, are skipped. Example: [multilevel M, bullet B, numbered N, bullet B2]
			// gives B, N and M, and the loop stops at N. Any kind not found keeps its built-in
			// default.
			foreach (DocumentListStyle style in Context.Project.DocumentListStyles)
			{
				if (style.Formatting.HasIsSimpleList)
				{
					if (style.Formatting.IsSimpleList == true)
					{
						if (style.Formatting.Level0.HasType)
						{
							if (style.Formatting.Level0.Type == ListLevelType.BulletList)
							{
								if (defaultBulletStyle == null)
								{
									defaultBulletStyle = style;
								}
							}
							else
							{
								if (defaultStyle == null)
								{
									defaultStyle = style;
								}
							}
						}
					}
					else
					{
						if (defaultMultilevelListStyle == null)
						{
							defaultMultilevelListStyle = style;
						}
					}
				}

				if (defaultBulletStyle != null && defaultStyle != null && defaultMultilevelListStyle != null)
				{
					break;
				}
			}

			if (defaultBulletStyle != null)
			{
				UI.Commands.DocumentCommands.SetSpecificBulletStyle.ToggleStyle = defaultBulletStyle.Formatting;
			}
			else
			{
				UI.Commands.DocumentCommands.SetSpecificBulletStyle.ToggleStyle = ListStyleInfo.DefaultBullet;
			}

			if (defaultStyle != null)
			{
				UI.Commands.DocumentCommands.SetSpecificNumberingStyle.ToggleStyle = defaultStyle.Formatting;
			}
			else
			{
				UI.Commands.DocumentCommands.SetSpecificNumberingStyle.ToggleStyle = ListStyleInfo.DefaultNumbering;
			}

			if (defaultMultilevelListStyle != null)
			{
				UI.Commands.DocumentCommands.SetSpecificMultilevelListStyle.ToggleStyle = defaultMultilevelListStyle.Formatting;
			}
			else
			{
				UI.Commands.DocumentCommands.SetSpecificMultilevelListStyle.ToggleStyle = ListStyleInfo.DefaultMultilevel;
			}
		}

		/// <summary>
		/// Galleries take the current project, which is null after a close. The quick access
		/// toolbar is walked separately because its items are clones that the named gallery fields
		/// do not reach.
		/// </summary>
		private void setRibbonProject()
		{
			UI.Commands.DocumentCommands.SetSpecificBulletStyle.ToggleStyle = ListStyleInfo.DefaultBullet;
			UI.Commands.DocumentCommands.SetSpecificNumberingStyle.ToggleStyle = ListStyleInfo.DefaultNumbering;
			UI.Commands.DocumentCommands.SetSpecificMultilevelListStyle.ToggleStyle = ListStyleInfo.DefaultMultilevel;

			styleGallery.Project = Context.Project;
			bulletGallery.Project = Context.Project;
			numberingGallery.Project = Context.Project;
			multilevelListGallery.Project = Context.Project;

			setRibbonProjectInItems(ribbon.QuickAccessToolBarItems);
		}

		/// <summary>
		/// Recursive walk. Each FrameworkElement gets the context as DataContext. Galleries get the
		/// project and are not descended into, because their checks come before the ItemsControl
		/// check. Other ItemsControls recurse into Items, and Panels into Children.
		/// </summary>
		private void setRibbonProjectInItems(IEnumerable items)
		{
			foreach (object item in items)
			{
				FrameworkElement? fe = item as FrameworkElement;
				if (fe != null)
				{
					fe.DataContext = Context;
				}

				StyleGallery? sg = item as StyleGallery;
				if (sg != null)
				{
					sg.Project = Context.Project;
					continue;
				}

				BulletStyleGallery? bsg = item as BulletStyleGallery;
				if (bsg != null)
				{
					bsg.Project = Context.Project;
					continue;
				}

				NumberingStyleGallery? nsg = item as NumberingStyleGallery;
				if (nsg != null)
				{
					nsg.Project = Context.Project;
					continue;
				}

				MultilevelListStyleGallery? mlsg = item as MultilevelListStyleGallery;
				if (mlsg != null)
				{
					mlsg.Project = Context.Project;
					continue;
				}

				ItemsControl? ic = item as ItemsControl;
				if (ic != null)
				{
					setRibbonProjectInItems(ic.Items);
					continue;
				}

				Panel? panel = item as Panel;
				if (panel != null)
				{
					setRibbonProjectInItems(panel.Children);
				}
			}
		}

		private void mContext_ProjectClosing(object sender, CancelEventArgs e)
		{
			// Prompts only when there are unsaved changes. Yes runs Save through the tunneler and
			// cancels the close if Save reports it was not handled. Cancel always cancels. No lets
			// the close continue unsaved.
			if (Context.IsProjectChanged)
			{
				switch (
					Context.MessageBox(
						UI.Properties.Resources.Message_SavePrompt,
						UI.Properties.Resources.DialogTitle, MessageBoxButton.YesNoCancel,
						MessageBoxImage.Exclamation, MessageBoxResult.Yes))
				{
					case MessageBoxResult.Yes:
						e.Cancel = !mCommandTunneler.ExecuteCommand(ApplicationCommands.Save, null);
						break;
					case MessageBoxResult.Cancel:
						e.Cancel = true;
						break;
				}
			}
		}

		private void mContext_ProjectClosed(object? sender, EventArgs e)
		{
			// Remove the project tree.
			if (mProjectTree != null)
			{
				((ContentPaneManager)Context.ContentPaneManager).RemoveFixedPane(mProjectTree);
				ContentPane.SetContext(mProjectTree, null);
				projectTreeWindow.Content = null;
				mProjectTree.Dispose();
#pragma warning disable 8625
				mProjectTree = null;
#pragma warning restore 8625
			}

			// Set ribbon items.
			setRibbonProject();

			// Close any windows in the project.
			Window? window;
			// The predicate accepts any window, so windows are closed one by one until
			// FindOpenWindow returns null. Each Close must drop that window from what
			// FindOpenWindow sees.
			while ((window = Context.FindOpenWindow(delegate (Window test) { return true; })) != null)
			{
				window.Close();
			}

			// Final close all panes.
			Context.ContentPaneManager.CloseAllPanes();

			// Reset category control for non-project mode
			GridSetupMenuCollection.Instance.DirectProjectSettings = null;
		}

		private void mContext_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ProjectFileName")
			{
				handleProjectFileNameChanged();
			}
		}

		/// <summary>
		/// A non-empty file name becomes the document name and, if it parses as an absolute URI, is
		/// added to the recent list. The maximum is raised by one around the add. Example: maximum
		/// 10 with 10 entries; it becomes 11, the new entry makes 11, which equals the maximum, so
		/// a MinValue-dated entry is added before the maximum returns to 10. Without a file name, a
		/// new project shows the new-project name and no project shows nothing.
		/// </summary>
		private void handleProjectFileNameChanged()
		{
			if (!string.IsNullOrEmpty(Context.ProjectFileName))
			{
				// Document name.
				DocumentName = Path.GetFileName(Context.ProjectFileName);
				if (Uri.TryCreate(Context.ProjectFileName, UriKind.Absolute, out Uri? uri))
				{
					recentDocuments.Manager.MaxDocumentCount++;
					try
					{
						recentDocuments.Manager.NotifyDocumentOpened(uri);
						if (recentDocuments.Manager.Documents.Count == recentDocuments.Manager.MaxDocumentCount)
						{
							// Add a placeholder to be trimmed instead of a real document.
							DocumentReference documentReference = new DocumentReference();
							documentReference.LastOpenedDateTime = DateTime.MinValue;
							recentDocuments.Manager.Documents.Add(documentReference);
						}
					}
					finally
					{
						recentDocuments.Manager.MaxDocumentCount--;
					}
				}
			}
			else
			{
				if (Context.Project != null)
				{
					DocumentName = UI.Properties.Resources.Project_NewProjectDocumentName;
				}
				else
				{
					DocumentName = string.Empty;
				}
			}
		}

		private void mContext_ProjectSaved(object? sender, EventArgs e)
		{
			// Saving forgets the remembered contextual tab, so a later context change will not
			// jump back to it.
			mSavedContextualTab = null;
		}

		private void mContext_ControllerStateChanged(object? sender, EventArgs e)
		{
			mSavedContextualTab = null;
		}

		/// <summary>
		/// Wraps the pane in a DocumentWindow in mainPane. The pane gets the context first. Title,
		/// description and image follow the pane through one-way bindings. The header holds a
		/// 16-pixel icon and the title, both read from the enclosing DocumentWindow through
		/// FindAncestor. The window is activated, and command states are requeried because the
		/// active pane changed.
		/// </summary>
		private ContentPaneActivator addDynamicPane(ContentPane pane)
		{
			ContentPane.SetContext(pane, Context);
			DocumentWindow dw = new DocumentWindow(mainPane, null, pane.Title, pane.ImageSource, pane);
			#region Bindings
			Binding binding = new Binding("Title");
			binding.Source = pane;
			binding.Mode = BindingMode.OneWay;
			dw.SetBinding(DockingWindow.TitleProperty, binding);

			binding = new Binding("Description");
			binding.Source = pane;
			binding.Mode = BindingMode.OneWay;
			dw.SetBinding(DockingWindow.DescriptionProperty, binding);

			binding = new Binding("ImageSource");
			binding.Source = pane;
			binding.Mode = BindingMode.OneWay;
			dw.SetBinding(DockingWindow.ImageSourceProperty, binding);
			#endregion

			#region Header
			Grid headerTemplate = new Grid();
			headerTemplate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			headerTemplate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			Image image = new Image();
			image.Width = 16;
			image.Height = 16;
			image.Focusable = false;
			image.VerticalAlignment = VerticalAlignment.Center;
			image.SetBinding(Image.SourceProperty,
				new Binding("ImageSource") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DockingWindow), 1) });
			headerTemplate.Children.Add(image);

			TextBlock textBlock = new TextBlock();
			Grid.SetColumn(textBlock, 1);
			textBlock.Margin = new Thickness(3d, 0, 0, 0);
			AutomationProperties.SetName(textBlock, "Title");
			textBlock.SetBinding(TextBlock.TextProperty,
				new Binding("Title") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DockingWindow), 1) });
			textBlock.VerticalAlignment = VerticalAlignment.Center;
			headerTemplate.Children.Add(textBlock);
			dw.Header = headerTemplate;
			#endregion

			dw.Activate();
			CommandManager.InvalidateRequerySuggested();
			return new DocumentWindowActivator(pane, dw);
		}

		// Handles a closed document.
		private void mainPane_WindowClosed(object? sender, DockingWindowEventArgs e)
		{
			// Handle document window closing.
			foreach (ContentPane pane in Context.ContentPaneManager.GetAllPanes())
			{
				// Reached when the user closes a document window in the docking UI. ClosePane then
				// runs the manager's full cleanup for that pane. When the close comes from
				// removeDynamicPane, mClosingPane matches and nothing is done, so the pane is not
				// closed twice. The break after ClosePane is needed because the manager's list was
				// just changed.
				if (e.Window.Content == pane)
				{
					if (pane == mClosingPane)
					{
						break;
					}
					Context.ContentPaneManager.ClosePane(pane);
					break;
				}
			}
		}

		private void removeDynamicPane(ContentPane pane)
		{
			// Maintain focus.
			IInputElement? focused = FocusManager.GetFocusedElement(this);
			DependencyObject? focusVis = focused as DependencyObject;
			if (focused != null)
			{
				if (focusVis == null)
				{
					resetFocus();
				}
				else
				{
					while (focusVis != null)
					{
						if (focusVis == pane)
						{
							resetFocus();
							focusVis = null;
							break;
						}
						if (focusVis is Visual || focusVis is System.Windows.Media.Media3D.Visual3D)
						{
							focusVis = VisualTreeHelper.GetParent(focusVis);
						}
						else
						{
							focusVis = LogicalTreeHelper.GetParent(focusVis);
						}
					}
				}
			}

			// Save pane settings before closing.
			pane.ForceSaveSettings();

			// Close it.
			foreach (DocumentWindow dw in mainPane.DocumentWindows)
			{
				if (dw.Content == pane)
				{
					ContentPane? oldClosing = mClosingPane;
					try
					{
						// Marks the pane as closing for mainPane_WindowClosed. The finally puts
						// back the previous value, so a close that starts inside another close
						// keeps the outer marker.
						mClosingPane = pane;
						dw.Close();
						break;
					}
					finally
					{
						mClosingPane = oldClosing;
					}
				}
			}

			// All done clear that context.
			pane.ClearValue(ContentPane.ContextProperty);

			// Update key handling.
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Moves the SpecialContextIdChanged subscription from the old pane to the new one. With a
		/// new pane, SpecialContexts is bound to it and the tree selects its item. With none, the
		/// binding is removed and the property set to None. In both cases, ribbon tabs and
		/// info-pane bindings then follow the new pane.
		/// </summary>
		private void ContentPaneManager_ActivePaneChanged(object? sender, ActivePaneChangedEventArgs e)
		{
			if (e.OldPane != null)
			{
				e.OldPane.SpecialContextIdChanged -= new EventHandler(activePane_SpecialContextIdChanged);
			}

			// Either create active data binding or clear it.
			if (e.NewPane != null)
			{
				Binding binding = new Binding();
				binding.Path = new PropertyPath(ContentPane.SpecialContextsProperty);
				binding.Source = e.NewPane;
				binding.NotifyOnTargetUpdated = true;
				SetBinding(SpecialContextsProperty, binding);

				e.NewPane.SpecialContextIdChanged += new EventHandler(activePane_SpecialContextIdChanged);

				// Update project tree selection with currently active pane.
				if (mProjectTree != null)
				{
					mProjectTree.SelectWindowItem(e.NewPane.Creator);
				}
			}
			else
			{
				BindingOperations.ClearBinding(this, SpecialContextsProperty);

				// For general.
				SpecialContexts = SpecialContexts.None;
			}

			showPaneRibbonTabs(e.NewPane);
			joinInfoPane(e.NewPane);
		}

		// Shows the tabs of the pane's own ribbon (its ContextRibbonKey resource) in the main ribbon
		// while the pane is active, and puts the previous pane's tabs back into its ribbon.
		private void showPaneRibbonTabs(ContentPane? pane)
		{
			// The tabs lent by the previous pane go back to its own ribbon first, since a tab can
			// sit in only one collection.
			foreach (Tab tab in mPaneRibbonTabs)
			{
				ribbon.Tabs.Remove(tab);
				mPaneRibbon!.Tabs.Add(tab);
			}
			mPaneRibbon = (pane != null) ? pane.Resources[FlatGridPane.ContextRibbonKey] as Ribbon : null;
			// ToArray takes a snapshot because the loop below removes tabs from the collection it
			// came from. A pane without the resource lends no tabs.
			mPaneRibbonTabs = (mPaneRibbon != null) ? mPaneRibbon.Tabs.ToArray() : new Tab[0];
			foreach (Tab tab in mPaneRibbonTabs)
			{
				mPaneRibbon!.Tabs.Remove(tab);
				// The tab's bindings read the pane.
				tab.DataContext = pane;
				ribbon.Tabs.Add(tab);
			}
		}

		// Joins the info pane to the active content pane's ActiveRequirement and ActiveSection;
		// activating the info pane's own panes keeps what they show.
		private void joinInfoPane(ContentPane? pane)
		{
			// While the info pane's own panes are active, their bindings stay on the previous
			// document, so activating the info pane does not blank what it shows. A null pane
			// clears both bindings.
			if ((pane == requirementPane) || (pane == sectionPane))
				return;

			if (pane != null)
			{
				Binding binding = new Binding();
				binding.Path = new PropertyPath(ContentPane.ActiveRequirementProperty);
				binding.Source = pane;
				binding.Converter = new RequirementFacadeConverter();
				requirementPane.SetBinding(EditRequirementPane.CurrentRequirementProperty, binding);

				binding = new Binding();
				binding.Path = new PropertyPath(ContentPane.ActiveSectionProperty);
				binding.Source = pane;
				sectionPane.SetBinding(RelatedRequirementsPane.SectionProperty, binding);
			}
			else
			{
				BindingOperations.ClearBinding(requirementPane, EditRequirementPane.CurrentRequirementProperty);
				BindingOperations.ClearBinding(sectionPane, RelatedRequirementsPane.SectionProperty);
			}
		}

		private void uiCommands_ActivateSpecialContext_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Parameter is SpecialContexts)
			{
				// Finds the contextual group whose IsActive binding uses this context as converter
				// parameter. Its first tab is selected only if the group is active; otherwise the
				// search stops and the command stays unhandled. Groups without such a binding are
				// skipped.
				SpecialContexts selectedContext = (SpecialContexts)e.Parameter;

				foreach (ContextualTabGroup group in ribbon.ContextualTabGroups)
				{
					Binding? binding = BindingOperations.GetBinding(group, ContextualTabGroup.IsActiveProperty);
					if ((binding != null) &&
							(binding.ConverterParameter is SpecialContexts) &&
							((SpecialContexts)binding.ConverterParameter == selectedContext))
					{
						// Only switch to active contexts.
						if (!group.IsActive)
						{
							break;
						}

						// Only one tab per group.
						ribbon.SelectedTab = (Tab)group.Items[0];
						e.Handled = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Clearing the focused element after focusing the window leaves no child element holding
		/// logical focus in this scope.
		/// </summary>
		internal void resetFocus()
		{
			Focus();
			FocusManager.SetFocusedElement(this, null);
		}

		#region Undo/Redo

		private void btnUndo_PopupOpening(object sender, CancelRoutedEventArgs e)
		{
			SplitButton? splitButton = sender as SplitButton;
			if (splitButton != null)
			{
				// The list is refilled on each opening from the controller's journal, newest
				// first. Example: current index 15 lists 15 down to 6, ten items; index 3 lists 3
				// to 0; index -1 lists nothing.
				ActionList list = (ActionList)splitButton.PopupContent;
				list.Items.Clear();
				// Up to 10 items that were done before (and including) the current action, most recent first.
				for (int first = Math.Max(Context.Controller.CurrentActionIndex - 9, 0), i = Context.Controller.CurrentActionIndex; i >= first; i--)
				{
					list.Items.Add(Context.Controller.ActionJournal[i]);
				}
			}
		}

		private void btnRedo_PopupOpening(object sender, CancelRoutedEventArgs e)
		{
			SplitButton? splitButton = sender as SplitButton;
			if (splitButton != null)
			{
				// Lists the actions after the current one, oldest first, capped at ten and at the
				// journal's end. Example: 20 actions and current index 15 give i = 19, listing 16
				// to 19; 40 actions and index 5 give i = 15, listing 6 to 15.
				ActionList list = (ActionList)splitButton.PopupContent;
				list.Items.Clear();
				// Up to 10 items that are done after the current action.
				for (int i = Math.Min(Context.Controller.ActionJournal.Count - 1, Context.Controller.CurrentActionIndex + 10),
						j = Context.Controller.CurrentActionIndex + 1; j <= i; j++)
				{
					list.Items.Add(Context.Controller.ActionJournal[j]);
				}
			}
		}

		private void undoRedoDropDown_ItemSelected(object? sender, ItemSelectedEventArgs e)
		{
			// The sender may be the list inside the popup, so the code climbs logical parents
			// until it finds the SplitButton. Its Tag picks UndoTo or RedoTo, which runs with the
			// chosen action as parameter once the popup is closed. Any other Tag runs nothing.
			DependencyObject? current = sender as DependencyObject;
			SplitButton? splitButton = current as SplitButton;
			while (current != null && splitButton == null)
			{
				current = LogicalTreeHelper.GetParent(current);
				splitButton = current as SplitButton;
			}
			if (splitButton != null)
			{
				splitButton.IsPopupOpen = false;
				// Clicked item.
				RoutedCommand? command =
					((FrameworkElement)splitButton).Tag as string == "Undo" ? ProjectCommands.UndoTo :
					((FrameworkElement)splitButton).Tag as string == "Redo" ? ProjectCommands.RedoTo :
					(RoutedCommand?)null;
				if (command != null && command.CanExecute(e.SelectedItem, this))
				{
					command.Execute(e.SelectedItem, this);
				}
			}
		}

		private void btnUndoRedo_CloneCreated(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			// Each clone gets its own ActionList, because a popup's content cannot belong to two
			// buttons. Undo and redo differ only in the count format and the opening handler, both
			// chosen by Tag.
			SplitButton? button = e.Item as SplitButton;
			if (button != null)
			{
				ActionList list = new ActionList();
				list.MinWidth = 160;
				list.ItemSelected += new EventHandler<ItemSelectedEventArgs>(undoRedoDropDown_ItemSelected);
				button.PopupContent = list;
				if (((FrameworkElement)button).Tag as string == "Undo")
				{
					list.CountConverterFormat = UI.Properties.Resources.Undo_ActionCountFormat;
					button.PopupOpening += new EventHandler<CancelRoutedEventArgs>(btnUndo_PopupOpening);
				}
				else if (((FrameworkElement)button).Tag as string == "Redo")
				{
					list.CountConverterFormat = UI.Properties.Resources.Redo_ActionCountFormat;
					button.PopupOpening += new EventHandler<CancelRoutedEventArgs>(btnRedo_PopupOpening);
				}
			}
		}

		private void btnUndoRedo_CloneDisposed(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			SplitButton? button = e.Item as SplitButton;
			if (button != null)
			{
				if (((FrameworkElement)button).Tag as string == "Undo")
				{
					button.PopupOpening -= new EventHandler<CancelRoutedEventArgs>(btnUndo_PopupOpening);
				}
				else if (((FrameworkElement)button).Tag as string == "Redo")
				{
					button.PopupOpening -= new EventHandler<CancelRoutedEventArgs>(btnRedo_PopupOpening);
				}
			}
		}

		private void btnUndoRedo_Initialized(object sender, EventArgs e)
		{
			// Registered on the button declared in XAML so that every clone the clone service
			// makes (for the quick access toolbar, for instance) gets the same popup wiring.
			SplitButton button = (SplitButton)sender;
			button.AddHandler(CloneService.CloneCreatedEvent,
				new EventHandler<DependencyObjectItemRoutedEventArgs>(btnUndoRedo_CloneCreated));
			button.AddHandler(CloneService.CloneDisposedEvent,
				new EventHandler<DependencyObjectItemRoutedEventArgs>(btnUndoRedo_CloneDisposed));
		}

		#endregion

		#region Font Name Gallery

		private void cboFontName_Click(object sender, ExecuteRoutedEventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			// Commits only when a typeface is selected. The shared command parameter is filled and
			// marked Commit before the command runs.
			NamedTypeface? selected = comboBox.SelectedItem as NamedTypeface;
			if (selected != null)
			{
				TypefaceValueCommandParameter parameter = (TypefaceValueCommandParameter)comboBox.CommandParameter;
				parameter.Value = selected;
				parameter.Action = ValueCommandParameterAction.Commit;
				comboBox.Command.Execute(parameter);
			}
		}

		private void cboFontName_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			// When the new selection is not exactly one typeface, the old one is restored if
			// exactly one was removed. Otherwise CanExecute is called for its effect on the shared
			// parameter, and its UpdatedValue is selected; the boolean result is not used.
			NamedTypeface? typeface = e.AddedItems.Count == 1 ? e.AddedItems[0] as NamedTypeface : null;
			if (typeface == null)
			{
				if (e.RemovedItems.Count == 1)
				{
					comboBox.SelectedItem = e.RemovedItems[0];
				}
				else
				{
					TypefaceValueCommandParameter parameter = (TypefaceValueCommandParameter)comboBox.CommandParameter;
					comboBox.Command.CanExecute(parameter);
					comboBox.SelectedItem = parameter.UpdatedValue;
				}
			}
		}

		private void cboFontName_CloneCreated(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			ComboBox? comboBox = e.Item as ComboBox;
			if (comboBox != null)
			{
				// Clones get both handlers; disposal removes them again so a disposed clone keeps
				// no subscription.
				comboBox.SelectionChanged += new SelectionChangedEventHandler(cboFontName_SelectionChanged);
				comboBox.Click += new EventHandler<ExecuteRoutedEventArgs>(cboFontName_Click);
			}
		}

		private void cboFontName_CloneDisposed(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			ComboBox? comboBox = e.Item as ComboBox;
			if (comboBox != null)
			{
				comboBox.SelectionChanged -= new SelectionChangedEventHandler(cboFontName_SelectionChanged);
				comboBox.Click -= new EventHandler<ExecuteRoutedEventArgs>(cboFontName_Click);
			}
		}

		private void cboFontName_Initialized(object sender, EventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			comboBox.AddHandler(CloneService.CloneCreatedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(cboFontName_CloneCreated));
			comboBox.AddHandler(CloneService.CloneDisposedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(cboFontName_CloneDisposed));
		}

		#endregion

		#region Font Size Combo

		private void cboFontSize_Click(object sender, ExecuteRoutedEventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			// Commits only when the selected item is a double; any other selection leaves the
			// command unrun.
			if (comboBox.SelectedItem is double)
			{
				DoubleValueCommandParameter parameter = (DoubleValueCommandParameter)comboBox.CommandParameter;
				parameter.Value = (double)comboBox.SelectedItem;
				parameter.Action = ValueCommandParameterAction.Commit;
				comboBox.Command.Execute(parameter);
			}
		}

		#endregion

		#region Comparison Baseline Gallery

		private void cboComparisonBaseline_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			// Unlike the font name box, a single source selected here is committed at once. An
			// empty or non-source selection is reverted the same way the font name box does it.
			ISpecificationSource? specificationSource = e.AddedItems.Count == 1 ? e.AddedItems[0] as ISpecificationSource : null;
			if (specificationSource == null)
			{
				if (e.RemovedItems.Count == 1)
				{
					comboBox.SelectedItem = e.RemovedItems[0];
				}
				else
				{
					SpecificationSourceValueCommandParameter parameter = (SpecificationSourceValueCommandParameter)comboBox.CommandParameter;
					comboBox.Command.CanExecute(parameter);
					comboBox.SelectedItem = parameter.UpdatedValue;
				}
			}
			else
			{
				SpecificationSourceValueCommandParameter parameter = (SpecificationSourceValueCommandParameter)comboBox.CommandParameter;
				parameter.Value = specificationSource;
				parameter.Action = ValueCommandParameterAction.Commit;
				comboBox.Command.Execute(parameter);
			}
		}

		private void cboComparisonBaseline_CloneCreated(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			ComboBox? comboBox = e.Item as ComboBox;
			if (comboBox != null)
			{
				comboBox.SelectionChanged += new SelectionChangedEventHandler(cboComparisonBaseline_SelectionChanged);
			}
		}

		private void cboComparisonBaseline_CloneDisposed(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			ComboBox? comboBox = e.Item as ComboBox;
			if (comboBox != null)
			{
				comboBox.SelectionChanged -= new SelectionChangedEventHandler(cboComparisonBaseline_SelectionChanged);
			}
		}

		private void cboComparisonBaseline_Initialized(object sender, EventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			comboBox.AddHandler(CloneService.CloneCreatedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(cboComparisonBaseline_CloneCreated));
			comboBox.AddHandler(CloneService.CloneDisposedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(cboComparisonBaseline_CloneDisposed));
		}

		#endregion

		#region Spec Source Gallery

		private void cboSpecSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			// Same selection rules as the comparison baseline box, using its own command and
			// parameter.
			ISpecificationSource? specificationSource = e.AddedItems.Count == 1 ? e.AddedItems[0] as ISpecificationSource : null;
			if (specificationSource == null)
			{
				if (e.RemovedItems.Count == 1)
				{
					comboBox.SelectedItem = e.RemovedItems[0];
				}
				else
				{
					SpecificationSourceValueCommandParameter parameter = (SpecificationSourceValueCommandParameter)comboBox.CommandParameter;
					comboBox.Command.CanExecute(parameter);
					comboBox.SelectedItem = parameter.UpdatedValue;
				}
			}
			else
			{
				SpecificationSourceValueCommandParameter parameter = (SpecificationSourceValueCommandParameter)comboBox.CommandParameter;
				parameter.Value = specificationSource;
				parameter.Action = ValueCommandParameterAction.Commit;
				comboBox.Command.Execute(parameter);
			}
		}

		private void cboSpecSource_CloneCreated(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			ComboBox? comboBox = e.Item as ComboBox;
			if (comboBox != null)
			{
				comboBox.SelectionChanged += new SelectionChangedEventHandler(cboSpecSource_SelectionChanged);
			}
		}

		private void cboSpecSource_CloneDisposed(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			ComboBox? comboBox = e.Item as ComboBox;
			if (comboBox != null)
			{
				comboBox.SelectionChanged -= new SelectionChangedEventHandler(cboSpecSource_SelectionChanged);
			}
		}

		private void cboSpecSource_Initialized(object? sender, EventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender!;
			comboBox.AddHandler(CloneService.CloneCreatedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(cboSpecSource_CloneCreated));
			comboBox.AddHandler(CloneService.CloneDisposedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(cboSpecSource_CloneDisposed));
		}

		#endregion

		#region List Level Gallery Type

		private void btnOpenListLevelGallery_PopupOpening(object sender, CancelRoutedEventArgs e)
		{
			PopupButton? button = sender as PopupButton;
			if (button != null)
			{
				// The gallery is rebuilt each time the popup opens, so its items reflect the
				// current state.
				ListLevelGallery gallery = (ListLevelGallery)button.PopupContent;
				gallery.ResetItems();
			}
		}

		private void btnOpenListLevelGallery_CloneCreated(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			PopupButton? button = e.Item as PopupButton;
			if (button != null)
			{
				button.PopupOpening += new EventHandler<CancelRoutedEventArgs>(btnOpenListLevelGallery_PopupOpening);
			}
		}

		private void btnOpenListLevelGallery_CloneDisposed(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			PopupButton? button = e.Item as PopupButton;
			if (button != null)
			{
				button.PopupOpening -= new EventHandler<CancelRoutedEventArgs>(btnOpenListLevelGallery_PopupOpening);
			}
		}

		private void btnOpenListLevelGallery_Initialized(object? sender, EventArgs e)
		{
			PopupButton button = (PopupButton)sender!;
			button.AddHandler(CloneService.CloneCreatedEvent,
				new EventHandler<DependencyObjectItemRoutedEventArgs>(btnOpenListLevelGallery_CloneCreated));
			button.AddHandler(CloneService.CloneDisposedEvent,
				new EventHandler<DependencyObjectItemRoutedEventArgs>(btnOpenListLevelGallery_CloneDisposed));
		}

		#endregion

		// Pass stuff!
		private void command_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Both handlers pass the routed arguments to the tunneler, which asks the active pane
			// before the global scope.
			mCommandTunneler.ProcessCanExecute(e);
		}
		private void command_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			mCommandTunneler.ProcessExecute(e);
		}

		#region Global Requirement Search

		private void txtSearch_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter with non-empty text runs the search through the tunneler, passing SearchText
			// as parameter, which every cloned box keeps current.
			if ((e.Key == Key.Return) && !string.IsNullOrEmpty(txtSearch.Text))
			{
				mCommandTunneler.ExecuteCommand(ProjectCommands.GlobalRequirementSearch, GetValue(SearchTextProperty));
			}
		}

		private void txtSearch_CloneCreated(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			TextBox? txt = e.Item as ActiproSoftware.Windows.Controls.Ribbon.Controls.TextBox;
			if (txt != null)
			{
				#region Bindings
				// Two-way with a per-keystroke trigger, so every clone of the box and SearchText
				// hold the same text.
				Binding binding = new Binding("SearchText");
				binding.Source = this;
				binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				binding.Mode = BindingMode.TwoWay;
				txt.SetBinding(TextBox.TextProperty, binding);
				#endregion
				txt.KeyDown += new KeyEventHandler(txtSearch_KeyDown);
			}
		}

		private void txtSearch_CloneDisposed(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			TextBox? txt = e.Item as ActiproSoftware.Windows.Controls.Ribbon.Controls.TextBox;
			if (txt != null)
			{
				txt.KeyDown -= new KeyEventHandler(txtSearch_KeyDown);
			}
		}

		private void txtSearch_Initialized(object? sender, EventArgs e)
		{
			TextBox txt = (TextBox)sender!;
			txt.AddHandler(CloneService.CloneCreatedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(txtSearch_CloneCreated));
			txt.AddHandler(CloneService.CloneDisposedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(txtSearch_CloneDisposed));
		}

		private void btnSearch_CloneCreated(object sender, DependencyObjectItemRoutedEventArgs e)
		{
			Button? btn = e.Item as ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
			if (btn != null)
			{
				// The clone's command parameter follows SearchText one way, so clicking the button
				// searches for the current text.
				Binding binding = new Binding("SearchText");
				binding.Source = this;
				binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				binding.Mode = BindingMode.OneWay;
				btn.SetBinding(ControlBase.CommandParameterProperty, binding);
			}
		}

		private void btnSearch_Initialized(object? sender, EventArgs e)
		{
			Button btn = (Button)sender!;
			btn.AddHandler(CloneService.CloneCreatedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(btnSearch_CloneCreated));
		}

		private void underlineItem_Draw(object sender, CustomDrawEventArgs<CustomDrawElement> e)
		{
		}

		private void strikethroughItem_Draw(object sender, CustomDrawEventArgs<CustomDrawElement> e)
		{
		}

		#endregion

		#endregion
		#region Private Methods

		/// <summary>
		/// Startup sequence after the first render: the trial activation prompt, then closing the
		/// splash. Then at most one of these, each tried only while no project is open: a file
		/// named on the command line, a found autosave, the most recent document if that setting is
		/// on, or a new project. The welcome dialog and the license warning follow.
		/// </summary>
		private void RibbonWindow_ContentRendered(object? sender, EventArgs e)
		{
			// New trial note.
			if (LicenseUtility.LicenseType == LicenseType.NfrTrial && !ProductActivator.IsActivated)
			{
				Context.ShowDialog(new ProductActivationDialog());
			}

			// Close splash screen.
			bool notInterrupted = false;
			while (!notInterrupted)
			{
				try
				{
					((App)App.Current).AppSplash.Close(TimeSpan.FromSeconds(0.3));
					notInterrupted = true;
				}
				// This comes from sometimes when a window is opened, the native splash
				//	window is destroyed by the native window thread and closing it
				//	fails as a result. We'll try until it works.
				catch (Win32Exception)
				{
				}
			}

			// On first launch, check for args.
			if (Context.Project == null)
			{
				// args[0] is the program itself, so the first argument is args[1]. It is opened
				// only if it names an existing file and Open can execute with it.
				string[] args = System.Environment.GetCommandLineArgs();
				if (args != null && args.Length > 1)
				{
					if (System.IO.File.Exists(args[1]))
					{
						RoutedUICommand openCommand = ApplicationCommands.Open;
						if (openCommand != null && openCommand.CanExecute(args[1], this))
						{
							openCommand.Execute(args[1], this);
						}
					}
				}
			}
			// On first launch, check or auto-saves.
			if (Context.Project == null)
			{
				string[]? autoSaves = ApplicationContext.CheckForNewProjectAutoSaves();
				if (autoSaves != null)
				{
					processFoundAutoSaves(autoSaves);
				}
			}

			// On first launch, if the setting is enabled, open the last project.
			if (Context.Project == null && Settings.Default.Behavior_OpenLastProjectOnStartup && recentDocuments.Items.Count > 0 && ApplicationCommands.Open.CanExecute(recentDocuments.Items[0], this))
			{
				ApplicationCommands.Open.Execute(recentDocuments.Items[0], this);
			}

			// On first launch, create a project if there is none at this time.
			if (Context.Project == null && ApplicationCommands.New.CanExecute(null, this))
			{
				ApplicationCommands.New.Execute(null, this);
			}

			// On first launch, the welcome window opens unless disabled.
			if (Settings.Default.ShowWelcomeOnStartup && UICommands.OpenWelcomeDialog.CanExecute(null, this))
			{
				UICommands.OpenWelcomeDialog.Execute(null, this);
			}

			// Warn if license was removed after last load.
			if (!LicenseUtility.CanOperate)
			{
				Context.MessageBox(UI.Properties.Resources.License_TrialExpired);
			}
		}

		/// <summary>
		/// Picks the autosave with the latest last-write time; files whose time cannot be read are
		/// left out of the choice. Example: times [unknown, 10:00, 12:00] give index 2. If no time
		/// can be read, index 0 is used. One file gets a yes/no prompt. Several get a prompt with
		/// the newest date, then a list of the others.
		/// </summary>
		private void processFoundAutoSaves(string[] foundNewProjectAutoSaves)
		{
			// In below 1 case.
			if (foundNewProjectAutoSaves.Length == 0)
			{
				return;
			}

			// Find the most recent.
			int autoSaveIndex = 0;
			DateTime? autoSaveMostRecentTime = null;
			for (int i = 0; i < foundNewProjectAutoSaves.Length; i++)
			{
				DateTime? autoSaveLastModified = findLastModified(foundNewProjectAutoSaves[i]);
				if (autoSaveLastModified != null)
				{
					// A comparison with a null DateTime? is false, so the null check is what lets
					// the first file with a time be chosen.
					if (autoSaveLastModified > autoSaveMostRecentTime || autoSaveMostRecentTime == null)
					{
						autoSaveIndex = i;
						autoSaveMostRecentTime = autoSaveLastModified;
					}
				}
			}

			string autoSaveFileName = foundNewProjectAutoSaves[autoSaveIndex];
			if (foundNewProjectAutoSaves.Length == 1)
			{
				if (Context.MessageBox(
							UI.Properties.Resources.Project_NewAutoSavePrompt,
							UI.Properties.Resources.DialogTitle, MessageBoxButton.YesNo,
							MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
				{
					// Open the single autosave
					if (ApplicationCommands.New.CanExecute(autoSaveFileName, this))
					{
						// The autosave path is passed to New, and the project that opens is marked
						// dirty.
						ApplicationCommands.New.Execute(autoSaveFileName, this);
						// The opened project is considered dirty, in case the user did not realize.
						if (Context.Project != null)
						{
							Context.ForceDirty();
						}
					}
				}
				else
				{
					// Move along... however we will not be prompted to restore it each launch.
					Context.MessageBox(
							String.Format(CultureInfo.CurrentCulture, Properties.Resources.Project_IgnoreAutoSavePromptFormat, autoSaveFileName),
							UI.Properties.Resources.DialogTitle);
				}
			}
			else
			{
				string message;
				if (autoSaveMostRecentTime == null)
				{
					message = Properties.Resources.Project_MultiNewAutoSavePromptNoDate;
				}
				else
				{
					message = String.Format(CultureInfo.CurrentCulture,
							Properties.Resources.Project_MultiNewAutoSavePromptWithDateFormat, autoSaveMostRecentTime.Value.ToLocalTime());
				}

				if (Context.MessageBox(
							message,
							UI.Properties.Resources.DialogTitle, MessageBoxButton.YesNo,
							MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
				{
					// Open the most recent.
					if (ApplicationCommands.New.CanExecute(autoSaveFileName, this))
					{
						ApplicationCommands.New.Execute(autoSaveFileName, this);
						// The opened project is considered dirty, in case the user did not realize.
						if (Context.Project != null)
						{
							Context.ForceDirty();
						}
					}

					// Show everything else.
					Context.MessageBox(
							String.Format(CultureInfo.CurrentCulture, Properties.Resources.Project_ExtraNewAutoSaveListFormat,
											makeAutoSaveFileNameList(foundNewProjectAutoSaves, autoSaveIndex), ApplicationContext.AutoSaveFolder),
							UI.Properties.Resources.DialogTitle);
				}
				else
				{
					// Move along... however we will not be prompted to restore it each launch.
					Context.MessageBox(
							String.Format(CultureInfo.CurrentCulture, Properties.Resources.Project_IgnoredNewAutoSaveListFormat,
											makeAutoSaveFileNameList(foundNewProjectAutoSaves, -1), ApplicationContext.AutoSaveFolder),
							UI.Properties.Resources.DialogTitle);
				}
			}
		}

		/// <summary>
		/// Builds one line per file except the excluded index (-1 excludes none), giving the file
		/// name with its local last-write time when known. Lines are separated by newlines, with
		/// none at the end.
		/// </summary>
		private static string makeAutoSaveFileNameList(string[] fileNames, int excludedIndex)
		{
			StringBuilder fileList = new StringBuilder();
			for (int j = 0; j < fileNames.Length; j++)
			{
				if (j != excludedIndex)
				{
					if (fileList.Length > 0)
					{
						fileList.AppendLine();
					}
					DateTime? lastModified = findLastModified(fileNames[j]);
					if (lastModified != null)
					{
						fileList.AppendFormat(CultureInfo.CurrentCulture,
								Properties.Resources.Project_NewAutoSaveFileNameWithDateFormat, Path.GetFileName(fileNames[j]), lastModified.Value.ToLocalTime());
					}
					else
					{
						fileList.AppendFormat(CultureInfo.CurrentCulture,
								Properties.Resources.Project_NewAutoSaveFileNameNoDateFormat, Path.GetFileName(fileNames[j]));
					}
				}
			}
			return fileList.ToString();
		}

		private static DateTime? findLastModified(string path)
		{
			try
			{
				// For a path that does not exist, GetLastWriteTimeUtc returns a fixed early time
				// rather than throwing. Such a file still counts as dated. Only the listed
				// exceptions become null.
				return File.GetLastWriteTimeUtc(path);
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (ArgumentException)
			{
			}
			catch (NotSupportedException)
			{
			}
			return null;
		}

		private void OnDragEnter(object sender, DragEventArgs e)
		{
			// Check if this is a project.
			e.Effects = ContentPane.GetSupportedDropEffects(e.Data);
			e.Handled = true;
		}

		private void OnDragOver(object sender, DragEventArgs e)
		{
			// Check if this is a project.
			e.Effects = ContentPane.GetSupportedDropEffects(e.Data);
			e.Handled = true;
		}

		private void OnDrop(object sender, DragEventArgs e)
		{
			// ContentPane handles the dropped data with this window as owner; the event is then
			// marked handled.
			ContentPane.HandleDrop(e.Data, this);
			e.Handled = true;
		}

		private void ribbon_SelectedTabChanged(object? sender, PropertyChangedRoutedEventArgs<Tab> e)
		{
			// Remember a contextual tab that was left because its group became inactive.
			bool contextTabIsActive = true;
			// Remembers a contextual tab only when the ribbon left it because its group became
			// inactive and moved to a normal tab. Example: the selection leaves a context's
			// object, the group deactivates, the ribbon moves to a normal tab, and the contextual
			// tab is saved. Any other change forgets it. Moving to a contextual tab records the
			// active pane's id for that tab's context.
			if (e.OldValue != null && e.OldValue.IsContextualTab)
			{
				foreach (ContextualTabGroup group in ribbon.ContextualTabGroups)
				{
					if (group.Items.Contains(e.OldValue))
					{
						contextTabIsActive = group.IsActive;
						break;
					}
				}
			}
			if (!contextTabIsActive && !e.NewValue.IsContextualTab)
			{
				mSavedContextualTab = e.OldValue;
				return;
			}
			mSavedContextualTab = null;

			if (e.NewValue.IsContextualTab)
			{
				SpecialContexts? newSpecialContexts = getTabSpecialContexts(e.NewValue);
				if (newSpecialContexts != null)
				{
					ContentPane? pane = Context.ContentPaneManager.ActivePane;
					if (pane != null)
					{
						mSavedContextualTabObjectId = pane.GetSpecialContextId(newSpecialContexts.Value);
					}
				}
			}
		}
		/// <summary>
		/// The context of a contextual tab is the converter parameter on its group's IsActive
		/// binding. A normal tab, a group without that binding, or a parameter of another type
		/// gives null.
		/// </summary>
		private SpecialContexts? getTabSpecialContexts(Tab tab)
		{
			if (tab != null && tab.IsContextualTab)
			{
				foreach (ContextualTabGroup group in ribbon.ContextualTabGroups)
				{
					if (group.Items.Contains(tab))
					{
						Binding? binding = BindingOperations.GetBinding(group, ContextualTabGroup.IsActiveProperty);
						if (binding != null && binding.ConverterParameter is SpecialContexts)
						{
							return (SpecialContexts)binding.ConverterParameter;
						}
						break;
					}
				}
			}
			return null;
		}

		// Update tab switching with command executed memory.
		private void CommandUtility_CommandExecuted(object? sender, CommandEventArgs e)
		{
			// Any executed command forgets the saved tab, so the user's own action is not undone
			// by a later tab restore.
			mSavedContextualTab = null;
		}
		// Update tab switching with setting memory.
		private void this_TargetUpdated(object? sender, DataTransferEventArgs e)
		{
			// When the bound SpecialContexts changes, the saved tab comes back only if the active
			// pane reports an id for that context equal to the saved one. A different object in
			// the same context does not pull the tab back.
			if (e.Property == SpecialContextsProperty && mSavedContextualTab != null && mSavedContextualTabObjectId != null)
			{
				SpecialContexts? newSpecialContexts = getTabSpecialContexts(mSavedContextualTab);
				if (newSpecialContexts != null)
				{
					ContentPane? pane = Context.ContentPaneManager.ActivePane;
					if (pane != null)
					{
						object newObjectId = pane.GetSpecialContextId(newSpecialContexts.Value);
						if (mSavedContextualTabObjectId.Equals(newObjectId))
						{
							ribbon.SelectedTab = mSavedContextualTab;
						}
					}
				}
			}
		}

		// Update tab switching with object id memory.
		private void activePane_SpecialContextIdChanged(object? sender, EventArgs e)
		{
			// Keeps the saved id in step when the active pane switches objects while a contextual
			// tab is selected.
			ContentPane? pane = Context.ContentPaneManager.ActivePane;
			if (pane != null)
			{
				SpecialContexts? newSpecialContexts = getTabSpecialContexts(ribbon.SelectedTab);
				if (newSpecialContexts != null)
				{
					mSavedContextualTabObjectId = pane.GetSpecialContextId(newSpecialContexts.Value);
				}
			}
		}

		// Disposes the application context and the updater.
		public void Dispose()
		{
			// Detach and dispose the context.
			if (Context != null)
			{
				ApplicationContext context = Context;
				ContentPane.SetContext(this, null);
				context.Dispose();
			}

			if (mUpdater != null)
			{
				mUpdater.Dispose();
			}

			GridColors.Instance.Dispose();
		}

		#endregion

		private void mainPane_WindowContextMenu(object? sender, DockingWindowContextMenuEventArgs e)
		{
			// Add the close commands.
			if (e.ContextMenuType == DockingContextMenuType.ToolWindow)
			{
				// Added only to tool-window context menus. Close All But This appears only when
				// the window holds a ContentPane. Both items act on dynamic panes only.
				e.ContextMenu.Items.Add(new Separator());
				if (e.Window != null)
				{
					ContentPane? pane = e.Window.Content as ContentPane;
					if (pane != null)
					{
						e.ContextMenu.Items.Add(new CloseAllButThisMenuItem(Context.ContentPaneManager, pane));
					}
				}
				e.ContextMenu.Items.Add(new CloseAllMenuItem(Context.ContentPaneManager));
			}
		}
	}
}
