/*
 * Reads the list number of one paragraph from the RichEdit numbering counters calculator:
 * GetParagraphListIndex takes the counters computed for the paragraph and returns the one at the
 * paragraph's own list level.
 */
namespace Ralbevio.LannoRex.Dna.UI
{

    /// <summary>
    /// This class allows to calculate the list number for a particular paragraph.
    /// </summary>
    internal class ListNumberCalculator : DevExpress.XtraRichEdit.Utils.NumberingListCountersCalculator
    {
        public ListNumberCalculator(DevExpress.XtraRichEdit.Model.DocumentModel model, DevExpress.XtraRichEdit.Model.AbstractNumberingList list) : base(model, list)
        {
        }

        public int GetParagraphListIndex(DevExpress.XtraRichEdit.Model.Paragraph paragraph)
        {
            // Get the list level of the paragraph.
            var length = paragraph.GetOwnListLevelIndex();
            // Calculate counters.
            var counters = CalculateRangeCounters(paragraph);
            // The counters are indexed by the paragraph's own list level, so a paragraph at level
            // 0 reads counters[0].
            return counters[length];
        }

    }
}
