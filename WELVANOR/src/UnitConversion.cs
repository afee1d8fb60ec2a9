using Autodesk.Revit.DB;
using WELVANOR.Properties;

namespace WELVANOR
{
    /// <summary>
    /// Display-unit and point-coordinate conversions. The length conversions between feet and
    /// inches or millimetres are in RevitMethods, where they are called.
    /// </summary>
    public static class UnitConversion
    {
        /// <summary>
        /// The display units are metric (millimetres, kilograms) when the document's fabrication
        /// configuration is metric, as WELVANORDatabase decides its units; otherwise imperial.
        /// </summary>
        internal static bool IsMetric()
        {
            if (VMREVIT.Document == null) { return false; }
            FabricationConfiguration Config = VMREVIT.Document.FabConfig();
            if (Config == null || string.IsNullOrEmpty(Config.Name)) { return false; }
            return Config.GetFabricationConfigurationInfo()?.UnitSystem == UnitSystem.Metric;
        }

        /// <summary>
        /// Converts a display weight (pounds, or kilograms in a metric configuration) to kilograms.
        /// </summary>
        public static double PoundsOrKilosToKilos(this double Value) => IsMetric() ? Value : Value * 0.45359237;

        /// <summary>
        /// Expresses an internal point in the coordinate system chosen in PointSettings (internal
        /// origin, project base point or survey point) and in its units (feet or metres).
        /// </summary>
        public static XYZ ToPointCoordinateSystemSettings(this XYZ Point)
        {
            XYZ Result = Point;
            switch (PointSettings.Default.CoordinateSystem)
            {
                case "PROJECT BASE POINT":
                    Result = Point - BasePoint.GetProjectBasePoint(VMREVIT.Document).Position;
                    break;
                case "SURVEY POINT":
                    Result = VMREVIT.Document.ActiveProjectLocation.GetTotalTransform().Inverse.OfPoint(Point);
                    break;
            }
            if (PointSettings.Default.Units == "METERS") { Result = Result * 0.3048; }
            return Result;
        }
    }
}
