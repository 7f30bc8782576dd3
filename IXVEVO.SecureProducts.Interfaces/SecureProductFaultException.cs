using System;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// FaultException class for SecureProbe and SecureCollector services
    /// </summary>
    [Serializable]
    public class SecureProductFaultException : FaultException<SecureProductServiceError>
    {
        /// <summary>
        /// Create a Service Fault exception with logging
        /// </summary>
        /// <param name="errorMessage">error message</param>
        /// <param name="logger">Message logger interface</param>
        /// <param name="errorArgs">optional format parameters</param>
        public SecureProductFaultException(string errorMessage, ILog logger, params object[] errorArgs)
            : base(new SecureProductServiceError() { Message = logger.ReportError(errorMessage, errorArgs) })
        { }

        /// <summary>
        /// The fault detail always carries a non-null message, so clients reading Detail.Message
        /// never see null; the empty string here is only a default.
        /// </summary>
        public SecureProductFaultException() : base(new SecureProductServiceError() { Message = string.Empty }) { }
        public SecureProductFaultException(string message) : base(new SecureProductServiceError() { Message = message }) { }
        /// <summary>
        /// The inner exception is not passed to the base and is not carried in the fault; only the
        /// message reaches the client.
        /// </summary>
        public SecureProductFaultException(string message, Exception innerException) : base(new SecureProductServiceError() { Message = message }) { }
        /// <summary>
        /// Needed because the class is marked Serializable, so binary deserialization can rebuild
        /// the fault.
        /// </summary>
        protected SecureProductFaultException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
