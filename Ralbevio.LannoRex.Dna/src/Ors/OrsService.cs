/*
 * Wraps several WCF service clients behind one asynchronous, event-based facade for an online
 * review account: creating and updating accounts, checking license status, signing in, and
 * managing and publishing reviews. Most public "Async" methods subscribe a private completion
 * handler, start the client call, and the handler unsubscribes itself, updates the shared
 * OrsAccountInfo, and re-raises the result as this class's own event. The status check is a chain:
 * license status, then a login, then an account info fetch, with IsBusy held while it runs.
 * Publishing and a few review queries call the clients synchronously.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Net;
using System.Configuration;

using System.ServiceModel;
using System.ServiceModel.Channels;


using Ralbevio.LannoRex.Dna.Ors.Services.Login;
using Ralbevio.LannoRex.Dna.Ors.Services.Account;
using Ralbevio.LannoRex.Dna.Ors.Services.Author;
using Ralbevio.LannoRex.Dna.Ors.Services.Publish;

using Ralbevio.LannoRex.Dna.Ors.Services.Review;


namespace Ralbevio.LannoRex.Dna.Ors
{
	/// <summary>
	/// Holds one client per service endpoint for its whole lifetime, plus the login password and
	/// license keys used by every sign-in in the status chain.
	/// </summary>
	public class OrsService : INotifyPropertyChanged
	{
		#region Declarations
		/// <summary>
		/// Client for the account endpoint; it handles account creation, license status and
		/// password reset requests.
		/// </summary>
		private AccountSvcClient mAccountSvc;
		private AuthenticationServiceClient mLogonSvc;
		/// <summary>
		/// Client for the author endpoint, used for account updates, review changes and the account
		/// info fetch after a successful login.
		/// </summary>
		private AuthorSvcClient mAuthorSvc;
		/// <summary>
		/// Client for the publish endpoint; it is built with its own binding from
		/// GetPublishServiceBinding rather than the shared one.
		/// </summary>
		private PublishReviewSvcClient mPublishSvc;
		
		private ReviewSvcClient mReviewSvc;

		/// <summary>
		/// True from the start of GetAccountStatusAsync until the chain reports or stops;
		/// GetAccountStatusAsync refuses to start while it is set.
		/// </summary>
		private bool mIsBusy;
		private bool mIsAuthenticated;
		/// <summary>
		/// Shared account state that completion handlers merge server results into; every
		/// constructor assigns it.
		/// </summary>
		private OrsAccountInfo mAccountInfo;

		/// <summary>
		/// Base address for every endpoint; an "OrsUrl" app setting replaces it when that setting
		/// is non-empty.
		/// </summary>
		private string mOrsUrl = "https://www.review-service.example";

		private string mTrialKey;
		/// <summary>
		/// When set, a license status of Eligible triggers a login with this key first, followed by
		/// a switch to the current license.
		/// </summary>
		private string mPreviousLicenseKey;
		/// <summary>
		/// Cached entry assembly version, filled on first use by getCurrentVersion.
		/// </summary>
		private string mCurrentVersion;
		/// <summary>
		/// Password sent with every login call; ResetPassword replaces it for later logins.
		/// </summary>
		private string mPassword;
		#endregion

		#region Events
		public event EventHandler<GetAccountStatusCompletedEventArgs> GetAccountStatusCompleted;
		public event EventHandler<AsyncCompletedEventArgs> CreateAccountCompleted;
		public event EventHandler<AsyncCompletedEventArgs> UpdateAccountCompleted;
		public event EventHandler<AsyncCompletedEventArgs> ExtendReviewCompleted;
		public event EventHandler<AsyncCompletedEventArgs> CloseReviewCompleted;
		public event EventHandler<AsyncCompletedEventArgs> AddReviewerCompleted;
		public event EventHandler<AsyncCompletedEventArgs> RemoveReviewerCompleted;
		public event EventHandler<AsyncCompletedEventArgs> ChangeAccountPasswordCompleted;
		public event EventHandler<AsyncCompletedEventArgs> ResetServicePasswordCompleted;
		public event EventHandler<AsyncCompletedEventArgs> ApplySubscriptionCompleted;
		#endregion

		/// <summary>
		/// Runs the other constructor first, so all clients are built before the proxy is applied.
		/// Setting WebRequest.DefaultWebProxy affects every later web request in the process, not
		/// just this instance; a null proxy leaves the existing default in place.
		/// </summary>
		public OrsService(string password, IWebProxy proxy)
			: this(password) 
		{ 
			if (proxy != null)
			{
				WebRequest.DefaultWebProxy  = proxy;
			}
		}

		public OrsService(string password)
		{
			string envOrsUrl = ConfigurationManager.AppSettings["OrsUrl"];
			if (!string.IsNullOrEmpty(envOrsUrl))
			{
				mOrsUrl = envOrsUrl;
			}
			// Every client gets a CookieManagerEndpointBehavior attached, which the login steps
			// below depend on to keep the session cookie.
			mAuthorSvc = new AuthorSvcClient(WcfConfigHelper.GetServiceBinding(), 
				new EndpointAddress(mOrsUrl + "/Services/AuthorSvc.svc"));
			mAuthorSvc.Endpoint.Behaviors.Add(new CookieManagerEndpointBehavior());

			mAccountSvc = new AccountSvcClient(WcfConfigHelper.GetServiceBinding(),
				new EndpointAddress(mOrsUrl + "/AccountSvc.svc"));
			mAccountSvc.Endpoint.Behaviors.Add(new CookieManagerEndpointBehavior());

			mLogonSvc = new AuthenticationServiceClient(WcfConfigHelper.GetServiceBinding(),
				new EndpointAddress(mOrsUrl + "/AuthSvc.svc"));
			mLogonSvc.Endpoint.Behaviors.Add(new CookieManagerEndpointBehavior());

			mPublishSvc = new PublishReviewSvcClient(WcfConfigHelper.GetPublishServiceBinding(),
				new EndpointAddress(mOrsUrl + "/Services/PublishReviewSvc.svc"));
			mPublishSvc.Endpoint.Behaviors.Add(new CookieManagerEndpointBehavior());

			mReviewSvc = new ReviewSvcClient(WcfConfigHelper.GetServiceBinding(), new EndpointAddress(mOrsUrl + "/Services/ReviewSvc.svc"));
			mReviewSvc.Endpoint.Behaviors.Add(new CookieManagerEndpointBehavior());

			mPassword = password;
			mAccountInfo = OrsAccountInfo.Instance;
		}


		internal ReviewSvcClient ReviewSvc
		{
			get { return mReviewSvc; }
		}


		public string TrialKey
		{
			get { return mTrialKey; }
			set { mTrialKey = value; }
		}

		public string PreviousLicenseKey
		{
			get { return mPreviousLicenseKey; }
			set { mPreviousLicenseKey = value; }
		}

		/// <summary>
		/// The installed license key wins whenever it is non-empty; for example, with an empty
		/// LicenseUtility.LicenseKey and TrialKey "T1", this returns "T1", and with both empty it
		/// returns the empty or null trial key.
		/// </summary>
		public string EffectiveLicenseKey
		{
			get 
			{
				if (!string.IsNullOrEmpty(LicenseUtility.LicenseKey))
				{
					return LicenseUtility.LicenseKey;
				}
				return TrialKey;
			}
		}

		public void CreateAccountAsync(string name, string email, string pword)
		{
			CreateAccountAsync(name, email, pword, string.Empty);
		}

		/// <summary>
		/// With no installed license key, a trial account needs a non-empty trialKey and remaining
		/// evaluation days; otherwise the method throws before any service call is made. For
		/// example, with 10 days left, TrialExpiration becomes the current UTC time plus 10 days
		/// and IsTrial is set.
		/// </summary>
		public void CreateAccountAsync(string name, string email, string pword, string trialKey)
		{
			Services.Account.AccountInfo info = new Services.Account.AccountInfo();
			info.Name = name;
			info.Email = email;
			info.Password = pword;
			info.LicenseKey = LicenseUtility.LicenseKey;
			if (string.IsNullOrEmpty(info.LicenseKey))
			{
				if (!string.IsNullOrEmpty(trialKey) && LicenseUtility.RemainingEvaluationDays > 0)
				{
					info.LicenseKey = trialKey;
					info.TrialExpiration = DateTime.UtcNow.AddDays(LicenseUtility.RemainingEvaluationDays);
					info.IsTrial = true;
				}
				else
				{
					throw new InvalidOperationException("License key and trial key are empty.");
				}
			}
			
			mAccountSvc.CreateAccountCompleted += new EventHandler<CreateAccountCompletedEventArgs>(mAccountSvc_CreateAccountCompleted);
			mAccountSvc.CreateAccountAsync(info);
		}

		/// <summary>
		/// Unsubscribes first so the handler runs once per call, then forwards error, cancel and
		/// user state without the service result.
		/// </summary>
		void mAccountSvc_CreateAccountCompleted(object sender, CreateAccountCompletedEventArgs e)
		{
			mAccountSvc.CreateAccountCompleted -= mAccountSvc_CreateAccountCompleted;
			if (this.CreateAccountCompleted != null)
			{
				this.CreateAccountCompleted(this, new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
			}
		}

		public void ApplySubscriptionAsync(string subscriptionKey)
		{
			mAuthorSvc.ApplySubscriptionKeyCompleted += new EventHandler<ApplySubscriptionKeyCompletedEventArgs>(mAuthorSvc_ApplySubscriptionKeyCompleted);
			mAuthorSvc.ApplySubscriptionKeyAsync(subscriptionKey);
		}

		/// <summary>
		/// On success, the account returned by the server replaces the local account fields through
		/// setAccountInfo before subscribers are told.
		/// </summary>
		void mAuthorSvc_ApplySubscriptionKeyCompleted(object sender, ApplySubscriptionKeyCompletedEventArgs e)
		{
			mAuthorSvc.ApplySubscriptionKeyCompleted -= new EventHandler<ApplySubscriptionKeyCompletedEventArgs>(mAuthorSvc_ApplySubscriptionKeyCompleted);
			if (e.Error == null)
			{
				this.setAccountInfo(e.Result);
			}
			if (ApplySubscriptionCompleted != null)
			{
				this.ApplySubscriptionCompleted(this, new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
			}
		}

		/// <summary>
		/// Sends only name, email and the effective license key; the server's reply is merged back
		/// into the shared account info in the completion handler.
		/// </summary>
		public void UpdateAccountAsync(OrsAccountInfo accountInfo)
		{
			Services.Author.AccountInfo updatingAccount = new Services.Author.AccountInfo();
			updatingAccount.Name = accountInfo.Name;
			updatingAccount.Email = accountInfo.Email;
			//don't send the password. call change password if the user wants to change password.
			updatingAccount.LicenseKey = this.EffectiveLicenseKey;
			mAuthorSvc.UpdateAccountCompleted += new EventHandler<UpdateAccountCompletedEventArgs>(mAuthorSvc_UpdateAccountCompleted);
			mAuthorSvc.UpdateAccountAsync(updatingAccount);
		}

		void mAuthorSvc_UpdateAccountCompleted(object sender, UpdateAccountCompletedEventArgs e)
		{
			mAuthorSvc.UpdateAccountCompleted -= new EventHandler<UpdateAccountCompletedEventArgs>(mAuthorSvc_UpdateAccountCompleted);
			if (e.Error == null)
			{
				this.setAccountInfo(e.Result);
			}
			if (this.UpdateAccountCompleted != null)
			{
				this.UpdateAccountCompleted(this, new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
			}
		}

		/// <summary>
		/// Passes the review id as the user state so the completion handler can find which local
		/// review to update.
		/// </summary>
		public void ExtendReviewAsync(long reviewId, int duration)
		{
			mAuthorSvc.ExtendReviewCompleted += new EventHandler<ExtendReviewCompletedEventArgs>(mAuthorSvc_ExtendReviewCompleted);
			mAuthorSvc.ExtendReviewAsync(reviewId, duration, reviewId);
		}

		void mAuthorSvc_ExtendReviewCompleted(object sender, ExtendReviewCompletedEventArgs e)
		{
			mAuthorSvc.ExtendReviewCompleted -= new EventHandler<ExtendReviewCompletedEventArgs>(mAuthorSvc_ExtendReviewCompleted);
			// e.Result is the new duration returned by the server; it is written to the matching
			// active review, and if no review matches, nothing local changes.
			if (e.Error == null)
			{
				//update
				long reviewId = (long)e.UserState;
				foreach (OrsActiveReview review in mAccountInfo.ActiveReviews)
				{
					if (review.ReviewId == reviewId)
					{
						review.Duration = e.Result;
						break;
					}
				}
			}
			if (ExtendReviewCompleted != null)
			{
				this.ExtendReviewCompleted(this, e);
			}
		}

		public void CloseReviewAsync(long reviewId)
		{
			mAuthorSvc.EndReviewCompleted += new EventHandler<AsyncCompletedEventArgs>(mAuthorSvc_EndReviewCompleted);
			mAuthorSvc.EndReviewAsync(reviewId, reviewId);
		}

		/// <summary>
		/// Removes the review whose id came back as the user state from the local active list when
		/// the call returned no error, and raises CloseReviewCompleted either way.
		/// </summary>
		void mAuthorSvc_EndReviewCompleted(object sender, AsyncCompletedEventArgs e)
		{
			mAuthorSvc.EndReviewCompleted -= new EventHandler<AsyncCompletedEventArgs>(mAuthorSvc_EndReviewCompleted);
			if (e.Error == null)
			{
				OrsActiveReview closedReview = null;
				long reviewId = (long)e.UserState;
				foreach (OrsActiveReview review in mAccountInfo.ActiveReviews)
				{
					if (review.ReviewId == reviewId)
					{
						closedReview = review;
						break;
					}
				}
				//remove closed review from active review list.
				if(closedReview != null) mAccountInfo.ActiveReviews.Remove(closedReview);
			}
			if (CloseReviewCompleted != null)
			{
				this.CloseReviewCompleted(this, e);
			}
		}

		/// <summary>
		/// Copies only name and email of each reviewer into the author service's type; an empty
		/// list is still sent as a call.
		/// </summary>
		public void AddReviewerAsync(long reviewId, List<Reviewer> newReviewers)
		{
			List<Services.Author.ReviewerInfo> invitedReviewers = new List<Services.Author.ReviewerInfo>();
			foreach (Reviewer item in newReviewers)
			{
				Services.Author.ReviewerInfo r = new Services.Author.ReviewerInfo();
				r.Name = item.Name;
				r.Email = item.Email;
				invitedReviewers.Add(r);
			}

			mAuthorSvc.InviteReviewersCompleted += new EventHandler<AsyncCompletedEventArgs>(mAuthorSvc_InviteReviewersCompleted);
			mAuthorSvc.InviteReviewersAsync(reviewId, invitedReviewers);
		}

		void mAuthorSvc_InviteReviewersCompleted(object sender, AsyncCompletedEventArgs e)
		{
			mAuthorSvc.InviteReviewersCompleted -= new EventHandler<AsyncCompletedEventArgs>(mAuthorSvc_InviteReviewersCompleted);
			if (this.AddReviewerCompleted != null)
			{
				this.AddReviewerCompleted(this, e);
			}
		}

		public void RemoveReviewerAsync(long reviewId, List<Reviewer> removedReviewers)
		{
			List<Services.Author.ReviewerInfo> unsentedReviewers = new List<Services.Author.ReviewerInfo>();
			foreach (Reviewer item in removedReviewers)
			{
				Services.Author.ReviewerInfo r = new Services.Author.ReviewerInfo();
				r.Name = item.Name;
				r.Email = item.Email;
				unsentedReviewers.Add(r);
			}

			mAuthorSvc.RemoveReviewersCompleted += new EventHandler<AsyncCompletedEventArgs>(mAuthorSvc_RemoveReviewersCompleted);
			mAuthorSvc.RemoveReviewersAsync(reviewId, unsentedReviewers);
		}

		void mAuthorSvc_RemoveReviewersCompleted(object sender, AsyncCompletedEventArgs e)
		{
			mAuthorSvc.RemoveReviewersCompleted -= new EventHandler<AsyncCompletedEventArgs>(mAuthorSvc_RemoveReviewersCompleted);
			if (this.RemoveReviewerCompleted != null)
			{
				this.RemoveReviewerCompleted(this, e);
			}
		}

		public void ResetServicePasswordAsync(string licenseKey)
		{
			mAccountSvc.RequestResetCompleted += new EventHandler<AsyncCompletedEventArgs>(mAccountSvc_RequestResetCompleted);
			mAccountSvc.RequestResetAsync(licenseKey);
		}

		void mAccountSvc_RequestResetCompleted(object sender, AsyncCompletedEventArgs e)
		{
			mAccountSvc.RequestResetCompleted -= new EventHandler<AsyncCompletedEventArgs>(mAccountSvc_RequestResetCompleted);
			if (this.ResetServicePasswordCompleted != null)
			{
				// The user state is always passed on as null, whatever the client call carried.
				this.ResetServicePasswordCompleted(this, new AsyncCompletedEventArgs(e.Error, e.Cancelled, null));
			}
		}

		public void ChangeAccountPasswordAsync(string newPassword, string oldPassword)
		{
			mAuthorSvc.ChangePasswordCompleted += new EventHandler<ChangePasswordCompletedEventArgs>(mAuthorSvc_ChangePasswordCompleted);
			mAuthorSvc.ChangePasswordAsync(newPassword, oldPassword);
		}

		void mAuthorSvc_ChangePasswordCompleted(object sender, ChangePasswordCompletedEventArgs e)
		{
			mAuthorSvc.ChangePasswordCompleted -= new EventHandler<ChangePasswordCompletedEventArgs>(mAuthorSvc_ChangePasswordCompleted);
			if (this.ChangeAccountPasswordCompleted != null)
			{
				// The service's result is placed in the UserState slot of the event args, so
				// subscribers read the change outcome from UserState.
				this.ChangeAccountPasswordCompleted(this, 
					new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.Result));
			}
		}

		/// <summary>
		/// Synchronous call on the author client; the review is updated only when the returned
		/// status carries the same review id, and IsClosed maps to PrepareForClose.
		/// </summary>
		public void  GetReviewStatus(OnlineReview review)
		{
			DnaReviewStatus status = mAuthorSvc.GetReviewStatus(review.ReviewId);
			if (status.ReviewId == review.ReviewId)
			{
				review.PrepareForClose = status.IsClosed;
				review.Duration = status.Duration;
			}
		}

		public void SetAuthorFinalRetrieval(OnlineReview review)
		{
			mAuthorSvc.SetAuthorFinalRetrieval(review.ReviewId);
		}

		//To support changing service password
		public void ResetPassword(string password)
		{
			mPassword = password;
		}

		/// <summary>
		/// Check status of online account.
		/// </summary>
		public void GetAccountStatusAsync()
		{
			if (mIsBusy) throw new InvalidOperationException("Service is busy");
			if (string.IsNullOrEmpty(this.EffectiveLicenseKey))
			{
				if (GetAccountStatusCompleted != null)
				{
					this.GetAccountStatusCompleted(this, new GetAccountStatusCompletedEventArgs
						(OrsAccountStatus.None, null, false, null));
				}
				return;
			}

			this.IsBusy = true;

			mAccountSvc.LicenseStatusCompleted += new EventHandler<LicenseStatusCompletedEventArgs>(mAccountSvc_LicenseStatusCompleted);
			mAccountSvc.LicenseStatusAsync(this.EffectiveLicenseKey, getCurrentVersion());
		}


		private string getCurrentVersion()
		{
			if (string.IsNullOrEmpty(mCurrentVersion))
			{
				mCurrentVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
			}
			return mCurrentVersion;
		}

		void mAccountSvc_LicenseStatusCompleted(object sender, LicenseStatusCompletedEventArgs e)
		{
			mAccountSvc.LicenseStatusCompleted -= new EventHandler<LicenseStatusCompletedEventArgs>(mAccountSvc_LicenseStatusCompleted);

			// InEligible is the default, so an error or any unrecognized result string ends as
			// InEligible; "PasswordNotValidated" maps to PasswordValidationRequired.
			OrsAccountStatus status = OrsAccountStatus.InEligible;
			if (e.Error == null)
			{
				switch (e.Result)
				{
					case "InEligible":
						status = OrsAccountStatus.InEligible;
						break;
					case "Eligible":
						status = OrsAccountStatus.Eligible;
						break;
					case "Active":
						status = OrsAccountStatus.Active;
						break;
					case "PasswordNotValidated":
						status = OrsAccountStatus.PasswordValidationRequired;
						break;
					default:
						break;
				}

				if (status == OrsAccountStatus.Eligible && !string.IsNullOrEmpty(PreviousLicenseKey))
				{
					//If there was a previous agreement and new license is eligible, close existing session 
					//and login again with previous license to switch to the previous agreement.
					//It should to be done since the web service does not know that the new license is for
					//an upgrade. (The user is using previous an old activation code as the last activation code).
					//And we are not interested in the 'Eligible' status if there is a previous license.
					mLogonSvc.LoginCompleted += new EventHandler<LoginCompletedEventArgs>(mLogonSvc_LoginCompleted);

					// Cached cookies are cleared before each login so the session set up by this
					// login is the one the clients carry afterwards.
					CookieManagerMessageInspector.Instance.ClearCachedCookies();

					// The trailing string and false are fixed arguments that every login in this
					// class passes unchanged.
					mLogonSvc.LoginAsync(PreviousLicenseKey, mPassword, "LannoRexDNA", false);
				}
				else if (status == OrsAccountStatus.Active || status == OrsAccountStatus.PasswordValidationRequired) //need to login again - as soon as we got service password.
				{
					//login again to get session with cookie.
					mLogonSvc.LoginCompleted += new EventHandler<LoginCompletedEventArgs>(mLogonSvc_LoginCompleted);
					CookieManagerMessageInspector.Instance.ClearCachedCookies();

					mLogonSvc.LoginAsync(this.EffectiveLicenseKey, mPassword, "LannoRexDNA", false);
				}
				else
				{
					// Statuses that need no login, such as InEligible, end the chain here and
					// report directly.
					this.IsBusy = false;

					if (GetAccountStatusCompleted != null)
					{
						this.GetAccountStatusCompleted(this, 
							new GetAccountStatusCompletedEventArgs(status, e.Error, e.Cancelled, e.UserState));
					}
				}
			}
			else
			{
				this.IsBusy = false;

				if (GetAccountStatusCompleted != null)
				{
					this.GetAccountStatusCompleted(this,
						new GetAccountStatusCompletedEventArgs(status, e.Error, e.Cancelled, e.UserState));
				}
			}
		}

		/// <summary>
		/// Any error or a false result reports LogonFailed. IsAuthenticated is set only on success
		/// and is never cleared in this class.
		/// </summary>
		void mLogonSvc_LoginCompleted(object sender, LoginCompletedEventArgs e)
		{
			mLogonSvc.LoginCompleted -= new EventHandler<LoginCompletedEventArgs>(mLogonSvc_LoginCompleted);
			
			OrsAccountStatus status = OrsAccountStatus.LogonFailed;

			if (e.Error == null && e.Result == true)
			{
				status = OrsAccountStatus.Active;
				this.IsAuthenticated = true;
			}

			if (status == OrsAccountStatus.Active)
			{
				//If login succeded with a previous license key, change agreement to the current license.
				if (!string.IsNullOrEmpty(PreviousLicenseKey))
				{
					//again, change to the current license.
					//of cource, it will be changed when GetAccountInfoCompleted.
					if (mAuthorSvc.ApplyMaintenanceKey(LicenseUtility.LicenseKey))
					{
						//if there was a upgrade succeded, we should expire current login status, because the actual online status is
						//changed with new license after the upgrade.
						mLogonSvc.Logout();
						if (!mLogonSvc.Login(LicenseUtility.LicenseKey, mPassword, "LannoRexDNA", false))
						{
							status = OrsAccountStatus.LogonFailed;
							IsBusy = false;

							if (GetAccountStatusCompleted != null)
							{
								this.GetAccountStatusCompleted(this,
									new GetAccountStatusCompletedEventArgs(status, e.Error, e.Cancelled, e.UserState));
							}
							return;
						}
					}
					else //the license is not eligible for an upgrade.
					{
						status = OrsAccountStatus.InEligible;
						IsBusy = false;

						if (GetAccountStatusCompleted != null)
						{
							this.GetAccountStatusCompleted(this,
								new GetAccountStatusCompletedEventArgs(status, e.Error, e.Cancelled, e.UserState));
						}
						return;
					}
				}

				// Reached on every successful login unless a previous-key step above failed,
				// and finishes the chain with an account info fetch.
				mAuthorSvc.GetAccountInfoCompleted += new EventHandler<GetAccountInfoCompletedEventArgs>(mAuthorSvc_GetAccountInfoCompleted);
				mAuthorSvc.GetAccountInfoAsync();
			}
			else
			{
				// IsBusy is cleared here only when the login failed; otherwise the chain clears it.
				IsBusy = false;
				if (GetAccountStatusCompleted != null)
				{
					this.GetAccountStatusCompleted(this, new GetAccountStatusCompletedEventArgs(status, e.Error, e.Cancelled, e.UserState));
				}
			}
			
		}

		void mAuthorSvc_GetAccountInfoCompleted(object sender, GetAccountInfoCompletedEventArgs e)
		{
			IsBusy = false;
			mAuthorSvc.GetAccountInfoCompleted -= new EventHandler<GetAccountInfoCompletedEventArgs>(mAuthorSvc_GetAccountInfoCompleted);

			// An error keeps Active as the reported status. For example, with a validated email, a
			// future expiration, 2 active reviews and a limit of 3, the result is CanPublish; with
			// 3 of 3 reviews or a past expiration it is PublishLimited.
			OrsAccountStatus status = OrsAccountStatus.Active;
			if (e.Error == null)
			{
				Services.Author.AccountInfo serverInfo = e.Result;
				this.setAccountInfo(serverInfo);

				if (!mAccountInfo.EmailIsValidated)
				{
					status = OrsAccountStatus.PasswordValidationRequired;
				}
				else if (mAccountInfo.ExpirationDate > DateTimeOffset.Now &&
					mAccountInfo.ActiveReviews.Count < mAccountInfo.ReviewLimit)
				{
					status = OrsAccountStatus.CanPublish;
				}
				else
				{
					status = OrsAccountStatus.PublishLimited;
				}
			}

			if (GetAccountStatusCompleted != null)
			{
				this.GetAccountStatusCompleted(this, new GetAccountStatusCompletedEventArgs(status, e.Error, e.Cancelled, e.UserState));
			}
		}

		/// <summary>
		/// Copies the scalar fields and marks the account not dirty, then merges reviews by
		/// ReviewId: matches get the server duration, and unknown ids are appended. Local reviews
		/// missing from the server list are never removed here.
		/// </summary>
		private void setAccountInfo(Services.Author.AccountInfo serverInfo)
		{
			mAccountInfo.Name = serverInfo.Name;
			mAccountInfo.Email = serverInfo.Email;
			mAccountInfo.ExpirationDate = serverInfo.ExpirationDate;
			mAccountInfo.ReviewLimit = serverInfo.Limit;
			mAccountInfo.EmailIsValidated = serverInfo.EmailIsValidated;
			mAccountInfo.IsDirty = false;
			if (serverInfo.ActiveReviews != null)
			{
				bool existing;
				foreach (ActiveReviewInfo serverReview in serverInfo.ActiveReviews)
				{
					existing = false;
					foreach (OrsActiveReview localReview in mAccountInfo.ActiveReviews)
					{
						if (localReview.ReviewId == serverReview.ReviewId)
						{
							localReview.Duration = serverReview.Duration;
							existing = true;
							break;
						}
					}
					if (!existing)
					{
						mAccountInfo.ActiveReviews.Add(new OrsActiveReview
							{
								Title = serverReview.Title, Duration = serverReview.Duration,
								PublishDate = serverReview.PublishDate, ReviewId = serverReview.ReviewId,
								Suffix = serverReview.Suffix
							});
					}
				}
			}
		}

		#region Publish Document

		/// <summary>
		/// Maps each invitee into the publish service's reviewer type and uploads synchronously;
		/// the stream and length are passed as they are, and reading the stream is left to the
		/// publish client.
		/// </summary>
		public void PublishDocument(Guid docId, int duration, string inviteMsg, 
			List<Reviewer> invitees, long lenth, bool passcodeRequired, string title, Stream fileByteStream)
		{
			List<Ralbevio.LannoRex.Dna.Ors.Services.Publish.Reviewer> reviewers = new List<Ralbevio.LannoRex.Dna.Ors.Services.Publish.Reviewer>();
			Services.Publish.Reviewer reviewer;
			foreach (Reviewer item in invitees)
			{
				reviewer = new Ralbevio.LannoRex.Dna.Ors.Services.Publish.Reviewer();
				reviewer.mName = item.Name;
				reviewer.mEmail = item.Email;
				reviewers.Add(reviewer);
			}
			mPublishSvc.Publish(docId, duration, inviteMsg, reviewers, lenth, passcodeRequired, title, fileByteStream);
		}

		public long GetLastPublishedReviewNumber()
		{
			return mPublishSvc.GetLastPublishedReviewNumber();
		}

		/// <summary>
		/// Closes the publish client; a closed WCF client cannot be opened again, so no later
		/// publish call can succeed on this instance.
		/// </summary>
		public void ClosePublish()
		{
			mPublishSvc.Close();
		}

		#endregion

		#region Properties
		public OrsAccountInfo AccountInfo
		{
			get { return mAccountInfo; }
		}

		public bool IsAuthenticated
		{
			get { return mIsAuthenticated; }
			// PropertyChanged fires only when the value actually changes, so repeated assignments
			// of the same value raise nothing.
			internal set
			{
				if (mIsAuthenticated != value)
				{
					mIsAuthenticated = value;
					OnPropertyChanged("IsAuthenticated");
				}
			}
		}
		#endregion

		public bool IsBusy
		{
			get { return mIsBusy; }
			private set
			{
				if (mIsBusy != value)
				{
					mIsBusy = value;
					OnPropertyChanged("IsBusy");
				}
			}
		}

		/// <summary>
		/// Cancel the current asynchronous operation.
		/// </summary>
		public void CancelAsync()
		{
			if (mIsBusy)
			{
				mAccountSvc.Abort();
				mLogonSvc.Abort();
			}
		}

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
