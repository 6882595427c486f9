// Stand-in for RhinoCommon, the geometry library of the Rhino CAD program, which no registry
// serves and which does not run without Rhino. It holds only the points, vectors, planes and
// transforms that the Grandstand plug-in calls, and does their real arithmetic.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rhino
{
    /// <summary>Stand-in: no document is open, so ActiveDoc is always null.</summary>
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc => null;

        public double ModelAbsoluteTolerance { get; set; } = 0.01;
    }
}

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Point3d Origin => new Point3d(0, 0, 0);
        /// <summary>
        /// Unset here holds NaN in each coordinate. RhinoCommon's Point3d.Unset instead holds its
        /// finite unset-value constant, a large negative number. So code that compares coordinates
        /// against that constant, or tests them for NaN, gives different answers here than under
        /// Rhino.
        /// </summary>
        public static Point3d Unset => new Point3d(double.NaN, double.NaN, double.NaN);

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.###},{1:0.###},{2:0.###}", X, Y, Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool Unitize()
        {
            double length = Length;
            if (length == 0) return false;
            X /= length; Y /= length; Z /= length;
            return true;
        }

        public bool Reverse() { X = -X; Y = -Y; Z = -Z; return true; }

        public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);

        /// <summary>The dot product.</summary>
        public static double Multiply(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        internal static Vector3d Cross(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        internal static Vector3d Unit(Vector3d v) { v.Unitize(); return v; }
    }

    public struct Line
    {
        public Line(Point3d from, Point3d to) { From = from; To = to; }

        public Point3d From { get; set; }
        public Point3d To { get; set; }

        public Point3d PointAt(double t) => From + (To - From) * t;

        public override string ToString() => $"Line {From} to {To}";
    }

    public struct Interval
    {
        public Interval(double min, double max) { Min = min; Max = max; }

        public double Min { get; }
        public double Max { get; }
    }

    public struct BoundingBox
    {
        internal BoundingBox(IEnumerable<Point3d> points)
        {
            Min = new Point3d(double.MaxValue, double.MaxValue, double.MaxValue);
            Max = new Point3d(double.MinValue, double.MinValue, double.MinValue);
            foreach (var p in points)
            {
                Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
                Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
            }
        }

        public Point3d Min { get; }
        public Point3d Max { get; }
        public Point3d Center => new Point3d((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);

        public override string ToString() => $"box {Min} to {Max}";
    }

    public struct Plane
    {
        /// <summary>A plane through origin with the given normal; the world Z normal gives world X and Y.</summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            var z = Vector3d.Unit(normal);
            var x = Vector3d.Cross(Vector3d.ZAxis, z);
            x = x.Length < 1e-12 ? Vector3d.XAxis : Vector3d.Unit(x);
            Origin = origin; XAxis = x; YAxis = Vector3d.Cross(z, x); ZAxis = z;
        }

        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            var x = Vector3d.Unit(xDirection);
            var z = Vector3d.Unit(Vector3d.Cross(x, yDirection));
            Origin = origin; XAxis = x; YAxis = Vector3d.Cross(z, x); ZAxis = z;
        }

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.ZAxis);

        internal Point3d Origin { get; }
        internal Vector3d XAxis { get; }
        internal Vector3d YAxis { get; }
        internal Vector3d ZAxis { get; }

        internal Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
    }

    /// <summary>An affine transform: a 3×3 matrix followed by a translation.</summary>
    public struct Transform
    {
        private double[,] m;

        public static Transform Translation(double dx, double dy, double dz) =>
            new Transform { m = new double[,] { { 1, 0, 0, dx }, { 0, 1, 0, dy }, { 0, 0, 1, dz } } };

        /// <summary>Turns counter-clockwise by angleRadians about axis through centre.</summary>
        public static Transform Rotation(double angleRadians, Vector3d axis, Point3d centre)
        {
            var k = Vector3d.Unit(axis);
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), t = 1 - c;
            var r = new double[,]
            {
                { c + k.X * k.X * t, k.X * k.Y * t - k.Z * s, k.X * k.Z * t + k.Y * s, 0 },
                { k.Y * k.X * t + k.Z * s, c + k.Y * k.Y * t, k.Y * k.Z * t - k.X * s, 0 },
                { k.Z * k.X * t - k.Y * s, k.Z * k.Y * t + k.X * s, c + k.Z * k.Z * t, 0 }
            };
            var x = new Transform { m = r };
            var moved = x.Apply(centre);
            r[0, 3] = centre.X - moved.X;
            r[1, 3] = centre.Y - moved.Y;
            r[2, 3] = centre.Z - moved.Z;
            return x;
        }

        internal Point3d Apply(Point3d p)
        {
            var v = new double[3];
            for (int i = 0; i < 3; i++) v[i] = m[i, 0] * p.X + m[i, 1] * p.Y + m[i, 2] * p.Z + m[i, 3];
            return new Point3d(v[0], v[1], v[2]);
        }
    }
}
