/*
 * Implements INotifyPropertyChanged once for view-model classes to inherit. Subclasses call
 * OnPropertyChanged with a property name, which wraps it in event args and raises PropertyChanged.
 * Overriding the args overload intercepts every notification.
 */
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.UI
{
	public abstract class NotifyPropertyChanged
        : INotifyPropertyChanged
	{
        protected NotifyPropertyChanged()
		{
		}

        /// <summary>
        /// Occurs after a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event after the value of a property changed.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Both overloads end in the virtual one, so an override there sees every notification.
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event after the value of a property changed.
        /// </summary>
        /// <param name="e">Property changed event arguments.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate to a local first means a subscriber removed between the check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
	}
}
