/*
 * Keeps the QC options for the current user in one shared ApplicationSettingsBase instance. There
 * are sixteen boolean check flags followed by seven double limits. Each one is read and written
 * through the base indexer under its own property name.
 */
using System.Configuration;

namespace WELVANOR.Properties {

    // User-scoped settings; every value is written at run time and kept with Save().
    public sealed partial class QCSettings : ApplicationSettingsBase {

        /// <summary>
        /// Synchronized serializes reads and writes across threads; the wrapped instance is built
        /// once, when the class is first used.
        /// </summary>
        private static QCSettings defaultInstance = ((QCSettings)(ApplicationSettingsBase.Synchronized(new QCSettings())));

        /// <summary>
        /// Every caller gets this same instance, so a value set in one place is seen everywhere,
        /// even before Save.
        /// </summary>
        public static QCSettings Default => defaultInstance;

        /// <summary>
        /// "False" converts to false through the bool type. Like every flag down to
        /// StandardStraightCheck, this one starts cleared until the user sets and saves it.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ConnectorVariationCheck { get => (bool)this["ConnectorVariationCheck"]; set => this["ConnectorVariationCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CreateScheduleCheck { get => (bool)this["CreateScheduleCheck"]; set => this["CreateScheduleCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DisconnectedCheck { get => (bool)this["DisconnectedCheck"]; set => this["DisconnectedCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InvertedStraightCheck { get => (bool)this["InvertedStraightCheck"]; set => this["InvertedStraightCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MaterialThicknessCheck { get => (bool)this["MaterialThicknessCheck"]; set => this["MaterialThicknessCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MaxTransitionOffsetAngleCheck { get => (bool)this["MaxTransitionOffsetAngleCheck"]; set => this["MaxTransitionOffsetAngleCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MaximumPtrapDropCheck { get => (bool)this["MaximumPtrapDropCheck"]; set => this["MaximumPtrapDropCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MinimumBootLengthCheck { get => (bool)this["MinimumBootLengthCheck"]; set => this["MinimumBootLengthCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MinimumBootMultiplierCheck { get => (bool)this["MinimumBootMultiplierCheck"]; set => this["MinimumBootMultiplierCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MinimumStraightCheck { get => (bool)this["MinimumStraightCheck"]; set => this["MinimumStraightCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MinimumThroatRadiusCheck { get => (bool)this["MinimumThroatRadiusCheck"]; set => this["MinimumThroatRadiusCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MissingPartNumberCheck { get => (bool)this["MissingPartNumberCheck"]; set => this["MissingPartNumberCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverrideFillColorCheck { get => (bool)this["OverrideFillColorCheck"]; set => this["OverrideFillColorCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverrideLineColorCheck { get => (bool)this["OverrideLineColorCheck"]; set => this["OverrideLineColorCheck"] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SlopedRiserCheck { get => (bool)this["SlopedRiserCheck"]; set => this["SlopedRiserCheck"] = value; }

        /// <summary>
        /// StandardStraightCheck is the last flag; the doubles below carry numeric defaults
        /// instead.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool StandardStraightCheck { get => (bool)this["StandardStraightCheck"]; set => this["StandardStraightCheck"] = value; }

        // Angle in degrees; lengths in the display unit (inch or mm, see InchOrMMToFeet); multipliers
        // are factors of the part width.
        [UserScopedSetting, DefaultSettingValue("30")]
        public double MaxTransitionOffsetAngle { get => (double)this["MaxTransitionOffsetAngle"]; set => this["MaxTransitionOffsetAngle"] = value; }

        /// <summary>
        /// The default 24 reads as 24 inches or 24 mm depending on the display unit; the stored
        /// number itself carries no unit.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("24")]
        public double MaximumPtrapDrop { get => (double)this["MaximumPtrapDrop"]; set => this["MaximumPtrapDrop"] = value; }

        /// <summary>
        /// Like the other lengths, 2 is a display-unit number, not feet. As stored, it cannot be
        /// used directly against Revit's internal lengths, which are in feet.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("2")]
        public double MinimumBootLength { get => (double)this["MinimumBootLength"]; set => this["MinimumBootLength"] = value; }

        [UserScopedSetting, DefaultSettingValue("6")]
        public double MinimumStraightLength { get => (double)this["MinimumStraightLength"]; set => this["MinimumStraightLength"] = value; }

        /// <summary>
        /// The string "0" converts to 0.0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public double StandardStraightTolerance { get => (double)this["StandardStraightTolerance"]; set => this["StandardStraightTolerance"] = value; }

        /// <summary>
        /// Worked example: a part 12 wide gives 0.25 × 12 = 3, in the same unit as the width.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0.25")]
        public double MinimumBootMultiplier { get => (double)this["MinimumBootMultiplier"]; set => this["MinimumBootMultiplier"] = value; }

        /// <summary>
        /// Worked example: a part 12 wide gives 0.5 × 12 = 6, and a part 20 wide gives 10.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0.5")]
        public double MinimumThroatRadiusMultiplier { get => (double)this["MinimumThroatRadiusMultiplier"]; set => this["MinimumThroatRadiusMultiplier"] = value; }
    }
}
