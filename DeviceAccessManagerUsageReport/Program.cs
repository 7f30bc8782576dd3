/*
 * Reads the file named by the single command-line argument, validates and deserializes it as
 * UsageStatistics through XmlSigner, has it generate a report with a new
 * DeviceAccessManagerRuntime, traces whether that report was made, then deletes the file; every
 * exception is traced instead of propagating.
 */
using System;
using System.IO;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    public static class Program
    {
        [STAThread]
        public static void Main(string [] args)
        {
            try
            {
                if (args == null)
                {
                    throw new ArgumentNullException("args");
                }

                if (args.Length != 1)
                {
                    throw new SecureProducts.Interfaces.SecureProductException("Expected one command-line argument, got {0}", args.Length);
                }

                SecureProducts.Common.XmlSigner signer = new SecureProducts.Common.XmlSigner();

                string path = args[0];

                string data = File.ReadAllText(path);

                UsageStatistics usageStats = signer.DeserializeAndValidate<UsageStatistics>(data);

                if (usageStats.GenerateStatisticsReport(new DeviceAccessManagerRuntime()))
                {
                    Utilities.Trace("STATS: Usage stats reported");
                }
                else
                {
                    Utilities.Trace("STATS: Usage stats NOT reported");
                }

                // The file is deleted whether or not the report was generated, but stays in place
                // if any earlier step throws.
                File.Delete(path);
            }
            catch (Exception e)
            {
                Utilities.Trace("STATS: Error reporting statistics: {0}", e.ToString());
            }
        }
    }
}
