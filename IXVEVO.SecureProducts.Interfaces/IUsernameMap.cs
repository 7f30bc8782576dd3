namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// Definition of producer code username mapping object - originally for Fortify/VeraCode Static scans
    /// </summary>
    public interface IUsernameMap
    {
        /// <summary>
        /// Must be set before Map is called, since the mapping rules come from this data.
        /// </summary>
        string ConfigurationData { get; set; }
        /// <summary>
        /// With useSourceNameAsDefault true, an unmapped user is expected to fall back to the
        /// source name rather than empty.
        /// </summary>
        string Map(string sourceDomain, string sourceUser, bool useSourceNameAsDefault);
    }
}
