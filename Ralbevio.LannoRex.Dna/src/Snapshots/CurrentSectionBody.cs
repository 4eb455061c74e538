/*
 * Ignores any stored body: it finds the section by SectionId in the owner's project, loads that
 * section's body from storage if needed, and uses the section's own document data.
 */
using Ralbevio.LannoRex.Dna.Documents;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Snapshots
{
	/// <summary>
	/// Points to the current state of a section's body.
	/// </summary>
	internal class CurrentSectionBody : CapturedSectionBody
	{
		public CurrentSectionBody(Section section)
			: base(section)
		{
		}

		protected override void LoadContentCore(ProjectStorage storage, Snapshot owner, Capture capture)
		{
			Section section = owner.Project.Sections.GetById(SectionId);
			
			if (!section.IsBodyLoaded)
				section.LoadBody(storage);

			Content = ((IDocumentProvider)section).DocumentData;
		}
	}
}
