/*
 * Hosts a table width editor and a left-indent measure box in a stack, and exposes the edited
 * TableStyleInfo as a bindable TableStyle dependency property. The constructor registers
 * widthEditor with FocusHelper as the initial element, and Dispose passes disposal on to
 * widthEditor.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    using System;

    using System.Windows;
    using System.Windows.Controls;

    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Interaction logic for TablePropertiesEditor.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    partial class TablePropertiesEditor : UserControl, IDisposable
    {
        #region Dependency properties

        /// <summary>
        /// Registered with a null default, so TableStyle is null until it is set or bound.
        /// </summary>
        public static DependencyProperty TableStyleProperty =
            DependencyProperty.Register("TableStyle", typeof(TableStyleInfo), typeof(TablePropertiesEditor), new FrameworkPropertyMetadata(null));

        #endregion

        #region Constructors
        public TablePropertiesEditor()
        {
            InitializeComponent();
            FocusHelper.SetInitialElement(this, widthEditor);
        }
        #endregion // Constructors

        #region Properties

        /// <summary>
        /// CLR wrapper over TableStyleProperty; values set through bindings go straight to the
        /// dependency property without passing through this wrapper.
        /// </summary>
        public TableStyleInfo TableStyle
        {
            get
            {
                return (TableStyleInfo)GetValue(TableStyleProperty);
            }
            set
            {
                SetValue(TableStyleProperty, value);
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            widthEditor.Dispose();
        }

        #endregion
    }
}
