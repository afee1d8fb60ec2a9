// Stand-in for the Revit 2026 host API (RevitAPI.dll): curves, planes, solids and boxes (curves and boxes compute; solids stay empty).
using System.Collections;

namespace Autodesk.Revit.DB
{
    public class UV
    {
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);
        public static UV operator *(double s, UV a) => new UV(a.U * s, a.V * s);
    }

    public class BoundingBoxUV
    {
        public UV Min { get; } = new UV(0, 0);
        public UV Max { get; set; } = new UV(0, 0);
    }

    public class Frame
    {
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ) { Origin = origin; BasisX = basisX; BasisY = basisY; BasisZ = basisZ; }
        public XYZ Origin { get; }
        public XYZ BasisX { get; }
        public XYZ BasisY { get; }
        public XYZ BasisZ { get; }
    }

    public abstract class GeometryObject { }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; set; }
    }

    public abstract class Curve : GeometryObject
    {
        public bool IsBound { get; protected set; } = true;
        public abstract XYZ GetEndPoint(int index);
        public abstract double Length { get; }
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract Curve CreateReversed();
        public void MakeUnbound() => IsBound = false;
    }

    public class Line : Curve
    {
        private Line(XYZ origin, XYZ direction, double length, bool bound) { Origin = origin; Direction = direction; length0 = length; IsBound = bound; }
        private readonly double length0;
        public XYZ Origin { get; }
        public XYZ Direction { get; }
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double length = endpoint1.DistanceTo(endpoint2);
            // Revit refuses lines shorter than its short-curve tolerance, which is far above the
            // 1e-9 checked here, so a line Revit would reject can still be built in this stub.
            if (length < 1e-9) throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            return new Line(endpoint1, (endpoint2 - endpoint1).Normalize(), length, true);
        }
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, direction.Normalize(), 0, false);
        public override double Length => IsBound ? length0 : double.PositiveInfinity;
        /// <summary>
        /// An unbound line still gives the origin and a point length0 along here, where Revit
        /// throws for the ends of an unbound curve; after CreateUnbound length0 is 0, so both ends
        /// are the origin.
        /// </summary>
        public override XYZ GetEndPoint(int index) => index == 0 ? Origin : Origin + Direction * length0;
        public override XYZ Evaluate(double parameter, bool normalized) => Origin + Direction * (normalized ? parameter * length0 : parameter);
        public override Curve CreateReversed() => IsBound ? CreateBound(GetEndPoint(1), GetEndPoint(0)) : CreateUnbound(Origin, Direction.Negate());
        public IntersectionResult Project(XYZ point)
        {
            double t = (point - Origin).DotProduct(Direction);
            if (IsBound) t = Math.Clamp(t, 0, length0);
            return new IntersectionResult { XYZPoint = Origin + Direction * t };
        }
    }

    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            this.center = center; this.radius = radius; start = startAngle; end = endAngle; this.xAxis = xAxis.Normalize(); this.yAxis = yAxis.Normalize();
        }
        private readonly XYZ center, xAxis, yAxis;
        private readonly double radius, start, end;
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis) =>
            new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            // Circumcentre of the three points, then angles measured in the arc's own plane.
            XYZ a = end0 - pointOnArc, b = end1 - pointOnArc, n = a.CrossProduct(b);
            // If the three points are collinear, n is zero and the centre comes out NaN here,
            // whereas Revit's Arc.Create throws.
            XYZ center = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(n) / (2 * n.DotProduct(n));
            XYZ x = (end0 - center).Normalize(), y = n.Normalize().CrossProduct(x);
            double Angle(XYZ p) { double t = Math.Atan2((p - center).DotProduct(y), (p - center).DotProduct(x)); return t < 0 ? t + 2 * Math.PI : t; }
            if (Angle(pointOnArc) > Angle(end1)) y = y.Negate();
            return new Arc(center, end0.DistanceTo(center), 0, Angle(end1), x, y);
        }
        private XYZ At(double angle) => center + xAxis * (radius * Math.Cos(angle)) + yAxis * (radius * Math.Sin(angle));
        public override double Length => radius * (end - start);
        public override XYZ GetEndPoint(int index) => At(index == 0 ? start : end);
        public override XYZ Evaluate(double parameter, bool normalized) => At(normalized ? start + parameter * (end - start) : start + parameter / radius);
        public override Curve CreateReversed() => new Arc(center, radius, -end, -start, xAxis, yAxis.Negate());
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();
        public static CurveLoop Create(IList<Curve> curves) { var loop = new CurveLoop(); foreach (var c in curves) loop.Append(c); return loop; }
        public void Append(Curve curve) => curves.Add(curve);
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Plane : GeometryObject
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec, XYZ normal) { Origin = origin; XVec = xVec; YVec = yVec; Normal = normal; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
        public XYZ Normal { get; }
        public static Plane Create(Frame frame) => new Plane(frame.Origin, frame.BasisX, frame.BasisY, frame.BasisZ);
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) =>
            new Plane(origin, basisX.Normalize(), basisY.Normalize(), basisX.CrossProduct(basisY).Normalize());
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ x = (Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).CrossProduct(n).Normalize();
            return new Plane(origin, x, n.CrossProduct(x), n);
        }
    }

    public class MeshTriangle
    {
        private readonly uint[] indices;
        public uint get_Index(int index) => indices[index];
    }

    public class Mesh : GeometryObject
    {
        public IList<XYZ> Vertices { get; } = new List<XYZ>();
        public IList<MeshTriangle> Triangles { get; } = new List<MeshTriangle>();
        public int NumTriangles => Triangles.Count;
        public MeshTriangle get_Triangle(int index) => Triangles[index];
    }

    public class Face : GeometryObject
    {
        /// <summary>
        /// Faces here give an empty mesh, a zero UV box and a normal of BasisZ for any point, where
        /// Revit computes all three from the face's surface.
        /// </summary>
        public Mesh Triangulate(double levelOfDetail) => new Mesh();
        public BoundingBoxUV GetBoundingBox() => new BoundingBoxUV();
        public XYZ ComputeNormal(UV point) => XYZ.BasisZ;
    }

    public class Edge : GeometryObject
    {
        public IList<XYZ> Tessellate() => new List<XYZ>();
    }

    public class FaceArray : List<Face> { }
    public class EdgeArray : List<Edge> { }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
        public EdgeArray Edges { get; } = new EdgeArray();
        /// <summary>
        /// No segments are ever found here, so SegmentCount is always 0, where Revit returns the
        /// parts of the curve that lie inside the solid.
        /// </summary>
        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options) => new SolidCurveIntersection();
    }

    public enum SolidCurveIntersectionMode { CurveSegmentsInside }

    public class SolidCurveIntersectionOptions
    {
        public SolidCurveIntersectionMode ResultType { get; set; }
    }

    public class SolidCurveIntersection
    {
        private readonly List<Curve> segments = new List<Curve>();
        public int SegmentCount => segments.Count;
        public Curve GetCurveSegment(int index) => segments[index];
    }

    public static class SolidUtils
    {
        /// <summary>
        /// Faces and edges added to the input solid are not carried over: an empty solid comes back
        /// whatever the transform, where Revit returns a transformed copy.
        /// </summary>
        public static Solid CreateTransformed(Solid solid, Transform transform) => new Solid();
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist) => new Solid();
        public static Solid CreateBlendGeometry(CurveLoop firstLoop, CurveLoop secondLoop, ICollection<VertexPair> vertexPairs) => new Solid();
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle) => new Solid();
    }

    public class VertexPair { }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        public List<GeometryObject> Objects { get; } = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() => Objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
    }

    public class BoundingBoxContainsPointFilter : ElementFilter
    {
        private readonly XYZ point;
        private readonly double tolerance;
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance) { this.point = point; this.tolerance = tolerance; }
        public override bool PassesFilter(Element element)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box == null) return false;
            XYZ p = box.Transform.Inverse.OfPoint(point);
            return p.X >= box.Min.X - tolerance && p.X <= box.Max.X + tolerance && p.Y >= box.Min.Y - tolerance && p.Y <= box.Max.Y + tolerance
                && p.Z >= box.Min.Z - tolerance && p.Z <= box.Max.Z + tolerance;
        }
    }

    public class ColorWithTransparency
    {
        public ColorWithTransparency(uint red, uint green, uint blue, uint transparency) { }
    }
}
