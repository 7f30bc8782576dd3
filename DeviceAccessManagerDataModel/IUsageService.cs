/*
 * WCF contract for recording that the help file or a given page was viewed, and for asking for a
 * usage report.
 */
using System.ServiceModel;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    [ServiceContract(Namespace = "http://www.vendor.example/ProtectTools/DAM")]
    public interface IUsageService
    {
        [OperationContract]
        void ReportHelpFileViewed();

        [OperationContract]
        void ReportPageViewed(AvailablePage pageViewed);

        [OperationContract]
        void GenerateReport();
    }
}
