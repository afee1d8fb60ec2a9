/*
 * Keeps the assembly options for the current user in one shared ApplicationSettingsBase instance.
 * Each property reads and writes the base indexer under its own name and casts the value to its
 * declared type.
 */
using System.Configuration;

namespace WELVANOR.Properties {

    // User-scoped settings; every value is written at run time and kept with Save().
    public sealed partial class AssemblySettings : ApplicationSettingsBase {

        /// <summary>
        /// Synchronized returns a wrapper that serializes reads and writes across threads. It is
        /// built once, when the class is first used.
        /// </summary>
        private static AssemblySettings defaultInstance = ((AssemblySettings)(ApplicationSettingsBase.Synchronized(new AssemblySettings())));

        public static AssemblySettings Default => defaultInstance;

        /// <summary>
        /// Each indexer key must match its property name, or the base class finds no such setting
        /// and throws.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("ASSEMBLY")]
        public string AssemblyType { get => (string)this["AssemblyType"]; set => this["AssemblyType"] = value; }

        /// <summary>
        /// IncludeTaps and ExcludeEndCouplings are stored apart from the same-named PackageSettings
        /// values, so changing one leaves the other as it was.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IncludeTaps { get => (bool)this["IncludeTaps"]; set => this["IncludeTaps"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExcludeEndCouplings { get => (bool)this["ExcludeEndCouplings"]; set => this["ExcludeEndCouplings"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SetSpoolName { get => (bool)this["SetSpoolName"]; set => this["SetSpoolName"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverrideLineColor { get => (bool)this["OverrideLineColor"]; set => this["OverrideLineColor"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverrideFillColor { get => (bool)this["OverrideFillColor"]; set => this["OverrideFillColor"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverrideVisibility { get => (bool)this["OverrideVisibility"]; set => this["OverrideVisibility"] = value; }
    }
}
