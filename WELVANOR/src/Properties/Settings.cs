/*
 * Keeps seven per-user on/off switches, each stored under a key equal to its property name and
 * reading false until assigned, all reached through the one shared Default instance.
 */
using System.Configuration;

namespace WELVANOR.Properties {

    // User-scoped settings; every value is written at run time and kept with Save().
    public sealed partial class Settings : ApplicationSettingsBase {

        /// <summary>
        /// Synchronized serializes reads and writes from different threads; going through Default
        /// keeps every caller on this single copy, so Save writes what any caller set.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default => defaultInstance;

        /// <summary>
        /// Each indexer key must be spelled exactly as its property name, here and below; the
        /// "False" default is turned into the bool that the getter casts to.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AttacherSetting { get => (bool)this["AttacherSetting"]; set => this["AttacherSetting"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoParameterSetting { get => (bool)this["AutoParameterSetting"]; set => this["AutoParameterSetting"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoPointSetting { get => (bool)this["AutoPointSetting"]; set => this["AutoPointSetting"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoSegmentSetting { get => (bool)this["AutoSegmentSetting"]; set => this["AutoSegmentSetting"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ItemPropertiesSetting { get => (bool)this["ItemPropertiesSetting"]; set => this["ItemPropertiesSetting"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ModifyTabSetting { get => (bool)this["ModifyTabSetting"]; set => this["ModifyTabSetting"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowPointsSetting { get => (bool)this["ShowPointsSetting"]; set => this["ShowPointsSetting"] = value; }
    }
}
