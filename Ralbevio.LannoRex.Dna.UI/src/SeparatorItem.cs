/*
 * Data object for a separator entry with an optional label, which stays null when the
 * parameterless constructor is used.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	public class SeparatorItem
	{
		public SeparatorItem()
		{
		}

		public SeparatorItem(string label)
		{
			mLabel = label;
		}

		public string Label
		{
			get
			{
				return mLabel;
			}
			set
			{
				mLabel = value;
			}
		}

		private string mLabel;
	}
}
