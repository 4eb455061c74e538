/*
 * The contextual ribbon tab groups a pane can ask for: table tools while the caret is in a table,
 * document tools in a generated document, online review tools in a review. A pane's value is the
 * union of its own contexts and its child panes', so the values are flags.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI {
	[Flags]
	public enum SpecialContexts {
		None = 0,
		Table = 1,
		Document = 2,
		OnlineReview = 4
	}
}
