namespace IXVEVO.ProtectTools.DeviceAccessManager
{
using DigitalPersona.Application.SDK.Site;

    /// <summary>
    /// The type that is used by the wizard to record the page to select from the main page and the
    /// optional parameters and navigation history modifications. This type is used by 
    /// DeviceAccessManagerMainApp class.
    /// </summary>
    public class SelectPageArgs : ISelectPageArgs
    {
        /// <summary>
        /// Gets or sets a BaseViewModel representing the page to navigate to
        /// </summary>
        public object Page { get; set; }
        
        /// <summary>
        /// Gets or sets a value representing optional string parameters  
        /// </summary>
        public string Parameters { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether to remove the entry from the navigation history
        /// </summary>
        public bool RemoveBackEntry { get; set; }
    }
}
