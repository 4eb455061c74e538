/*
 * Event data for a change of active pane: the constructor stores the previous and the new
 * ContentPane, which are then exposed read-only with no null check.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI {
    public class ActivePaneChangedEventArgs : EventArgs {

        ContentPane mOldPane;
        ContentPane mNewPane;

        public ActivePaneChangedEventArgs(ContentPane oldPane, ContentPane newPane) {
            mOldPane = oldPane;
            mNewPane = newPane;
        }

        public ContentPane OldPane {
            get { return mOldPane; }
        }

        public ContentPane NewPane {
            get { return mNewPane; }
        }
    }
}
