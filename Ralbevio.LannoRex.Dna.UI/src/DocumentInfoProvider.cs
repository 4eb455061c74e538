/*
 * Base for objects that supply a document pane's title and can ask for the pane to close.
 * Subclasses set Title and call OnCloseRequested.
 */
namespace Ralbevio.LannoRex.Dna.UI {
  using System;
  using System.Windows;

  abstract class DocumentInfoProvider : NotifyPropertyChanged {
    private string mTitle;

    protected DocumentInfoProvider() {
    }

    public string Title {
      get { return mTitle; }
      set {
        // Only a real change raises PropertyChanged, so setting the same title again is silent.
        if(value != mTitle) {
          mTitle = value;
          OnPropertyChanged("Title");
        }
      }
    }

    protected virtual void OnCloseRequested(EventArgs e) {
      // The delegate is copied first, so a handler removed between the check and the call cannot
      // cause a call on null.
      var handler = CloseRequested;
      if(handler != null) {
        handler(this, e);
      }
    }

    public event EventHandler CloseRequested;
  }
}
