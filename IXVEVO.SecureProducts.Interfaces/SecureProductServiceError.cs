using System.Runtime.Serialization;

namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// Contract for Fault exceptions from services
    /// </summary>
    [DataContract]
    public class SecureProductServiceError
    {
        /// <summary>
        /// Only this member crosses the service boundary, so anything else a client needs must be
        /// put into the message text.
        /// </summary>
        [DataMember]
        public string Message { get; set; }
    };
}
