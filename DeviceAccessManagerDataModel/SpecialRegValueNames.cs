namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using Microsoft.Win32;

    /// <summary>
    /// A class to hold special reg val names 
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class SpecialRegValueNames
    {
        /// <summary>
        /// Defines the value of the Root that means Personal Device Access Manager 
        /// </summary>
        public static readonly string Root = "{76E95F52-C003-423E-BD80-B6ABD77543D8}";

        /// <summary>
        /// Defines the GUID value of the root that means Personal Device access manager
        /// </summary>
        public static readonly string PersonalGuid = "{62FB6894-268E-48E4-B50E-8519D5E68017}";

        /// <summary>
        /// Defines the value that indicates whether 
        /// the Device Access Manager is enabled
        /// </summary>
        public static readonly string DamEnabled = "Enabled";

        /// <summary>
        /// Defines the version of the installed client
        /// </summary>
        public static readonly string Version = "Version";

        /// <summary>
        /// The list of regvals to ignore on load
        /// </summary>
        public static readonly ReadOnlyCollection<string> IgnoreOnLoad =
                        new ReadOnlyCollection<string>(
                        new List<string> 
                        { 
                            SpecialRegValueNames.Root.ToUpper(CultureInfo.InvariantCulture),
                            SpecialRegValueNames.PersonalGuid.ToUpper(CultureInfo.InvariantCulture),
                            SpecialRegValueNames.DamEnabled.ToUpper(CultureInfo.InvariantCulture),
                            SpecialRegValueNames.Version.ToUpper(CultureInfo.InvariantCulture),
                        });

        /// <summary>
        /// The list of regvals to retain when doing save (everything is deleted first, so we have to restore it)
        /// </summary>
        public static readonly ReadOnlyCollection<string> RetainOnSave =
                        new ReadOnlyCollection<string>(
                        new List<string> 
                        { 
                            SpecialRegValueNames.Root.ToUpper(CultureInfo.InvariantCulture),
                            SpecialRegValueNames.PersonalGuid.ToUpper(CultureInfo.InvariantCulture),
                            SpecialRegValueNames.DamEnabled.ToUpper(CultureInfo.InvariantCulture),
                            SpecialRegValueNames.Version.ToUpper(CultureInfo.InvariantCulture),
                        });

        /// <summary>
        /// The list of regvals to set on save 
        /// </summary>
        public static readonly ReadOnlyCollection<RegValInfo> MustExistAfterSave =
                        new ReadOnlyCollection<RegValInfo>(
                        new[] 
                            { 
                                new RegValInfo(
                                    SpecialRegValueNames.DamEnabled, 
                                    RegistryValueKind.DWord, 
                                    "1"),
                                new RegValInfo(
                                    SpecialRegValueNames.Version,
                                    RegistryValueKind.DWord,
                                    "1"),
                                new RegValInfo(
                                    SpecialRegValueNames.Root,
                                    RegistryValueKind.String,
                                    "D:(A;;0x001f01ff;;;S-1-1-0)(A;;0x001f01ff;;;S-1-5-18)"),
                            });
    }
}
