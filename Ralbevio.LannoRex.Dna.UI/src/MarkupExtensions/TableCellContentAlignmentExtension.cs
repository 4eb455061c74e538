/*
 * XAML markup extension that builds a TableCellContentAlignment from horizontal and vertical parts
 * set separately, and returns it as the markup value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Markup;

namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions
{
    public class TableCellContentAlignmentExtension : MarkupExtension
    {
        #region Fields

        private TableCellContentAlignment mAlignment;

        #endregion

        #region Constructor

        public TableCellContentAlignmentExtension()
        {
        }

        #endregion

        #region Event Handlers

        public ParagraphAlignment HorizontalAlignment
        {
            get { return mAlignment.HorizontalAlignment; }
            // Each setter creates a new value that keeps the other part, so XAML may set the two
            // attributes in either order.
            set { mAlignment = new TableCellContentAlignment(value, mAlignment.VerticalAlignment); }
        }

        public DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment VerticalAlignment
        {
            get { return mAlignment.VerticalAlignment; }
            set { mAlignment = new TableCellContentAlignment(mAlignment.HorizontalAlignment, value); }
        }

        #endregion

        #region Override Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Ignores serviceProvider and returns the value built so far; a part that was never
            // set keeps the field's initial value.
            return mAlignment;
        }

        #endregion
    }
}
