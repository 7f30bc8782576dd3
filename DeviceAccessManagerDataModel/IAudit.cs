/*
 * Audit sink for policy changes, given as free text, and for on/off switches.
 */
namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    public interface IAudit
    {
        void AuditPolicyChange(string auditDetail);
        void AuditSwitchOnOff(bool isEnabled);
    }
}
