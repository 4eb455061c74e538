/*
 * Base UserControl for one page of a WizardDialog. Dependency properties hold the page's header
 * texts and flags that say which wizard buttons apply. CanMoveToNextPage and CanFinish default to
 * false and the other flags to true. The protected helpers and SharedData forward to the owning
 * dialog. They only work after the dialog has called SetOwnerDialog; before that, checkOwner
 * throws. The dialog calls the internal Raise methods to fire the page's events and read back the
 * answers: the next page, the previous page, or whether finishing may go ahead.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Represents a page in a WizardDialog.
	/// </summary>
	internal class WizardPage : UserControl
	{
		// Properties

		#region MainText

		/// <summary>
		/// Represents the <see cref="MainText"/> property.
		/// </summary>
		public static readonly DependencyProperty MainTextProperty =
			DependencyProperty.Register( "MainText", typeof( string ), typeof( WizardPage ) );

		#endregion

		#region Description

		/// <summary>
		/// Represents the <see cref="Description"/> property.
		/// </summary>
		public static readonly DependencyProperty DescriptionProperty =
			DependencyProperty.Register( "Description", typeof( string ), typeof( WizardPage ) );

		#endregion

		#region CanMoveToNextPage

		/// <summary>
		/// Represents the <see cref="CanMoveToNextPage"/> property.
		/// </summary>
		public static readonly DependencyProperty CanMoveToNextPageProperty =
			DependencyProperty.Register( "CanMoveToNextPage", typeof( bool ), typeof( WizardPage ), new FrameworkPropertyMetadata( false ) );

		#endregion

		#region CanMoveToPreviousPage

		/// <summary>
		/// Represents the <see cref="CanMoveToPreviousPage"/> property.
		/// </summary>
		public static readonly DependencyProperty CanMoveToPreviousPageProperty =
			DependencyProperty.Register( "CanMoveToPreviousPage", typeof( bool ), typeof( WizardPage ), new FrameworkPropertyMetadata( true ) );

		#endregion

		#region CanFinish

		/// <summary>
		/// Represents the <see cref="CanFinish"/> property.
		/// </summary>
		public static readonly DependencyProperty CanFinishProperty =
			DependencyProperty.Register( "CanFinish", typeof( bool ), typeof( WizardPage ), new FrameworkPropertyMetadata( false ) );

		#endregion

		#region CanCancel

		/// <summary>
		/// Represents the <see cref="CanCancel"/> property.
		/// </summary>
		public static readonly DependencyProperty CanCancelProperty =
			DependencyProperty.Register( "CanCancel", typeof( bool ), typeof( WizardPage ), new FrameworkPropertyMetadata( true ) );

		#endregion

		#region ShowHeader

		/// <summary>
		/// Represents the <see cref="ShowHeader"/> property.
		/// </summary>
		public static readonly DependencyProperty ShowHeaderProperty =
			DependencyProperty.Register( "ShowHeader", typeof( bool ), typeof( WizardPage ), new FrameworkPropertyMetadata( true ) );

		#endregion

		#region EnableDefaultButton

		/// <summary>
		/// Represents the <see cref="EnableDefaultButton"/> property.
		/// </summary>
		public static readonly DependencyProperty EnableDefaultButtonProperty =
			DependencyProperty.Register( "EnableDefaultButton", typeof( bool ), typeof( WizardPage ), new FrameworkPropertyMetadata( true ) );

		#endregion


		// Fields

		private WizardDialog mOwnerDialog;


		// Constructors

		public WizardPage()
		{
		}


		// Public properties

		#region MainText

		/// <summary>
		/// Gets or sets the main text.
		/// </summary>
		/// <value>The main text.</value>
		public string MainText
		{
			// Bindings, styles and XAML set dependency properties through SetValue directly, so
			// logic added to these wrappers would not run for them.
			get
			{
				// Returns null until set, because MainText is registered without a default value.
				return (string)GetValue( MainTextProperty );
			}
			set
			{
				// A change here is a dependency property change, so bindings to MainText update.
				SetValue( MainTextProperty, value );
			}
		}

		#endregion

		#region Description

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get
			{
				// Returns null until set, like MainText.
				return (string)GetValue( DescriptionProperty );
			}
			set
			{
				// Stored in the DescriptionProperty registered above.
				SetValue( DescriptionProperty, value );
			}
		}

		#endregion

		#region CanMoveToNextPage

		/// <summary>
		/// Gets or sets whether the next button should be enabled.
		/// </summary>
		/// <value><c>true</c> if the next button should be enabled; otherwise <c>false</c>.</value>
		public bool CanMoveToNextPage
		{
			get
			{
				// Defaults to false, so a page must set this to true before its Next button
				// applies.
				return (bool)GetValue( CanMoveToNextPageProperty );
			}
			set
			{
				// Setting this from page code while the page is shown lets the page react to its
				// own input.
				SetValue( CanMoveToNextPageProperty, value );
			}
		}

		#endregion

		#region CanMoveToPreviousPage

		/// <summary>
		/// Gets or sets whether the back button should be enabled.
		/// </summary>
		/// <value><c>true</c> if the back button should be enabled; otherwise <c>false</c>.</value>
		public bool CanMoveToPreviousPage
		{
			get
			{
				// Defaults to true, unlike CanMoveToNextPage.
				return (bool)GetValue( CanMoveToPreviousPageProperty );
			}
			set
			{
				// Stored in the CanMoveToPreviousPageProperty registered above.
				SetValue( CanMoveToPreviousPageProperty, value );
			}
		}

		#endregion

		#region CanFinish

		/// <summary>
		/// Gets or sets whether the finish button should be enabled.
		/// </summary>
		/// <value><c>true</c> if the finish button should be enabled; otherwise <c>false</c>.</value>
		public bool CanFinish
		{
			get
			{
				// Defaults to false, so only pages that set this offer Finish.
				return (bool)GetValue( CanFinishProperty );
			}
			set
			{
				// Stored in the CanFinishProperty registered above.
				SetValue( CanFinishProperty, value );
			}
		}

		#endregion

		#region CanCancel

		/// <summary>
		/// Gets or sets whether the cancel button should be enabled.
		/// </summary>
		/// <value><c>true</c> if the cancel button should be enabled; otherwise <c>false</c>.</value>
		public bool CanCancel
		{
			get
			{
				// Defaults to true. HideWizard, ShowWizard and CloseWizard override it only for
				// the length of their call.
				return (bool)GetValue( CanCancelProperty );
			}
			set
			{
				// Stored in the CanCancelProperty registered above.
				SetValue( CanCancelProperty, value );
			}
		}

		#endregion

		#region ShowHeader

		/// <summary>
		/// Gets or sets whether the header of the wizard should be shown.
		/// </summary>
		/// <value><c>true</c> if the header should be shown; otherwise, <c>false</c>.</value>
		public bool ShowHeader
		{
			get
			{
				// Defaults to true.
				return (bool)GetValue( ShowHeaderProperty );
			}
			set
			{
				SetValue( ShowHeaderProperty, value );
			}
		}

		#endregion

		#region EnableDefaultButton

		/// <summary>
		/// Gets or sets whether the default button of the wizard should be enabled.
		/// </summary>
		/// <value><c>true</c> if the default button should be enabled; otherwise, <c>false</c>.</value>
		public bool EnableDefaultButton
		{
			get
			{
				// Defaults to true.
				return (bool)GetValue( EnableDefaultButtonProperty );
			}
			set
			{
				SetValue( EnableDefaultButtonProperty, value );
			}
		}

		#endregion


		// Protected properties

		#region SharedData

		/// <summary>
		/// Gets a dictionary where pages can store data.
		/// </summary>
		protected Dictionary<string, object> SharedData
		{
			get
			{
				// Throws InvalidOperationException when the page has no owner yet.
				checkOwner();

				// Returns the owner's DataCache itself, not a copy, so every page of the same
				// dialog reads and writes one shared dictionary.
				return mOwnerDialog.DataCache;
			}
		}

		#endregion


		// Protected methods

		#region HideWizard

		/// <summary>
		/// Hides the wizard.
		/// </summary>
		protected void HideWizard()
		{
			checkOwner();

			// The page's own CanCancel value is saved so it can be put back afterwards.
			bool oldCanCancel = CanCancel;
			try
			{
				// CanCancel reads true while the dialog hides.
				CanCancel = true;
				mOwnerDialog.Hide();
			}
			finally
			{
				// Restored in finally, so the page keeps its setting even if Hide throws.
				CanCancel = oldCanCancel;
			}
		}

		#endregion

		#region ShowWizard

		/// <summary>
		/// Shows the wizard.
		/// </summary>
		protected void ShowWizard()
		{
			checkOwner();

			// The same save, force and restore pattern as HideWizard.
			bool oldCanCancel = CanCancel;
			try
			{
				CanCancel = true;
				// CanCancel reads true while the dialog is shown.
				mOwnerDialog.Show();
			}
			finally
			{
				CanCancel = oldCanCancel;
			}
		}

		#endregion

		#region CloseWizard

		/// <summary>
		/// Closes the wizard.
		/// </summary>
		protected void CloseWizard()
		{
			checkOwner();

			// The same save, force and restore pattern as HideWizard.
			bool oldCanCancel = CanCancel;
			try
			{
				CanCancel = true;
				// The dialog is hidden first and then closed, both while CanCancel reads true.
				mOwnerDialog.Hide();
				mOwnerDialog.Close();
			}
			finally
			{
				CanCancel = oldCanCancel;
			}
		}

		#endregion

		#region GetPage

		/// <summary>
		/// Gets a page. If the page is not already loaded, it is first loaded.
		/// </summary>
		protected TPage GetPage<TPage>() where TPage : WizardPage, new()
		{
			checkOwner();

			// The new() constraint lets the owner create the page when it is not yet loaded.
			return mOwnerDialog.GetPage<TPage>();
		}

		#endregion

		#region MoveTo

		/// <summary>
		/// Moves to a page.
		/// </summary>
		protected void MoveTo( WizardPage page, bool saveCurrentAsPrevious )
		{
			checkOwner();

			// saveCurrentAsPrevious is passed on unchanged; what it records is up to the owner's
			// SetPage.
			mOwnerDialog.SetPage( page, saveCurrentAsPrevious );
		}

		#endregion

		#region MoveBack

		/// <summary>
		/// Moves back to the previous page.
		/// </summary>
		protected void MoveBack()
		{
			checkOwner();

			// Which page is shown is decided by the owner's PreviousPage.
			mOwnerDialog.PreviousPage();
		}

		#endregion

		#region Finish

		/// <summary>
		/// Finishes the dialog.
		/// </summary>
		protected void Finish()
		{
			checkOwner();

			// Finishing is left to the owner's FinishPage.
			mOwnerDialog.FinishPage();
		}

		#endregion


		// Internal methods

		#region RaiseShowing

		/// <summary>
		/// Raises the Showing event.
		/// </summary>
		internal void RaiseShowing()
		{
			// Goes through the virtual OnShowing, so an override in a derived page runs before or
			// instead of the handlers.
			OnShowing( EventArgs.Empty );
		}

		#endregion

		#region RaiseShown

		/// <summary>
		/// Raises the Shown event.
		/// </summary>
		internal void RaiseShown()
		{
			// Goes through the virtual OnShown, like RaiseShowing.
			OnShown( EventArgs.Empty );
		}

		#endregion

		#region RaiseMovingToNextPage

		/// <summary>
		/// Raises the page's MovingToNextPage event.
		/// </summary>
		/// <returns>The next page.</returns>
		internal WizardPage RaiseMovingToNextPage()
		{
			// The page starts as null, so the result is null unless a handler sets e.Page.
			GetPageEventArgs e = new GetPageEventArgs( null );

			OnMovingToNextPage( e );

			// If several handlers run, the last one to set Page decides the result.
			return e.Page;
		}

		#endregion

		#region RaiseMovingToPreviousPage

		/// <summary>
		/// Raises the page's MovingToPreviousPage event.
		/// </summary>
		/// <returns>The page to move to.</returns>
		internal WizardPage RaiseMovingToPreviousPage( WizardPage previousPage )
		{
			// The args start with the page the owner suggests, so with no handlers that page is
			// returned unchanged.
			GetPageEventArgs e = new GetPageEventArgs( previousPage );

			// The event is declared with EventArgs, so a handler must cast the args to
			// GetPageEventArgs to replace the page.
			OnMovingToPreviousPage( e );

			return e.Page;
		}

		#endregion

		#region RaiseFinishing

		/// <summary>
		/// Raises the page's Finishing event.
		/// </summary>
		/// <returns><c>true</c> if the page is ready to finish; otherwise, <c>false</c>.</returns>
		internal bool RaiseFinishing()
		{
			// Cancel starts false, so with no handlers finishing goes ahead.
			CancelEventArgs e = new CancelEventArgs( false );

			OnFinishing( e );

			// All handlers share one args object. Example: one handler sets Cancel to true and a
			// later one sets it back to false, and the result is true.
			return !e.Cancel;
		}

		#endregion

		#region RaiseCanceling

		/// <summary>
		/// Raises the page's Canceling event.
		/// </summary>
		internal void RaiseCanceling()
		{
			// Unlike Finishing, there is no result here, so handlers cannot stop the cancel.
			OnCanceling( EventArgs.Empty );
		}

		#endregion

		#region SetOwnerDialog

		/// <summary>
		/// Sets the dialog that owns the page.
		/// </summary>
		/// <param name="ownerDialog">The dialog that owns the page.</param>
		internal void SetOwnerDialog( WizardDialog ownerDialog )
		{
			// Passing null puts the page back in the state where every helper throws.
			mOwnerDialog = ownerDialog;
		}

		#endregion


		// Private methods

		#region checkOwner

		/// <summary>
		/// Checks whether the page has an owner and throws an exception if it does not.
		/// </summary>
		private void checkOwner()
		{
			// Gives a clear InvalidOperationException instead of a NullReferenceException when a
			// helper is called before SetOwnerDialog.
			if ( mOwnerDialog == null )
			{
				throw new InvalidOperationException( "The page has not been initialized." );
			}
		}

		#endregion


		// Events

		#region Showing

		/// <summary>
		/// Occurs when the page is about to be shown.
		/// </summary>
		public event EventHandler Showing;
		/// <summary>
		/// Raises the <see cref="Showing"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected virtual void OnShowing( EventArgs e )
		{
			// The delegate is copied to a local before the null check, so a handler removed on
			// another thread between check and call cannot cause a call on null.
			EventHandler ev = Showing;

			if ( ev != null )
			{
				// Handlers run in the order they subscribed, with this page as sender.
				ev( this, e );
			}
		}

		#endregion

		#region Shown

		/// <summary>
		/// Occurs when the page is showed.
		/// </summary>
		public event EventHandler Shown;
		/// <summary>
		/// Raises the <see cref="Shown"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected virtual void OnShown( EventArgs e )
		{
			// The same copy-then-check pattern as OnShowing.
			EventHandler ev = Shown;

			if ( ev != null )
			{
				// A derived page that overrides this without calling base stops subscribers from
				// being notified.
				ev( this, e );
			}
		}

		#endregion

		#region MovingToNextPage

		/// <summary>
		/// Occurs when the next page is about to be loaded.
		/// </summary>
		public event EventHandler<GetPageEventArgs> MovingToNextPage;
		/// <summary>
		/// Raises the <see cref="MovingToNextPage"/> event.
		/// </summary>
		/// <param name="e">A <see cref="GetPageEventArgs"/> object that contains the event data.</param>
		protected virtual void OnMovingToNextPage( GetPageEventArgs e )
		{
			// The same copy-then-check pattern as OnShowing.
			EventHandler<GetPageEventArgs> ev = MovingToNextPage;

			if ( ev != null )
			{
				// Handlers get the same args object RaiseMovingToNextPage later reads Page from.
				ev( this, e );
			}
		}

		#endregion

		#region MovingToPreviousPage

		/// <summary>
		/// Occurs when the previous page is about to be loaded.
		/// </summary>
		public event EventHandler MovingToPreviousPage;
		/// <summary>
		/// Raises the <see cref="MovingToPreviousPage"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected virtual void OnMovingToPreviousPage( EventArgs e )
		{
			// The same copy-then-check pattern as OnShowing.
			EventHandler ev = MovingToPreviousPage;

			if ( ev != null )
			{
				// e is the GetPageEventArgs built by RaiseMovingToPreviousPage.
				ev( this, e );
			}
		}

		#endregion

		#region Canceling

		/// <summary>
		/// Occurs when the wizard is about to be canceled.
		/// </summary>
		public event EventHandler Canceling;
		/// <summary>
		/// Raises the <see cref="Canceling"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected virtual void OnCanceling( EventArgs e )
		{
			// The same copy-then-check pattern as OnShowing.
			EventHandler ev = Canceling;

			if ( ev != null )
			{
				ev( this, e );
			}
		}

		#endregion

		#region Finishing

		/// <summary>
		/// Occurs when the wizard is about to be finished.
		/// </summary>
		public event CancelEventHandler Finishing;
		/// <summary>
		/// Raises the <see cref="Finishing"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CancelEventArgs"/> object that contains the event data.</param>
		protected virtual void OnFinishing( CancelEventArgs e )
		{
			// The same copy-then-check pattern as OnShowing.
			CancelEventHandler ev = Finishing;

			if ( ev != null )
			{
				// Any handler may set e.Cancel, and RaiseFinishing reads it once all handlers have
				// run.
				ev( this, e );
			}
		}

		#endregion
	}
}
