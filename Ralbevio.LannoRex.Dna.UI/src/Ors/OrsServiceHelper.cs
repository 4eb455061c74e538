/*
 * Builds an OrsService from the stored password, trial key and previous license key. The decrypted
 * password is cached in the static Password field after the first call, and later calls reuse it
 * without decrypting again.
 */
using System.Linq;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Security;

namespace Ralbevio.LannoRex.Dna.UI.Ors
{
	internal class OrsServiceHelper
	{
		internal static string Password;

		public static OrsService GetService()
		{
			if (string.IsNullOrEmpty(Password))
				Password = new SymmetricEncryption("ENCRYPTION_KEY_PLACEHOLDER").Decrypt(Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default["OrsPassword"].ToString());
			return new OrsService(Password, Updater.GetProxy())
			{
				TrialKey = Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.OrsTrialKey,
				// Used for swithcing from demo key to licensed key
				PreviousLicenseKey = Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.PreviousLicenseKey
			};
		}
	}

}
