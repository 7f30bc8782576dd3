/*
 * Runtime view of the product: its status, an enable switch, the mandatory and current
 * pass-through drive lists as strings, and a device enumerator.
 */
using System.Collections;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    public enum ProductStatus
    {
        NotEnabled,
        Running,
        Stopped,
        Unknown
    }

    public interface IRuntime
    {
        ProductStatus CurrentStatus { get; }
        bool IsEnabled { get; set; }
        string MandatoryPassThroughDriveList { get; }
        string CurrentPassThroughDriveList { get; }
        IEnumerator DeviceEnumerator { get; }
    }
}
