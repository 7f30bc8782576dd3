using IXVEVO.ProtectTools.DeviceAccessManager.Properties;
using IXVEVO.SecureProducts.Common;
using IXVEVO.SecureProducts.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// A factory class that instantiates and initializes various services and utilities
    /// </summary>
    public class Factory : IFactory, IDisposable
    {
        /// <summary>
        /// Constructor for the factory class.  It instantiates all the objects.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public Factory()
        {
            // If any constructor throws, the exception is traced and rethrown, so the caller sees
            // the cause instead of a partly built factory.
            try
            {
                Runtime = new DeviceAccessManagerRuntime();
                Storage = new RegistryStorageAdapter();
                // Log must be created before Usage and Audit, because both are given it.
                Log = new Log(Resources.EventLogSourceName);
                Usage = new UsageServiceClient(Log);
                Audit = new EventLogAudit(Log);
                XmlSigner = new XmlSigner();
            }
            catch (Exception ex)
            {
                Utilities.Trace(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Property to get/set the Runtime.
        /// </summary>
        public IRuntime Runtime { get; private set; }

        /// <summary>
        /// Property to get/set the Storage.
        /// </summary>
        public IStorageAdapter Storage { get; private set; }

        /// <summary>
        /// Property to get/set the Device Access Manager Audit object.
        /// </summary>
        public IAudit Audit { get; private set; }

        /// <summary>
        /// Property to get/set the Log.
        /// </summary>
        public ILog Log { get; private set; }

        /// <summary>
        /// Property to get/set Usage.
        /// </summary>
        public IUsageStatistics Usage { get; private set; }

        /// <summary>
        /// Property to get/set XmlSigner.
        /// </summary>
        public IXmlSigner XmlSigner { get; private set; }

        /// <summary>
        /// This method implements the IDisposable.Dispose() method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This method implements the basic dispose functionality.  It releases any
        /// unmanaged resources and optionally managed resources.  It also calls 
        /// any child objects and calls the Dispose methods.
        /// </summary>
        /// <param name="disposeAll">
        /// true to release both managed and unmanaged resources; false to release 
        /// only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposeAll)
        {
            // Usage may be null after a failed construction or an earlier Dispose, or it may not
            // be disposable. In both cases it is skipped.
            var disposableUsage = Usage as IDisposable;
            if (disposableUsage != null)
            {
                disposableUsage.Dispose();
                // Clearing the reference makes a second Dispose call do nothing.
                Usage = null;
            }
        }
    }
}
