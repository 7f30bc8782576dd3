namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// Status of product license
    /// </summary>
    public enum LicenceStatus
    {
        /// <summary>
        /// Licence is valid and has no expiration
        /// </summary>
        ValidNoExpiry,

        /// <summary>
        /// Licence is missing and has never been operational
        /// </summary>
        Missing,

        /// <summary>
        /// Licence is valid but has expired
        /// </summary>
        Expired,

        /// <summary>
        /// Licence has been deactivated
        /// </summary>
        NotActivated,

        /// <summary>
        /// Licence is valid and has an expiration date
        /// </summary>
        ValidWithExpiry,

        /// <summary>
        /// Licence is missing and has an unknown status
        /// </summary>
        Unknown
    }
}
