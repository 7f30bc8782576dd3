using System.Windows.Input;
using DigitalPersona.Application.SDK.Plugin;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// A notification the plug-in's nodes show in the host.
    /// </summary>
    public class DeviceAccessManagerNotificationMessage : INotificationMessage
    {
        /// <summary>
        /// Initializes a new instance of the DeviceAccessManagerNotificationMessage class.
        /// </summary>
        /// <param name="explanation">The text of the message.</param>
        /// <param name="level">The level of the message.</param>
        /// <param name="action">The command offered with the message, or null for none.</param>
        /// <param name="isEnabled">Whether the message is shown.</param>
        public DeviceAccessManagerNotificationMessage(string explanation, SecurityLevel level, ICommand action, bool isEnabled)
        {
            this.Explanation = explanation;
            this.Level = level;
            this.Action = action;
            this.IsEnabled = isEnabled;
        }

        public string Explanation { get; private set; }

        public SecurityLevel Level { get; private set; }

        public ICommand Action { get; private set; }

        public bool IsEnabled { get; private set; }
    }
}
