using System;

namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// Feature bits from the SecureProducts licence to determine what has been purchased
    /// Append new feature bits to the end of the list. Never change existing values
    /// </summary>
    /// <remarks>Change enum type definition to long if this list overflows 32 bits</remarks>
    [Flags]
    public enum FeatureBits : uint
    {
        /// <summary>No features by default</summary>
        None = 0,

        /// <summary>Can digitally sign and validate Policy files and Scan results</summary>
        DataSigning = 0x1,

        /// <summary>Can sign artifacts with a digital timestamp from an RFC 3161 compliant Timestamp Authority</summary>
        SoftwareTimestamping = 0x2,

        /// <summary>Can sign artifacts with a digital timestamp from a compliant NCipher Hardware Server</summary>
        NCipherTimestamping = 0x4,

        /// <summary>Can collect scan results by using a File Courier</summary>
        FileCourierCollection = 0x8,

        /// <summary>Can distribute data via a File Courier</summary>
        FileCourierDistribution = 0x10,

        /// <summary>Can collect data from EventLogs on Windows hosts</summary>
        EventLogCollection = 0x20,

        /// <summary>Can distribute data to remote file shares or use staging areas</summary>
        FileCollection = 0x40,

        /// <summary>Can collect data from SQL sources</summary>
        SqlCollection = 0x800,

        /// <summary>Can store scan result data to a database</summary>
        StorageDistribution = 0x80,

        /// <summary>Can collect and transform data for distribution to analyzers</summary>
        AnalysisDistribution = 0x100,

        /// <summary>Can collect data from the VelocityDiode application transport</summary>
        DiodeTransport = 0x200,

        /// <summary>Can collect data from an SMTP email server</summary>
        SmtpTransport = 0x400,

        /// <summary>Can collect data from VelocityDiode application with SFTP, HTTP, HTTPS, or FTP transport</summary>
        HttpsTransport = 0x1000,

        /// <summary>Can collect raw data from non-Windows hosts via SCP, SFTP, or SSH</summary>
        NonWindowsCollection = 0x2000,

        /// <summary>Can collect EventLog XML data from hosts with DCOM enabled</summary>
        EventLogXmlCollection = 0x4000,
    }
}
