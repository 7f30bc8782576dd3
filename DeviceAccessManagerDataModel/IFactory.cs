/*
 * Disposable factory that hands out the runtime, storage, audit, log, usage and XML-signing
 * services through one object.
 */
using System;
using IXVEVO.SecureProducts.Interfaces;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    public interface IFactory : IDisposable
    {
        IRuntime Runtime { get; }
        IStorageAdapter Storage { get; }
        IAudit Audit { get; }
        ILog Log { get; }
        IUsageStatistics Usage { get; }
        IXmlSigner XmlSigner { get; }
    }
}
