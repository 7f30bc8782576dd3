/*
 * Declares a managed view of a native licensing API. Every method returns a uint, and several also
 * pass results such as expiry dates, feature bits, product ids or versions back through out
 * parameters.
 */
using System;

namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// .NET declarations for Unmanaged C++ OLM api
    /// </summary>
    public interface IOlmWrapper
    {
        uint OlmGetExpiryDate(short applicationId, out SystemTime expiryDate);
        uint OlmGetExpiryDateFromLicence(string pszLicenceKey, out SystemTime expiryDate);
        uint OlmValidateLicence(IntPtr parentWindow, short applicationId, string dialogTitle);
        /// <summary>
        /// Unlike OlmGetFeatureBitsFromLicence, this takes an application id and has no out
        /// parameter.
        /// </summary>
        uint OlmGetFeatureBits(short applicationId);
        uint OlmGetFeatureBitsFromLicence(string licenceKey, out uint featureBits);
        uint OlmGetLicence(IntPtr parentWindow, string productName, short applicationId);
        uint OlmRegisterLicence(IntPtr parentWindow, string licenceKey, string dialogTitle);
        uint OlmGetProductIdFromLicence(string licenceKey, out short productId);
        uint OlmGetProductVersionFromLicence(string licenceKey, out short majorVersion, out short minorVersion);
        uint OlmCheckLicenceFormat(string licenceKey);
    }
}
