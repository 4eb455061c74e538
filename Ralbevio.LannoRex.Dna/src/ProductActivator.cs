/*
 * Stores and checks the product's activation in one text file whose line count gives its meaning:
 * two lines (a purchase date and a base64 RSA signature) mean a full activation, and one encrypted
 * line means the grace period. NetworkActivate gets the date and signature from the activation web
 * service, and ManualActivate takes them from the caller. Both overwrite the file and then judge
 * the result through IsActivated. IsActivated and LicenseDate verify the signature over the date,
 * machine name and license key with the public key from the resources, so a file verifies only
 * against the machine name and key it was signed for. Results sit in static caches shared by every
 * instance, and Clear resets them.
 */
using System;
using System.Text;
using System.Net;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Provides product activation capability.
	/// </summary>
	public class ProductActivator
	{
		/// <summary>
		/// Proxy settings, read only by NetworkActivate and only when mAutoDetectProxy is false.
		/// </summary>
		bool mAutoDetectProxy;
		string mProxyAddress;
		bool mBypassProxyOnLocal;
		bool mUseDefaultCredentials;
		string mProxyUserName;
		string mProxyPassword;
		string mProxyDomain;
		string mUrl;
		/// <summary>
		/// Static caches shared by all instances and static members, where null or MinValue means
		/// not yet computed. licensedDateCached holds either the verified purchase date or the
		/// grace start date, whichever LicenseDate or GraceDays fills first.
		/// </summary>
		static bool? isActivatedCached;
		static DateTimeOffset licensedDateCached;

		/// <summary>
		/// Creates an instance of the ProductActivator class.
		/// </summary>
		public ProductActivator()
		{
			mUrl = "http://activation.example/ProductActivation/ProductActivation.asmx";
			// Resets the shared date cache, so the next LicenseDate or GraceDays read goes back to
			// the file.
			licensedDateCached = DateTimeOffset.MinValue;
		}

		/// <summary>
		/// Gets or sets whether to autodetect proxy settings.
		/// </summary>
		public bool AutoDetectProxy
		{
			get { return mAutoDetectProxy; }
			set { mAutoDetectProxy = value; }
		}

		/// <summary>
		/// Gets or sets the name of the proxy server.
		/// </summary>
		public string ProxyAddress
		{
			get { return mProxyAddress; }
			set { mProxyAddress = value; }
		}

		/// <summary>
		/// Gets or sets whether to bypass the proxy on local addresses.
		/// </summary>
		public bool BypassProxyOnLocal
		{
			get { return mBypassProxyOnLocal; }
			set { mBypassProxyOnLocal = value; }
		}

		/// <summary>
		/// Gets or sets whether to send default credentials to the proxy.
		/// </summary>
		public bool UseDefaultCredentials
		{
			get { return mUseDefaultCredentials; }
			set { mUseDefaultCredentials = value; }
		}

		/// <summary>
		/// Gets or sets the user-name to pass to the proxy if required.
		/// </summary>
		public string ProxyUserName
		{
			get { return mProxyUserName; }
			set { mProxyUserName = value; }
		}

		/// <summary>
		/// Gets or sets the password to pass to the proxy if required.
		/// </summary>
		public string ProxyPassword
		{
			get { return mProxyPassword; }
			set { mProxyPassword = value; }
		}

		/// <summary>
		/// Gets or sets the domain to pass to the proxy if required.
		/// </summary>
		public string ProxyDomain
		{
			get { return mProxyDomain; }
			set { mProxyDomain = value; }
		}

		/// <summary>
		/// Gets or sets the URL of the web service implementing the activation.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
		public string Url
		{
			get { return mUrl; }
			set { mUrl = value; }
		}

		/// <summary>
		/// Clears any activation stored on disk.
		/// </summary>
		public static void ClearActivation()
		{
			// Cached results keep their values until Clear is called.
			if (File.Exists(activationFilePath))
			{
				File.Delete(activationFilePath);
			}
		}

		/// <summary>
		/// Validates a license key with the activation server.
		/// </summary>
		/// <returns>The status of the activation attempt.</returns>
		public ActivationStatus NetworkActivate()
		{
			// Drops cached results so the IsActivated check after the file is written reads the
			// new contents.
			Clear();

			WebProxy proxy = null;
			ActivationStatus resultStatus = ActivationStatus.Unknown;

			using (RalbevioWeb.ProductActivation web = new RalbevioWeb.ProductActivation())
			{
				web.Url = mUrl;
				// With auto-detection on, the service's own proxy setting is left untouched.
				if (!mAutoDetectProxy)
				{
					// This changes the process-wide default proxy, not just this call.
					WebRequest.DefaultWebProxy.Credentials = null;
					// The second argument turns on bypassing for local addresses, but the next
					// line overwrites it with mBypassProxyOnLocal.
					proxy = new WebProxy(mProxyAddress, true);
					proxy.BypassProxyOnLocal = mBypassProxyOnLocal;
					proxy.UseDefaultCredentials = mUseDefaultCredentials;
					if (!mUseDefaultCredentials)
					{
						proxy.Credentials = new NetworkCredential(mProxyUserName, mProxyPassword, mProxyDomain);
					}
					web.Proxy = proxy;
				}

				// Sends the installed key (an empty string when none is installed), this machine's
				// name and the entry assembly's version. The reply's status attribute picks the
				// outcome below.
				XmlElement result = web.Activate(LicenseUtility.LicenseKey, Environment.MachineName, Assembly.GetEntryAssembly().GetName().Version.ToString());
				if (result.Attributes["status"].Value == "success")
				{
					// Only the first PurchaseDate and Signature elements are used.
					string purchaseDate = result.GetElementsByTagName("PurchaseDate")[0].InnerText;
					string signature = result.GetElementsByTagName("Signature")[0].InnerText;

					// The file is replaced, not appended to, so afterwards it holds exactly the
					// two lines IsActivated expects.
					if (File.Exists(activationFilePath))
					{
						File.Delete(activationFilePath);
					}
					using (StreamWriter sw = File.CreateText(activationFilePath))
					{
						sw.WriteLine(purchaseDate);
						sw.WriteLine(signature);
					}

					// A success reply still ends as Error if the signature does not verify for
					// this machine name and key, and the file written above then stays on disk.
					if (IsActivated)
					{
						resultStatus = ActivationStatus.Success;
					}
					else
					{
						resultStatus = ActivationStatus.Error;
					}
				}
				else if (result.Attributes["status"].Value == "invalidLicense")
				{
					resultStatus = ActivationStatus.InvalidLicense;
				}
				else if (result.Attributes["status"].Value == "invalidVersion")
				{
					resultStatus = ActivationStatus.InvalidVersion;
				}
				else
				{
					resultStatus = ActivationStatus.Error;
				}

				return resultStatus;
			}
		}

		/// <summary>
		/// Manually activates the product, given the purchase date and signature strings as indicated by
		/// the online activation server. Returns true if the activation is valid and has been stored
		/// to disk.
		/// </summary>
		/// <param name="purchaseDate">The purchase date of the product, as indicated by the ProdcutActivation web site.</param>
		/// <param name="signature">The signature string as indicated by the ProductActivation web site.</param>
		/// <returns>True if the product has been successfully manually activated.</returns>
		public static bool ManualActivate(string purchaseDate, string signature)
		{
			if (purchaseDate == null)
			{
				throw new ArgumentNullException("purchaseDate");
			}
			if (signature == null)
			{
				throw new ArgumentNullException("signature");
			}

			// Writes the same two-line format as NetworkActivate, so both routes are checked the
			// same way.
			if (File.Exists(activationFilePath))
			{
				File.Delete(activationFilePath);
			}
			using (StreamWriter sw = File.CreateText(activationFilePath))
			{
				sw.WriteLine(purchaseDate);
				sw.WriteLine(signature);
			}

			// IsActivated rereads the file only when its cache is empty, that is after Clear.
			return IsActivated;
		}

		/// <summary>
		/// Returns true if the current activation status of the product implies that
		/// the product can or should operate fully. This license status is true when
		/// the product is fully activated or in a grace period.
		/// </summary>
		public static bool AllowOperation
		{
			get
			{
				// Grace days are consulted only when activation does not verify.
				return IsActivated || GraceDays > 0;
			}
		}

		/// <summary>
		/// Provides the purchase date of the product, if it is activated.
		/// If the product is not valid or activated, returns
		/// DateTimeOffset.MinValue.
		/// </summary>
		public static DateTimeOffset LicenseDate
		{
			get
			{
				// MinValue also marks "not loaded", so a file that fails verification is reread on
				// every call.
				if (licensedDateCached == DateTimeOffset.MinValue)
				{
					string[] allLines = null;
					try { allLines = File.ReadAllLines(activationFilePath); }
					catch (IOException) {}

					// Only a two-line file can hold a purchase date. The one-line grace file is
					// left for GraceDays.
					if (allLines != null && allLines.Length == 2)
					{
						string date = allLines[0];
						string signature = allLines[1];
						string salt = Environment.MachineName;
						string key = LicenseUtility.LicenseKey;

						// With date D, machine name M and key K, the signed text is D, M and K
						// joined with no separator. A change to any of the three makes the
						// signature fail.
						string text = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", date, salt, key);

						bool match = verifyKey(text, signature);
						if (match)
						{
							// Only IOException from the read is caught above, so a date that Parse
							// cannot read throws from this getter.
							licensedDateCached = DateTimeOffset.Parse(date, CultureInfo.InvariantCulture);
						}
					}
				}
				return licensedDateCached;
			}
		}

		/// <summary>
		/// Gets the number of grace days remaining in the current seven-day period,
		/// counted from the recorded date. Returns zero once the period has passed.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static int GraceDays
		{
			get
			{
				int graceDays = 0;
				// When the cache already holds a date from LicenseDate or an earlier call, the
				// file is not read and the count comes from that date.
				if (licensedDateCached == DateTimeOffset.MinValue)
				{
					string[] allLines = null;
					try { allLines = File.ReadAllLines(activationFilePath); }
					catch (IOException) {}

					// Only a one-line encrypted file is grace data. A two-line activation file is
					// skipped here, leaving the cache at MinValue, so the count below is zero.
					if (allLines != null && allLines.Length == 1)
					{
						// Any failure while decrypting, parsing or rewriting is swallowed and
						// leaves the cache at MinValue, which gives zero days.
						try
						{
							SymmetricEncryption enc = new SymmetricEncryption("GRACE_PERIOD_KEY_PLACEHOLDER");
							// The decrypted text is "start|last": parts[0] is the grace start date
							// and parts[1] the time of the last check.
							string[] parts = enc.Decrypt(allLines[0]).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
							DateTimeOffset lastDate = DateTimeOffset.Parse(parts[1], CultureInfo.InvariantCulture);
							// The start date is accepted only when the last check lies in the
							// past. Otherwise the cache stays MinValue and the count is zero.
							if (lastDate < DateTimeOffset.Now)
							{
								licensedDateCached = DateTimeOffset.Parse(parts[0], CultureInfo.InvariantCulture);
							}
							// Rewrites the file with the cached start date and now as the new
							// last-check time, in the same "start|last" form that is parsed above.
							string text = string.Format(CultureInfo.InvariantCulture, "{0}|{1}", licensedDateCached, DateTimeOffset.Now);
							if (File.Exists(activationFilePath))
							{
								File.Delete(activationFilePath);
							}
							using (StreamWriter sw = File.CreateText(activationFilePath))
							{
								sw.WriteLine(enc.Encrypt(text));
							}
						}
						catch (Exception)
						{
							// Just continue
							licensedDateCached = DateTimeOffset.MinValue;
						}
					}
				}
				// Now check license date
				TimeSpan diff = DateTimeOffset.Now.Subtract(licensedDateCached);
				// Example: a start 3 days ago gives diff.Days 3 and 4 grace days, and at 7 whole
				// days the result is 0. A start in the future gives a negative Days and more than
				// 7.
				if (diff.Days <= 7)
				{
					graceDays = 7 - diff.Days;
				}
				return graceDays;
			}
		}

		/// <summary>
		/// Clears the in-memory cache of activation data. This method only clears memory caches,
		/// it does not clear the on-disk activation info if any. Use ClearActivation() instead
		/// to clear the on-disk activation.
		/// </summary>
		public static void Clear()
		{
			licensedDateCached = DateTimeOffset.MinValue;
			isActivatedCached = null;
		}

		/// <summary>
		/// Returns true if the application is currently activated.
		/// </summary>
		public static bool IsActivated
		{
			get
			{
				// Computed once, so later changes to the file or the key are not seen until Clear
				// resets the cache.
				if (!isActivatedCached.HasValue)
				{
					string[] allLines = null;
					try { allLines = File.ReadAllLines(activationFilePath); }
					catch (IOException) {}

					// A missing file or folder (both IOException), the one-line grace file or any
					// other line count means not activated.
					if (allLines != null && allLines.Length == 2)
					{
						string date = allLines[0];
						string signature = allLines[1];
						string salt = Environment.MachineName;
						string key = LicenseUtility.LicenseKey;

						string text = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", date, salt, key);

						bool match = verifyKey(text, signature);
						isActivatedCached = match;
					}
					else
					{
						isActivatedCached = false;
					}
				}
				return isActivatedCached.Value;
			}
		}

		/// <summary>
		/// Checks an RSA signature with SHA-1 over the UTF-8 bytes of key, using the public key
		/// from the resources. A signature that is not valid base64 returns false instead of
		/// throwing.
		/// </summary>
		static bool verifyKey(string key, string signature)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (signature == null)
			{
				throw new ArgumentNullException("signature");
			}
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(Properties.Resources.ActivationPublicKey);
				byte[] sigBytes = null;
				try { sigBytes = Convert.FromBase64String(signature); }
				catch (FormatException) { return false; }
				byte[] keyBytes = Encoding.UTF8.GetBytes(key);
				using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
				{
					return rsa.VerifyData(keyBytes, sha1, sigBytes);
				}
			}
		}

		/// <summary>
		/// Rebuilt on every call: activation.txt inside the folder named by the LPath resource,
		/// under the user's local application data folder. The folder is created when missing.
		/// </summary>
		internal static string activationFilePath
		{
			get
			{
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Properties.Resources.LPath);
				Directory.CreateDirectory(path);
				path = Path.Combine(path, "activation.txt");

				return path;
			}
		}

	}
}
