/*
 * Stand-in for FirstFloor.Documents.License, the viewer's licence key registration. It only
 * remembers where the key was said to be; no key is checked or made, so the viewer counts as
 * unlicensed.
 */
using System;

namespace FirstFloor.Documents
{
	/// <summary>Licence key registration of the document viewer.</summary>
	public static class License
	{
		/// <summary>Where the key was registered from, or null.</summary>
		public static Uri LicenseKeyUri { get; private set; }

		/// <summary>Always false: the stand-in validates no key.</summary>
		public static bool IsLicensed
		{
			get { return false; }
		}

		/// <summary>Registers the location of the licence key file.</summary>
		public static void SetLicenseKey(Uri licenseKeyUri)
		{
			LicenseKeyUri = licenseKeyUri;
		}
	}
}
