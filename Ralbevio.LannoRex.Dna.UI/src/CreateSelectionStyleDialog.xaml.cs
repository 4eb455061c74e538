/*
 * Dialog that asks for the name of a new style; the style being edited is held in the
 * CurrentEditableStyle dependency property. Both buttons close it with a true DialogResult, so the
 * only way a caller can tell them apart is ModifyStyle, which is true after the Modify button. The
 * name box selects all of its text only the first time it gets keyboard focus, so later focus
 * changes leave the user's caret where it is.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using Keyoti.RapidSpell;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for CreateSelectionStyleDialog.xaml
	/// </summary>

	[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification="The references to all the controls are often accessed by name instead of through their member names.")]
    internal partial class CreateSelectionStyleDialog : Window
	{
#region Fields

		/// <summary>
		/// Set only by the Modify button; callers read it after ShowDialog returns true.
		/// </summary>
		private bool mModifyStyle = false;
		/// <summary>
		/// Latches after the first select-all, so the text is selected once per dialog instance.
		/// </summary>
		private bool mSelectedText = false;

#endregion
		
		#region Constructor

        /// <summary>
        /// A null context throws ArgumentNullException before any window setup runs.
        /// </summary>
        public CreateSelectionStyleDialog(ApplicationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            WindowUtility.HideIcon(this);

            ContentPane.SetContext(this, context);

            this.InitializeComponent();
        }

		#endregion

		#region Public Interface

        public EditableStyle CurrentEditableStyle
        {
            get
            {
                return (EditableStyle)GetValue(CurrentEditableStyleProperty);
            }
            set
            {
                SetValue(CurrentEditableStyleProperty, value);
            }
        }

		public bool ModifyStyle
		{
			get { return mModifyStyle; }
		}

		#endregion

		#region Event Handlers

		private void txtStyleName_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (!mSelectedText)
			{
				txtStyleName.SelectAll();
				mSelectedText = true;
			}
		}
		
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void btnModify_Click(object sender, RoutedEventArgs e)
		{
			mModifyStyle = true;
			this.DialogResult = true;
		}
				
		#endregion

		public static readonly DependencyProperty CurrentEditableStyleProperty =
            DependencyProperty.Register("CurrentEditableStyle", typeof(EditableStyle), typeof(CreateSelectionStyleDialog), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
    }
}
