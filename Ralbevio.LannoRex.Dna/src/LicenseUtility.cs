/*
 * Keeps the installed full license in static fields, loading it lazily from the license file
 * through EncryptedLicenseProvider. It combines that license with ProductActivator's activation
 * and grace checks and a 30-day evaluation count to decide whether the application may run.
 * TrySetLicenseKey validates and installs a new key. It then starts a fresh seven-day grace period
 * by writing an encrypted "now|now" line into the activation file, replacing any earlier
 * activation.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Provides a ultility class to help verify license status.
	/// </summary>
	public static class LicenseUtility
	{
		const string EvaluationId = "{2242DA40-E631-4a66-82AE-3F1269BCB84F}";
		/// <summary>
		/// License parameters passed to EncryptedLicenseProvider both when validating a new key and
		/// when loading the installed one.
		/// </summary>
		const string FullLicenseParameters =
			"<LicenseParameters>" +
			"<RSAKeyValue>" +
			"<Modulus>1MSZ4p4lcfBUWXaorKY0lESJg5I2ozh80/bbJKWka3bjsBUSWM1z/gc4L/t6WWQQTdMeB2qN0fVIcPLZpzfyGvKkpVYN/+t5hVZ3d/lnAVkWaSWWG2HHOtCwJUjNKxwbD2lwlM4dElcLmveKpZ70mvwKueBV2+mFQs/mSV6SmmE=</Modulus>" +
			"<Exponent>AQAB</Exponent>" +
			"</RSAKeyValue>" +
			"<DesignSignature>SkQS7+DRpFFaz0ihBbjwdoGBuJspnKHklTggO12ucqDQSIxEdJER+IcF3/9LlDJBjwfUBBY5obeKeLF79WPjwEGpRAFxUQc5jwwP+W//KC/e31+q5xZsS6H6OOXcDJp/mumNyYiqFniRbaCDY+VKoUmhMVQ0OcEim8fXViTDQ04=</DesignSignature>" +
			"<RuntimeSignature>c3hwK9Z5a+zYAlciq7ovX0krmD0XMlRCrb1IV7ucIFQk5/0VLuRY9wownpgVc8+uCIdpih/Ob3Q15i0IjzxOIf5ltMYWZ3AInSJrmQlrLNwUq6zZY2MNM5cf1u6xc0cD4oCxYS69v6LBExDlGpmcCkeB/eNvNCmvryTcjWgBd3Y=</RuntimeSignature>" +
			"<KeyStrength>7</KeyStrength>" +
			"</LicenseParameters>";
		const string LicenseFileName = "license.lic";
		const string ActivationFileName = "activate.txt";

		/// <summary>
		/// Null means not loaded yet or no license found, so ensureLicense tries the file again on
		/// each read while no license is present.
		/// </summary>
		static EncryptedLicense mLicense;
		static LicenseType mLicenseType;
		static EvaluationMonitor mEvaluationMonitor;

		/// <summary>
		/// Gets whether the application can operate given the current license settings
		/// (either full license or evaluation).
		/// </summary>
		public static bool CanOperate
		{
			get
			{
				// A full license whose activation and grace period have both run out makes
				// IsLicensed false, so such an install falls back to the evaluation count.
				if (IsLicensed)
				{
					return true;
				}
				return RemainingEvaluationDays > 0;
			}
		}

		/// <summary>
		/// Gets the number of remaining days of evaluation.
		/// </summary>
		public static int RemainingEvaluationDays
		{
			get
			{
				if (mEvaluationMonitor == null)
				{
					// Created once and kept for the life of the process.
					mEvaluationMonitor = new EvaluationMonitor(EvaluationId);
				}
				if (mEvaluationMonitor.Invalid)
				{
					return 0;
				}
				// Example: a first use 12 days ago gives 30 - 12 = 18. From 30 days on, Math.Max
				// holds the result at zero, and a first-use date in the future gives more than 30.
				return Math.Max(0, 30 - DateTime.UtcNow.Subtract(mEvaluationMonitor.FirstUseDate).Days);
			}
		}

		/// <summary>
		/// Gets the type of license currently active, or LicenseType.None if there
		/// is no license.
		/// </summary>
		public static LicenseType LicenseType
		{
			get
			{
				ensureLicense();
				if (mLicense != null)
				{
					return mLicenseType;
				}
				return LicenseType.None;
			}
		}

		/// <summary>
		/// Clears the current license status in memory. This resets the license
		/// status to allow it to be reset in memory. The application will still
		/// restart with the paid license in its current location, however. Use
		/// TrySetLicenseKey to reset the license on disk/across restarts. This
		/// method does not clear the 7-day grace period for activation grace.
		/// </summary>
		public static void ResetLicense()
		{
			// mLicenseType is left as is, but LicenseType reloads through ensureLicense whenever
			// mLicense is null.
			mLicense = null;
		}

		/// <summary>
		/// Gets the current license key if any.
		/// </summary>
		public static string LicenseKey
		{
			get
			{
				ensureLicense();
				if (mLicense != null)
				{
					// ProductActivator signs and verifies against this value, so changing the key
					// invalidates an existing activation.
					return mLicense.LicenseKey;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the purchase date of the activated license, or DateTimeOffset.MinValue
		/// if the product is not activated.
		/// </summary>
		public static DateTimeOffset LicensePurchaseDate
		{
			get
			{
				return ProductActivator.LicenseDate;
			}
		}

		/// <summary>
		/// Gets a string representing the orderer's order number.
		/// Returns an empty string if there is no license in place.
		/// </summary>
		public static string OrderNumber
		{
			get
			{
				string result = "";
				// Reads mLicense directly without loading it, so the result stays empty until
				// another member has loaded or installed a license.
				if (mLicense != null)
				{
					int serial = mLicense.SerialNo;
					if (serial < 100)
					{
						// Every serial number below 100 gives the fixed result "454".
						result = "454";
					}
					else
					{
						// Example: serial 12345 gives 12345 / 100 = 123, plus 1000, which is
						// "1123".
						int first = serial / 100;
						first += 1000;
						result = first.ToString(CultureInfo.InvariantCulture);
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Attempts to verify the provided license key, then installs it if valid.
		/// </summary>
		/// <param name="newLicenseKey">New license key to consider.</param>
		/// <returns>Returns the type of license set; LicenseType.None if the key is invalid.</returns>
		public static LicenseType TrySetLicenseKey(string newLicenseKey)
		{
			EncryptedLicenseProvider.SetParameters(FullLicenseParameters);
			EncryptedLicenseProvider verifier = new EncryptedLicenseProvider();
			// The key is validated before InstallLicense is called. If either step returns null,
			// control falls through and clears the in-memory license.
			EncryptedLicense newLicense = verifier.ValidateLicenseKey(newLicenseKey) as EncryptedLicense;
			if (newLicense != null)
			{
				EncryptedLicenseProvider installer = new EncryptedLicenseProvider();
				newLicense = installer.InstallLicense(LicenseFileName, newLicenseKey) as EncryptedLicense;
				if (newLicense != null)
				{
					mLicense = newLicense;
					mLicenseType = LicenseType.Full;
					// Drops cached activation results so they are recomputed against the new key.
					ProductActivator.Clear();

					SymmetricEncryption enc = new SymmetricEncryption("GRACE_PERIOD_KEY_PLACEHOLDER");
					// Both halves are now, serving as the grace start date and the last-check time
					// that GraceDays reads back. This replaces any earlier two-line activation, so
					// a newly set key has to be activated again within the grace period.
					string text = string.Format(CultureInfo.InvariantCulture, "{0}|{1}", DateTimeOffset.Now, DateTimeOffset.Now);
					if (File.Exists(ProductActivator.activationFilePath))
					{
						File.Delete(ProductActivator.activationFilePath);
					}
					using (StreamWriter sw = File.CreateText(ProductActivator.activationFilePath))
					{
						sw.WriteLine(enc.Encrypt(text));
					}

					return mLicenseType;
				}
			}

			// Only the in-memory license is cleared here. The files on disk are not touched.
			mLicense = null;
			mLicenseType = LicenseType.None;

			return LicenseType.None;
		}

		/// <summary>
		/// Gets whether there is a license in place that allows usage.
		/// </summary>
		public static bool IsLicensed
		{
			get
			{
				// The LicenseType getter loads the license file if it is not loaded yet.
				if (LicenseType == LicenseType.None)
				{
					return false;
				}
				return ProductActivator.AllowOperation;
			}
		}

		static void ensureLicense()
		{
			if (mLicense != null)
			{
				return;
			}

			EncryptedLicenseProvider validator = new EncryptedLicenseProvider();
			// Loaded with the same parameters that TrySetLicenseKey uses to validate keys.
			mLicense = validator.GetLicense(FullLicenseParameters, LicenseFileName) as EncryptedLicense;
			if (mLicense == null)
			{
				mLicenseType = LicenseType.None;
				return;
			}

			mLicenseType = LicenseType.Full;
		}
	}
}
