/*
 * Writes audit records for policy changes and for the audit switch being turned on or off. Each
 * record goes through the injected ILog as an informational entry, with a resource message plus
 * the current user's domain and user name as arguments.
 */
namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using IXVEVO.SecureProducts.Interfaces;
    using System;

    /// <summary>
    /// IAudit interface implementation for events being logged to Windows Event Log.
    /// </summary>
    public class EventLogAudit : IAudit
    {
        private ILog log;

        /// <summary>
        /// Rejecting a null log here lets both audit methods call it without checking.
        /// </summary>
        public EventLogAudit(ILog logToUse)
        {
            if (logToUse == null)
            {
                throw new ArgumentNullException("logToUse");
            }

            log = logToUse;
        }

        public void AuditPolicyChange(string auditDetail)
        {
            log.ReportInfo(
                Properties.Resources.AuditBaseMessage,
                Environment.UserDomainName,
                Environment.UserName,
                auditDetail);
        }
        
        public void AuditSwitchOnOff(bool isEnabled)
        {
            log.ReportInfo(
                isEnabled ? Properties.Resources.AuditSwitchOn : Properties.Resources.AuditSwitchOff,
                Environment.UserDomainName,
                Environment.UserName);
        }
    }
}
