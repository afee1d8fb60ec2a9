/*
 * Keeps the package options for the current user in one shared ApplicationSettingsBase instance.
 * Every property casts the indexer value stored under its own name, so a key that differs from
 * that name finds no setting.
 */
using System.Configuration;

namespace WELVANOR.Properties {

    // User-scoped settings; every value is written at run time and kept with Save().
    public sealed partial class PackageSettings : ApplicationSettingsBase {

        /// <summary>
        /// Synchronized serializes reads and writes across threads; the instance is created once,
        /// on first use of the class.
        /// </summary>
        private static PackageSettings defaultInstance = ((PackageSettings)(ApplicationSettingsBase.Synchronized(new PackageSettings())));

        public static PackageSettings Default => defaultInstance;

        /// <summary>
        /// "PACKAGE" and "SPOOL NAME" are only starting values; whatever the user saves replaces
        /// them.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("PACKAGE")]
        public string PackageType { get => (string)this["PackageType"]; set => this["PackageType"] = value; }

        [UserScopedSetting, DefaultSettingValue("SPOOL NAME")]
        public string CustomData { get => (string)this["CustomData"]; set => this["CustomData"] = value; }

        /// <summary>
        /// "0" converts to 0.0 through the double type, so this limit and the next three start at
        /// zero until they are set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public double MaxLength { get => (double)this["MaxLength"]; set => this["MaxLength"] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double MaxWidth { get => (double)this["MaxWidth"]; set => this["MaxWidth"] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double MaxHeight { get => (double)this["MaxHeight"]; set => this["MaxHeight"] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double MaxWeight { get => (double)this["MaxWeight"]; set => this["MaxWeight"] = value; }

        /// <summary>
        /// Stored separately from AssemblySettings.IncludeTaps and ExcludeEndCouplings, so the two
        /// classes never share these values.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IncludeTaps { get => (bool)this["IncludeTaps"]; set => this["IncludeTaps"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExcludeEndCouplings { get => (bool)this["ExcludeEndCouplings"]; set => this["ExcludeEndCouplings"] = value; }

        /// <summary>
        /// The three override flags start false, like every boolean in this class.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverrideLineColor { get => (bool)this["OverrideLineColor"]; set => this["OverrideLineColor"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverrideFillColor { get => (bool)this["OverrideFillColor"]; set => this["OverrideFillColor"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverrideVisibility { get => (bool)this["OverrideVisibility"]; set => this["OverrideVisibility"] = value; }
    }
}
