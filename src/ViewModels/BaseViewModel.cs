namespace ElleLix.Historian.CloudConfigurator.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;

    /// <summary>
    /// Models INotifyPropertyChanged.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// raise when a property is updated.
        /// </summary>
        /// <param name="propertyName">
        /// name of the property.
        /// </param>
        public void OnPropertyChanged(string propertyName)
        {
            // The handler is read once through ?., so a subscriber leaving between the check and
            // the call cannot cause a null reference. With no subscribers nothing happens.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Calls to this method are compiled in only for DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                throw new ArgumentNullException(GetType().Name + " does not contain property: " + propertyName);
            }
        }
    }
}
