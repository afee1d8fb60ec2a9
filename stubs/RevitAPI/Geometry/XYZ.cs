// Stand-in for the Revit 2026 host API (RevitAPI.dll): XYZ and Transform, computed for real.
namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public XYZ Add(XYZ s) => new XYZ(X + s.X, Y + s.Y, Z + s.Z);
        public XYZ Subtract(XYZ s) => new XYZ(X - s.X, Y - s.Y, Z - s.Z);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ s) => X * s.X + Y * s.Y + Z * s.Z;
        public XYZ CrossProduct(XYZ s) => new XYZ(Y * s.Z - Z * s.Y, Z * s.X - X * s.Z, X * s.Y - Y * s.X);
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { double l = GetLength(); return l < 1e-12 ? new XYZ(X, Y, Z) : this / l; }
        public double DistanceTo(XYZ s) => Subtract(s).GetLength();
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsAlmostEqualTo(XYZ s) => IsAlmostEqualTo(s, 1e-9);
        public bool IsAlmostEqualTo(XYZ s, double tolerance) => Math.Abs(X - s.X) <= tolerance && Math.Abs(Y - s.Y) <= tolerance && Math.Abs(Z - s.Z) <= tolerance;
        public double AngleTo(XYZ s)
        {
            double d = GetLength() * s.GetLength();
            return d < 1e-12 ? 0 : Math.Acos(Math.Clamp(DotProduct(s) / d, -1.0, 1.0));
        }
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = this - n * DotProduct(n), b = right - n * right.DotProduct(n);
            double angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }
        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double v) => new XYZ(a.X * v, a.Y * v, a.Z * v);
        public static XYZ operator /(XYZ a, double v) => new XYZ(a.X / v, a.Y / v, a.Z / v);
        public override string ToString() => $"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})";
    }

    public class Transform
    {
        private Transform(XYZ origin, XYZ x, XYZ y, XYZ z) { Origin = origin; BasisX = x; BasisY = y; BasisZ = z; }
        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ k = axis.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            XYZ Rot(XYZ v) => v * c + k.CrossProduct(v) * s + k * (k.DotProduct(v) * (1 - c));
            var r = new Transform(XYZ.Zero, Rot(XYZ.BasisX), Rot(XYZ.BasisY), Rot(XYZ.BasisZ));
            r.Origin = origin - r.OfVector(origin);
            return r;
        }
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Multiply(Transform right) =>
            new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));
        public Transform Inverse
        {
            get
            {
                XYZ x = BasisX, y = BasisY, z = BasisZ;
                double det = x.DotProduct(y.CrossProduct(z));
                XYZ r0 = y.CrossProduct(z) / det, r1 = z.CrossProduct(x) / det, r2 = x.CrossProduct(y) / det;
                var inv = new Transform(XYZ.Zero, new XYZ(r0.X, r1.X, r2.X), new XYZ(r0.Y, r1.Y, r2.Y), new XYZ(r0.Z, r1.Z, r2.Z));
                inv.Origin = inv.OfVector(Origin).Negate();
                return inv;
            }
        }
    }
}
