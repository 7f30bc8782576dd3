using System;

namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// Implements methods to manage licencing for the product suite
    /// </summary>
    public interface ILicenceManagement
    {
        /// <summary>
        /// Product, major and minor version are bytes, so each is limited to 0 to 255.
        /// </summary>
        byte ProductId { get; set; }
        byte MajorVersion { get; set; }
        byte MinorVersion { get; set; }
        /// <summary>
        /// Meaningful only when Status is ValidWithExpiry or Expired; for other statuses the value
        /// carries no expiry.
        /// </summary>
        DateTime ExpiryDate { get; }
        LicenceStatus Status { get; }
        /// <summary>
        /// Callers test purchased features with a bitwise AND against FeatureBits flags, for
        /// example (AvailableFeatures &amp; FeatureBits.SqlCollection) != 0.
        /// </summary>
        FeatureBits AvailableFeatures { get; }

        /// <summary>
        /// Validates the current licence against the specified parameters
        /// </summary>
        /// <param name="productFamily">Product Family</param>
        /// <param name="majorVersion">Major Version of the product</param>
        /// <param name="minorVersion">Minor Version of the product</param>
        /// <returns>Present status of the licence for this product</returns>
        LicenceStatus Validate(byte productFamily, byte majorVersion, byte minorVersion);

        /// <summary>
        /// Displays the Elm connect dialog for license prompting
        /// </summary>
        /// <param name="parentWindow">parent window shoehorning</param>
        /// <param name="windowTitle">win32 window title</param>
        /// <returns>licence status</returns>
        LicenceStatus Prompt(IntPtr parentWindow, string windowTitle);
    }
}
