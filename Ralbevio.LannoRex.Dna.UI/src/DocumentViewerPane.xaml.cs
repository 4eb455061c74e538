/*
 * Shows a generated requirements document as XPS in a WPF Frame and keeps it in step with the
 * project. Project edits arrive through a ProjectChangeMonitor and through weak PropertyChanged
 * and CloseRequested events. These handlers only set the mNeedsRegenerate and
 * mRecheckControllerState flags and call regenerateIfNeeded. That method queues regenerateDocument
 * on the dispatcher once the pane is active and no dialog is open. regenerateDocument clones the
 * DocumentGenerator, runs it behind a progress dialog and navigates the frame to the resulting XPS
 * package, whose bytes the print, export, mail and publish commands then reuse.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

using Aspose.Words;

using Microsoft.Win32;

using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.UI.Ors;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    partial class DocumentViewerPane : ContentPane, IWeakEventListener, IDisposable
    {
        /// <summary>
        /// Identifier reported for the Document special context; when it is null a default IdPair
        /// is reported instead.
        /// </summary>
        private IdPair? mDocumentId;
        /// <summary>
        /// Generator behind the current XPS. Every regeneration replaces it with a clone, and
        /// exports, change counts and change bookmarks are read from the latest clone.
        /// </summary>
        private DocumentGenerator mGenerator;
        /// <summary>
        /// Raw XPS bytes of the shown document, set after a generation finishes. Printing, preview
        /// and publishing read these bytes, and the print commands are enabled only while they are
        /// non-null.
        /// </summary>
        private byte[] mCurrentXpsBytes;
        /// <summary>
        /// Container opened over mCurrentXpsBytes that supplies the pack URI the frame shows. This
        /// pane owns it and disposes it in closeDocument.
        /// </summary>
        private XpsContainer mCurrentXps;
        /// <summary>
        /// Baseline passed to LoadDocument. It must be non-null to generate a comparison, and when
        /// it is the live project object itself, exports may take an automatic snapshot.
        /// </summary>
        private ISpecificationSource mBaselineForComparison;
        /// <summary>
        /// Supplies the pane title and can ask the pane to close. It is observed through weak event
        /// managers, so the subscription alone does not keep the pane reachable.
        /// </summary>
        private DocumentInfoProvider mTitleProvider;
        /// <summary>
        /// Index of the change last navigated to. It is set to -1 whenever a regeneration yields a
        /// different change count, so the next Next-change step lands on index 0.
        /// </summary>
        private int mLastChangeIndex;
        /// <summary>
        /// Change count of the previous generation. It starts at -1, so the first successful
        /// generation resets mLastChangeIndex.
        /// </summary>
        private int mLastChangeCount;
        private bool mIsDisposed;
        /// <summary>
        /// Requests regeneration unconditionally, as after LoadDocument, a page setup change or
        /// forced dirtiness. It stays set until regenerateDocument runs or the request is
        /// swallowed.
        /// </summary>
        private bool mNeedsRegenerate;
        /// <summary>
        /// Asks the next regenerateIfNeeded call to consult the change monitor; regeneration then
        /// happens only if the monitor still reports a change.
        /// </summary>
        private bool mRecheckControllerState;
        private ProjectChangeMonitor mChangeMonitor;
        /// <summary>
        /// Set before publishing saves the project. The next regenerateIfNeeded pass that would
        /// regenerate clears it and skips that one regeneration.
        /// </summary>
        private bool mIgnoreNextChange;
        /// <summary>
        /// True between PrepareForDialog and CleanupAfterDialog. Regeneration is held back while it
        /// is set and retried when the dialog closes.
        /// </summary>
        private bool mIsShowingDialog;
        /// <summary>
        /// Whether project changes, page setup changes and forced dirtiness may regenerate the
        /// document. LoadDocument regenerates whatever its value.
        /// </summary>
        private bool mEnableAutoRegenerate;
        /// <summary>
        /// Prevents a second regenerateDocument from being queued while one is pending; the queued
        /// call clears it as soon as it starts.
        /// </summary>
        private bool mIsRegenerating;

        /// <summary>
        /// Hooks the frame's focus and navigation events and watches IsActive, so that activating
        /// the pane can trigger a deferred regeneration.
        /// </summary>
        public DocumentViewerPane()
        {
            InitializeComponent();
            mLastChangeCount = -1;

            // The frame's own navigation bar is hidden; back and forward go through the
            // NavigateBack and NavigateForward commands instead.
            frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            // Focus entering or leaving the frame can change the result of CalculateIsActive, so
            // both events ask for the active state to be recalculated.
            frame.GotFocus += frame_FocusChanged;
            frame.LostFocus += frame_FocusChanged;
            frame.Navigating += frame_Navigating;

            // IsActive is watched through a DependencyPropertyDescriptor value-changed handler,
            // which Dispose removes again with the same descriptor lookup.
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(IsActiveProperty, typeof(ContentPane));
            descriptor.AddValueChanged(this, this_IsActiveChanged);
        }

        public override bool IsDisposed
        {
            get { return mIsDisposed; }
        }

        /// <summary>
        /// Returns the print ticket of the loaded fixed document sequence, or null when no document
        /// is loaded or the container has no sequence.
        /// </summary>
        internal object GetCurrentPrintTicket()
        {
            if (mCurrentXps != null && mCurrentXps.FixedDocumentSequence != null)
            {
                return mCurrentXps.FixedDocumentSequence.PrintTicket;
            }
            return null;
        }

        /// <summary>
        /// Moves the PageSetup listener and the change monitor from the old project to the new one.
        /// Either argument may be null: a null oldProject skips the cleanup and a null project
        /// leaves mChangeMonitor null.
        /// </summary>
        protected override void BindToProject(Project oldProject, Project project)
        {
            if (oldProject != null)
            {
                // Only PageSetup changes are registered for the project, so ReceiveWeakEvent
                // treats any PropertyChanged with the project as sender as a page setup change.
                PropertyChangedEventManager.RemoveListener(oldProject, this, "PageSetup");

                if (mChangeMonitor != null)
                {
                    mChangeMonitor.IsChangedChanged -= mChangeMonitor_IsChangedChanged;
                    // The monitor is built for one project, so it is unhooked and disposed rather
                    // than reused for the new project.
                    mChangeMonitor.Dispose();
                    mChangeMonitor = null;
                }
            }

            if (project != null)
            {
                PropertyChangedEventManager.AddListener(project, this, "PageSetup");

                mChangeMonitor = new ProjectChangeMonitor(project, false);
                mChangeMonitor.IsChangedChanged += mChangeMonitor_IsChangedChanged;
            }
        }

        /// <summary>
        /// Queues an unforced invalidation, so the document is regenerated only if the change
        /// monitor still reports a change.
        /// </summary>
        private void mChangeNotifier_ControllerStateChanged(object sender, EventArgs e)
        {
            if (mEnableAutoRegenerate)
            {
                invalidateDocument(false);
            }
        }

        /// <summary>
        /// Points the pane at a new generator and its supporting state and always regenerates.
        /// Listeners on a previous title provider are removed first, so a reused pane stops
        /// reacting to the old provider's title and close requests. Only the first load executes
        /// ActivateSpecialContext; every load raises the context-id change.
        /// </summary>
        public void LoadDocument(DocumentGenerator generator, IdPair? documentId, ISpecificationSource baselineForComparison,
            DocumentInfoProvider titleProvider, bool enableAutoRegenerate)
        {
            if (mTitleProvider != null)
            {
                PropertyChangedEventManager.RemoveListener(mTitleProvider, this, "Title");
                CloseRequestedEventManager.RemoveListener(mTitleProvider, this);
            }

            // A first load is recognized by the generator still being null before the assignment
            // below.
            bool firstLoad = mGenerator == null;

            mEnableAutoRegenerate = enableAutoRegenerate;
            mGenerator = generator;
            mDocumentId = documentId;
            mBaselineForComparison = baselineForComparison;
            mTitleProvider = titleProvider;

            PropertyChangedEventManager.AddListener(mTitleProvider, this, "Title");
            CloseRequestedEventManager.AddListener(mTitleProvider, this);
            
            SetSpecialContext(SpecialContexts.Document, true);
            
            if (firstLoad)
            {
                UICommands.ActivateSpecialContext.Execute(SpecialContexts.Document, this);
            }

            OnSpecialContextIdChanged(EventArgs.Empty);
            // force is true, so the new document is generated even when the change monitor reports
            // nothing.
            invalidateDocument(true);
        }

        /// <summary>
        /// Allows navigations with no URI, such as the empty-string content navigation in
        /// closeDocument. Any URI that does not start with the current package's pack URI is
        /// cancelled, and with no package loaded every URI is cancelled.
        /// </summary>
        private void frame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri == null)
            {
                return;
            }

            // A prefix test is used so that bookmark URIs built by navigateToChange, which extend
            // the package URI with a fragment, still pass.
            if (mCurrentXps == null || !e.Uri.ToString().StartsWith(mCurrentXps.PackUri.OriginalString))
            {
                e.Cancel = true;
            }
        }

        private void frame_FocusChanged(object sender, RoutedEventArgs e)
        {
            ResetIsActive();
        }

        /// <summary>
        /// Adds one case to the base rule: the pane is also active when Keyboard.FocusedElement is
        /// null while the frame still has keyboard focus within.
        /// </summary>
        protected override bool CalculateIsActive()
        {
            return base.CalculateIsActive() || Keyboard.FocusedElement == null && frame.IsKeyboardFocusWithin;
        }

        protected override ImageSource CalculateImageSource()
        {
            if (mBaselineForComparison == null)
            {
                return Images.ComparisonSpec;
            }

            return Images.Spec;
        }

        /// <summary>
        /// On activation the context is asked for a project update before the pending-regeneration
        /// check runs. On deactivation only the title is refreshed.
        /// </summary>
        private void this_IsActiveChanged(object sender, EventArgs e)
        {
            if (IsActive)
            {
                if (Context != null)
                {
                    Context.RequestProjectUpdate();
                }
                regenerateIfNeeded();
            }
            else
            {
                ResetTitle();
            }
        }

        /// <summary>
        /// Forced dirtiness regenerates without consulting the change monitor, but only when
        /// auto-regeneration is on.
        /// </summary>
        protected override void ForcedIsDirty()
        {
            if (mEnableAutoRegenerate)
            {
                invalidateDocument(true);
            }
        }

        /// <summary>
        /// force=true schedules regeneration outright, while force=false only asks
        /// regenerateIfNeeded to consult the monitor. The |= keeps an earlier forced request
        /// pending if an unforced call arrives before the pane becomes active.
        /// </summary>
        private void invalidateDocument(bool force)
        {
            mNeedsRegenerate |= force;
            mRecheckControllerState = true;

            regenerateIfNeeded();
        }

        /// <summary>
        /// Blocks regeneration while a dialog is open; CleanupAfterDialog retries any request that
        /// arrived in the meantime.
        /// </summary>
        protected override void PrepareForDialog()
        {
            mIsShowingDialog = true;
        }

        protected override void CleanupAfterDialog()
        {
            mIsShowingDialog = false;
            if (mEnableAutoRegenerate)
            {
                regenerateIfNeeded();
            }
        }

        /// <summary>
        /// Runs whenever the monitor's IsChanged flips. mRecheckControllerState copies the new
        /// value, so a flip back to unchanged cancels a pending unforced recheck but leaves a
        /// forced mNeedsRegenerate in place.
        /// </summary>
        private void mChangeMonitor_IsChangedChanged(object sender, EventArgs e)
        {
            if (mEnableAutoRegenerate)
            {
                mRecheckControllerState = mChangeMonitor.IsChanged;
                regenerateIfNeeded();
            }
        }

        /// <summary>
        /// Central gate for regeneration. While the pane is inactive or a dialog is open nothing
        /// happens: the flags stay set and the check runs again on activation or dialog close. When
        /// regeneration is due, it is queued on the dispatcher so it runs after the current event
        /// handler returns. The title is refreshed on every call.
        /// </summary>
        private void regenerateIfNeeded()
        {
            if (IsActive && !mIsShowingDialog)
            {
                if (mNeedsRegenerate || mRecheckControllerState && mChangeMonitor != null && mChangeMonitor.IsChanged)
                {
                    // Swallows one pending regeneration by clearing both flags. The monitor reset
                    // is queued on the dispatcher, so it runs after the current change handling,
                    // such as the save that follows publishing, has finished.
                    if (mIgnoreNextChange)
                    {
                        mIgnoreNextChange = false;
                        mNeedsRegenerate = false;
                        mRecheckControllerState = false;
                        this.Dispatcher.BeginInvoke(new Action(mChangeMonitor.ResetIsChanged));
                    }

                    else if (Context != null && Context.Project != null && !mIsRegenerating)
                    {
                        // A project must be present, and mIsRegenerating stops a second queued run
                        // while one is already waiting.
                        mIsRegenerating = true;
                        this.Dispatcher.BeginInvoke(new Action(regenerateDocument));
                    }
                }
                else
                {
                    // The monitor no longer reports a change, so the recheck request is dropped;
                    // the next monitor flip sets it again.
                    mRecheckControllerState = false;
                }
            }

            ResetTitle();
        }

        /// <summary>
        /// Returns an empty title until LoadDocument has supplied a provider.
        /// </summary>
        protected override string CalculateTitle()
        {
            if (mTitleProvider != null)
            {
                return mTitleProvider.Title;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Rebuilds the document. The old container is closed, the flags and monitor are cleared,
        /// and a fresh clone bound to the current storage runs asynchronously behind a progress
        /// dialog. If IsFinished is false once the dialog has closed, or no XPS bytes come back,
        /// the pane closes itself; ClosePane is queued on the dispatcher so the close happens after
        /// this method returns.
        /// </summary>
        private void regenerateDocument()
        {
            // Cleared first, so a request that arrives during generation can queue another run.
            mIsRegenerating = false;
            if (mGenerator != null && Context != null)
            {
                // The old package is released before generating, so the frame is already empty if
                // the generation ends without a new document.
                closeDocument();

                // doing this before regenerating allows the generating document page monitor pane to display the changes caused
                // by document generation
                mNeedsRegenerate = false;
                mRecheckControllerState = false;
                mChangeMonitor.ResetIsChanged();

                // Each run uses a new clone tied to Context.Storage. mGenerator then refers to
                // that clone, which later exports and change lookups read.
                mGenerator = mGenerator.Clone(Context.Storage);

                ProgressDialog generateProgress = new ProgressDialog(mGenerator, Properties.Resources.DocumentViewer_RegeneratingDocument);

                mGenerator.StartAsync();
                // The dialog is shown after StartAsync so it can follow the running generator;
                // IsFinished is read only after the dialog has closed.
                Context.ShowDialog(generateProgress);
                
                if (mGenerator.IsFinished)
                {
                    mCurrentXpsBytes = mGenerator.GetGeneratedXps();

                    if (mCurrentXpsBytes != null)
                    {
                        mCurrentXps = new XpsContainer(mCurrentXpsBytes);

                        // Empties the back stack, so back and forward move only within the new
                        // document and never to an entry from the disposed package.
                        while (frame.NavigationService.RemoveBackEntry() != null)
                        {
                        }

                        // Navigate to the same uri instead of null so that we're at the top of the page
                        // instead of at whatever point we were viewing in the document. This fixes a bug
                        // where generating a new document (e.g. after a change to an underlying object)
                        // caused part of the new document to be off-screen.
                        frame.Navigate(mCurrentXps.PackUri);

                        // A different count invalidates the remembered position, while an equal
                        // count keeps it. For example, going from 3 changes to 5 sets the index to
                        // -1, so Next shows change 0; staying at 3 keeps the current index.
                        int changeCount = mGenerator.ChangeCount;
                        if (changeCount != mLastChangeCount)
                        {
                            // reset the change index if the number of changes has changed
                            mLastChangeIndex = -1;
                        }

                        mLastChangeCount = changeCount;
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action<ContentPane>(Context.ContentPaneManager.ClosePane), this);
                    }
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action<ContentPane>(Context.ContentPaneManager.ClosePane), this);
                }
            }
        }

        /// <summary>
        /// Navigates the frame to empty content before disposing the container, so the frame stops
        /// showing the package being released. With no document loaded it does nothing.
        /// </summary>
        private void closeDocument()
        {
            if (mCurrentXps != null)
            {
                frame.Navigate(string.Empty);
                mCurrentXps.Dispose();
                mCurrentXps = null;
            }
        }

        /// <summary>
        /// Only the Document context has an id here; an unset document id is reported as a default
        /// IdPair rather than null.
        /// </summary>
        protected override object GetSpecialContextIdCore(SpecialContexts context)
        {
            if (context == SpecialContexts.Document)
            {
                return mDocumentId ?? new IdPair();
            }

            return null;
        }

        /// <summary>
        /// Opens a saved file with its associated program. Launch failures are swallowed, so a
        /// successful export is never reported as an export error.
        /// </summary>
        private static void launchFile(string fileName)
        {
            try
            {
                Process.Start(fileName);
            }
            catch (Win32Exception)
            {
                // no associated program. do nothing.
            }
            catch (FileNotFoundException)
            {
                // some versions of .NET will throw this exception if no program is associated with the file extension.
            }
        }

        /// <summary>
        /// The user-visible project name is the suggested file name for exports and the base name
        /// for mailed attachments.
        /// </summary>
        private string getDefaultFileName()
        {
            return Context.GetUserVisibleProjectName();
        }

        /// <summary>
        /// Takes an automatic snapshot only when all of these hold: a spec document is built from
        /// the live project (the baseline is the same instance as Context.Project), and the project
        /// setting asks for a snapshot when sharing.
        /// </summary>
        private void ensureSnapshotIfNeeded()
        {
            if (Context != null && Context.Project != null && mGenerator is SpecDocumentGenerator &&
                ReferenceEquals(mBaselineForComparison, Context.Project) && Context.DirectProjectSettings.SaveSnapshotWhenSharing)
            {
                ProjectUtility.CreateAutoSnapshotIfNeeded(Context);
            }
        }

        /// <summary>
        /// Maps each command to a can/execute pair. Print and PrintPreview are registered under
        /// both the application and the spec command sets with the same handlers, and most export
        /// and send commands share canExport.
        /// </summary>
        [SuppressMessage ("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void InitializeCommands(CommandTable commandTable)
        {
            commandTable.AddCommand(Commands.SpecCommands.NavigateBack, canBrowseBack, executeBrowseBack);
            commandTable.AddCommand(Commands.SpecCommands.NavigateForward, canBrowseForward, executeBrowseForward);
            commandTable.AddCommand(Commands.SpecCommands.ExportAsPdf, canExport, executeExportAsPdf);
            commandTable.AddCommand(Commands.SpecCommands.ExportAsDoc, canExport, executeExportAsDoc);
            commandTable.AddCommand(Commands.SpecCommands.ExportAsDocx, canExport, executeExportAsDocx);
            commandTable.AddCommand(Commands.SpecCommands.ExportAsRtf, canExport, executeExportAsRtf);
            commandTable.AddCommand(Commands.SpecCommands.ExportAsHtm, canExport, executeExportAsHtm);
            commandTable.AddCommand(Commands.SpecCommands.PublishToOrs, canPublish, executePublishToOrs);
            commandTable.AddCommand(Commands.SpecCommands.Export, canExport, executeExport);
            commandTable.AddCommand(ApplicationCommands.Print, canPrint, executePrint);
            commandTable.AddCommand(ApplicationCommands.PrintPreview, canPrintPreview, executePrintPreview);
            commandTable.AddCommand(Commands.SpecCommands.Print, canPrint, executePrint);
            commandTable.AddCommand(Commands.SpecCommands.PrintPreview, canPrintPreview, executePrintPreview);
            commandTable.AddCommand(Commands.SpecCommands.CloseDocument, canCloseDocument, executeCloseDocument);
            commandTable.AddCommand(Commands.SpecCommands.NextChange, canNextChange, executeNextChange);
            commandTable.AddCommand(Commands.SpecCommands.PreviousChange, canPreviousChange, executePreviousChange);
            commandTable.AddCommand(Commands.SpecCommands.GenerateComparisonFromDocument, canGenerateComparisonFromDocument, executeGenerateComparisonFromDocument);
            commandTable.AddCommand(Commands.SpecCommands.SendAsDoc, canExport, executeSendAsDoc);
            commandTable.AddCommand(Commands.SpecCommands.SendAsPdf, canExport, executeSendAsPdf);
        }

        /// <summary>
        /// A comparison needs a context, a generator and a baseline; the execute handler repeats
        /// the same test.
        /// </summary>
        private bool canGenerateComparisonFromDocument(ICommand command, object parameter)
        {
            return Context != null && mGenerator != null && mBaselineForComparison != null;
        }

        /// <summary>
        /// Opens the comparison dialog and, if it is confirmed, shows a comparison pane of the
        /// matching kind. A baseline that is not a Snapshot is passed to the dialog as null. The
        /// third dialog argument is false only for requirement reports.
        /// </summary>
        private bool executeGenerateComparisonFromDocument(ICommand command, object parameter)
        {
            if (Context != null && mGenerator != null && mBaselineForComparison != null)
            {
                ComparisonDialog dialog = new ComparisonDialog(Context, mBaselineForComparison as Snapshot, !(mGenerator is RequirementReportGenerator));
                if (Context.ShowDialog(dialog) ?? false)
                {
                    // For example, a Snapshot baseline with Id 12 gives 12, while the live project
                    // as baseline gives null. The comparison id is null when the dialog returns no
                    // snapshot.
                    long? baselineSnapshotId = mBaselineForComparison is Snapshot ? (long?)((Snapshot)mBaselineForComparison).Id : null;
                    long? comparisonSnapshotId = dialog.ComparisonSnapshot == null ? null : (long?)dialog.ComparisonSnapshot.Id;

                    if (mGenerator is RequirementReportGenerator)
                    {
                        // a comparison document should show the same columns and same items as the
                        // document that was being viewed

                        RequirementReportPaneCreator creator = Creator as RequirementReportPaneCreator;
                        // A report comparison needs both the report pane creator and a chosen
                        // comparison snapshot; otherwise the confirmed dialog shows nothing.
                        if (creator != null && comparisonSnapshotId != null)
                        {
                            Context.ContentPaneManager.ShowPane(new ComparisonRequirementReportPaneCreator(creator.Columns, creator.Items,
                                comparisonSnapshotId.Value));
                        }
                    }
                    else
                    {
                        // a comparison spec document should show the same spec type as the
                        // document that was being viewed and allow the user to choose another
                        // spec type.

                        Context.ContentPaneManager.ShowPane(new ComparisonSpecDocumentPaneCreator(baselineSnapshotId, comparisonSnapshotId));
                    }
                }

                // Returns true whenever the preconditions held, whether or not the user confirmed
                // the dialog.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Enabled only while the frame has a back entry; the back stack is emptied on every
        /// regeneration.
        /// </summary>
        private bool canBrowseBack(ICommand command, object parameter)
        {
            return frame.CanGoBack;
        }

        private bool executeBrowseBack(ICommand command, object parameter)
        {
            if (frame.CanGoBack)
            {
                frame.GoBack();
                return true;
            }

            return false;
        }

        private bool canBrowseForward(ICommand command, object parameter)
        {
            return frame.CanGoForward;
        }

        private bool executeBrowseForward(ICommand command, object parameter)
        {
            if (frame.CanGoForward)
            {
                frame.GoForward();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Publishing is always offered; storage and account checks happen when the command runs.
        /// </summary>
        private bool canPublish(ICommand command, object parameter)
        {
            return true;
        }

        /// <summary>
        /// Publishes the current XPS for online review. An unsaved project is first offered a Save,
        /// and without storage the command stops. The status of the access check then picks the
        /// wizard's first page. After a successful upload the review is added to the project and
        /// the project is saved.
        /// </summary>
        private bool executePublishToOrs(ICommand command, object parameter)
        {
            if (Context.Storage == null)
            {
                // document has never been saved
                Context.GlobalScope.ExecuteCommand(ApplicationCommands.Save, null);
            }

            if (Context.Storage == null)
            {
                // document still has never been saved
                return false;
            }

            OrsAccessCheckDialog dialog1 = new OrsAccessCheckDialog(true);
            if (Context.ShowDialog(dialog1).Value)
            {
                OnlineReview newReview = new OnlineReview(Context.Project, true);
                // A review counts as a trial when there is no license key.
                newReview.IsTrial = String.IsNullOrEmpty(LicenseUtility.LicenseKey);
                newReview.ReviewService = OrsServiceHelper.GetService();
                newReview.Title = mGenerator.GetDocumentTitle();
                CalculateTitle();

                WizardDialog dialog;
                WizardPage firstPage = null;

                // The status decides where the wizard starts: a valid subscription goes straight
                // to review details, a newly created account to e-mail validation and a passed
                // sign-in to account creation.
                if (dialog1.Status == OrsAccountStatus.SubscriptionValid)
                {
                    firstPage = new ReviewDetailsPage(newReview, this.Context);
                }
                else if (dialog1.Status == OrsAccountStatus.AccountCreated)
                {
                    firstPage = new ValidateEmailPage(newReview, this.Context);
                }
                else if (dialog1.Status == OrsAccountStatus.SignInPassed)
                {
                    firstPage = new CreateAccountPage(newReview, this.Context);
                }
                else if (dialog1.Status == OrsAccountStatus.None || dialog1.Status == OrsAccountStatus.SubscriptionNotFound)
                {
                    // With no account or subscription, account creation is offered only while
                    // evaluation days remain; otherwise publishing stops with a message and
                    // returns false.
                    if (LicenseUtility.RemainingEvaluationDays > 0)
                    {
                        firstPage = new CreateAccountPage(newReview, this.Context);
                    }
                    else
                    {
                        MessageBox.Show(Window.GetWindow(this), "Your evaluation period has expired.", "LannoRex DNA", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }


                dialog = new WizardDialog(firstPage, "Publish Document", @"Images\Commands\PublishToOrs32.png");

                if (Context.ShowDialog(dialog) ?? false)
                {
                    // this is file name that we want others to use to find the document later, so include the document name
                    Guid guid = Guid.NewGuid();

                    // The temporary name is a fresh GUID with an .xps extension, so repeated
                    // publishes write to separate files.
                    string fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                                        string.Format(CultureInfo.InvariantCulture, "{0}.xps", guid.ToString()));

                    using (FileStream file = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    {
                        // The uploaded file holds exactly the XPS shown in the frame, with no
                        // format conversion.
                        file.Write(mCurrentXpsBytes, 0, mCurrentXpsBytes.Length);
                    }

                    OrsPublishReviewProgressDialog progress = new OrsPublishReviewProgressDialog(newReview, fileName);
                    if (Context.ShowDialog(progress) ?? false)
                    {
                        ensureSnapshotIfNeeded();
                        if (mEnableAutoRegenerate)
                        {
                            // The save below changes the project, and this flag makes
                            // regenerateIfNeeded skip the single regeneration that change would
                            // trigger.
                            mIgnoreNextChange = true;
                        }
                        Context.Project.AddOnlineReview(newReview);
                        Context.Storage.SaveProject(Context.Project);
                    }
                }
            }

            // Every path after the storage check returns true, except the one for an expired
            // evaluation.
            return true;
        }

        private void newReview_PublishDocumentCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Shared save-as flow. It asks for a path using the given filter and default extension,
        /// takes a snapshot if one is needed, converts through the generator and opens the result.
        /// Conversion errors are shown as a message; only out-of-memory, thread-abort and
        /// stack-overflow exceptions propagate. A cancelled dialog also returns true.
        /// </summary>
        private bool export(string filter, string defaultExtension, SaveFormat format)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = filter;
            dialog.DefaultExt = defaultExtension;
            dialog.FileName = getDefaultFileName();
            if (Context.ShowDialog(dialog) ?? false)
            {
                try
                {
                    ensureSnapshotIfNeeded();
                    // FileMode.Create overwrites an existing file. The stream is closed before
                    // launchFile runs, so the associated program opens a complete file.
                    using (FileStream file = File.Open(dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        mGenerator.SaveConvertedDocument(file, format);
                    }

                    launchFile(dialog.FileName);
                }
                catch (Exception ex)
                {
                    if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
                    {
                        throw;
                    }

                    // The exception message is placed into the localized export-error text and the
                    // command still counts as handled.
                    Context.MessageBox(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Document_ExportError, ex.Message));

                    return true;
                }
            }

            return true;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool executeExportAsPdf(ICommand command, object parameter)
        {
            // Save on Pdf should not contain any callouts
            return export(Properties.Resources.DocumentViewer_PdfFilter, "pdf", SaveFormat.Pdf);
        }

        /// <summary>
        /// Writes a PDF to a unique temporary path, hands it to MAPI mail and then deletes it. A
        /// false result from SendMail is raised as an exception, so it ends in the same error
        /// message as a failed write.
        /// </summary>
        private bool executeSendAsPdf(ICommand command, object parameter)
        {
            // Save on Pdf should not contain any callouts
            string tempPath = MapiUtility.GetUniqueTempName(String.Format(CultureInfo.InvariantCulture, "{0}.{1}", getDefaultFileName(), "pdf"));

            try
            {
                ensureSnapshotIfNeeded();
                using (FileStream file = File.Open(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    mGenerator.SaveConvertedDocument(file, SaveFormat.Pdf);
                }

                // flush the message pump of any remaining errors		
                System.Windows.Application.Current.Dispatcher.Invoke(
                    DispatcherPriority.Background,
                    new ThreadStart(delegate { }));

                // Runs after an empty Background-priority Invoke on the application dispatcher,
                // which returns only once queued work of higher priority has run.
                if (!MapiUtility.SendMail(this.getDefaultFileName(), tempPath))
                {
                    throw new InvalidOperationException(Properties.Resources.SpecCommands_SendEmailError);
                }
                File.Delete(tempPath);
            }

            catch (Exception ex)
            {
                if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
                {
                    throw;
                }
                Context.MessageBox(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Document_ExportError, ex.Message));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same flow as executeSendAsPdf with a .docx attachment; for example, a project named
        /// Alpha requests a temporary name built from Alpha.docx.
        /// </summary>
        private bool executeSendAsDoc(ICommand command, object parameter)
        {
            string tempPath = MapiUtility.GetUniqueTempName(String.Format(CultureInfo.InvariantCulture, "{0}.{1}", getDefaultFileName(), "docx"));
            try
            {
                ensureSnapshotIfNeeded();
                using (FileStream file = File.Open(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    mGenerator.SaveConvertedDocument(file, SaveFormat.Docx);
                }
                // flush the message pump of any remaining errors		
                System.Windows.Application.Current.Dispatcher.Invoke(
                    DispatcherPriority.Background,
                    new ThreadStart(delegate { }));

                if (!MapiUtility.SendMail(this.getDefaultFileName(), tempPath))
                {
                    throw new InvalidOperationException(Properties.Resources.SpecCommands_SendEmailError);
                }
                File.Delete(tempPath);
            }

            catch (Exception ex)
            {
                if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
                {
                    throw;
                }
                Context.MessageBox(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Document_ExportError, ex.Message));
                return true;
            }
            return false;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool executeExportAsDoc(ICommand command, object parameter)
        {
            // Each format-specific export passes its own filter, default extension and Aspose
            // SaveFormat to the shared export flow.
            return export(Properties.Resources.DocumentViewer_DocFilter, "doc", SaveFormat.Doc);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool executeExportAsDocx(ICommand command, object parameter)
        {
            return export(Properties.Resources.DocumentViewer_DocxFilter, "docx", SaveFormat.Docx);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool executeExportAsRtf(ICommand command, object parameter)
        {
            return export(Properties.Resources.DocumentViewer_RtfFilter, "rtf", SaveFormat.Rtf);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool executeExportAsHtm(ICommand command, object parameter)
        {
            return export(Properties.Resources.DocumentViewer_HtmlFilter, "html;htm", SaveFormat.Html);
        }

        /// <summary>
        /// Export and send are always enabled; they convert through mGenerator rather than reading
        /// the shown XPS bytes.
        /// </summary>
        private bool canExport(ICommand command, object parameter)
        {
            return true;
        }

        /// <summary>
        /// Export whose format comes from the filter the user picked. FilterIndex is 1-based, so
        /// the six cases must stay in the same order as the entries in DocumentExport_SaveFilter;
        /// choosing the fourth entry, for example, writes Odt. Any other index shows an error and
        /// writes nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool executeExport(ICommand command, object parameter)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = Properties.Resources.DocumentExport_SaveFilter;

            if (Context.ShowDialog(dialog) ?? false)
            {
                SaveFormat format;
                switch (dialog.FilterIndex)
                {
                    case 1:
                        format = SaveFormat.Rtf;
                        break;
                    case 2:
                        format = SaveFormat.Html;
                        break;
                    case 3:
                        format = SaveFormat.Doc;
                        break;
                    case 4:
                        format = SaveFormat.Odt;
                        break;
                    case 5:
                        format = SaveFormat.Xps;
                        break;
                    case 6:
                        format = SaveFormat.Text;
                        break;
                    default:
                        Context.MessageBox(Properties.Resources.DocumentExport_InvalidFormatError, Properties.Resources.DialogTitle);
                        return true;
                }

                try
                {
                    using (FileStream file = File.Open(dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        mGenerator.SaveConvertedDocument(file, format);
                    }

                    launchFile(dialog.FileName);
                }
                catch (Exception ex)
                {
                    if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
                    {
                        throw;
                    }

                    Context.MessageBox(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Document_ExportError, ex.Message));

                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Printing and preview read the XPS bytes directly, so both stay disabled until a
        /// generation has produced them.
        /// </summary>
        private bool canPrint(ICommand command, object parameter)
        {
            return mCurrentXpsBytes != null;
        }

        private bool executePrint(ICommand command, object parameter)
        {
            if (mCurrentXpsBytes != null)
            {
                // Prints the stored bytes and passes the pane title along with them.
                PrintingHelper.PrintDocument(Context, mCurrentXpsBytes, this.Title);
                return true;
            }
            return false;
        }

        private bool canPrintPreview(ICommand command, object parameter)
        {
            return mCurrentXpsBytes != null;
        }

        private bool executePrintPreview(ICommand command, object parameter)
        {
            if (mCurrentXpsBytes != null)
            {
                PrintingHelper.PrintPreviewDocument(Context, mCurrentXpsBytes, this.Title);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enabled while there is a change after the current index. For example, with 3 changes,
        /// indexes -1, 0 and 1 allow Next and index 2 does not.
        /// </summary>
        private bool canNextChange(ICommand command, object parameter)
        {
            return mGenerator != null && mGenerator.ChangeCount > 0 && mLastChangeIndex < (mGenerator.ChangeCount - 1);
        }

        private bool executeNextChange(ICommand command, object parameter)
        {
            if (mGenerator != null && mGenerator.ChangeCount > 0 && mLastChangeIndex < (mGenerator.ChangeCount - 1))
            {
                navigateToChange(mLastChangeIndex + 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Enabled from index 1 upward; from index -1 or 0 there is no earlier change to go to.
        /// </summary>
        private bool canPreviousChange(ICommand command, object parameter)
        {
            return mGenerator != null && mGenerator.ChangeCount > 0 && mLastChangeIndex > 0;
        }

        private bool executePreviousChange(ICommand command, object parameter)
        {
            if (mGenerator != null && mGenerator.ChangeCount > 0 && mLastChangeIndex > 0)
            {
                navigateToChange(mLastChangeIndex - 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up the bookmark for the change and navigates to it as a fragment of the package
        /// URI. The index changes only when a bookmark name exists. For example, if change 2 has no
        /// bookmark, the user stays on change 1 and the next Next tries index 2 again.
        /// </summary>
        private void navigateToChange(int index)
        {
            string changeBookmarkName = mGenerator.GetChangeBookmarkName(index);
            if (!string.IsNullOrEmpty(changeBookmarkName))
            {
                // must specify fully qualified uri (see DownloadUriParser class) since bookmarks were downloaded as part of the original loose-xps document
                // we must also lower case the anchor
                Uri uri = new Uri(mCurrentXps.PackUri, "#" + changeBookmarkName.ToLowerInvariant());
                frame.Navigate(uri);
                mLastChangeIndex = index;
            }
        }

        private bool canCloseDocument(ICommand command, object parameter)
        {
            return true;
        }

        /// <summary>
        /// Closes the pane through the base class; the XPS is released in Dispose.
        /// </summary>
        private bool executeCloseDocument(ICommand command, object parameter)
        {
            this.Close();
            return true;
        }

        /// <summary>
        /// Releases the XPS container, detaches the title and close-request listeners, the change
        /// monitor and the IsActive handler, and marks the pane disposed so that IsDisposed reports it.
        /// </summary>
        public void Dispose()
        {
            closeDocument();

            mIsDisposed = true;

            if (mTitleProvider != null)
            {
                PropertyChangedEventManager.RemoveListener(mTitleProvider, this, "Title");
                CloseRequestedEventManager.RemoveListener(mTitleProvider, this);
            }

            if (mChangeMonitor != null)
            {
                mChangeMonitor.IsChangedChanged -= mChangeMonitor_IsChangedChanged;
                mChangeMonitor.Dispose();
                mChangeMonitor = null;
            }

            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(IsActiveProperty, typeof(ContentPane));
            descriptor.RemoveValueChanged(this, this_IsActiveChanged);

            GC.SuppressFinalize(this);
        }

        #region IWeakEventListener Members

        /// <summary>
        /// Entry point for both weak event managers. PropertyChanged from the project means
        /// PageSetup changed and forces regeneration when auto-regeneration is on; any other
        /// PropertyChanged sender is the title provider. A close request only sets a flag, and the
        /// pane is closed in the finally block.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            bool closePane = false;

            try
            {
                if (managerType == typeof(PropertyChangedEventManager))
                {
                    // we want to re-generate the document when the project's page setup changes.
                    // we will be recreated if the page setup changes because the backup document
                    // generator will now be unclonable and won't be considered the same type
                    // as the current document generator.

                    if (Context != null && sender == Context.Project)
                    {
                        if (mEnableAutoRegenerate)
                        {
                            invalidateDocument(true);
                        }
                    }
                    else
                    {
                        // title has changed
                        ResetTitle();
                    }

                    return true;
                }
                else if (managerType == typeof(CloseRequestedEventManager))
                {
                    // The close runs in finally, after the return value has been decided and only
                    // when a context is present.
                    closePane = true;
                    return true;
                }

                // Events from any other manager are reported as not handled.
                return false;
            }
            finally
            {
                if (closePane && Context != null)
                {
                    // see comment in GeneratingDocumentPageMonitorPane.LogEventManagerListener for explanation
                    Context.ContentPaneManager.ClosePane(this);
                }
            }
        }

        #endregion
        /// <summary>
        /// Weak event manager for DocumentInfoProvider.CloseRequested. It follows the standard
        /// WeakEventManager pattern: one shared instance per type, created on first use. It
        /// subscribes to a source only while that source has listeners and forwards each event
        /// through DeliverEvent.
        /// </summary>
        private class CloseRequestedEventManager : WeakEventManager
        {
            /// <summary>
            /// Returns the registered instance for this type, creating and registering it on first
            /// access.
            /// </summary>
            private static CloseRequestedEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(CloseRequestedEventManager);
                    CloseRequestedEventManager currentManager = WeakEventManager.GetCurrentManager(managerType) as CloseRequestedEventManager;
                    if (currentManager == null)
                    {
                        currentManager = new CloseRequestedEventManager();
                        WeakEventManager.SetCurrentManager(managerType, currentManager);
                    }

                    return currentManager;
                }
            }

            public static void AddListener(DocumentInfoProvider source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(DocumentInfoProvider source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            /// <summary>
            /// Called by the base class when the first listener for a source is added;
            /// StopListening is called when no listeners for that source remain.
            /// </summary>
            protected override void StartListening(object source)
            {
                ((DocumentInfoProvider)source).CloseRequested += OnCloseRequested;
            }

            protected override void StopListening(object source)
            {
                ((DocumentInfoProvider)source).CloseRequested -= OnCloseRequested;
            }

            /// <summary>
            /// Forwards the event to every listener registered for the sender, which for this pane
            /// arrives in ReceiveWeakEvent.
            /// </summary>
            private void OnCloseRequested(object sender, EventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }
    }
}
