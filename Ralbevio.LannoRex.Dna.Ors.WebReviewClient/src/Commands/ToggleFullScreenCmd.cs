/*
 * Flips the Silverlight host between full-screen and embedded display by negating
 * Content.IsFullScreen. The command is always executable, so CanExecuteChanged is never raised.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System;
using System.Windows;
using System.Windows.Input;

    public class ToggleFullScreenCmd : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            Application.Current.Host.Content.IsFullScreen = !Application.Current.Host.Content.IsFullScreen;
        }

        #endregion
    }
}
