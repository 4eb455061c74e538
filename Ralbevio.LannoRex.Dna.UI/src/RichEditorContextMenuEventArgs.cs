/*
 * Carries a single point with an event; the value is fixed at construction and exposed read-only
 * through Point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.RichEdit;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class RichEditorContextMenuEventArgs : EventArgs
    {
        System.Windows.Point mPoint;

        public RichEditorContextMenuEventArgs(System.Windows.Point point)
        {
            this.mPoint = point;
        }

        public System.Windows.Point Point
        {
            // Returns the value passed to the constructor.
            get { return this.mPoint; }
        }
    }
}
