/*
 * A GoXam group that carries a hover index for GroupVisibilityBinding to compare with the
 * diagram's. It releases the PartBinding it held when its content is replaced, and it reports
 * itself to the owning DiagramControl whenever it becomes selected.
 */
using System.Windows;
using System.Windows.Controls;
using Northwoods.GoXam;
using Northwoods.GoXam.Layout;
using static Northwoods.GoXam.PartManager;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    internal class MouseOverDetectionGroup : Group
    {
        public static DependencyProperty MouseOverIndexProperty;

        static MouseOverDetectionGroup()
        {
            MouseOverIndexProperty = DependencyProperty.Register("MouseOverIndex", typeof(int), typeof(MouseOverDetectionGroup), new FrameworkPropertyMetadata(0));
            // We override content property metadata in order to detect content changes so 
            // we do not cause a memory leak with our attached property
            ContentProperty.OverrideMetadata(typeof(MouseOverDetectionGroup), new FrameworkPropertyMetadata(OnContentChanged));
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only old content that is a PartBinding is cleared; other content passes through
            // untouched.
            var missingBinding = e.OldValue as PartBinding;
            if (missingBinding != null)
            {
                PartBindingHelper.ClearPartBinding(missingBinding);
            }
        }

        public int MouseOverIndex
        {
            get { return (int)GetValue(MouseOverIndexProperty); }
            set { SetValue(MouseOverIndexProperty, value); }
        }

        /// <summary>
        /// Only the change to selected is reported, and deselection just runs the base handling.
        /// The cast requires the hosting diagram to be a DiagramControl.
        /// </summary>
        protected override void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();
            if (IsSelected)
            {
                if(Diagram != null)
                    ((DiagramControl)Diagram).HandlePartSelected(this);
            }
        }
    }

}
