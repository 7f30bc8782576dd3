/*
 * Defines a serializable exception that can carry one of a fixed set of reason codes, which
 * callers read through the read-only Reason property.
 */
using System;
using System.Runtime.Serialization;

namespace IXVEVO.SecureProducts.Common
{
  [Serializable()]
  public class OLMException : System.Exception
  {
    public enum OLMExceptionReason
    {
      /// <summary>
      /// As the first member, this is the enum's default, so any constructor that takes no reason
      /// leaves Reason as Unknown.
      /// </summary>
      Unknown,
      NoLicence,
      InvalidLicenceKey,
      Expired,
      NoInstallationDate,
      RegistrationError
    }

    private OLMExceptionReason _Reason;

    public OLMException()
      : base()
    {

    }

    public OLMException(string message)
      : base(message)
    {

    }

    public OLMException(string message, System.Exception innerException)
      : base(message, innerException)
    {

    }

    /// <summary>
    /// Only this constructor and the next one set the reason, and nothing changes it afterwards.
    /// </summary>
    public OLMException(string message, OLMExceptionReason reason)
      : base(message)
    {
      _Reason = reason;
    }

    public OLMException(string message, OLMExceptionReason reason, System.Exception innerException)
      : base(message, innerException)
    {
      _Reason = reason;
    }

    protected OLMException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {

    }

    public OLMExceptionReason Reason
    {
      get { return _Reason; }
    }
  }
}
