using System.ComponentModel;

namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Base class for models that notify bound views when a property changes.
    /// </summary>
    public abstract class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Call this to raise a <see cref="PropertyChanged"/> event
        ///     when a single property has been changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call means raising the event with no subscribers does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Call this to raise a <see cref="PropertyChanged"/> event
        ///     when multiple properties have been changed
        /// </summary>
        /// <param name="properties">A collection of property names</param>
        protected void OnPropertyChanged(params string[] properties)
        {
            // Raises one event per name, in the order given. An empty array raises nothing.
            foreach (var property in properties)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
