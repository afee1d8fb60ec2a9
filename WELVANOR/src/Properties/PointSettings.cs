/*
 * Keeps two string point options for the current user in one shared, synchronized
 * ApplicationSettingsBase instance.
 */
using System.Configuration;

namespace WELVANOR.Properties {

    // User-scoped settings; every value is written at run time and kept with Save().
    public sealed partial class PointSettings : ApplicationSettingsBase {

        private static PointSettings defaultInstance = ((PointSettings)(ApplicationSettingsBase.Synchronized(new PointSettings())));

        public static PointSettings Default => defaultInstance;

        /// <summary>
        /// "INTERNAL ORIGIN" and "FEET" apply until a saved value replaces them. The indexer keys
        /// must match the property names.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("INTERNAL ORIGIN")]
        public string CoordinateSystem { get => (string)this["CoordinateSystem"]; set => this["CoordinateSystem"] = value; }

        [UserScopedSetting, DefaultSettingValue("FEET")]
        public string Units { get => (string)this["Units"]; set => this["Units"] = value; }
    }
}
