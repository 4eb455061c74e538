/*
 * An immutable record of one tag-cloud word: the diagram tag cloud it belongs to, its text and a
 * size value, all set once in the constructor.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	using System.Diagnostics;
	using Ralbevio.LannoRex.Dna.Diagram;
	
	/// <summary>
	/// Represents the information about an item in the tag cloud.
	/// </summary>
	[DebuggerDisplay("{Size}: {Text}")]
	internal class TagCloudItemInfo
	{
		private DiagramTagCloud mItem;
		private string mText;
		private double mSize;
		
		/// <summary>
		/// The values are stored as given; nothing checks for null text or a negative size.
		/// </summary>
		public TagCloudItemInfo(DiagramTagCloud item, string text, double size)
		{
			mItem = item;
			mText = text;
			mSize = size;
		}

		/// <summary>
		/// Gets the diagram tag cloud item.
		/// </summary>
		public DiagramTagCloud Item
		{
			get { return mItem; }
		}
		
		/// <summary>
		/// Gets the text.
		/// </summary>
		public string Text
		{
			get { return mText; }
		}

		/// <summary>
		/// Gets the size.
		/// </summary>
		public double Size
		{
			get { return mSize; }
		}
	}
}
