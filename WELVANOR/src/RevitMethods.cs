using Autodesk.Revit.DB;

namespace WELVANOR
{
    /// <summary>
    /// Geometry, unit and document helpers. Lengths are Revit internal feet; the display unit
    /// (inches or millimetres) follows the fabrication configuration, as UnitConversion.IsMetric
    /// tells.
    /// </summary>
    public static class RevitMethods
    {
        private const double Tolerance = 0.001;

        public static XYZ Midpoint(XYZ A, XYZ B) => (A + B) / 2;

        public static XYZ VectorTo(this XYZ From, XYZ To) => To - From;

        /// <summary>
        /// The signed distance from A to B measured along Direction: positive when B lies ahead of
        /// A.
        /// </summary>
        public static double VectorDistance(this XYZ A, XYZ B, XYZ Direction) => (B - A).DotProduct(Direction.Normalize());

        /// <summary>
        /// Projects Point onto the unbounded line through A and B.
        /// </summary>
        public static XYZ ProjectPointToLine(XYZ Point, XYZ A, XYZ B)
        {
            XYZ Direction = (B - A).Normalize();
            return A + Direction * (Point - A).DotProduct(Direction);
        }

        public static double DegreesToRadians(double Degrees) => Degrees * Math.PI / 180;

        public static double RadiansToDegrees(this double Radians) => Radians * 180 / Math.PI;

        /// <summary>
        /// Converts a display length (inches, or millimetres in a metric configuration) to feet.
        /// </summary>
        public static double InchOrMMToFeet(this double Value) => UnitConversion.IsMetric() ? Value / 304.8 : Value / 12;

        public static double FeetToInchOrMM(this double Value) => UnitConversion.IsMetric() ? Value * 304.8 : Value * 12;

        /// <summary>
        /// Joins the non-blank parts with spaces; when the result is taken (ignoring case), " (2)",
        /// " (3)"… is appended until it is free.
        /// </summary>
        public static string GetUnusedName(string Name, string Prefix, string Suffix, List<string> TakenNames)
        {
            string BaseName = string.Join(" ", new[] { Prefix, Name, Suffix }.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
            HashSet<string> Taken = new HashSet<string>(TakenNames.Where(x => x != null), StringComparer.OrdinalIgnoreCase);
            string Result = BaseName;
            for (int i = 2; Taken.Contains(Result); i++)
            {
                Result = BaseName + " (" + i + ")";
            }
            return Result;
        }

        /// <summary>
        /// The box enclosing the model bounding boxes of all the elements, or null when none has
        /// one.
        /// </summary>
        public static BoundingBoxXYZ GetBoundingBox(List<Element> Elements)
        {
            BoundingBoxXYZ Result = null;
            foreach (Element Element in Elements)
            {
                BoundingBoxXYZ Box = Element.get_BoundingBox(null);
                if (Box == null) { continue; }
                if (Result == null)
                {
                    Result = new BoundingBoxXYZ { Min = Box.Min, Max = Box.Max };
                    continue;
                }
                Result.Min = new XYZ(Math.Min(Result.Min.X, Box.Min.X), Math.Min(Result.Min.Y, Box.Min.Y), Math.Min(Result.Min.Z, Box.Min.Z));
                Result.Max = new XYZ(Math.Max(Result.Max.X, Box.Max.X), Math.Max(Result.Max.Y, Box.Max.Y), Math.Max(Result.Max.Z, Box.Max.Z));
            }
            return Result;
        }

        public static WorksetId GetCurrentWorksetID() => VMREVIT.Document.GetWorksetTable().GetActiveWorksetId();

        /// <summary>
        /// The lowest level of the document, or null when it has none.
        /// </summary>
        public static ElementId GetFirstLevel() => VMREVIT.Document.GetLevels().OrderBy(x => x.Elevation).FirstOrDefault()?.Id;

        /// <summary>
        /// True when a short segment starting at Point has an inside part that starts at Point.
        /// </summary>
        public static bool IsPointInSolid(Solid Solid, XYZ Point)
        {
            Line Probe = Line.CreateBound(Point, Point + XYZ.BasisX * 0.01);
            SolidCurveIntersectionOptions Options = new SolidCurveIntersectionOptions { ResultType = SolidCurveIntersectionMode.CurveSegmentsInside };
            SolidCurveIntersection Inside = Solid.IntersectWithCurve(Probe, Options);
            for (int i = 0; i < Inside.SegmentCount; i++)
            {
                if (Inside.GetCurveSegment(i).GetEndPoint(0).DistanceTo(Point) <= Tolerance) { return true; }
            }
            return false;
        }

        /// <summary>
        /// True when Point lies on the unbounded line through Origin along Direction.
        /// </summary>
        public static bool IsPointOnVector(XYZ Point, XYZ Direction, XYZ Origin)
        {
            return (Point - Origin).CrossProduct(Direction.Normalize()).GetLength() <= Tolerance;
        }

        /// <summary>
        /// True when Point lies within Tolerance of the segment from A to B.
        /// </summary>
        public static bool PointIsOnLine(XYZ Point, XYZ A, XYZ B, double Tolerance)
        {
            XYZ AB = B - A;
            double LengthSquared = AB.DotProduct(AB);
            if (LengthSquared == 0) { return PointIsSameAs(Point, A, Tolerance); }
            double T = Math.Max(0, Math.Min(1, (Point - A).DotProduct(AB) / LengthSquared));
            return PointIsSameAs(Point, A + AB * T, Tolerance);
        }

        public static bool PointIsSameAs(XYZ A, XYZ B, double Tolerance) => A.DistanceTo(B) <= Tolerance;

        /// <summary>
        /// Reorders the curves in place so that each one starts where the one before it ends,
        /// reversing curves where needed.
        /// </summary>
        public static void SortCurvesContiguous(List<Curve> Curves)
        {
            for (int i = 0; i < Curves.Count - 1; i++)
            {
                XYZ End = Curves[i].GetEndPoint(1);
                for (int j = i + 1; j < Curves.Count; j++)
                {
                    Curve Next = Curves[j];
                    if (!PointIsSameAs(Next.GetEndPoint(0), End, Tolerance))
                    {
                        if (!PointIsSameAs(Next.GetEndPoint(1), End, Tolerance)) { continue; }
                        Next = Next.CreateReversed();
                    }
                    Curves[j] = Curves[i + 1];
                    Curves[i + 1] = Next;
                    break;
                }
            }
        }
    }
}
