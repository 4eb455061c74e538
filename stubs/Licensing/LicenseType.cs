/*
 * Stand-in for the licensing library's LicenseType enumeration: the kinds of licence the program
 * tells apart. 002 sets None and Full; 003 reads the same two values under the names Unlicensed
 * and Commercial, and also tests for NfrTrial, which nothing here ever produces.
 */
namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// The kind of licence in force.
	/// </summary>
	public enum LicenseType
	{
		/// <summary>No valid licence is installed.</summary>
		None = 0,
		/// <summary>The same value as None, under the name 003 compares against.</summary>
		Unlicensed = None,
		/// <summary>A full (paid) licence is installed.</summary>
		Full = 1,
		/// <summary>The same value as Full, under the name 003 compares against.</summary>
		Commercial = Full,
		/// <summary>A not-for-resale trial licence.</summary>
		NfrTrial = 2
	}
}
