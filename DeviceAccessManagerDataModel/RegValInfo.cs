namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Win32;

    /// <summary>
    /// Used to hold registry values used by the PTDM engine
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RegValInfo
    {
        /// <summary>
        /// Initializes a new instance of the RegValInfo class.
        /// </summary>
        public RegValInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RegValInfo class.
        /// </summary>
        /// <param name="valueName">The name of the regval</param>
        /// <param name="valueKind">The kind of regval</param>
        /// <param name="defaultValue">The default value of the regval</param>
        public RegValInfo(string valueName, RegistryValueKind valueKind, string defaultValue)
        {
            // Used by SpecialRegValueNames to describe values that Save must recreate with a
            // default when absent.
            this.ValueName = valueName;
            this.ValueKind = valueKind;
            this.DefaultValue = defaultValue;
        }

        /// <summary>
        /// Gets or sets the value name
        /// </summary>
        public string ValueName { get; set; }

        /// <summary>
        /// Gets or sets the kind of the value
        /// </summary>
        public RegistryValueKind ValueKind { get; set; }

        /// <summary>
        /// Gets or sets the default value
        /// </summary>
        public string DefaultValue { get; set; }
    }
}
