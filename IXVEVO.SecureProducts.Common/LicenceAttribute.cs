namespace IXVEVO.SecureProducts.Common
{
    using System;
    using Interfaces;
    
    /// <summary>
    /// Attribute class for indicating the licence for the component/contained components.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LicenceAttribute : Attribute, IComponentLicence
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceAttribute"/> class.
        /// </summary>
        public LicenceAttribute()
        {
            // A class can carry only one of these, because AllowMultiple defaults to false. This
            // form records FeatureBits.None.
            RequiredFeatures = FeatureBits.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceAttribute"/> class.
        /// </summary>
        /// <param name="requiredFeatures">The required features.</param>
        public LicenceAttribute(FeatureBits requiredFeatures)
        {
            // Stored as given. The private setter keeps the value fixed once the attribute is
            // built.
            RequiredFeatures = requiredFeatures;
        }

        /// <summary>
        /// Gets the feature bits that are required for the decorated component to work
        /// </summary>
        public FeatureBits RequiredFeatures { get; private set; }
    }
}
