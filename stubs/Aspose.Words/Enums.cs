/*
 * Stand-in for the Aspose.Words enumerations the program uses: the formats a document is loaded
 * from and saved to, and the border line styles.
 */
namespace Aspose.Words
{
	/// <summary>Format of a document being loaded.</summary>
	public enum LoadFormat
	{
		Docx
	}

	/// <summary>Format of a document being saved.</summary>
	public enum SaveFormat
	{
		Doc,
		Docx,
		WordML,
		Rtf,
		Epub,
		Odt,
		Mhtml,
		Html,
		Text,
		Pdf,
		Xps
	}

	/// <summary>Line style of a border.</summary>
	public enum LineStyle
	{
		None,
		Single,
		Wave
	}
}
