/*
 * The program's spell-check options are kept in the user's settings as XML together with
 * the autocorrect table. Copying them for the options pane and pushing them to the checkers goes
 * through SpellCheckHelper, which holds WPF types that Mono lacks, so only the stored form is
 * tested here, and ApplyCopy on a loaded (still suspended) instance, which skips the helper.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Ralbevio.LannoRex.Dna.UI;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class SpellCheckSettingsTests
	{
		const string Stored = "<SpellCheckSettings UseAutocorrect='true' IgnoreXml='true' LanguageType='2'>"
			+ "<AutocorrectTable><Entry Before='teh' After='the' /><Entry Before='recieve' After='receive' /></AutocorrectTable>"
			+ "</SpellCheckSettings>";

		static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SpellCheckSettings));

		static SpellCheckSettings Load(string xml)
		{
			return (SpellCheckSettings)Serializer.Deserialize(new StringReader(xml));
		}

		[Fact]
		public void OptionsAndAutocorrectTableAreSavedAndRestored()
		{
			var writer = new StringWriter();
			Serializer.Serialize(writer, Load(Stored));
			SpellCheckSettings settings = Load(writer.ToString());

			Assert.True(settings.UseAutocorrect);
			Assert.True(settings.IgnoreXml);
			Assert.False(settings.CheckCompoundWords);
			Assert.Equal(2, settings.LanguageType);
			Assert.Equal(new[] { "recieve=receive", "teh=the" }, settings.AutocorrectTable.Select(e => e.Before + "=" + e.After).OrderBy(s => s));
		}

		[Fact]
		public void EditedCopyIsAppliedToSettingsWithoutAutocorrectTable()
		{
			SpellCheckSettings settings = Load("<SpellCheckSettings />");
			typeof(SpellCheckSettings).GetMethod("ApplyCopy", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settings, new object[] { Load(Stored) });

			Assert.True(settings.UseAutocorrect);
			Assert.Equal(new[] { "recieve=receive", "teh=the" }, settings.AutocorrectTable.Select(e => e.Before + "=" + e.After).OrderBy(s => s));
		}
	}
}
