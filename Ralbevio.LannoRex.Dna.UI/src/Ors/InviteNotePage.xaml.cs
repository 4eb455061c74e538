/*
 * Hosts a rich-text editor in which the invitation note is written. On Finish it saves the note as
 * HTML into the shared review's InviteMsg. Once the page is loaded, its command bindings are
 * copied to the window. The page's can-execute and execute handlers forward routed commands to a
 * CommandTunneler that wraps the editor. Each time the page is shown, it sets the editor's context
 * from the shared "Ctx" entry and gives the editor focus.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.XtraRichEdit;
using Ralbevio.LannoRex.Dna.Ors;

namespace Ralbevio.LannoRex.Dna.UI.Ors
{
	/// <summary>
	/// Interaction logic for InviteNotePage.xaml
	/// </summary>
	internal partial class InviteNotePage : WizardPage
	{
		CommandTunneler mCommandTunneler;
		bool mShownOnce;

		public InviteNotePage()
		{
			InitializeComponent();
			Loaded += InviteNotePage_Loaded;

			// Sets up a simple view with a fixed size of 480 by 300, no ruler and no inline
			// pictures.
			this.mEditor.MakeSimpleContextMenu();
			mCommandTunneler = new CommandTunneler(mEditor, null);

			this.mEditor.Editor.ActiveViewType = RichEditViewType.Simple;
			this.mEditor.Width = 480;
			this.mEditor.Height = 300;
			this.mEditor.IsRulerVisible = false;
			this.mEditor.Editor.Options.DocumentCapabilities.InlinePictures = DocumentCapability.Disabled;

			CanMoveToPreviousPage = true;
			CanFinish = true;
		}

		private void InviteNotePage_Loaded(object sender, RoutedEventArgs e)
		{
			// Runs only on the first Loaded. If the page has no window at that point, the bindings
			// are never added.
			Loaded -= InviteNotePage_Loaded;
			if (!mShownOnce)
			{
				var win = Window.GetWindow(this);
				if (win != null)
				{
					foreach (CommandBinding binding in CommandBindings)
					{
						win.CommandBindings.Add(binding);
					}

					mShownOnce = true;
				}
			}
		}

		internal void FocusEditor()
		{
			Keyboard.Focus(mEditor);
			if (mEditor != null)
			{
				Action act = () => mEditor.Editor.Focus();
				// Deferred at Background priority, so the inner editor takes focus after pending
				// layout and rendering work.
				Dispatcher.BeginInvoke(act, System.Windows.Threading.DispatcherPriority.Background);
			}
		}

		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);

			mEditor.Context = (ApplicationContext)this.SharedData["Ctx"];
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			FocusEditor();
			// Makes command states re-query now that the editor has focus.
			CommandManager.InvalidateRequerySuggested();
		}

		private void command_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (mCommandTunneler != null)
			{
				mCommandTunneler.ProcessCanExecute(e);
			}
		}

		private void command_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (mCommandTunneler != null)
			{
				mCommandTunneler.ProcessExecute(e);
			}
		}

		protected override void OnFinishing(CancelEventArgs e)
		{
			// Expects an earlier page to have stored the review under "Review".
			OnlineReview review = (OnlineReview)this.SharedData["Review"];

			using (MemoryStream ms = new MemoryStream())
			{
				mEditor.Editor.SaveDocument(ms, DocumentFormat.Html);

				using (StreamReader sr = new StreamReader(ms))
				{
					// SaveDocument leaves the position at the end of the stream, so it is rewound
					// before reading.
					ms.Seek(0, SeekOrigin.Begin);
					review.InviteMsg = sr.ReadToEnd();
				}
			}

			base.OnFinishing(e);
		}
	}
}
