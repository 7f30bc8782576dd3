namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// Component Licence composing and validation
    /// </summary>
    public interface IComponentLicence
    {
        /// <summary>
        /// Gets the required features for the implementing face for all enterprise configurations
        /// </summary>
        FeatureBits RequiredFeatures { get; }
    }
}
