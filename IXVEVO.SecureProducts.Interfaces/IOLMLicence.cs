using System;

namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// Provides an OLM license wrapper between .NET and unmanaged code API - Use this instead of the
    /// unmanaged OLMLicence class
    /// </summary>
    public interface IOLMLicence
    {
        /// <summary>
        /// Read from the native licence as a short and narrowed to a byte here, matching
        /// ILicenceManagement.
        /// </summary>
        byte ProductID { get; }
        byte MajorVersion { get; }
        byte MinorVersion { get; }
        /// <summary>
        /// Raw bit set; cast it to FeatureBits to test individual purchased features.
        /// </summary>
        uint FeatureBits { get; }
        uint LicenceCount { get; }
        DateTime ExpiryDate { get; }
        string Title { set; }
        bool IsLicenceFormatValid { get; }
        /// <summary>
        /// Check IsLicenceFormatValid first, since other values taken from a badly formed key are
        /// not meaningful.
        /// </summary>
        LicenceStatus Status { get; }

        /// <summary>
        /// Prompt the user for a .NET compatible license with OLM connect dialog
        /// </summary>
        /// <returns>.NET compatible license string</returns>
        string GetLicence();

        /// <summary>
        /// Removes the registered licence, after which Status is expected to report the licence as
        /// missing.
        /// </summary>
        void UnregisterLicence();

        /// <summary>
        /// Test the OLM API for a Registered license
        /// </summary>
        void RegisterLicence();
    }
}
