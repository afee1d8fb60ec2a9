// Stand-in for the Revit 2026 host API (RevitAPI.dll): ForgeTypeId, SpecTypeId, Units and UnitFormatUtils.
namespace Autodesk.Revit.DB
{
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this("") { }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
        public string TypeId { get; }
        public bool Equals(ForgeTypeId other) => other is not null && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public override string ToString() => TypeId;
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("autodesk.spec.aec:angle-2.0.0");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        public static ForgeTypeId DuctInsulationThickness { get; } = new ForgeTypeId("autodesk.spec.aec.hvac:ductInsulationThickness-2.0.0");
        public static ForgeTypeId DuctLiningThickness { get; } = new ForgeTypeId("autodesk.spec.aec.hvac:ductLiningThickness-2.0.0");
        public static ForgeTypeId DuctSize { get; } = new ForgeTypeId("autodesk.spec.aec.hvac:ductSize-2.0.0");
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Mass { get; } = new ForgeTypeId("autodesk.spec.aec.structural:mass-2.0.0");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number-2.0.0");
        public static ForgeTypeId PipeSize { get; } = new ForgeTypeId("autodesk.spec.aec.piping:pipeSize-2.0.0");
        public static ForgeTypeId Volume { get; } = new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");
        public static class String { public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string-2.0.0"); }
        public static class Int { public static ForgeTypeId Integer { get; } = new ForgeTypeId("autodesk.spec:spec.int64-2.0.0"); }
        public static class Reference { public static ForgeTypeId Material { get; } = new ForgeTypeId("autodesk.spec.reference:material-2.0.0"); }
    }

    public enum UnitSystem { Metric, Imperial }

    public class Units
    {
    }

    public class FormatValueOptions
    {
    }

    public static class UnitFormatUtils
    {
        private static bool IsLength(ForgeTypeId spec) => spec == SpecTypeId.Length || spec == SpecTypeId.DuctSize || spec == SpecTypeId.PipeSize
            || spec == SpecTypeId.DuctInsulationThickness || spec == SpecTypeId.DuctLiningThickness;
        /// <summary>
        /// The Units argument is ignored: lengths always come out in inches and angles in degrees,
        /// e.g. 1.5 feet gives 18" and π/2 gives 90°, whereas Revit formats to the document's unit
        /// settings. Area, volume and other specs get the raw number.
        /// </summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing, FormatValueOptions options)
        {
            if (IsLength(specTypeId)) return (value * 12.0).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + "\"";
            if (specTypeId == SpecTypeId.Angle) return (value * 180.0 / Math.PI).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + "°";
            return value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Units are ignored here too: a bare number is read as inches for lengths, so "6" gives
        /// 0.5 feet, and only a trailing " or ° is accepted, whereas Revit also parses other unit
        /// symbols such as mm or ft.
        /// </summary>
        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value)
        {
            var text = (stringToParse ?? "").Trim().TrimEnd('"', '°').Trim();
            if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) return false;
            if (IsLength(specTypeId)) value /= 12.0;
            else if (specTypeId == SpecTypeId.Angle) value = value * Math.PI / 180.0;
            return true;
        }
    }
}
