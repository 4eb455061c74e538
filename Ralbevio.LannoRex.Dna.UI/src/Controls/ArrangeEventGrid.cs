/*
 * Lets other code react to final layout: once the Grid has positioned its children,
 * ArrangeCompleted is raised synchronously from inside ArrangeOverride.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
    /// <summary>
    /// A modified panel which will fire an event when the arrange phase of layout is complete.
    /// </summary>
    internal class ArrangeEventGrid : Grid
    {
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size retValue = base.ArrangeOverride(arrangeSize);

            // Fires on every arrange pass, not only the first, so handlers may run many times.
            OnArrangeCompleted(EventArgs.Empty);

            return retValue;
        }


        protected virtual void OnArrangeCompleted(EventArgs e)
        {
            EventHandler evt = ArrangeCompleted;
            if (evt != null)
            {
                evt(this, e);
            }
        }


		public event EventHandler ArrangeCompleted;
    }
}
