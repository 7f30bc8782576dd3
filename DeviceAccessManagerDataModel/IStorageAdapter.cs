/*
 * Loads and saves the device access policy and reports the stored revision.
 */
namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    public interface IStorageAdapter
    {
        int StoredPolicyRevision { get; }

        DeviceAccessPolicy Load();
        void Save(DeviceAccessPolicy policy);
    }
}
