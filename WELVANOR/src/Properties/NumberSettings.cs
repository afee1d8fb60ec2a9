/*
 * Keeps the numbering options for the current user in one shared ApplicationSettingsBase instance.
 * Each string and boolean property maps to the indexer entry of the same name.
 */
using System.Configuration;

namespace WELVANOR.Properties {

    // User-scoped settings; every value is written at run time and kept with Save().
    public sealed partial class NumberSettings : ApplicationSettingsBase {

        /// <summary>
        /// Synchronized serializes access across threads, and this one instance is created when the
        /// class is first used.
        /// </summary>
        private static NumberSettings defaultInstance = ((NumberSettings)(ApplicationSettingsBase.Synchronized(new NumberSettings())));

        /// <summary>
        /// A separately constructed NumberSettings would hold its own copy of the values, so
        /// callers share this one.
        /// </summary>
        public static NumberSettings Default => defaultInstance;

        [UserScopedSetting, DefaultSettingValue("ITEM NUMBER")]
        public string NumberField { get => (string)this["NumberField"]; set => this["NumberField"] = value; }

        [UserScopedSetting, DefaultSettingValue("IGNORED")]
        public string ServiceOption { get => (string)this["ServiceOption"]; set => this["ServiceOption"] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SortOrder { get => (string)this["SortOrder"]; set => this["SortOrder"] = value; }

        /// <summary>
        /// "False" becomes false through the property's bool type, so this flag and the three after
        /// it start off until they are set and saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool KeepExistingNumbers { get => (bool)this["KeepExistingNumbers"]; set => this["KeepExistingNumbers"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseExistingNumbers { get => (bool)this["UseExistingNumbers"]; set => this["UseExistingNumbers"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseManifoldNumbers { get => (bool)this["UseManifoldNumbers"]; set => this["UseManifoldNumbers"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseUniqueNumbers { get => (bool)this["UseUniqueNumbers"]; set => this["UseUniqueNumbers"] = value; }
    }
}
