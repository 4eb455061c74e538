/*
 * Stand-in for the licensing library's EncryptedLicenseProvider, which validates licence keys
 * against the product's licence parameters and loads or installs the licence file. This stand-in
 * accepts no key: validating, loading and installing never give a licence (they return null), so
 * the program always runs on its evaluation period. It returns the abstract
 * System.ComponentModel.License because the caller's own EncryptedLicense type lives in the
 * assembly that references this one.
 */
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Validates, loads and installs encrypted licences. Refuses every key.
	/// </summary>
	public class EncryptedLicenseProvider
	{
		/// <summary>
		/// Sets the licence parameters (public key and signatures, as XML) used by later calls.
		/// Nothing is checked against them, since no key is accepted.
		/// </summary>
		public static void SetParameters(string licenseParameters)
		{
		}

		/// <summary>
		/// Loads the licence installed in licenseFile. No licence is ever found: returns null.
		/// </summary>
		public License GetLicense(string licenseParameters, string licenseFile)
		{
			return null;
		}

		/// <summary>
		/// Checks a licence key. No key is valid: returns null.
		/// </summary>
		public License ValidateLicenseKey(string licenseKey)
		{
			return null;
		}

		/// <summary>
		/// Installs a licence key into licenseFile if it is valid. No key is valid: nothing is
		/// written and null is returned.
		/// </summary>
		public License InstallLicense(string licenseFile, string licenseKey)
		{
			return null;
		}
	}
}
