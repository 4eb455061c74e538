/*
 * Ties the ink drawing surface of the review pane (an InkCanvas over the document viewer) to the
 * pane's InkEditorSettings: the surface shows while IsEnabled is set, draws with StrokeColor and
 * the stroke size, and erases strokes while StrokeColor is null (the eraser). Set it in XAML with
 * InkEditor.Settings on the InkCanvas.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations
{
    /// <summary>
    /// Keeps an InkCanvas in step with whichever InkEditorSettings is attached to it. Attaching
    /// settings subscribes a handler that calls apply on every settings property change, and apply
    /// recomputes the canvas's visibility, editing mode and drawing attributes from scratch. The
    /// handler is kept in the canvas's Tag so that replacing or clearing the settings can
    /// unsubscribe exactly that delegate. Clearing the settings collapses the canvas.
    /// </summary>
    public static class InkEditor
    {
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.RegisterAttached(
            "Settings", typeof(InkEditorSettings), typeof(InkEditor), new PropertyMetadata(null, OnSettingsChanged));

        public static InkEditorSettings GetSettings(DependencyObject inkCanvas)
        {
            return (InkEditorSettings)inkCanvas.GetValue(SettingsProperty);
        }

        public static void SetSettings(DependencyObject inkCanvas, InkEditorSettings settings)
        {
            inkCanvas.SetValue(SettingsProperty, settings);
        }

        private static void OnSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InkCanvas canvas = d as InkCanvas;
            if (canvas == null)
            {
                return;
            }
            // The handler reads the settings back through GetSettings instead of capturing
            // newSettings, so it always applies whatever is currently attached.
            PropertyChangedEventHandler handler = delegate { apply(canvas, GetSettings(canvas)); };
            InkEditorSettings oldSettings = e.OldValue as InkEditorSettings;
            if (oldSettings != null)
            {
                // A freshly built delegate would not match here, because each one closes over its
                // own captured object; the instance stored in Tag is needed to remove the
                // subscription.
                oldSettings.PropertyChanged -= (PropertyChangedEventHandler)canvas.Tag;
            }
            InkEditorSettings newSettings = e.NewValue as InkEditorSettings;
            if (newSettings != null)
            {
                canvas.Tag = handler;
                newSettings.PropertyChanged += handler;
            }
            // Applying at once means the canvas reflects the new settings without waiting for a
            // property change; for null it is collapsed with editing off.
            apply(canvas, newSettings);
        }

        private static void apply(InkCanvas canvas, InkEditorSettings settings)
        {
            if (settings == null || !settings.IsEnabled)
            {
                canvas.Visibility = Visibility.Collapsed;
                canvas.EditingMode = InkCanvasEditingMode.None;
                return;
            }
            canvas.Visibility = Visibility.Visible;
            // A null StrokeColor selects the eraser, and the stroke size is then left as last set.
            if (settings.StrokeColor.HasValue)
            {
                canvas.DefaultDrawingAttributes.Color = settings.StrokeColor.Value;
                canvas.DefaultDrawingAttributes.Width = settings.StrokeWidth;
                canvas.DefaultDrawingAttributes.Height = settings.StrokeHeight;
                canvas.EditingMode = InkCanvasEditingMode.Ink;
            }
            else
            {
                // EraseByStroke removes each whole stroke the pointer touches, not parts of it.
                canvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
            }
        }
    }
}
