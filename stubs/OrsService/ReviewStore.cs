/*
 * Stand-in for the online review web service (its accounts and reviews): the operations behind the
 * login, account, author, publish and review endpoints, kept in memory. An account belongs to a
 * trial key (the service cannot check licence keys, so it opens no account for one and accepts no
 * subscription or maintenance key); its e-mail address is confirmed through the link of the
 * validation mail, which goes to the log. Reviews are numbered review id * 1000 + suffix. An
 * invited reviewer signs in with e-mail address and review number (custom credential "Reviewer");
 * the invitation mail carries the link the web review client opens for that sign-in. A reviewer
 * reads no comments or reviewer status of a closed review; the author still does (the final
 * retrieval).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace OnlineReviewService
{
	/// <summary>
	/// A refusal the service reports to the client as a SOAP fault with an OrsFault detail.
	/// </summary>
	public class OrsFaultException : Exception
	{
		public OrsFaultException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// The service's accounts, sessions and reviews, and its operations.
	/// </summary>
	class ReviewStore
	{
		public static readonly XNamespace Tempuri = "http://tempuri.org/";
		public static readonly XNamespace AspNet = "http://asp.net/ApplicationServices/v200";
		public static readonly XNamespace DataContracts = "http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services";
		static readonly XNamespace Instance = "http://www.w3.org/2001/XMLSchema-instance";

		/// <summary>
		/// Endpoint path to service contract name.
		/// </summary>
		public static readonly Dictionary<string, string> Contracts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "/AuthSvc.svc", "AuthenticationService" },
			{ "/AccountSvc.svc", "IAccountSvc" },
			{ "/Services/AuthorSvc.svc", "IAuthorSvc" },
			{ "/Services/PublishReviewSvc.svc", "IPublishReviewSvc" },
			{ "/Services/ReviewSvc.svc", "IReviewSvc" },
		};

		const int TrialReviewLimit = 1;
		const int MaxDuration = 14;
		const string ClosedMessage = "Review is closed.";

		/// <summary>
		/// The key phrase the web review client decrypts an invitation link's params with.
		/// </summary>
		const string InvitationKey = "YOUR_ENCRYPTION_KEY";

		class Account
		{
			public string Key, Name, Email, Password, ValidationToken;
			public bool IsTrial, EmailIsValidated;
			public DateTime Expiration;
			public long LastPublished;
		}

		class Reviewer
		{
			public string Name, Email;
			public bool IsOnline, IsRemoved, IsMarkedComplete;
			public DateTime ActivityStamp;
		}

		class Comment
		{
			public long ServerId;
			public Guid ClientToken, ParentId;
			public string Text;
			public DateTime Posted;
		}

		class Review
		{
			public long Id;
			public int Suffix, Duration;
			public Account Author;
			public string Title, InviteMessage;
			public bool PasscodeRequired, IsEnded, AuthorRetrieved;
			public DateTime Created;
			public byte[] Document;
			public List<Reviewer> Reviewers = new List<Reviewer>();
			public List<Comment> Comments = new List<Comment>();
			public long NextCommentId = 1;

			public bool IsClosed
			{
				get { return IsEnded || AuthorRetrieved || Created.AddDays(Duration) <= DateTime.UtcNow; }
			}
		}

		readonly object mLock = new object();
		readonly Dictionary<string, Account> mAccounts = new Dictionary<string, Account>(StringComparer.Ordinal);
		readonly Dictionary<string, Account> mSessions = new Dictionary<string, Account>(StringComparer.Ordinal);
		readonly Dictionary<long, Review> mReviews = new Dictionary<long, Review>();
		readonly Random mRandom = new Random();

		/// <summary>
		/// Where mails and error reports go; null drops them.
		/// </summary>
		public TextWriter Log { get; set; }

		/// <summary>
		/// The server's base address, for the links in mails.
		/// </summary>
		public string BaseUrl { get; set; }

		/// <summary>
		/// Runs operation of the endpoint at path on the request element (headers: the SOAP header)
		/// for the session named by the .ASPXAUTH cookie value (null without one). Returns the
		/// result element (renamed by the caller) or null for a void operation. setCookie gets a new
		/// session cookie value, or "" to drop the cookie.
		/// </summary>
		public XElement Invoke(string path, string operation, XElement request, XElement headers, string session, out string setCookie)
		{
			setCookie = null;
			lock (mLock)
			{
				string contract = Contracts[path];
				Account user = null;
				if (session != null)
				{
					mSessions.TryGetValue(session, out user);
				}
				if (path.StartsWith("/Services/", StringComparison.OrdinalIgnoreCase) && user == null)
				{
					throw new OrsFaultException("Not signed in.");
				}
				switch (contract + "." + operation)
				{
					case "AuthenticationService.Login":
						return result(login(text(request, "username"), text(request, "password"), text(request, "customCredential"), out setCookie));
					case "AuthenticationService.Logout":
						if (session != null)
						{
							mSessions.Remove(session);
						}
						setCookie = string.Empty;
						return null;

					case "IAccountSvc.CreateAccount":
						return result(createAccount(request.Elements().First(e => e.Name.LocalName == "info")));
					case "IAccountSvc.LicenseStatus":
						return result(licenseStatus(text(request, "licenseKey")));
					case "IAccountSvc.RequestReset":
						requestReset(text(request, "licenseKey"));
						return null;

					case "IAuthorSvc.GetAccountInfo":
						return accountInfo(user);
					case "IAuthorSvc.UpdateAccount":
						updateAccount(user, request.Elements().First(e => e.Name.LocalName == "info"));
						return accountInfo(user);
					case "IAuthorSvc.InviteReviewers":
						inviteReviewers(ownReview(user, request), reviewers(request), true);
						return null;
					case "IAuthorSvc.RemoveReviewers":
						inviteReviewers(ownReview(user, request), reviewers(request), false);
						return null;
					case "IAuthorSvc.ExtendReview":
						return result(extendReview(ownReview(user, request), (int)number(request, "duration")));
					case "IAuthorSvc.EndReview":
						ownReview(user, request).IsEnded = true;
						return null;
					case "IAuthorSvc.GetReviewStatus":
						Review status = ownReview(user, request);
						return new XElement("Result", member("Duration", status.Duration), member("IsClosed", status.IsClosed), member("ReviewId", status.Id));
					case "IAuthorSvc.SetAuthorFinalRetrieval":
						ownReview(user, request).AuthorRetrieved = true;
						return null;
					case "IAuthorSvc.ChangePassword":
						return result(changePassword(user, text(request, "newPassword"), text(request, "oldPassword")));
					case "IAuthorSvc.ApplySubscriptionKey":
						throw new OrsFaultException("The subscription key is not valid.");
					case "IAuthorSvc.ApplyMaintenanceKey":
						return result(false);

					case "IPublishReviewSvc.Publish":
						publish(user, headers, request);
						return null;
					case "IPublishReviewSvc.GetLastPublishedReviewNumber":
						if (user.LastPublished == 0)
						{
							throw new OrsFaultException("Nothing has been published.");
						}
						return result(user.LastPublished);

					case "IReviewSvc.GetReview":
						return clientReviewInfo(visibleReview(user, request));
					case "IReviewSvc.GetComments":
						long startingId = number(request, "startingCommentId");
						return list(openReview(user, request).Comments.Where(c => c.ServerId >= startingId).Select(commentInfo));
					case "IReviewSvc.AddComments":
						addComments(visibleReview(user, request), request);
						return null;
					case "IReviewSvc.DeleteComments":
						deleteComments(visibleReview(user, request), request);
						return null;
					case "IReviewSvc.ReportError":
						write("Error report from " + (user.Key ?? user.Email) + ": " + text(request, "errorText"));
						return null;
					case "IReviewSvc.GetReviewers":
						Review shown = visibleReview(user, request);
						Reviewer author = new Reviewer { Name = shown.Author.Name, Email = shown.Author.Email, ActivityStamp = shown.Created };
						// HasViewed carries the complete mark the reviewer last reported on leaving.
						return list(new[] { author }.Concat(shown.Reviewers).Select(r => new XElement(DataContracts + "ReviewerInfo",
							member("ActivityStamp", r.ActivityStamp), member("Email", r.Email), member("HasViewed", r.IsMarkedComplete),
							member("IsOnline", r.IsOnline), member("IsRemoved", r.IsRemoved), member("Name", r.Name))));
					case "IReviewSvc.ClearOnlineStatus":
						Reviewer self = reviewerOf(user, visibleReview(user, request));
						if (self != null)
						{
							self.IsOnline = false;
							self.ActivityStamp = DateTime.UtcNow;
							self.IsMarkedComplete = bool.Parse(text(request, "isComplete"));
						}
						return null;
					case "IReviewSvc.GetReviewersStatus":
						return list(openReview(user, request).Reviewers.Where(r => !r.IsRemoved).Select(r => new XElement(DataContracts + "ReviewerStatus",
							member("Email", r.Email), member("IsMarkedComplete", r.IsMarkedComplete), member("IsOnline", r.IsOnline))));
				}
				throw new OrsFaultException("Unknown operation " + operation + ".");
			}
		}

		/// <summary>
		/// Marks the e-mail address of the account of key as confirmed when token is the one its
		/// validation mail carried (the link the mail holds).
		/// </summary>
		public bool ValidateEmail(string key, string token)
		{
			lock (mLock)
			{
				Account account;
				if (!mAccounts.TryGetValue(key, out account) || account.ValidationToken == null || account.ValidationToken != token)
				{
					return false;
				}
				account.EmailIsValidated = true;
				account.ValidationToken = null;
				return true;
			}
		}

		#region Operations

		bool login(string key, string password, string customCredential, out string setCookie)
		{
			setCookie = null;
			Account account;
			if (customCredential == "Reviewer")
			{
				account = invitedReviewer(key, password);
				if (account == null)
				{
					return false;
				}
			}
			else if (key == null || !mAccounts.TryGetValue(key, out account) || account.Password != password)
			{
				return false;
			}
			setCookie = newToken();
			mSessions[setCookie] = account;
			return true;
		}

		bool createAccount(XElement info)
		{
			string key = text(info, "LicenseKey");
			if (string.IsNullOrEmpty(key))
			{
				throw new OrsFaultException("No licence or trial key.");
			}
			if (!bool.Parse(text(info, "IsTrial") ?? "false"))
			{
				throw new OrsFaultException("The licence key cannot be confirmed.");
			}
			if (mAccounts.ContainsKey(key))
			{
				throw new OrsFaultException("An account already exists for this key.");
			}
			if (string.IsNullOrEmpty(text(info, "Email")) || string.IsNullOrEmpty(text(info, "Password")))
			{
				throw new OrsFaultException("An e-mail address and a password are needed.");
			}
			DateTime expiration = XmlConvert.ToDateTime(text(info, "TrialExpiration"), XmlDateTimeSerializationMode.Utc);
			if (expiration <= DateTime.UtcNow)
			{
				throw new OrsFaultException("The trial has ended.");
			}
			Account account = new Account
			{
				Key = key, Name = text(info, "Name"), Email = text(info, "Email"), Password = text(info, "Password"),
				IsTrial = true, Expiration = expiration
			};
			mAccounts.Add(key, account);
			sendValidationMail(account);
			return true;
		}

		string licenseStatus(string key)
		{
			Account account;
			if (string.IsNullOrEmpty(key))
			{
				return "InEligible";
			}
			if (!mAccounts.TryGetValue(key, out account))
			{
				return "Eligible";
			}
			if (account.Expiration <= DateTime.UtcNow)
			{
				return "InEligible";
			}
			return account.EmailIsValidated ? "Active" : "PasswordNotValidated";
		}

		void requestReset(string key)
		{
			Account account;
			if (key == null || !mAccounts.TryGetValue(key, out account))
			{
				throw new OrsFaultException("There is no account for this key.");
			}
			account.Password = newToken().Substring(0, 10);
			write("Mail to " + account.Email + ": your new online review password is " + account.Password);
		}

		void updateAccount(Account user, XElement info)
		{
			string email = text(info, "Email");
			user.Name = text(info, "Name") ?? user.Name;
			if (!string.IsNullOrEmpty(email) && email != user.Email)
			{
				user.Email = email;
				user.EmailIsValidated = false;
				sendValidationMail(user);
			}
		}

		void inviteReviewers(Review review, List<Reviewer> reviewers, bool invite)
		{
			foreach (Reviewer reviewer in reviewers)
			{
				Reviewer known = review.Reviewers.FirstOrDefault(r => string.Equals(r.Email, reviewer.Email, StringComparison.OrdinalIgnoreCase));
				if (invite)
				{
					if (known == null)
					{
						review.Reviewers.Add(reviewer);
					}
					else
					{
						known.IsRemoved = false;
					}
					long reviewNumber = review.Id * 1000 + review.Suffix;
					write("Mail to " + reviewer.Email + ": " + review.Author.Name + " invites you to review \"" + review.Title + "\" (review number "
						+ reviewNumber + "). " + review.InviteMessage + " Open the review at " + BaseUrl + "/?params="
						+ Uri.EscapeDataString(invitationParams(reviewNumber, reviewer.Email)));
				}
				else if (known != null)
				{
					known.IsRemoved = true;
				}
			}
		}

		int extendReview(Review review, int duration)
		{
			if (review.IsClosed)
			{
				throw new OrsFaultException("The review is closed.");
			}
			if (duration < review.Duration || duration > MaxDuration)
			{
				throw new OrsFaultException("The review cannot run that long.");
			}
			review.Duration = duration;
			return duration;
		}

		bool changePassword(Account user, string newPassword, string oldPassword)
		{
			if (user.Password != oldPassword || string.IsNullOrEmpty(newPassword))
			{
				return false;
			}
			user.Password = newPassword;
			return true;
		}

		void publish(Account user, XElement headers, XElement request)
		{
			if (!user.EmailIsValidated)
			{
				throw new OrsFaultException("The account's e-mail address is not confirmed.");
			}
			if (user.Expiration <= DateTime.UtcNow)
			{
				throw new OrsFaultException("The account has expired.");
			}
			if (activeReviews(user).Count() >= TrialReviewLimit)
			{
				throw new OrsFaultException("The account has no review left to publish.");
			}
			byte[] document = Convert.FromBase64String(text(request, "FileByteStream") ?? string.Empty);
			if (document.Length != number(headers, "Length"))
			{
				throw new OrsFaultException("The document did not arrive whole.");
			}
			Review review = new Review
			{
				Id = mReviews.Count + 1, Suffix = mRandom.Next(1, 1000), Author = user, Title = text(headers, "Title"),
				InviteMessage = text(headers, "InviteMsg"), PasscodeRequired = bool.Parse(text(headers, "PasscodeRequired") ?? "false"),
				Duration = Math.Max(1, Math.Min(user.IsTrial ? 1 : MaxDuration, (int)number(headers, "Duration"))),
				Created = DateTime.UtcNow, Document = document
			};
			mReviews.Add(review.Id, review);
			XElement invitees = headers.Elements().FirstOrDefault(e => e.Name.LocalName == "Invitees");
			List<Reviewer> reviewers = invitees == null ? new List<Reviewer>() : invitees.Elements()
				.Select(r => new Reviewer { Name = text(r, "mName"), Email = text(r, "mEmail") }).ToList();
			inviteReviewers(review, reviewers, true);
			user.LastPublished = review.Id * 1000 + review.Suffix;
		}

		void addComments(Review review, XElement request)
		{
			if (review.IsClosed)
			{
				throw new OrsFaultException(ClosedMessage);
			}
			foreach (XElement c in request.Elements().First(e => e.Name.LocalName == "comments").Elements())
			{
				review.Comments.Add(new Comment
				{
					ServerId = review.NextCommentId++, ClientToken = Guid.Parse(text(c, "ClientToken") ?? Guid.Empty.ToString()),
					ParentId = Guid.Parse(text(c, "ParentID") ?? Guid.Empty.ToString()), Text = text(c, "Comment"), Posted = DateTime.UtcNow
				});
			}
		}

		void deleteComments(Review review, XElement request)
		{
			if (review.IsClosed)
			{
				throw new OrsFaultException(ClosedMessage);
			}
			foreach (XElement c in request.Elements().First(e => e.Name.LocalName == "comments").Elements())
			{
				long id = number(c, "ServerID");
				review.Comments.RemoveAll(x => x.ServerId == id);
			}
		}

		#endregion

		#region Helpers

		void sendValidationMail(Account account)
		{
			account.ValidationToken = newToken();
			write("Mail to " + account.Email + ": confirm your address at " + BaseUrl + "/Validate?key=" + Uri.EscapeDataString(account.Key)
				+ "&token=" + account.ValidationToken);
		}

		void write(string line)
		{
			if (Log != null)
			{
				Log.WriteLine(line);
				Log.Flush();
			}
		}

		static string newToken()
		{
			byte[] bytes = new byte[20];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}
			return string.Concat(bytes.Select(b => b.ToString("x2")));
		}

		IEnumerable<Review> activeReviews(Account user)
		{
			return mReviews.Values.Where(r => r.Author == user && !r.IsClosed);
		}

		/// <summary>
		/// The review named by the request's reviewId when user wrote it.
		/// </summary>
		Review ownReview(Account user, XElement request)
		{
			Review review = findReview(request);
			if (review.Author != user)
			{
				throw new OrsFaultException("The review belongs to another account.");
			}
			return review;
		}

		/// <summary>
		/// The review named by the request's reviewId when user wrote it or is invited to it; an
		/// invited reviewer is marked online.
		/// </summary>
		Review visibleReview(Account user, XElement request)
		{
			Review review = findReview(request);
			Reviewer reviewer = reviewerOf(user, review);
			if (review.Author != user && (reviewer == null || reviewer.IsRemoved))
			{
				throw new OrsFaultException("The review belongs to another account.");
			}
			if (reviewer != null)
			{
				reviewer.IsOnline = true;
			}
			return review;
		}

		/// <summary>
		/// The review as visibleReview gives it, for reading its comments or reviewer status: a
		/// reviewer reads a closed review no more, while its author still retrieves the last comments.
		/// </summary>
		Review openReview(Account user, XElement request)
		{
			Review review = visibleReview(user, request);
			if (review.IsClosed && review.Author != user)
			{
				throw new OrsFaultException(ClosedMessage);
			}
			return review;
		}

		/// <summary>
		/// A signed-in user for the reviewer invited under email to the review numbered reviewNumber,
		/// or null when there is no such review or the reviewer is not invited to it or removed.
		/// </summary>
		Account invitedReviewer(string email, string reviewNumber)
		{
			long number;
			Review review;
			if (email == null || !long.TryParse(reviewNumber, NumberStyles.None, CultureInfo.InvariantCulture, out number)
				|| !mReviews.TryGetValue(number / 1000, out review) || review.Suffix != number % 1000)
			{
				return null;
			}
			Reviewer reviewer = review.Reviewers.FirstOrDefault(r => !r.IsRemoved && string.Equals(r.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
			return reviewer == null ? null : new Account { Name = reviewer.Name, Email = reviewer.Email };
		}

		/// <summary>
		/// The params of an invitation link as the web review client reads them: "ReviewNumber=N;Email=E"
		/// as UTF-16, AES-encrypted with the key and vector that are the two halves of the SHA-256 of
		/// the client's key phrase (as UTF-16), in base64.
		/// </summary>
		static string invitationParams(long reviewNumber, string email)
		{
			byte[] hash;
			using (SHA256 sha = SHA256.Create())
			{
				hash = sha.ComputeHash(Encoding.Unicode.GetBytes(InvitationKey));
			}
			byte[] plain = Encoding.Unicode.GetBytes("ReviewNumber=" + reviewNumber.ToString(CultureInfo.InvariantCulture) + ";Email=" + email);
			using (Aes aes = Aes.Create())
			using (ICryptoTransform encryptor = aes.CreateEncryptor(hash.Take(16).ToArray(), hash.Skip(16).ToArray()))
			{
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		Review findReview(XElement request)
		{
			Review review;
			if (!mReviews.TryGetValue(number(request, "reviewId"), out review))
			{
				throw new OrsFaultException("There is no such review.");
			}
			return review;
		}

		static Reviewer reviewerOf(Account user, Review review)
		{
			return review.Reviewers.FirstOrDefault(r => string.Equals(r.Email, user.Email, StringComparison.OrdinalIgnoreCase));
		}

		static List<Reviewer> reviewers(XElement request)
		{
			return request.Elements().First(e => e.Name.LocalName == "reviewers").Elements()
				.Select(r => new Reviewer { Name = text(r, "Name"), Email = text(r, "Email") }).ToList();
		}

		XElement accountInfo(Account user)
		{
			return new XElement("Result",
				new XElement(DataContracts + "ActiveReviews", activeReviews(user).Select(r => new XElement(DataContracts + "ActiveReviewInfo",
					member("Duration", r.Duration), member("PublishDate", r.Created), member("ReviewId", r.Id),
					member("Suffix", r.Suffix), member("Title", r.Title)))),
				member("Email", user.Email), member("EmailIsValidated", user.EmailIsValidated), member("ExpirationDate", user.Expiration),
				member("LicenseKey", user.Key), member("Limit", TrialReviewLimit), member("Name", user.Name));
		}

		static XElement clientReviewInfo(Review review)
		{
			return new XElement("Result",
				member("AuthorName", review.Author.Name), member("CreateDate", review.Created),
				member("Document", Convert.ToBase64String(review.Document)), member("Duration", review.Duration),
				member("PasscodeRequired", review.PasscodeRequired), member("ReviewID", review.Id),
				member("Suffix", review.Suffix), member("Title", review.Title));
		}

		static XElement commentInfo(Comment comment)
		{
			return new XElement(DataContracts + "CommentInfo",
				member("ClientToken", comment.ClientToken), member("Comment", comment.Text), member("ParentID", comment.ParentId),
				member("PostServerUtcTime", comment.Posted), member("ServerID", comment.ServerId));
		}

		/// <summary>
		/// A data member in the data contract namespace; a null string is written as nil.
		/// </summary>
		static XElement member(string name, object value)
		{
			if (value == null)
			{
				return new XElement(DataContracts + name, new XAttribute(Instance + "nil", true));
			}
			if (value is DateTime)
			{
				value = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Utc);
			}
			return new XElement(DataContracts + name, value);
		}

		static XElement result(object value)
		{
			return new XElement("Result", value);
		}

		static XElement list(IEnumerable<XElement> items)
		{
			return new XElement("Result", items);
		}

		/// <summary>
		/// Text of the child named name (any namespace), or null when it is missing or nil.
		/// </summary>
		static string text(XElement parent, string name)
		{
			XElement e = parent.Elements().FirstOrDefault(x => x.Name.LocalName == name);
			if (e == null || (string)e.Attribute(Instance + "nil") == "true")
			{
				return null;
			}
			return e.Value;
		}

		static long number(XElement parent, string name)
		{
			return XmlConvert.ToInt64(text(parent, name) ?? throw new OrsFaultException("Missing " + name + "."));
		}

		#endregion
	}
}
