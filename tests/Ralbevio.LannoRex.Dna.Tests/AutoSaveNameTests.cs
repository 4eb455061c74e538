/*
 * The program keeps the auto-save of an open project file next to it under a derived name.
 * ApplicationContext itself needs WPF, so only its name rule is called here (by reflection).
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class AutoSaveNameTests
	{
		[Fact]
		public void AFileNamedOnlyByItsExtensionGetsAnAutoSaveBesideIt()
		{
			MethodInfo name = Assembly.Load("Ralbevio.LannoRex.Dna.UI").GetType("Ralbevio.LannoRex.Dna.UI.ApplicationContext", true)
				.GetMethod("getAutoSaveFileName", BindingFlags.NonPublic | BindingFlags.Static);
			string file = Path.Combine(Path.GetTempPath(), ".dna");
			string autoSave = (string)name.Invoke(null, new object[] { file });

			Assert.Equal(Path.GetDirectoryName(file), Path.GetDirectoryName(autoSave));
			Assert.NotEqual(file, autoSave);
		}
	}
}
