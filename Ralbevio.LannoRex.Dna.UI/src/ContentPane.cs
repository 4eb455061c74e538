/*
 * Gives every pane the same base behaviour: it follows an inherited ApplicationContext, listens to
 * that context's project, save, settings, dialog and dirty events through weak event managers, and
 * turns them into virtual hooks that subclasses override. Global settings load once, after the
 * pane is loaded. Per-project settings load whenever the bound project changes, and
 * ForceSaveSettings and Close write both back. Routed commands reach the pane through
 * CommandBindings built from a CommandTable, then pass through a CommandTunneler that tries an
 * optional command target, the registered children and finally the pane's own table. The child
 * list also carries special-context flags, which are ORed upward through nested panes by weak
 * events.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Implements IInterfaceScope so a parent pane can treat this pane as one of its children when
    /// it routes commands; every scope query answers false while Context is null.
    /// </summary>
    public class ContentPane : UserControl, IInterfaceScope
    {
        //=============================
        // attached properties
        public static readonly DependencyProperty ContextProperty = DependencyProperty.RegisterAttached(
            "Context",
            typeof(ApplicationContext),
            typeof(ContentPane),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.Inherits,
                new PropertyChangedCallback(OnContextChanged)));

        //=============================
        // read-only properties
        private static readonly DependencyPropertyKey SpecialContextsPropertyKey =
            DependencyProperty.RegisterReadOnly(
            "SpecialContexts",
            typeof(SpecialContexts),
            typeof(ContentPane),
            new FrameworkPropertyMetadata(
                SpecialContexts.None,
                new PropertyChangedCallback(OnSpecialContextsChanged)));

        /// <summary>
        /// Read-only key for the active requirement. OnCoerceProjectItem keeps the effective value
        /// null unless the requirement belongs to Context.Project. Example: with Context.Project
        /// set to P1, assigning a requirement of project P2 leaves ActiveRequirement reading null.
        /// </summary>
        private static readonly DependencyPropertyKey ActiveRequirementPropertyKey =
            DependencyProperty.RegisterReadOnly(
            "ActiveRequirement",
            typeof(Requirement),
            typeof(ContentPane),
            new FrameworkPropertyMetadata(
                null,
                null,
                new CoerceValueCallback(OnCoerceProjectItem)));

        /// <summary>
        /// Uses the same coercion as the requirement key: a category from another project, or any
        /// category while there is no context, reads back as null.
        /// </summary>
        private static readonly DependencyPropertyKey ActiveCategoryPropertyKey =
            DependencyProperty.RegisterReadOnly(
            "ActiveCategory",
            typeof(Category),
            typeof(ContentPane),
            new FrameworkPropertyMetadata(
                null,
                null,
                new CoerceValueCallback(OnCoerceProjectItem)));

        /// <summary>
        /// Uses the same project coercion for the active section.
        /// </summary>
        private static readonly DependencyPropertyKey ActiveSectionPropertyKey =
            DependencyProperty.RegisterReadOnly(
            "ActiveSection",
            typeof(Section),
            typeof(ContentPane),
            new FrameworkPropertyMetadata(
                null,
                null,
                new CoerceValueCallback(OnCoerceProjectItem)));

        /// <summary>
        /// IsActive starts as false and is recomputed from CalculateIsActive each time keyboard
        /// focus enters or leaves the pane's subtree.
        /// </summary>
        private static readonly DependencyPropertyKey IsActivePropertyKey =
            DependencyProperty.RegisterReadOnly(
            "IsActive",
            typeof(bool),
            typeof(ContentPane),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Title, Description and ImageSource are written only by their Reset methods. bindContext
        /// calls those methods until global settings have loaded. After that, nothing else
        /// refreshes them, so a Reset method must be called again whenever a Calculate override
        /// would return something new.
        /// </summary>
        private static readonly DependencyPropertyKey TitlePropertyKey =
            DependencyProperty.RegisterReadOnly(
            "Title",
            typeof(string),
            typeof(ContentPane),
            new FrameworkPropertyMetadata(
                string.Empty));

        private static readonly DependencyPropertyKey DescriptionPropertyKey =
            DependencyProperty.RegisterReadOnly(
            "Description",
            typeof(string),
            typeof(ContentPane),
            new FrameworkPropertyMetadata(
                string.Empty));

        /// <summary>
        /// The metadata passes a null change callback, so the default value is null and no callback
        /// runs on change.
        /// </summary>
        private static readonly DependencyPropertyKey ImageSourcePropertyKey =
            DependencyProperty.RegisterReadOnly(
            "ImageSource",
            typeof(System.Windows.Media.ImageSource),
            typeof(ContentPane),
            new FrameworkPropertyMetadata(
                (System.Windows.PropertyChangedCallback)(null)));

        //=============================
        // dependency properties
        public static readonly DependencyProperty SpecialContextsProperty =
            SpecialContextsPropertyKey.DependencyProperty;

        /// <summary>
        /// These are public read-only views of the private keys. Bindings and other classes can
        /// read the values, but only this class, through the keys and the protected or private
        /// setters, can change them.
        /// </summary>
        public static readonly DependencyProperty ActiveRequirementProperty =
            ActiveRequirementPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ActiveCategoryProperty =
            ActiveCategoryPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ActiveSectionProperty =
            ActiveSectionPropertyKey.DependencyProperty;

        public static readonly DependencyProperty IsActiveProperty =
            IsActivePropertyKey.DependencyProperty;

        public static readonly DependencyProperty TitleProperty =
            TitlePropertyKey.DependencyProperty;

        public static readonly DependencyProperty DescriptionProperty =
            DescriptionPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ImageSourceProperty =
            ImageSourcePropertyKey.DependencyProperty;

        /// <summary>
        /// Shared by the three Active* keys. A value that is not a ProjectItem, including null,
        /// passes through unchanged. A ProjectItem survives only when the pane has a context and
        /// the item's Project equals Context.Project; otherwise the effective value becomes null.
        /// </summary>
        private static object OnCoerceProjectItem(DependencyObject d, object baseValue)
        {
            ContentPane contentPane = (ContentPane)d;
            ProjectItem item = baseValue as ProjectItem;
            if (item != null && (contentPane.Context == null || item.Project != contentPane.Context.Project))
                return null;
            return item;
        }

        /// <summary>
        /// Because ContextProperty is registered with Inherits, this runs on every pane that gets a
        /// new effective value, including one inherited from an ancestor. The type check skips
        /// other elements that carry the attached property.
        /// </summary>
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentPane inst = d as ContentPane;
            if (inst != null)
                inst.bindContext();
        }

        /// <summary>
        /// WPF invokes this only when the effective SpecialContexts value actually changes, so
        /// assigning the same flags again raises no event.
        /// </summary>
        private static void OnSpecialContextsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentPane inst = d as ContentPane;
            if (inst != null)
                inst.OnSpecialContextsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Accessors for the attached Context property. Setting it on an ancestor element lets
        /// every nested pane inherit the same context.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static ApplicationContext GetContext(DependencyObject control)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            return (ApplicationContext)control.GetValue(ContextProperty);
        }

        public static void SetContext(DependencyObject control, ApplicationContext value)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            control.SetValue(ContextProperty, value);
        }

        /// <summary>
        /// Receives all weak events for this pane. Weak event managers hold listeners only weakly,
        /// so keeping the listener in a field ties its lifetime to the pane; a listener referenced
        /// nowhere else could be collected and events would stop arriving.
        /// </summary>
        private Listener mListener;

        /// <summary>
        /// Creates the listener before any property callback can run, because an inherited Context
        /// may trigger bindContext, which subscribes mListener. The child tunneler must also exist
        /// before OnInitialized builds the command handler.
        /// </summary>
        public ContentPane()
        {
            mListener = new Listener(this);
            Unloaded += OnUnloaded;
            mChildPaneCommandTunneler = new ChildPaneCommandTunneler(this);
        }

        #region Properties

        /// <summary>
        /// Instance wrapper over the attached property. Reading it returns an inherited value; the
        /// setter writes a local value that overrides inheritance for this pane and its
        /// descendants.
        /// </summary>
        public ApplicationContext Context
        {
            get { return GetContext(this); }
            set { SetContext(this, value); }
        }

        /// <summary>
        /// Holds the union of this pane's own flags and the flags last reported by its registered
        /// child panes, recomputed by resetSpecialContexts.
        /// </summary>
        public SpecialContexts SpecialContexts
        {
            get
            {
                return (SpecialContexts)GetValue(SpecialContextsProperty);
            }
            private set
            {
                SetValue(SpecialContextsPropertyKey, value);
            }
        }

        /// <summary>
        /// The protected setter lets subclasses publish the item they show; the value is coerced to
        /// the current project as described on the key.
        /// </summary>
        public Requirement ActiveRequirement
        {
            get
            {
                return (Requirement)GetValue(ActiveRequirementProperty);
            }
            protected set
            {
                SetValue(ActiveRequirementPropertyKey, value);
            }
        }

        public Category ActiveCategory
        {
            get
            {
                return (Category)GetValue(ActiveCategoryProperty);
            }
            protected set
            {
                SetValue(ActiveCategoryPropertyKey, value);
            }
        }

        public Section ActiveSection
        {
            get
            {
                return (Section)GetValue(ActiveSectionProperty);
            }
            protected set
            {
                SetValue(ActiveSectionPropertyKey, value);
            }
        }

        public bool IsActive
        {
            get
            {
                return (bool)GetValue(IsActiveProperty);
            }
            private set
            {
                SetValue(IsActivePropertyKey, value);
            }
        }

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            private set
            {
                SetValue(TitlePropertyKey, value);
            }
        }

        public string Description
        {
            get
            {
                return (string)GetValue(DescriptionProperty);
            }
            private set
            {
                SetValue(DescriptionPropertyKey, value);
            }
        }

        public System.Windows.Media.ImageSource ImageSource
        {
            get
            {
                return (System.Windows.Media.ImageSource)GetValue(ImageSourceProperty);
            }
            private set
            {
                SetValue(ImageSourcePropertyKey, value);
            }
        }

        private ContentPaneCreator mCreator;

        /// <summary>
        /// Returns null until SetCreator has been called.
        /// </summary>
        public ContentPaneCreator Creator
        {
            get { return mCreator; }
        }

        /// <summary>
        /// The base class always reports false; a subclass that tracks disposal overrides this.
        /// </summary>
        public virtual bool IsDisposed
        {
            get { return false; }
        }

        #endregion Properties

        /// <summary>
        /// The order of steps matters. Settings are saved while Context and its ProjectSettings are
        /// still reachable. The pane is then disposed if a subclass implements IDisposable, the
        /// local Context is cleared, and only then is Closed raised.
        /// </summary>
        internal void Close()
        {
            ForceSaveSettings();
            IDisposable disposable = this as IDisposable;
            if (null != disposable)
                disposable.Dispose();

            // ClearValue removes only a locally set Context. If an ancestor supplies the value
            // through inheritance, the effective Context stays the same and no change callback
            // runs. Otherwise bindContext unsubscribes and calls BindToProject with a null
            // project.
            ClearValue(ContextProperty);

            OnClosed(EventArgs.Empty);
        }

        // saves all settings now
        public void ForceSaveSettings()
        {
            // Saves this pane first, then each direct child in registration order. Children are
            // saved with saveAllSettings rather than ForceSaveSettings, so grandchildren are not
            // visited from here.
            saveAllSettings();

            for (ChildPaneInfo child = mFirstChild; child != null; child = child.Next)
            {
                ContentPane childPane = child.Pane;
                // Entries added by RegisterChildInterfaceScope have no Pane and are skipped.
                if (childPane != null)
                    childPane.saveAllSettings();
            }
        }

        /// <summary>
        /// Writes global settings only after LoadGlobalSettings has run, so a save never comes
        /// before the matching load. Project settings are written only when a context with
        /// ProjectSettings is present.
        /// </summary>
        private void saveAllSettings()
        {
            if (mGlobalSettingsLoaded)
                SaveGlobalSettings();

            if (Context != null && Context.ProjectSettings != null)
                SaveProjectSettings();
        }

        #region Virtual Methods

        /// <summary>
        /// Installs an extra IInterfaceScope, which becomes the first scope the CommandTunneler is
        /// built with. Passing null leaves routing to the children and the pane's own table only.
        /// The handler is rebuilt at once, so the change takes effect on the next command query.
        /// </summary>
        protected void SetCommandHandler(IInterfaceScope handler)
        {
            mCommandTarget = handler;
            resetCommandHandler();
        }

        // called when the content pane is being bound or unbound from a project
        protected virtual void BindToProject(Project oldProject, Project project)
        {
        }

        // called when saving the project is completed
        protected virtual void ProjectSaved(Project project)
        {
        }

        // called when saving the project is imminent
        protected virtual void ProjectSaving(Project project)
        {
        }

        // overridable method to initialize
        protected virtual void InitializeCommands(CommandTable commandTable)
        {
        }

        // load global settings
        protected virtual void LoadGlobalSettings()
        {
        }

        // save global settings
        protected virtual void SaveGlobalSettings()
        {
        }

        // load per-project settings
        protected virtual void LoadProjectSettings()
        {
        }

        // save per-project settings
        protected virtual void SaveProjectSettings()
        {
        }

        /// <summary>
        /// Hook called when the context announces a dialog, unless that dialog is the window
        /// hosting this pane. It is paired with CleanupAfterDialog when the dialog closes.
        /// </summary>
        protected virtual void PrepareForDialog()
        {
        }

        protected virtual void CleanupAfterDialog()
        {
        }

        /// <summary>
        /// Hook run when the context raises ProjectUpdateRequested.
        /// </summary>
        protected virtual void UpdateProject()
        {
        }

        #endregion Virtual Methods

        /// <summary>
        /// Stores the value returned by Creator; a later call replaces the earlier creator.
        /// </summary>
        internal void SetCreator(ContentPaneCreator creator)
        {
            mCreator = creator;
        }

        /// <summary>
        /// Recomputes IsActive each time focus moves into or out of the pane's subtree.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            ResetIsActive();
        }

        /// <summary>
        /// An override of CalculateIsActive that depends on other inputs needs this called when
        /// those inputs change, since only focus changes call it automatically.
        /// </summary>
        protected void ResetIsActive()
        {
            IsActive = CalculateIsActive();
        }

        /// <summary>
        /// By default the pane is active exactly when keyboard focus is inside it.
        /// </summary>
        protected virtual bool CalculateIsActive()
        {
            return IsKeyboardFocusWithin;
        }

        protected void ResetTitle()
        {
            Title = CalculateTitle();
        }

        /// <summary>
        /// The defaults return empty text and no image; ResetTitle, ResetDescription and
        /// ResetImageSource store whatever the overrides return.
        /// </summary>
        protected virtual string CalculateTitle()
        {
            return string.Empty;
        }

        protected void ResetDescription()
        {
            Description = CalculateDescription();
        }

        protected virtual string CalculateDescription()
        {
            return string.Empty;
        }

        protected void ResetImageSource()
        {
            ImageSource = CalculateImageSource();
        }

        protected virtual System.Windows.Media.ImageSource CalculateImageSource()
        {
            return null;
        }

        #region IInterfaceScope Members

        /// <summary>
        /// Routes commands through the registered children and then the pane's own table. It is
        /// created in the constructor so resetCommandHandler can always use it.
        /// </summary>
        private ChildPaneCommandTunneler mChildPaneCommandTunneler;

        /// <summary>
        /// This is the IInterfaceScope entry used when the pane is another pane's child. With no
        /// Context, both this query and IsFinalInterfaceScope answer false, so the parent moves on
        /// to its next child or its own table.
        /// </summary>
        public bool CanExecuteCommand(ICommand command, object parameter)
        {
            return Context != null && mCommandHandler.CanExecuteCommand(command, parameter);
        }

        public bool ExecuteCommand(ICommand command, object parameter)
        {
            return Context != null && mCommandHandler.ExecuteCommand(command, parameter);
        }

        public bool IsFinalInterfaceScope(ICommand command)
        {
            return Context != null && mCommandHandler.IsFinalInterfaceScope(command);
        }

        #endregion IInterfaceScope Members

        #region Command Handling Members

        /// <summary>
        /// Built once in OnInitialized and null before that; the child tunneler checks for null.
        /// </summary>
        private CommandTable mCommandTable;

        /// <summary>
        /// Optional scope set by SetCommandHandler; null means there is no extra target.
        /// </summary>
        private IInterfaceScope mCommandTarget;

        /// <summary>
        /// Rebuilt by resetCommandHandler whenever the target changes. All routed and
        /// IInterfaceScope command calls go through it.
        /// </summary>
        private CommandTunneler mCommandHandler;

        /// <summary>
        /// Shared CanExecute handler for every command in the table. Without a Context it leaves e
        /// untouched, so the command stays unavailable at this pane.
        /// </summary>
        private void command_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Context == null)
                return;

            mCommandHandler.ProcessCanExecute(e);
        }

        /// <summary>
        /// Shared Executed handler; it does nothing while the pane has no Context.
        /// </summary>
        private void command_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Context == null)
                return;

            mCommandHandler.ProcessExecute(e);
        }

        #endregion Command Handling Members


        #region UserControl overrides

        /// <summary>
        /// Runs the one-time command setup: the subclass fills the table in InitializeCommands, a
        /// CommandBinding is added for each handled command, and the tunneler is built. The project
        /// binding covers a Context inherited before initialization. bindContextProject compares
        /// against mLastProject, so it does nothing if bindContext already bound the same project.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            if (!mInitialized)
            {
                mCommandTable = new CommandTable();
                InitializeCommands(mCommandTable);
                addCommandBindings();
                resetCommandHandler();

                mInitialized = true;

                if (Context != null)
                    bindContextProject();
            }

            base.OnInitialized(e);
        }

        /// <summary>
        /// Guards OnInitialized so command bindings are added only once.
        /// </summary>
        private bool mInitialized;

        /// <summary>
        /// Becomes true once LoadGlobalSettings has run. It gates global saving and the title,
        /// description and image refresh in bindContext.
        /// </summary>
        private bool mGlobalSettingsLoaded;

        #endregion UserControl overrides

        #region Context Handling

        /// <summary>
        /// Moves the weak subscriptions from the previous context to the current one and rebinds
        /// the project in between. Unsubscribing before subscribing means that rebinding the same
        /// context leaves exactly one subscription per manager.
        /// </summary>
        private void bindContext()
        {
            if (!mGlobalSettingsLoaded)
            {
                // A pane not yet in a loaded tree waits for its Loaded event before reading global
                // settings. The title, description and image are still refreshed now.
                if (!IsLoaded)
                {
                    Loaded += new RoutedEventHandler(this_Loaded);
                }
                else
                {
                    LoadGlobalSettings();
                    mGlobalSettingsLoaded = true;
                }
                ResetTitle();
                ResetDescription();
                ResetImageSource();
            }

            // mLastContext is the only record of the old context, because the property already
            // holds the new value when this callback runs.
            if (mLastContext != null)
            {
                ProjectOpenedEventManager.RemoveListener(mLastContext, mListener);
                ProjectClosedEventManager.RemoveListener(mLastContext, mListener);
                ProjectSavedEventManager.RemoveListener(mLastContext, mListener);
                ProjectSavingEventManager.RemoveListener(mLastContext, mListener);
                SavingProjectSettingsEventManager.RemoveListener(mLastContext, mListener);
                ProjectUpdateRequestedEventManager.RemoveListener(mLastContext, mListener);
                DialogShowingEventManager.RemoveListener(mLastContext, mListener);
                DialogClosedEventManager.RemoveListener(mLastContext, mListener);
                System.ComponentModel.PropertyChangedEventManager.RemoveListener(mLastContext, mListener, "DefiningRequirement");
                ForcedIsDirtyEventManager.RemoveListener(mLastContext, mListener);
            }

            // The project is rebound after the old context is detached and before the new one is
            // attached.
            bindContextProject();

            if (Context != null)
            {
                ProjectOpenedEventManager.AddListener(Context, mListener);
                ProjectClosedEventManager.AddListener(Context, mListener);
                ProjectSavedEventManager.AddListener(Context, mListener);
                ProjectSavingEventManager.AddListener(Context, mListener);
                SavingProjectSettingsEventManager.AddListener(Context, mListener);
                ProjectUpdateRequestedEventManager.AddListener(Context, mListener);
                DialogShowingEventManager.AddListener(Context, mListener);
                DialogClosedEventManager.AddListener(Context, mListener);
                // Only DefiningRequirement changes, and notifications with an empty property name,
                // reach mContext_PropertyChanged through this subscription.
                System.ComponentModel.PropertyChangedEventManager.AddListener(Context, mListener, "DefiningRequirement");
                ForcedIsDirtyEventManager.AddListener(Context, mListener);
            }

            // Remembered for the next call, which may bring a different or null Context.
            mLastContext = Context;
        }

        /// <summary>
        /// Performs the deferred global load. It detaches itself so it runs once, and rechecks the
        /// flag in case the settings were loaded in the meantime.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= this_Loaded;
            if (!mGlobalSettingsLoaded)
            {
                LoadGlobalSettings();
                mGlobalSettingsLoaded = true;
            }
        }

        /// <summary>
        /// Calls BindToProject only when the effective project differs from the last one: null to
        /// P1 on open, P1 to null on close, P1 to P2 on a switch. Project settings load only for a
        /// non-null project whose ProjectSettings is available. mLastProject is updated last, so
        /// the hook receives the previous project as oldProject.
        /// </summary>
        private void bindContextProject()
        {
            Project newProject = ((Context != null) ? Context.Project : null);

            if (newProject != mLastProject)
            {
                BindToProject(mLastProject, newProject);

                if (newProject != null && Context.ProjectSettings != null)
                {
                    LoadProjectSettings();
                }

                mLastProject = newProject;
            }
        }

        /// <summary>
        /// Runs once, because it detaches itself, and removes the listener from the opened, closed
        /// and settings-saving events of the last context.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;

            if (mLastContext != null)
            {
                ProjectOpenedEventManager.RemoveListener(mLastContext, mListener);
                ProjectClosedEventManager.RemoveListener(mLastContext, mListener);
                SavingProjectSettingsEventManager.RemoveListener(mLastContext, mListener);
            }
        }

        /// <summary>
        /// The handlers below are reached only through Listener.ReceiveWeakEvent, never by direct
        /// event subscription.
        /// </summary>
        private void mContext_ProjectOpened(object sender, EventArgs e)
        {
            bindContextProject();
        }

        /// <summary>
        /// After a close, BindToProject receives the old project and whatever Context.Project now
        /// returns.
        /// </summary>
        private void mContext_ProjectClosed(object sender, EventArgs e)
        {
            bindContextProject();
        }

        /// <summary>
        /// Lets the pane write its per-project settings when the context gathers them.
        /// </summary>
        private void mContext_SavingProjectSettings(object sender, EventArgs e)
        {
            SaveProjectSettings();
        }

        private void mContext_ProjectUpdateRequested(object sender, EventArgs e)
        {
            UpdateProject();
        }

        /// <summary>
        /// Window.GetWindow finds the window hosting this pane. Panes outside any window, and panes
        /// inside the dialog being shown, skip PrepareForDialog.
        /// </summary>
        private void mContext_DialogShowing(object sender, DialogEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null && window != e.Dialog)
            {
                PrepareForDialog();
            }
        }

        /// <summary>
        /// Applies the same window check as the showing handler, so CleanupAfterDialog runs for the
        /// same panes that were prepared.
        /// </summary>
        private void mContext_DialogClosed(object sender, DialogEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null && window != e.Dialog)
            {
                CleanupAfterDialog();
            }
        }

        /// <summary>
        /// Both save hooks read the project from the current Context at the moment the event
        /// arrives.
        /// </summary>
        private void mContext_ProjectSaved(object sender, EventArgs e)
        {
            ProjectSaved(Context.Project);
        }

        private void mContext_ProjectSaving(object sender, EventArgs e)
        {
            ProjectSaving(Context.Project);
        }

        /// <summary>
        /// An empty or null property name means any property may have changed, so it is handled
        /// like a DefiningRequirement change. Nothing happens while the pane has no context.
        /// </summary>
        private void mContext_PropertyChanged(PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "DefiningRequirement")
            {
                if (Context != null)
                {
                    DefiningRequirementChanged(Context.DefiningRequirement);
                    return;
                }
            }
        }

        private void mContext_ForcedIsDirty(object sender, EventArgs e)
        {
            ForcedIsDirty();
        }

        /// <summary>
        /// One listener serves all managers. It dispatches on the manager type to the owner's
        /// private handlers and returns true for every known type, even when the arguments have an
        /// unexpected type and are dropped.
        /// </summary>
        private class Listener : IWeakEventListener
        {
            private ContentPane mOwner;

            public Listener(ContentPane owner)
            {
                mOwner = owner;
            }

            [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
            public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                if (managerType == typeof(ProjectOpenedEventManager))
                {
                    mOwner.mContext_ProjectOpened(sender, e);
                    return true;
                }
                else if (managerType == typeof(ProjectClosedEventManager))
                {
                    mOwner.mContext_ProjectClosed(sender, e);
                    return true;
                }
                else if (managerType == typeof(UnloadedEventManager))
                {
                    // Context menus are registered through UnloadedEventManager in
                    // InitializeContextMenu. When a menu unloads, the command-binding merge is
                    // undone.
                    RoutedEventArgs routedEvent = e as RoutedEventArgs;
                    if (routedEvent != null)
                    {
                        mOwner.contextMenu_Unloaded(sender, routedEvent);
                    }
                    return true;
                }
                else if (managerType == typeof(SavingProjectSettingsEventManager))
                {
                    mOwner.mContext_SavingProjectSettings(sender, e);
                    return true;
                }
                else if (managerType == typeof(ProjectUpdateRequestedEventManager))
                {
                    mOwner.mContext_ProjectUpdateRequested(sender, e);
                    return true;
                }
                else if (managerType == typeof(DialogShowingEventManager))
                {
                    // The dialog handlers need DialogEventArgs to compare windows; other argument
                    // types are consumed without effect.
                    DialogEventArgs dialogEvent = e as DialogEventArgs;
                    if (dialogEvent != null)
                    {
                        mOwner.mContext_DialogShowing(sender, dialogEvent);
                    }
                    return true;
                }
                else if (managerType == typeof(DialogClosedEventManager))
                {
                    DialogEventArgs dialogEvent = e as DialogEventArgs;
                    if (dialogEvent != null)
                    {
                        mOwner.mContext_DialogClosed(sender, dialogEvent);
                    }
                    return true;
                }
                else if (managerType == typeof(ProjectSavedEventManager))
                {
                    mOwner.mContext_ProjectSaved(sender, e);
                    return true;
                }
                else if (managerType == typeof(ProjectSavingEventManager))
                {
                    mOwner.mContext_ProjectSaving(sender, e);
                    return true;
                }
                else if (managerType == typeof(SpecialContextsChangedEventManager))
                {
                    mOwner.mChildPane_SpecialContextsChanged(sender, e);
                    return true;
                }
                else if (managerType == typeof(SpecialContextIdChangedEventManager))
                {
                    mOwner.mChildPane_SpecialContextIdChanged(sender, e);
                    return true;
                }
                else if (managerType == typeof(PropertyChangedEventManager))
                {
                    // Arguments that are not PropertyChangedEventArgs are replaced with an empty
                    // property name, which the handler treats as a full refresh.
                    mOwner.mContext_PropertyChanged(e as PropertyChangedEventArgs ?? new PropertyChangedEventArgs(string.Empty));
                    return true;
                }
                else if (managerType == typeof(ForcedIsDirtyEventManager))
                {
                    mOwner.mContext_ForcedIsDirty(sender, e);
                    return true;
                }
                // Returning false tells WeakEventManager that this listener did not handle the
                // event.
                return false;
            }
        }

        /// <summary>
        /// Uses the usual WeakEventManager pattern: the source's event refers to the manager, and
        /// the manager holds listeners weakly. This way a long-lived ApplicationContext does not
        /// keep closed panes alive.
        /// </summary>
        internal class ProjectSavedEventManager : WeakEventManager
        {
            /// <summary>
            /// Returns the manager registered for this type, creating and registering it on first
            /// use. WeakEventManager keeps this table per thread.
            /// </summary>
            private static ProjectSavedEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(ProjectSavedEventManager);
                    ProjectSavedEventManager manager = GetCurrentManager(managerType) as ProjectSavedEventManager;
                    if (manager == null)
                    {
                        manager = new ProjectSavedEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            /// <summary>
            /// Listeners are tracked per source; when the first listener is added for a source, the
            /// base class calls StartListening.
            /// </summary>
            public static void AddListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            /// <summary>
            /// Hooks the real event once per source; StopListening unhooks it when the last
            /// listener for that source is removed.
            /// </summary>
            protected override void StartListening(object source)
            {
                ((ApplicationContext)source).ProjectSaved += OnProjectSaved;
            }

            protected override void StopListening(object source)
            {
                ((ApplicationContext)source).ProjectSaved -= OnProjectSaved;
            }

            /// <summary>
            /// DeliverEvent calls ReceiveWeakEvent on each live listener, passing this manager's
            /// type.
            /// </summary>
            private void OnProjectSaved(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays ApplicationContext.ProjectSaving to the ProjectSaving hook, following the same
        /// pattern.
        /// </summary>
        internal class ProjectSavingEventManager : WeakEventManager
        {
            private static ProjectSavingEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(ProjectSavingEventManager);
                    ProjectSavingEventManager manager = GetCurrentManager(managerType) as ProjectSavingEventManager;
                    if (manager == null)
                    {
                        manager = new ProjectSavingEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ApplicationContext)source).ProjectSaving += OnProjectSaving;
            }

            protected override void StopListening(object source)
            {
                ((ApplicationContext)source).ProjectSaving -= OnProjectSaving;
            }

            private void OnProjectSaving(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays ProjectOpened, which makes the pane rebind its project and load project settings.
        /// </summary>
        internal class ProjectOpenedEventManager : WeakEventManager
        {
            private static ProjectOpenedEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(ProjectOpenedEventManager);
                    ProjectOpenedEventManager manager = GetCurrentManager(managerType) as ProjectOpenedEventManager;
                    if (manager == null)
                    {
                        manager = new ProjectOpenedEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ApplicationContext)source).ProjectOpened += OnProjectOpened;
            }

            protected override void StopListening(object source)
            {
                ((ApplicationContext)source).ProjectOpened -= OnProjectOpened;
            }

            private void OnProjectOpened(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays ProjectClosed, which makes the pane rebind its project.
        /// </summary>
        internal class ProjectClosedEventManager : WeakEventManager
        {
            private static ProjectClosedEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(ProjectClosedEventManager);
                    ProjectClosedEventManager manager = GetCurrentManager(managerType) as ProjectClosedEventManager;
                    if (manager == null)
                    {
                        manager = new ProjectClosedEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ApplicationContext)source).ProjectClosed += OnProjectClosed;
            }

            protected override void StopListening(object source)
            {
                ((ApplicationContext)source).ProjectClosed -= OnProjectClosed;
            }

            private void OnProjectClosed(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays SavingProjectSettings to SaveProjectSettings.
        /// </summary>
        internal class SavingProjectSettingsEventManager : WeakEventManager
        {
            private static SavingProjectSettingsEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(SavingProjectSettingsEventManager);
                    SavingProjectSettingsEventManager manager = GetCurrentManager(managerType) as SavingProjectSettingsEventManager;
                    if (manager == null)
                    {
                        manager = new SavingProjectSettingsEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ApplicationContext)source).SavingProjectSettings += OnSavingProjectSettings;
            }

            protected override void StopListening(object source)
            {
                ((ApplicationContext)source).SavingProjectSettings -= OnSavingProjectSettings;
            }

            private void OnSavingProjectSettings(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays ProjectUpdateRequested to the UpdateProject hook.
        /// </summary>
        internal class ProjectUpdateRequestedEventManager : WeakEventManager
        {
            private static ProjectUpdateRequestedEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(ProjectUpdateRequestedEventManager);
                    ProjectUpdateRequestedEventManager manager = GetCurrentManager(managerType) as ProjectUpdateRequestedEventManager;
                    if (manager == null)
                    {
                        manager = new ProjectUpdateRequestedEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ApplicationContext)source).ProjectUpdateRequested += OnProjectUpdateRequested;
            }

            protected override void StopListening(object source)
            {
                ((ApplicationContext)source).ProjectUpdateRequested -= OnProjectUpdateRequested;
            }

            private void OnProjectUpdateRequested(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }


        /// <summary>
        /// Its sources are FrameworkElements rather than the context. It watches context menus so
        /// the pane can undo its binding merge when a menu unloads, without a strong handler
        /// keeping the menu tied to the pane.
        /// </summary>
        internal class UnloadedEventManager : WeakEventManager
        {
            private static UnloadedEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(UnloadedEventManager);
                    UnloadedEventManager manager = GetCurrentManager(managerType) as UnloadedEventManager;
                    if (manager == null)
                    {
                        manager = new UnloadedEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(FrameworkElement source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(FrameworkElement source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((FrameworkElement)source).Unloaded += OnUnloaded;
            }

            protected override void StopListening(object source)
            {
                ((FrameworkElement)source).Unloaded -= OnUnloaded;
            }

            private void OnUnloaded(object sender, RoutedEventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }


        /// <summary>
        /// Its event carries DialogEventArgs, whose Dialog the pane compares with its own window.
        /// </summary>
        internal class DialogShowingEventManager : WeakEventManager
        {
            private static DialogShowingEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(DialogShowingEventManager);
                    DialogShowingEventManager manager = GetCurrentManager(managerType) as DialogShowingEventManager;
                    if (manager == null)
                    {
                        manager = new DialogShowingEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ApplicationContext)source).DialogShowing += OnDialogShowing;
            }

            protected override void StopListening(object source)
            {
                ((ApplicationContext)source).DialogShowing -= OnDialogShowing;
            }

            private void OnDialogShowing(object sender, DialogEventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }


        /// <summary>
        /// Relays DialogClosed, paired with the showing manager above.
        /// </summary>
        internal class DialogClosedEventManager : WeakEventManager
        {
            private static DialogClosedEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(DialogClosedEventManager);
                    DialogClosedEventManager manager = GetCurrentManager(managerType) as DialogClosedEventManager;
                    if (manager == null)
                    {
                        manager = new DialogClosedEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ApplicationContext)source).DialogClosed += OnDialogClosed;
            }

            protected override void StopListening(object source)
            {
                ((ApplicationContext)source).DialogClosed -= OnDialogClosed;
            }

            private void OnDialogClosed(object sender, DialogEventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }
        #endregion Context Handling

        /// <summary>
        /// Flags keyed by pane. The entry for this pane holds its own flags from SetSpecialContext;
        /// the other entries hold the last SpecialContexts reported by each registered child.
        /// </summary>
        private Dictionary<ContentPane, SpecialContexts> mSpecialContextsTable = new Dictionary<ContentPane, SpecialContexts>();

        /// <summary>
        /// The context last subscribed to, needed to unsubscribe after the property has already
        /// changed.
        /// </summary>
        private ApplicationContext mLastContext;

        /// <summary>
        /// The project last passed to BindToProject, which bindContextProject compares against to
        /// detect a change.
        /// </summary>
        private Project mLastProject;

        #region Command Handling Methods

        /// <summary>
        /// Called by Listener when a context menu unloads; senders that are not menus are ignored.
        /// </summary>
        internal void contextMenu_Unloaded(object sender, RoutedEventArgs routedArgs)
        {
            ContextMenu menu = sender as ContextMenu;
            if (menu != null)
                UninitializeContextMenu(menu);
        }

        /// <summary>
        /// Before a context menu opens, finds the menu nearest the original source and copies this
        /// pane's command bindings into it. A null argument throws.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            ContextMenu menu = getContextMenu(e.OriginalSource);
            if (menu != null)
                InitializeContextMenu(menu);

            base.OnContextMenuOpening(e);
        }

        /// <summary>
        /// When the menu closes, the same lookup finds it and the merged bindings are removed.
        /// </summary>
        protected override void OnContextMenuClosing(ContextMenuEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            ContextMenu menu = getContextMenu(e.OriginalSource);
            if (menu != null)
                UninitializeContextMenu(menu);

            base.OnContextMenuClosing(e);
        }

        /// <summary>
        /// Copies each of this pane's CommandBindings onto the menu unless the menu already binds
        /// that command, so the menu's own bindings win. mBoundMenus prevents merging twice into
        /// the same menu. Example: the pane binds Copy and Paste and the menu binds Copy, so only
        /// the pane's Paste binding is added.
        /// </summary>
        internal void InitializeContextMenu(ContextMenu menu)
        {
            if (menu == null)
                return;

            if (mBoundMenus == null)
                mBoundMenus = new HashSet<System.Windows.Controls.ContextMenu>();
            if (!mBoundMenus.Contains(menu))
            {
                // make sure we don't replace any existing bindings
                HashSet<ICommand> menuCommands = new HashSet<ICommand>();
                foreach (CommandBinding binding in menu.CommandBindings)
                {
                    menuCommands.Add(binding.Command);
                }

                foreach (CommandBinding binding in CommandBindings)
                {
                    if (!menuCommands.Contains(binding.Command))
                        menu.CommandBindings.Add(binding);
                }
                mBoundMenus.Add(menu);
                UnloadedEventManager.AddListener(menu, mListener);
            }
        }

        /// <summary>
        /// Removes exactly the CommandBinding objects this pane owns, matched by identity, and
        /// leaves the menu's own bindings in place. Walking from the end keeps the remaining
        /// indices valid after RemoveAt. Menus not in mBoundMenus are left alone.
        /// </summary>
        internal void UninitializeContextMenu(ContextMenu menu)
        {
            if (menu == null)
                return;

            if (mBoundMenus != null && mBoundMenus.Contains(menu))
            {
                HashSet<CommandBinding> thisBindings = new HashSet<CommandBinding>();
                foreach (CommandBinding binding in CommandBindings)
                    thisBindings.Add(binding);

                // remove this control's bindings
                for (int i = menu.CommandBindings.Count - 1; i >= 0; i--)
                {
                    if (thisBindings.Contains(menu.CommandBindings[i]))
                        menu.CommandBindings.RemoveAt(i);

                }

                UnloadedEventManager.RemoveListener(menu, mListener);

                mBoundMenus.Remove(menu);
            }
        }

        /// <summary>
        /// Menus that currently carry merged bindings; the set is created on first use.
        /// </summary>
        private HashSet<ContextMenu> mBoundMenus;

        /// <summary>
        /// Walks up from the event source to the first element with a ContextMenu. Visual and
        /// Visual3D nodes climb the visual tree; content elements such as text runs climb the
        /// logical tree. Returns null for a null or non-DependencyObject source, or when no
        /// ancestor has a menu.
        /// </summary>
        private static ContextMenu getContextMenu(object source)
        {
            DependencyObject control = source as DependencyObject;
            while (control != null)
            {
                FrameworkElement element = control as FrameworkElement;
                if (element != null)
                {
                    if (element.ContextMenu != null)
                        return element.ContextMenu;
                }
                else
                {
                    FrameworkContentElement elementContent = control as FrameworkContentElement;
                    if (elementContent != null && elementContent.ContextMenu != null)
                        return elementContent.ContextMenu;
                }
                control = control is Visual || control is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(control) : LogicalTreeHelper.GetParent(control);
            }
            return null;
        }

        /// <summary>
        /// Binds every command the table reports as handled to the shared handlers on this control,
        /// so routed commands raised inside the pane reach the tunneler.
        /// </summary>
        private void addCommandBindings()
        {
            foreach (ICommand cmd in mCommandTable.HandledCommands)
            {
                CommandBindings.Add(new CommandBinding(cmd, command_Executed, command_CanExecute));
            }
        }

        /// <summary>
        /// With no target, the tunneler is built from the child tunneler alone; with a target, the
        /// target is passed first and the child tunneler second.
        /// </summary>
        private void resetCommandHandler()
        {
            if (mCommandTarget == null)
                mCommandHandler = new CommandTunneler(mChildPaneCommandTunneler, null);
            else
                mCommandHandler = new CommandTunneler(mCommandTarget, mChildPaneCommandTunneler);
        }

        /// <summary>
        /// Routes commands over the child list in registration order, then over this pane's own
        /// table.
        /// </summary>
        private class ChildPaneCommandTunneler : IInterfaceScope
        {
            private ContentPane mOwner;

            public ChildPaneCommandTunneler(ContentPane owner)
            {
                this.mOwner = owner;
            }

            /// <summary>
            /// The first child that can execute wins. A child that cannot execute but reports
            /// itself final for the command ends the search with false, hiding later children and
            /// the own table. Example: child A answers no and is not final, child B answers no and
            /// is final, so the result is false without consulting the table.
            /// </summary>
            public bool CanExecuteCommand(ICommand command, object parameter)
            {
                for (ChildPaneInfo child = mOwner.mFirstChild; child != null; child = child.Next)
                {
                    if (child.InterfaceScope.CanExecuteCommand(command, parameter))
                        return true;

                    if (child.InterfaceScope.IsFinalInterfaceScope(command))
                        return false;
                }

                return mOwner.mCommandTable != null && mOwner.mCommandTable.CanExecuteCommand(command, parameter);
            }

            /// <summary>
            /// Walks the children the same way for execution: the first child that executes ends
            /// the walk, and a final child that did not execute returns false.
            /// </summary>
            public bool ExecuteCommand(ICommand command, object parameter)
            {
                for (ChildPaneInfo child = mOwner.mFirstChild; child != null; child = child.Next)
                {
                    if (child.InterfaceScope.ExecuteCommand(command, parameter))
                        return true;

                    if (child.InterfaceScope.IsFinalInterfaceScope(command))
                        return false;
                }

                return mOwner.mCommandTable != null && mOwner.mCommandTable.ExecuteCommand(command, parameter);
            }

            /// <summary>
            /// True if any child or the own table claims the command as final. A parent uses this
            /// to stop searching past this pane.
            /// </summary>
            public bool IsFinalInterfaceScope(ICommand command)
            {
                for (ChildPaneInfo child = mOwner.mFirstChild; child != null; child = child.Next)
                {
                    if (child.InterfaceScope.IsFinalInterfaceScope(command))
                        return true;
                }

                return mOwner.mCommandTable != null && mOwner.mCommandTable.IsFinalInterfaceScope(command);
            }
        }
        #endregion Command Handling Methods

        #region Child Management

        /// <summary>
        /// Node of the singly linked child list. Exactly one of Pane and NonPaneScope is set,
        /// depending on which Register method created the node; InterfaceScope returns whichever is
        /// present.
        /// </summary>
        private class ChildPaneInfo
        {
            public ContentPane Pane;
            public ChildPaneInfo Next;
            public IInterfaceScope NonPaneScope;

            public IInterfaceScope InterfaceScope
            {
                get
                {
                    return (IInterfaceScope)Pane ?? NonPaneScope;
                }
            }
        }

        private ChildPaneInfo mFirstChild;

        /// <summary>
        /// Appends the pane at the end, so routing order follows registration order; a pane already
        /// in the list is ignored. The child's flag and id changes are then subscribed weakly.
        /// </summary>
        protected void RegisterChildPane(ContentPane child)
        {
            if (child == null)
                throw new ArgumentNullException("child");

            ChildPaneInfo last = null;
            for (ChildPaneInfo scan = mFirstChild; scan != null; scan = scan.Next)
            {
                if (scan.Pane == child)
                    return;

                last = scan;
            }

            ChildPaneInfo newChild = new ChildPaneInfo();
            newChild.Pane = child;

            if (last != null)
                last.Next = newChild;
            else
                mFirstChild = newChild;

            SpecialContextsChangedEventManager.AddListener(child, mListener);
            SpecialContextIdChangedEventManager.AddListener(child, mListener);
            mChildPane_SpecialContextsChanged(child, EventArgs.Empty);
        }

        /// <summary>
        /// Unlinks the entry holding this pane, drops its flags and recomputes the union. If the
        /// union shrinks, SpecialContextsChanged is raised upward. Returns false when the pane was
        /// not registered.
        /// </summary>
        protected bool RemoveChildPane(ContentPane child)
        {
            ChildPaneInfo last = null;
            for (ChildPaneInfo scan = mFirstChild; scan != null; scan = scan.Next)
            {
                if (scan.Pane == child)
                {
                    SpecialContextsChangedEventManager.RemoveListener(child, mListener);
                    SpecialContextIdChangedEventManager.RemoveListener(child, mListener);

                    if (last == null)
                        mFirstChild = scan.Next;
                    else
                        last.Next = scan.Next;

                    mSpecialContextsTable.Remove(child);

                    resetSpecialContexts();
                    return true;
                }
                last = scan;
            }

            return false;
        }

        /// <summary>
        /// Adds a plain IInterfaceScope to the same list. It takes part in command routing but not
        /// in special contexts; a scope already present is ignored.
        /// </summary>
        protected void RegisterChildInterfaceScope(IInterfaceScope scope)
        {
            if (scope == null)
                throw new ArgumentNullException("scope");

            ChildPaneInfo last = null;
            for (ChildPaneInfo scan = mFirstChild; scan != null; scan = scan.Next)
            {
                if (scan.NonPaneScope == scope)
                    return;

                last = scan;
            }

            ChildPaneInfo newChild = new ChildPaneInfo();
            newChild.NonPaneScope = scope;

            if (last != null)
                last.Next = newChild;
            else
                mFirstChild = newChild;
        }

        /// <summary>
        /// Matches only NonPaneScope, so entries created for panes are not removed here. A
        /// ContentPane argument binds to the other overload at compile time.
        /// </summary>
        protected bool RemoveChildPane(IInterfaceScope scope)
        {
            ChildPaneInfo last = null;
            for (ChildPaneInfo scan = mFirstChild; scan != null; scan = scan.Next)
            {
                if (scan.NonPaneScope == scope)
                {
                    if (last == null)
                        mFirstChild = scan.Next;
                    else
                        last.Next = scan.Next;

                    return true;
                }
                last = scan;
            }

            return false;
        }
        #endregion Child Management

        #region Special Contexts

        /// <summary>
        /// Private event; SpecialContextsChangedEventManager, nested in this class, is the
        /// subscriber that reaches it.
        /// </summary>
        private event EventHandler SpecialContextsChanged;

        /// <summary>
        /// Raised when an id from GetSpecialContextId may have changed, either in this pane or
        /// bubbled up from a child.
        /// </summary>
        public event EventHandler SpecialContextIdChanged;

        /// <summary>
        /// Sets or clears flags in this pane's own table entry, then recomputes the union; several
        /// flags may be passed at once. Example: own flags 1, SetSpecialContext(2, true) gives 3,
        /// then SetSpecialContext(1, false) gives 2.
        /// </summary>
        protected void SetSpecialContext(SpecialContexts contexts, bool value)
        {
            SpecialContexts oldContexts;
            if (!mSpecialContextsTable.TryGetValue(this, out oldContexts))
                oldContexts = SpecialContexts.None;

            SpecialContexts newContexts = oldContexts;
            if (value)
                newContexts |= contexts;
            else 
                newContexts &= ~contexts;

            mSpecialContextsTable[this] = newContexts;

            resetSpecialContexts();
        }

        /// <summary>
        /// Finds the pane that provides the given single flag and asks it for the id. When the
        /// source is a child, the call recurses, so the child resolves through its own children
        /// before using its own GetSpecialContextIdCore. Returns null when no pane in this subtree
        /// holds the flag.
        /// </summary>
        public object GetSpecialContextId(SpecialContexts context)
        {
            ensureSingleSpecialContext(context);

            ContentPane source = getSpecialContextSource(context);
            if (source != null)
            {
                if (source == this)
                    return GetSpecialContextIdCore(context);
                else
                    return source.GetSpecialContextId(context);
            }
            return null;
        }

        /// <summary>
        /// The default returns a new object on every call, so two calls never return equal ids.
        /// </summary>
        protected virtual object GetSpecialContextIdCore(SpecialContexts context)
        {
            return new object();
        }

        /// <summary>
        /// File drops are offered as Copy; everything else, including null data, gets None.
        /// </summary>
        internal static DragDropEffects GetSupportedDropEffects(IDataObject data)
        {
            if (data == null)
                return DragDropEffects.None;

            if (data.GetDataPresent(DataFormats.FileDrop))
                return DragDropEffects.Copy;

            return DragDropEffects.None;
        }

        /// <summary>
        /// Opens only the first dropped file, routing ApplicationCommands.Open from target. Returns
        /// true for any file drop, even an empty list or one that Open cannot handle, so the caller
        /// treats it as consumed. Data without files returns false.
        /// </summary>
        internal static bool HandleDrop(IDataObject data, IInputElement target)
        {
            if (data == null)
                return false;

            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                object rawData = data.GetData(DataFormats.FileDrop);
                string[] fileNames = rawData as string[];
                if (fileNames != null && fileNames.Length > 0)
                {
                    if (ApplicationCommands.Open.CanExecute(fileNames[0], target))
                        ApplicationCommands.Open.Execute(fileNames[0], target);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts changes only from panes still in the child list, so late events from a removed
        /// child do not bring its flags back. The table and the union are updated only when the
        /// child's value differs from the stored one.
        /// </summary>
        private void mChildPane_SpecialContextsChanged(object sender, EventArgs e)
        {
            ContentPane child = sender as ContentPane;
            if (child != null)
            {
                bool found = false;
                for (ChildPaneInfo scan = mFirstChild; scan != null; scan = scan.Next)
                {
                    if (scan.Pane == child)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    return;

                SpecialContexts oldValue;
                if (!mSpecialContextsTable.TryGetValue(child, out oldValue))
                    oldValue = SpecialContexts.None;

                if (oldValue != child.SpecialContexts)
                {
                    mSpecialContextsTable[child] = child.SpecialContexts;
                    resetSpecialContexts();
                }
            }
        }

        /// <summary>
        /// Re-raises a child's id change as this pane's own, so it bubbles up to every ancestor
        /// that registered this pane.
        /// </summary>
        private void mChildPane_SpecialContextIdChanged(object sender, EventArgs e)
        {
            OnSpecialContextIdChanged(e);
        }

        /// <summary>
        /// Children are searched first, in registration order, so a child holding the flag takes
        /// precedence over this pane's own flag; the first match wins.
        /// </summary>
        private ContentPane getSpecialContextSource(SpecialContexts context)
        {
            ensureSingleSpecialContext(context);

            for (ChildPaneInfo scan = mFirstChild; scan != null; scan = scan.Next)
            {
                SpecialContexts contexts;
                if (scan.Pane != null && mSpecialContextsTable.TryGetValue(scan.Pane, out contexts) && (contexts & context) == context)
                    return scan.Pane;
            }

            SpecialContexts ctx;
            if (mSpecialContextsTable.TryGetValue(this, out ctx) && (ctx & context) == context)
                return this;

            return null;
        }

        /// <summary>
        /// ORs every table entry together. Assigning the result changes the dependency property,
        /// and WPF runs the change callback only when the value differs, so the event fires only on
        /// a real change.
        /// </summary>
        private void resetSpecialContexts()
        {
            SpecialContexts contexts = SpecialContexts.None;
            foreach (SpecialContexts value in mSpecialContextsTable.Values)
                contexts |= value;

            SpecialContexts = contexts;
        }

        /// <summary>
        /// Accepts exactly one set flag among bits 0 to 29, that is 1 to 1&lt;&lt;29; None throws,
        /// and so does any combination of flags. Example: 4 matches at i = 4 and returns; 6 matches
        /// no power of two, so the loop ends at 1&lt;&lt;30 and throws.
        /// </summary>
        private static void ensureSingleSpecialContext(SpecialContexts context)
        {
            if (context == SpecialContexts.None)
                throw new InvalidEnumArgumentException("context", (int)context, typeof(SpecialContexts));

            int tmp = (int)context;
            for (int i = 1; i != 1 << 30; i <<= 1)
            {
                if (tmp == i)
                    return;
            }

            throw new InvalidEnumArgumentException("context", (int)context, typeof(SpecialContexts));
        }

        private void OnSpecialContextsChanged(EventArgs e)
        {
            if (SpecialContextsChanged != null)
                SpecialContextsChanged(this, e);
        }

        /// <summary>
        /// Virtual, so a subclass can raise SpecialContextIdChanged when its own id changes.
        /// </summary>
        protected virtual void OnSpecialContextIdChanged(EventArgs e)
        {
            if (SpecialContextIdChanged != null)
                SpecialContextIdChanged(this, e);
        }

        /// <summary>
        /// Lets a parent listen to a child's private SpecialContextsChanged event without keeping
        /// the child alive.
        /// </summary>
        internal class SpecialContextsChangedEventManager : WeakEventManager
        {
            private static SpecialContextsChangedEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(SpecialContextsChangedEventManager);
                    SpecialContextsChangedEventManager manager = GetCurrentManager(managerType) as SpecialContextsChangedEventManager;
                    if (manager == null)
                    {
                        manager = new SpecialContextsChangedEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ContentPane source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ContentPane source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ContentPane)source).SpecialContextsChanged += OnSpecialContextsChanged;
            }

            protected override void StopListening(object source)
            {
                ((ContentPane)source).SpecialContextsChanged -= OnSpecialContextsChanged;
            }

            private void OnSpecialContextsChanged(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        /// <summary>
        /// Carries id changes from a child to its parent, which re-raises them.
        /// </summary>
        internal class SpecialContextIdChangedEventManager : WeakEventManager
        {
            private static SpecialContextIdChangedEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(SpecialContextIdChangedEventManager);
                    SpecialContextIdChangedEventManager manager = GetCurrentManager(managerType) as SpecialContextIdChangedEventManager;
                    if (manager == null)
                    {
                        manager = new SpecialContextIdChangedEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ContentPane source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ContentPane source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ContentPane)source).SpecialContextIdChanged += OnSpecialContextIdChanged;
            }

            protected override void StopListening(object source)
            {
                ((ContentPane)source).SpecialContextIdChanged -= OnSpecialContextIdChanged;
            }

            private void OnSpecialContextIdChanged(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Hook for the context's ForcedIsDirty event.
        /// </summary>
        protected virtual void ForcedIsDirty()
        {
        }

        /// <summary>
        /// Private, unlike the other managers, because only this class subscribes through it.
        /// </summary>
        private class ForcedIsDirtyEventManager : WeakEventManager
        {
            private static ForcedIsDirtyEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(ForcedIsDirtyEventManager);
                    ForcedIsDirtyEventManager manager = GetCurrentManager(managerType) as ForcedIsDirtyEventManager;
                    if (manager == null)
                    {
                        manager = new ForcedIsDirtyEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(ApplicationContext source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((ApplicationContext)source).ForcedIsDirty += OnForcedIsDirty;
            }

            protected override void StopListening(object source)
            {
                ((ApplicationContext)source).ForcedIsDirty -= OnForcedIsDirty;
            }

            private void OnForcedIsDirty(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        /// <summary>
        /// Receives Context.DefiningRequirement whenever that property changes or the context
        /// reports that all properties changed.
        /// </summary>
        protected virtual void DefiningRequirementChanged(Requirement requirement)
        {
        }

        /// <summary>
        /// Raised at the end of Close, after settings are saved and the local context is cleared.
        /// </summary>
        public event EventHandler Closed;

        protected virtual void OnClosed(EventArgs e)
        {
            var h = Closed;
            if (h != null) h(this, e);
        }
    }
}
