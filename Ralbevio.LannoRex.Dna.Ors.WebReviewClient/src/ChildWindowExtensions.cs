/*
 * Gives a child window's first keyboard focus to one of its controls: the control is focused when
 * the window is first shown, so Enter or Escape act on the intended button.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public static class ChildWindowExtensions
    {
        public static void SetInitialFocus(this ChildWindow window, Control control)
        {
            if (window == null) throw new ArgumentNullException("window");
            if (control == null) throw new ArgumentNullException("control");

            EventHandler activated = null;
            activated = delegate
            {
                window.Activated -= activated;
                control.Focus();
            };
            window.Activated += activated;
        }
    }
}
