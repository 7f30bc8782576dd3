using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Represents a base implementation for an object that uses change notification signaling mechanism for property value changing.
    /// </summary>    
    [DataContract]
    public abstract class BindableBase : INotifyPropertyChanged
    {
        #region Fields
        private string warningMessage;
        private bool isWarningMessagePresent;
        private bool isVisible;
        #endregion
        #region Public events        
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Public properties
        /// <summary>
        /// Gets or sets if the entry is visible.
        /// </summary>
        [IgnoreDataMember]
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                this.SetProperty(ref this.isVisible, value);
            }
        }

        /// <summary>
        /// Gets a flag that indicates whether the device is disabled by device rules defined at system level or machine level 
        /// </summary>
        [IgnoreDataMember]
        public bool IsWarningMessagePresent
        {
            get
            {
                return this.isWarningMessagePresent;
            }
            private set
            {
                this.SetProperty(ref this.isWarningMessagePresent, value);
            }
        }

        /// <summary>
        /// The reason that device is disabled
        /// </summary>
        [IgnoreDataMember]
        public string WarningMessage
        {
            get
            {
                return this.warningMessage;
            }
            set
            {
                this.SetProperty(ref this.warningMessage, value);
                // Derived flag: any non-empty message sets it, null or empty clears it. Its setter
                // is private, so assigning WarningMessage is the only way to change it.
                this.IsWarningMessagePresent = !string.IsNullOrEmpty(value);
            }
        }
        #endregion
        #region Protected methods

        /// <summary>
        /// Called when a property changes.
        /// </summary>        
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sets a value of a field and then notifies if a value was changed.
        /// </summary>
        /// <typeparam name="T">A type of a type.</typeparam>
        /// <param name="storage">A field to store a value.</param>
        /// <param name="value">A new value of a field.</param>        
        /// <param name="propertyName">A name of a changed property (is optional when using C# 5 or higher because it will be passed automatically).</param>
        /// <returns></returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName]string propertyName = null)
        {
            bool updated = false;
            // object.Equals handles null on either side and compares value types by value. An
            // equal value changes nothing, raises no event and makes the method return false.
            if (!object.Equals(storage, value))
            {
                // The field is stored before the event is raised so handlers that read the
                // property already see the new value.
                storage = value;
                OnPropertyChanged(propertyName);
                updated = true;
            }

            return updated;
        }
        #endregion
    }    
}
