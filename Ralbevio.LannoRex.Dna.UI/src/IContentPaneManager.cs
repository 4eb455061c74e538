/*
 * Shows, lists and closes the content panes of the main window. ShowPane reuses a matching open
 * pane or creates one from the creator and returns it; ActivePane is the pane that has the user's
 * attention and ActivePaneChanged is raised when it changes. MainWindow.ContentPaneManager is the
 * implementation the application context is given, and Context leads back to that context. ActivePane changes are also announced
 * through PropertyChanged, which the serial document views listen to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.UI {
	public interface IContentPaneManager : INotifyPropertyChanged {
		ContentPane ShowPane(ContentPaneCreator creator);

		void ClosePane(ContentPane pane);

		void CloseAllPanes();

		IEnumerable<ContentPane> GetAllPanes();

		ContentPane ActivePane { get; }

		ApplicationContext Context { get; }

		event EventHandler<ActivePaneChangedEventArgs> ActivePaneChanged;
	}
}
