/*
 * Hosts one online review in an embedded browser whose page script talks to the app through a
 * JSBridge object, and the pane drives that page by calling its script functions. Setting
 * OnlineReview attaches weak listeners for the review's Title, IsClosed and IsDisconnected changes
 * and hooks its GetReviewXps event. Once the page raises Ready, the pane connects to the service,
 * opens the review in the page and sets the page's read-only state. Property changes retitle the
 * pane and resend the read-only flag, and a change to the project's review collection closes the
 * pane once its review is gone. The commands extend or end the review and invite or remove
 * reviewers, each through a service dialog followed by a script call that refreshes the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Ors;
using Ralbevio.LannoRex.Dna.UI.Commands;

namespace Ralbevio.LannoRex.Dna.UI {
	internal partial class OnlineReviewPane : ContentPane, IWeakEventListener, IDisposable {

		/// <summary>
		/// The bridge is created and set as ObjectForScripting before Source is assigned, so the
		/// page can reach it as soon as it loads; its later Ready event is what starts openReview.
		/// </summary>
		public OnlineReviewPane() {
			InitializeComponent();

			mJSBridge = new Dna.Ors.JSBridge(webBrowser1);
			mJSBridge.Ready += mJSBridge_Ready;
			webBrowser1.ObjectForScripting = mJSBridge;

			// load a local htm file. If not, then we are websecurity blocked to interact with the local DLL ie. the bridge
			string reviewViewerFile = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			reviewViewerFile = System.IO.Path.Combine(reviewViewerFile, "DnaHostedReviewViewer.htm");
			webBrowser1.Source = new Uri(reviewViewerFile, UriKind.Absolute);
		}

		/// <summary>
		/// Clears IsDisconnected, then, for an open review with no authenticated service, asks the
		/// user to sign in through OrsAccessCheckDialog. Cancelling, or any exception, including
		/// Value on a null dialog result, marks the review disconnected, which makes the page
		/// read-only and disables the commands. A closed review never prompts and stays connected.
		/// </summary>
		void connectToServer() {
			OnlineReview.IsDisconnected = false;

			try {
				if (!OnlineReview.IsClosed) {
					if (OnlineReview.ReviewService == null || !OnlineReview.ReviewService.IsAuthenticated) {
						var dlg = new OrsAccessCheckDialog();
						if (this.Context.ShowDialog(dlg).Value) {
							OnlineReview.ReviewService = dlg.Service;
						}
						else {
							OnlineReview.IsDisconnected = true;
						}
					}
				}
			}
			catch (Exception) {
				OnlineReview.IsDisconnected = true;
			}
		}
		
		/// <summary>
		/// BeginInvoke queues openReview on the pane's dispatcher, so it runs after the bridge's
		/// Ready handler has returned rather than inside it.
		/// </summary>
		void mJSBridge_Ready(object sender, System.EventArgs e) {
			this.Dispatcher.BeginInvoke(new Action(openReview));
		}

		/// <summary>
		/// connectToServer must run first because the IsDisconnected value it sets feeds the
		/// read-only flag sent just after. For example, an open review whose sign-in was cancelled
		/// gives isRO true, sent to the page as the string "True".
		/// </summary>
		void openReview() {
			connectToServer();

            webBrowser1.InvokeScript("openReview", new object[] { OnlineReview.ReviewId.ToString(), OnlineReview.PublishingAuthorEmail, OnlineReview.Passcode, OnlineReview.IsClosed});

			// if offline always disable editing to avoid trying to communicate w/ server
			bool isRO = OnlineReview.IsClosed || OnlineReview.IsDisconnected;
			webBrowser1.InvokeScript("setReadOnly", new[] { isRO.ToString() });
		}

		Dna.Ors.JSBridge mJSBridge;
		/// <summary>
		/// Id of the bound review, used by GetSpecialContextIdCore; it keeps its last value when
		/// OnlineReview is later set to null.
		/// </summary>
		IdPair? mId;

		#region OnlineReview Dependency Property
		
		/// <summary>
		/// Gets or sets the OnlineReview. This is a dependency property.
		/// </summary>
		public OnlineReview OnlineReview {
			get { return (OnlineReview)GetValue(OnlineReviewProperty); }
			set { SetValue(OnlineReviewProperty, value); }
		}
		
		/// <summary>
		/// Identifies the OnlineReview dependency property.
		/// </summary>
		public static readonly DependencyProperty OnlineReviewProperty =
			DependencyProperty.Register("OnlineReview", typeof(OnlineReview), typeof(OnlineReviewPane),
				new FrameworkPropertyMetadata(null, OnOnlineReviewChanged));
		
		/// <summary>
		/// OnlineReviewProperty property changed handler.
		/// </summary>
		/// <param name="d">OnlineReviewPane that changed its OnlineReview.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnOnlineReviewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// Detaches every hook from the old review before attaching to the new one, so the pane
			// never listens to two reviews. DataContext and the bridge follow the new value even
			// when it is null.
			OnlineReview oldValue = (OnlineReview)e.OldValue;
			var pane = (OnlineReviewPane)d;
			if (oldValue != null) {
				System.ComponentModel.PropertyChangedEventManager.RemoveListener(oldValue, pane, "Title");
				System.ComponentModel.PropertyChangedEventManager.RemoveListener(oldValue, pane, "IsClosed");
				System.ComponentModel.PropertyChangedEventManager.RemoveListener(oldValue, pane, "IsDisconnected");
				oldValue.GetReviewXps -= pane.review_GetReviewXps;
			}
			OnlineReview newValue = (OnlineReview)e.NewValue;
			pane.DataContext = newValue;
			pane.mJSBridge.OnlineReview = newValue;
			if (newValue != null) {
				pane.mId = newValue.IdPair;
				newValue.GetReviewXps += pane.review_GetReviewXps;
				System.ComponentModel.PropertyChangedEventManager.AddListener(newValue, pane, "IsClosed");
				System.ComponentModel.PropertyChangedEventManager.AddListener(newValue, pane, "IsDisconnected");
				System.ComponentModel.PropertyChangedEventManager.AddListener(newValue, pane, "Title");
				pane.SetSpecialContext(SpecialContexts.OnlineReview, true);
				if (e.OldValue == null) {
					// We only want to activate the special context the first time 
					// the online review pane is created
					UICommands.ActivateSpecialContext.Execute(SpecialContexts.OnlineReview, pane);
				}
				// Raised after mId is updated, so anything comparing special-context ids sees the
				// new review.
				pane.OnSpecialContextIdChanged(System.EventArgs.Empty);
			}
			// Runs in every case; with a null review, CalculateTitle gives an empty title.
			pane.ResetTitle();
		}

		/// <summary>
		/// Gets whatever value is used to keep track of which instance
		/// of any special context this content pane is showing.
		/// </summary>
		/// <param name="context">The special context to get the ID of.
		/// Guaranteed to be anything the content pane has indicated it supports.
		/// Some content panes support multiple special contexts, some only support one.
		/// </param>
		/// <returns>An object that can be passed to Object.Equals to compare two instances
		/// of the special context and see if they are referring to the same object.</returns>
		protected override object GetSpecialContextIdCore(SpecialContexts context) {
			// An unset mId yields a default IdPair rather than null, so callers can still compare
			// the result with Equals.
			if (context == SpecialContexts.OnlineReview) {
				return mId ?? new IdPair();
			}
			return null;
		}
		
		#endregion // OnlineReview Dependency Property

		#region OnlineReview Event Handlers

		/// <summary>
		/// Answers the review's request for its XPS document by loading it from the current
		/// context's storage; sender is the review that raised the event.
		/// </summary>
		void review_GetReviewXps(object sender, GetReviewXpsEventArgs e) {
			e.XpsDoc = (sender as Dna.Ors.OnlineReview).LoadXps(Context.Storage);
		}

		/// <summary>
		/// Moves the collection listener from the old project to the new one, so ReceiveWeakEvent
		/// can close this pane when its review leaves the current project.
		/// </summary>
		protected override void BindToProject(Project oldProject, Project project) {
			if (oldProject != null) {
				System.Collections.Specialized.CollectionChangedEventManager.RemoveListener(oldProject.OnlineReviews, this);
			}
			if (project != null) {
				System.Collections.Specialized.CollectionChangedEventManager.AddListener(project.OnlineReviews, this);
			}
		}

		protected override System.Windows.Media.ImageSource CalculateImageSource() {
			return Images.OnlineReview;
		}

		protected override string CalculateTitle() {
			if (OnlineReview != null) {
				return OnlineReview.Title;
			}
			return String.Empty;
		}

		#endregion // OnlineReview Event Handlers

		#region IDisposable Members

		/// <summary>
		/// Setting OnlineReview to null also runs OnOnlineReviewChanged, which unhooks GetReviewXps
		/// and clears the bridge's review.
		/// </summary>
		public void Dispose() {
			if (OnlineReview != null) {
				System.ComponentModel.PropertyChangedEventManager.RemoveListener(OnlineReview, this, "Title");
				System.ComponentModel.PropertyChangedEventManager.RemoveListener(OnlineReview, this, "IsClosed");
				System.ComponentModel.PropertyChangedEventManager.RemoveListener(OnlineReview, this, "Title");
				OnlineReview = null;
			}
		}

		#endregion // IDisposable Members

		#region IWeakEventListener Members

		/// <summary>
		/// Handles both weak events. Collection changes may close the pane, and property changes
		/// retitle it and resend the read-only state. Any other manager returns false, which
		/// reports the event as unhandled. ClosePane runs in finally, so it happens after the
		/// return value has been decided.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
			bool close = false;
			try {
				if (managerType == typeof(System.Collections.Specialized.CollectionChangedEventManager)) {
					// Every collection change is acknowledged, but the pane closes only when the
					// sender is a RootItemCollection of reviews and the project no longer holds
					// this review's Id.
					var collection = sender as RootItemCollection<Dna.Ors.OnlineReview>;
					if (collection != null && OnlineReview != null
							&& !Context.Project.OnlineReviews.ContainsId(OnlineReview.Id)) {
						close = true;
					}
					return true;
				}
				else if (managerType == typeof(System.ComponentModel.PropertyChangedEventManager)) {
					// Title, IsClosed and IsDisconnected changes all land here, so each one
					// refreshes both the title and the page's read-only flag.
					ResetTitle();
					if (OnlineReview != null) {
						bool isRO = OnlineReview.IsClosed || OnlineReview.IsDisconnected;
						try {
							webBrowser1.InvokeScript("setReadOnly", new[] { isRO.ToString() });
						}
						catch (System.Runtime.InteropServices.COMException) {
							// can throw when webBrowser1 is not instantiated
						}
					}
					return true;
				}
				return false;
			}
			finally {
				if (close && Context != null) {
					Context.ContentPaneManager.ClosePane(this);
				}
			}
		}

		#endregion // IWeakEventListener Members

		#region Command Handlers

		protected override void InitializeCommands(CommandTable commandTable) {
			commandTable.AddCommand(UI.Commands.OnlineReviewCommands.ExtendReview, canExtendReview, executeExtendReview);	
			commandTable.AddCommand(UI.Commands.OnlineReviewCommands.EndReview, canEndReview, executeEndReview);
			commandTable.AddCommand(UI.Commands.OnlineReviewCommands.AddReviewer, canAddReviewer, executeAddReviewer);
		}


		#region ExtendReview

		/// <summary>
		/// Extension needs an open, connected review that is not being prepared for close and has a
		/// Duration under 14 days; for example, Duration 13 enables it and 14 disables it.
		/// </summary>
		bool canExtendReview(ICommand command, object parameter) {
			return OnlineReview != null && !OnlineReview.IsClosed && !OnlineReview.PrepareForClose
				 && !OnlineReview.IsDisconnected && OnlineReview.Duration < 14;
		}

		/// <summary>
		/// On success, the review status is reloaded from the service and the page gets the new end
		/// date, PublishDate plus Duration days. For example, a review with Duration 10 ends ten
		/// days after its publish date.
		/// </summary>
		bool executeExtendReview(ICommand command, object parameter) {

			// updates the Review expiration date
			var extendDialog = new OrsAuthorWorkDialog(Ors.OrsServiceHelper.GetService());

			extendDialog.ExtendReview(OnlineReview.ReviewNumber, OnlineReview.Duration);
			var extended = Context.ShowDialog(extendDialog);
			if (extended.HasValue && extended.Value) {
				// update local copy of expiration date
				extendDialog.Service.GetReviewStatus(OnlineReview);
				webBrowser1.InvokeScript("updateEndDate", new[] { OnlineReview.PublishDate.AddDays(OnlineReview.Duration).ToString() });
			}


			return true;
		}

		#endregion // ExtendReview

		#region EndReview

		bool canEndReview(ICommand command, object parameter) {
			return OnlineReview != null && !OnlineReview.IsClosed && !OnlineReview.PrepareForClose
				 && !OnlineReview.IsDisconnected;
		}

		/// <summary>
		/// After a confirmed close, the review status is reloaded, and the page is asked to fetch
		/// comments before it is flagged as closed.
		/// </summary>
		bool executeEndReview(ICommand command, object parameter) {
			var closeDialog = new OrsAuthorWorkDialog(Ors.OrsServiceHelper.GetService());

			closeDialog.CloseReview(OnlineReview.ReviewNumber);
			var closed = Context.ShowDialog(closeDialog);
			if (closed.HasValue && closed.Value) {

				// update local copy of isClosed
				closeDialog.Service.GetReviewStatus(OnlineReview);
				webBrowser1.InvokeScript("requestGetComments");
				webBrowser1.InvokeScript("setIsClosed", new[] { "true" });
			}

			return true;
		}

		#endregion // EndReview

		#region AddReviewer

		bool canAddReviewer(ICommand command, object parameter) {
			return OnlineReview != null && !OnlineReview.IsClosed && !OnlineReview.PrepareForClose 
					&& !OnlineReview.IsDisconnected;
		}

		/// <summary>
		/// The invite dialog collects additions and deletions, and each non-empty set goes through
		/// its own service dialog. Invitees and the page are updated only when that service dialog
		/// succeeds. The project is saved whenever the invite dialog was accepted and storage
		/// exists, even if no service call succeeded.
		/// </summary>
		bool executeAddReviewer(ICommand command, object parameter) {
			var addReviewerDialog = new OrsInviteReviewersDialog(Context);
			addReviewerDialog.SetCurrentReviewers(OnlineReview);

			var result = Context.ShowDialog(addReviewerDialog);
			OrsAuthorWorkDialog addToOrs;
			if (result.HasValue && result.Value) {
				addToOrs = new OrsAuthorWorkDialog(Ors.OrsServiceHelper.GetService());
				if (addReviewerDialog.NewReviewers.Count > 0) {
					addToOrs.InviteReviewers(OnlineReview.ReviewId, addReviewerDialog.NewReviewers);

					result = Context.ShowDialog(addToOrs);
					if (result.HasValue && result.Value) {
						foreach (Dna.Ors.Reviewer rev in addReviewerDialog.NewReviewers) {
							OnlineReview.Invitees.Add(rev);
						}
						webBrowser1.InvokeScript("requestGetReviewers");
					}
				}

				if (addReviewerDialog.DeletedReviewers.Count > 0) {
					addToOrs = new OrsAuthorWorkDialog(Ors.OrsServiceHelper.GetService());
					addToOrs.DeleteReviewers(OnlineReview.ReviewId, addReviewerDialog.DeletedReviewers);

					result = Context.ShowDialog(addToOrs);
					if (result.HasValue && result.Value) {
						foreach (Dna.Ors.Reviewer rev in addReviewerDialog.DeletedReviewers) {
							// For some reason Remove fails on the items in DeletedReviewers even though they are there
							foreach (Dna.Ors.Reviewer deletedRev in OnlineReview.Invitees) {
								// Matches on email, ignoring case, and removes only the first
								// match; break ends the enumeration right after the collection is
								// changed.
								if ((string.Compare(deletedRev.Email, rev.Email, true) == 0)) {
									OnlineReview.Invitees.Remove(deletedRev);
									break;
								}
							}
						}
						webBrowser1.InvokeScript("requestGetReviewers");
					}
				}

				// save the review model
				if (Context.Storage != null) {
					Context.GlobalScope.ExecuteCommand(ApplicationCommands.Save, null);
				}
			}

			return true;
		}
		#endregion // AddReviewer
		#endregion // Command Handlers

	}
}
