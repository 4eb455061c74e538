/*
 * Holds the settings for drawing ink annotations and notifies listeners when they change. Every
 * setter compares the new value with the stored one and raises PropertyChanged with the property's
 * name only when they differ, so assigning the same value again raises nothing. The defaults are
 * disabled, black strokes of 3.0 by 3.0, and EditablePage 0. Consumers subscribe to
 * PropertyChanged and re-read the named property.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations
{
    public class InkEditorSettings : INotifyPropertyChanged
    {
        private bool isEnabled;
        /// <summary>
        /// Nullable, so null is a valid setting distinct from any colour; the setter's comparison
        /// treats null and a colour as different.
        /// </summary>
        private Color? strokeColor = Colors.Black;
        private double strokeHeight = 3.0;
        private double strokeWidth = 3.0;
        private int editablePage;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached. The name passed must match the property's name
        /// for bindings to refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }
        public Color? StrokeColor
        {
            get { return strokeColor; }
            set
            {
                if (strokeColor != value)
                {
                    strokeColor = value;
                    OnPropertyChanged("StrokeColor");
                }
            }
        }
        public double StrokeWidth
        {
            get { return strokeWidth; }
            set
            {
                if (strokeWidth != value)
                {
                    strokeWidth = value;
                    OnPropertyChanged("StrokeWidth");
                }
            }
        }
        public double StrokeHeight
        {
            get { return strokeHeight; }
            set
            {
                if (strokeHeight != value)
                {
                    strokeHeight = value;
                    OnPropertyChanged("StrokeHeight");
                }
            }
        }
        public int EditablePage
        {
            get { return editablePage; }
            set
            {
                if (editablePage != value)
                {
                    editablePage = value;
                    OnPropertyChanged("EditablePage");
                }
            }
        }
    }
}
