/*
 * Base of the ink commands: each works on the review pane and the pane's shared ink editor
 * settings, which are set through properties after construction. The command can run once both
 * are set; a change of the settings raises CanExecuteChanged so bound menu items re-check.
 * Execute runs OnExecute only when CanExecute allows it.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System;
using System.ComponentModel;
using System.Windows.Input;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views;

    public abstract class InkSessionCmd : ICommand
    {
        private InkEditorSettings mInkEditorSettings;

        public ReviewPane ReviewPane { get; set; }

        public InkEditorSettings InkEditorSettings
        {
            get { return mInkEditorSettings; }
            set
            {
                if (mInkEditorSettings != null)
                {
                    mInkEditorSettings.PropertyChanged -= InkEditorSettings_PropertyChanged;
                }
                mInkEditorSettings = value;
                if (mInkEditorSettings != null)
                {
                    mInkEditorSettings.PropertyChanged += InkEditorSettings_PropertyChanged;
                }
                OnCanExecuteChanged();
            }
        }

        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter)
        {
            return ReviewPane != null && InkEditorSettings != null;
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                OnExecute(parameter);
            }
        }

        protected abstract void OnExecute(object parameter);

        protected void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        private void InkEditorSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
