/*
 * WCF service contract that returns the machine configuration and the pass-through drive list;
 * either operation can send the caller a SecureProductServiceError fault.
 */
using System.Collections.Generic;
using System.ServiceModel;
using IXVEVO.SecureProducts.Interfaces;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    [ServiceContract(Namespace = "http://www.vendor.example/ProtectTools/DAM")]
    public interface ICacheService
    {
        [OperationContract]
        [FaultContract(typeof(SecureProductServiceError))]
        MachineConfiguration GetMachineConfiguration();

        [OperationContract]
        [FaultContract(typeof(SecureProductServiceError))]
        List<Drive> GetPassThroughDrives();
    }
}
