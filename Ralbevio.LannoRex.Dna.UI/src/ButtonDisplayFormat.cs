/*
 * What a command button shows: its image, its text or both. Auto lets
 * ButtonContentTemplateSelector pick from what the command offers, by OR-ing Image and Text.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The content a button shows for its command.
	/// </summary>
	[Flags]
	public enum ButtonDisplayFormat
	{
		/// <summary>Chosen from the command's image and text.</summary>
		Auto = 0,
		/// <summary>The image only.</summary>
		Image = 1,
		/// <summary>The text only.</summary>
		Text = 2,
		/// <summary>The image and the text.</summary>
		ImageAndText = Image | Text
	}
}
