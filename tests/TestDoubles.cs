/*
 * Provides the in-memory IFactory and its parts that the view-model tests hand to
 * UserPageViewModel. It also turns off parallel test runs for the whole assembly, because tests
 * change process-wide state such as Trace.Listeners and the MONO_EVENTLOG_TYPE variable.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    using System.Collections;
    using System.Collections.Generic;
    using IXVEVO.ProtectTools.DeviceAccessManager;
    using IXVEVO.SecureProducts.Interfaces;
    using Xunit;

    /// <summary>
    /// The engine's runtime: the real one needs the device-control engine's COM classes.
    /// </summary>
    public class FakeRuntime : IRuntime
    {
        /// <summary>
        /// Defaults are a running product that is switched off, with empty pass-through drive
        /// lists.
        /// </summary>
        public ProductStatus CurrentStatus { get; set; } = ProductStatus.Running;

        public bool IsEnabled { get; set; }

        public string MandatoryPassThroughDriveList { get; set; } = string.Empty;

        public string CurrentPassThroughDriveList { get; set; } = string.Empty;

        public IEnumerator DeviceEnumerator
        {
            // Each read returns a new enumerator over an empty array, so enumeration finds no
            // devices.
            get { return new object[0].GetEnumerator(); }
        }
    }

    /// <summary>
    /// Policy storage in memory: the real one writes the engine's registry keys through its COM classes.
    /// </summary>
    public class FakeStorage : IStorageAdapter
    {
        public DeviceAccessPolicy Policy { get; set; } = new DeviceAccessPolicy();

        public int Saves { get; private set; }

        public int Loads { get; private set; }

        public int StoredPolicyRevision
        {
            // Reads the revision of whatever policy is stored at the moment, so replacing Policy
            // with one of another revision is how tests signal a stored change.
            get { return this.Policy.Revision; }
        }

        public DeviceAccessPolicy Load()
        {
            this.Loads++;
            // Returns the stored instance itself, so edits by the caller change the stored policy
            // too.
            return this.Policy;
        }

        public void Save(DeviceAccessPolicy policy)
        {
            this.Saves++;
            // Counts the call and keeps the given reference as the stored policy.
            this.Policy = policy;
        }
    }

    public class RecordingAudit : IAudit
    {
        public List<string> Changes { get; } = new List<string>();

        public List<bool> Switches { get; } = new List<bool>();

        public void AuditPolicyChange(string auditDetail)
        {
            this.Changes.Add(auditDetail);
        }

        public void AuditSwitchOnOff(bool isEnabled)
        {
            this.Switches.Add(isEnabled);
        }
    }

    public class FakeFactory : IFactory
    {
        public FakeRuntime FakeRuntime { get; } = new FakeRuntime();

        public FakeStorage FakeStorage { get; } = new FakeStorage();

        public RecordingAudit RecordingAudit { get; } = new RecordingAudit();

        /// <summary>
        /// A plain UsageStatistics, so tests can read the view flags that the view model sets on
        /// it.
        /// </summary>
        public UsageStatistics RecordingUsage { get; } = new UsageStatistics();

        public IRuntime Runtime => this.FakeRuntime;

        public IStorageAdapter Storage => this.FakeStorage;

        public IAudit Audit => this.RecordingAudit;

        /// <summary>
        /// No log or XML signer is provided; both properties return null.
        /// </summary>
        public ILog Log => null;

        public IUsageStatistics Usage => this.RecordingUsage;

        public IXmlSigner XmlSigner => null;

        public void Dispose()
        {
        }
    }
}
