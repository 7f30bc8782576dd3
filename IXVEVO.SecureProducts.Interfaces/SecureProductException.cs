/*
 * Defines the exception used for secure product errors, whose constructors can take a message as
 * given, a message formatted with arguments, or one produced by an error logger.
 */
using System;

namespace IXVEVO.SecureProducts.Interfaces
{
    #region Exceptions

    [global::System.Serializable]
    public class SecureProductException : Exception
    {
        public SecureProductException() { }
        public SecureProductException(string message) : base(message) { }
        public SecureProductException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// The error logger's ReportError result becomes the message, so whatever the logger
        /// returns for this message and these arguments is what callers see.
        /// </summary>
        public SecureProductException(string message, Exception innerException, ILog errorLogger, params object[] errorArgs) 
            : base(errorLogger.ReportError(message, errorArgs), innerException) { }

        /// <summary>
        /// Formats with the current culture, so "Key {0}" with 5 gives "Key 5"; a placeholder index
        /// beyond the supplied arguments makes String.Format throw.
        /// </summary>
        public SecureProductException(string message, params object[] errorArgs) :
            base(String.Format(System.Globalization.CultureInfo.CurrentCulture, message, errorArgs)) { }

        protected SecureProductException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    #endregion

}
