/*
 * Builds fixed sample data for design-time use: one user entity and a policy with two JITA device
 * classes, each given an AllowJita entry with a duration of 5, and three non-JITA classes, each
 * given a Deny entry. All five are then copied into DeviceClasses.
 */
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
  [ExcludeFromCodeCoverage]
  public class SimpleConfigUserDesignTimeDataContext : BaseDesignTimeDataContext
  {
    #region Construction

    public SimpleConfigUserDesignTimeDataContext()
    {
      // A single sample administrator entity.
      var user = new User { Sid = WellKnownSids.Administrators, DisplayName = "Wibble" };
      Entities.Add(user);

      // Which list a class joins decides its access entry below: JITA classes are allowed,
      // non-JITA classes are denied.
      CurrentPolicy.JitaDeviceClasses.Add(new JitaDeviceClass { UniqueId = DeviceClassGuids.CdDvd });
      CurrentPolicy.JitaDeviceClasses.Add(new JitaDeviceClass { UniqueId = DeviceClassGuids.RemovableMedia });
      CurrentPolicy.NonJitaDeviceClasses.Add(new DeviceClass { UniqueId = DeviceClassGuids.Bluetooth });
      CurrentPolicy.NonJitaDeviceClasses.Add(new DeviceClass { UniqueId = DeviceClassGuids.Firewire });
      CurrentPolicy.NonJitaDeviceClasses.Add(new DeviceClass { UniqueId = DeviceClassGuids.Ports });

      CurrentPolicy.JitaDeviceClasses.ForEach(dc =>
      {
        dc.AccessControlList.Add(new JitaAccessEntry { AccessLevel = DeviceAccessLevel.AllowJita, JitaDuration = 5 });
        dc.SetIcon();
      });

      CurrentPolicy.NonJitaDeviceClasses.ForEach(dc =>
      {
        dc.AccessControlList.Add(new AccessEntry { AccessLevel = DeviceAccessLevel.Deny });
        dc.SetIcon();
      });

      // JITA classes are appended first, so DeviceClasses ends in order CdDvd, RemovableMedia,
      // Bluetooth, Firewire, Ports.
      CurrentPolicy.JitaDeviceClasses.ForEach(dc => DeviceClasses.Add(dc));
      CurrentPolicy.NonJitaDeviceClasses.ForEach(dc => DeviceClasses.Add(dc));
    }

    #endregion Construction
  }
}
