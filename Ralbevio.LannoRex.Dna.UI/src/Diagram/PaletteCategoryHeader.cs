/*
 * Category row for the palette list, holding a name and an expansion flag that starts expanded.
 * Setting the flag raises IsExpandedChanged only on a real change, and PaletteItemCollection uses
 * that event to show or hide the rows beneath the header.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    internal class PaletteCategoryHeader
    {
        public PaletteCategoryHeader(string categoryName)
        {
            CategoryName = categoryName;
            mIsExpanded = true;
        }
        public string CategoryName { get; private set; }

        private bool mIsExpanded;
        public bool IsExpanded
        {
            get { return mIsExpanded; }
            set
            {
                if( value != mIsExpanded )
                {
                    mIsExpanded = value;
                    OnIsExpandedChanged(EventArgs.Empty);
                }
            }
        }

        protected virtual void OnIsExpandedChanged(EventArgs e)
        {
            if (IsExpandedChanged != null)
                IsExpandedChanged(this, e);
        }
        public event EventHandler IsExpandedChanged;
    }
}
