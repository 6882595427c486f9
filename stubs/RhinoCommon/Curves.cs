// Stand-in for RhinoCommon's curves, surfaces and curve intersections. Every curve is held as a
// polyline of points and is parameterised by arc length, so its Domain is [0, length]; arcs and
// ellipses are sampled into short segments. Only the members that the Grandstand plug-in calls
// are here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public enum CurveOffsetCornerStyle
    {
        Sharp
    }

    public class Curve
    {
        private const double Tiny = 1e-9;

        private readonly List<Point3d> points = new List<Point3d>();

        /// <summary>Consecutive duplicate points are dropped.</summary>
        internal Curve(IEnumerable<Point3d> vertices)
        {
            foreach (var p in vertices)
            {
                if (points.Count == 0 || (p - points[points.Count - 1]).Length > Tiny) points.Add(p);
            }
        }

        public bool IsClosed => points.Count > 2 && (points[0] - points[points.Count - 1]).Length < 1e-6;

        public Interval Domain => new Interval(0, GetLength());

        public Point3d PointAtStart => points[0];

        public Vector3d TangentAtStart => TangentAt(0);

        public double GetLength()
        {
            double length = 0;
            for (int i = 1; i < points.Count; i++) length += (points[i] - points[i - 1]).Length;
            return length;
        }

        public Point3d PointAt(double t)
        {
            int i = Locate(ref t);
            if (i < 0) return points[0];
            var segment = points[i + 1] - points[i];
            return points[i] + segment * (t / segment.Length);
        }

        public Vector3d TangentAt(double t)
        {
            int i = Locate(ref t);
            return i < 0 ? new Vector3d() : Vector3d.Unit(points[i + 1] - points[i]);
        }

        /// <summary>The parameter is the arc length itself.</summary>
        public bool LengthParameter(double segmentLength, out double t)
        {
            t = segmentLength;
            return true;
        }

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = 0;
            double best = double.MaxValue, start = 0;
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var segment = points[i + 1] - points[i];
                double length = segment.Length;
                double along = Math.Max(0, Math.Min(length, Vector3d.Multiply(testPoint - points[i], segment) / length));
                double distance = (points[i] + segment * (along / length) - testPoint).Length;
                if (distance < best)
                {
                    best = distance;
                    t = start + along;
                }
                start += length;
            }
            return points.Count > 1;
        }

        /// <summary>The part from t0 to t1, or null when that part has about no length.</summary>
        public Curve Trim(double t0, double t1)
        {
            if (t1 - t0 < Tiny) return null;
            var part = new List<Point3d> { PointAt(t0) };
            double start = 0;
            for (int i = 1; i < points.Count; i++)
            {
                start += (points[i] - points[i - 1]).Length;
                if (start > t0 && start < t1) part.Add(points[i]);
            }
            part.Add(PointAt(t1));
            return new Curve(part);
        }

        public Curve DuplicateCurve() => new Curve(points);

        public bool Reverse()
        {
            points.Reverse();
            return true;
        }

        public bool Transform(Transform xform)
        {
            for (int i = 0; i < points.Count; i++) points[i] = xform.Apply(points[i]);
            return true;
        }

        public BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(points);

        /// <summary>
        /// Moves each segment by distance along its right-hand normal (segment direction × plane
        /// normal); neighbouring segments meet where their lines cross, and a closed curve stays
        /// closed.
        /// </summary>
        public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            // In this stub, tolerance and cornerStyle are ignored and corners are always sharp,
            // whereas RhinoCommon uses both arguments.
            int count = points.Count - 1;
            if (count < 1) return new Curve[0];
            var direction = new Vector3d[count];
            var shift = new Vector3d[count];
            for (int i = 0; i < count; i++)
            {
                direction[i] = points[i + 1] - points[i];
                shift[i] = Vector3d.Unit(Vector3d.Cross(direction[i], plane.ZAxis)) * distance;
            }

            bool closed = IsClosed;
            var result = new List<Point3d>();
            for (int i = 0; i <= count; i++)
            {
                int before = closed && i == 0 ? count - 1 : i - 1;
                int after = closed && i == count ? 0 : i;
                if (before < 0) result.Add(points[0] + shift[0]);
                else if (after == count) result.Add(points[count] + shift[count - 1]);
                else result.Add(Corner(points[i] + shift[before], direction[before], points[i] + shift[after], direction[after]));
            }
            return new[] { new Curve(result) };
        }

        /// <summary>Where the line through a along da crosses the line through b along db; a when parallel.</summary>
        private static Point3d Corner(Point3d a, Vector3d da, Point3d b, Vector3d db)
        {
            var normal = Vector3d.Cross(da, db);
            double square = Vector3d.Multiply(normal, normal);
            if (square < Tiny * Vector3d.Multiply(da, da) * Vector3d.Multiply(db, db)) return a;
            return a + da * (Vector3d.Multiply(Vector3d.Cross(b - a, db), normal) / square);
        }

        /// <summary>Chains curves whose ends meet within joinTolerance, reversing one where needed.</summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            var left = inputCurves.Where(c => c != null).Select(c => new List<Point3d>(c.points)).ToList();
            var joined = new List<Curve>();
            while (left.Count > 0)
            {
                var chain = left[0];
                left.RemoveAt(0);
                for (int i = 0; i < left.Count; i++)
                {
                    var next = left[i];
                    bool Meet(Point3d a, Point3d b) => (a - b).Length <= joinTolerance;
                    if (Meet(chain[chain.Count - 1], next[next.Count - 1]) || Meet(chain[0], next[0])) next.Reverse();
                    if (Meet(chain[chain.Count - 1], next[0])) chain.AddRange(next);
                    else if (Meet(chain[0], next[next.Count - 1])) chain.InsertRange(0, next);
                    else continue;
                    left.RemoveAt(i);
                    i = -1;
                }
                joined.Add(new Curve(chain));
            }
            return joined.ToArray();
        }

        internal IReadOnlyList<Point3d> Vertices => points;

        public override string ToString() =>
            $"Curve length {GetLength():0.##} {(IsClosed ? "closed" : "open")} from {PointAtStart} to {points[points.Count - 1]}";

        /// <summary>The segment that holds arc length t, with t made relative to its start; -1 for a single point.</summary>
        private int Locate(ref double t)
        {
            t = Math.Max(0, t);
            for (int i = 0; i + 1 < points.Count; i++)
            {
                double length = (points[i + 1] - points[i]).Length;
                if (t < length || i + 2 == points.Count) { t = Math.Min(t, length); return i; }
                t -= length;
            }
            return -1;
        }
    }

    public class LineCurve : Curve
    {
        public LineCurve(Point3d from, Point3d to) : base(new[] { from, to }) { }
    }

    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points) { }
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points) { }
    }

    public class Polyline : List<Point3d>
    {
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(this);
    }

    /// <summary>An arc that starts on the plane's X axis and turns counter-clockwise.</summary>
    public struct Arc
    {
        private readonly Plane plane;
        private readonly double radius, angle;

        public Arc(Plane plane, double radius, double angleRadians)
        {
            this.plane = plane;
            this.radius = radius;
            angle = angleRadians;
        }

        /// <summary>Segments of at most 1°.</summary>
        public NurbsCurve ToNurbsCurve()
        {
            int count = Math.Max(1, (int)Math.Ceiling(angle * 180 / Math.PI - 1e-9));
            var p = plane;
            double r = radius, a = angle;
            return new NurbsCurve(Enumerable.Range(0, count + 1)
                .Select(i => p.PointAt(r * Math.Cos(a * i / count), r * Math.Sin(a * i / count))));
        }
    }

    public struct Ellipse
    {
        private readonly Plane plane;
        private readonly double radius1, radius2;

        public Ellipse(Plane plane, double radius1, double radius2)
        {
            this.plane = plane;
            this.radius1 = radius1;
            this.radius2 = radius2;
        }

        /// <summary>Closed, from origin + radius1 along X, counter-clockwise, in 360 segments.</summary>
        public NurbsCurve ToNurbsCurve()
        {
            var p = plane;
            double r1 = radius1, r2 = radius2;
            return new NurbsCurve(Enumerable.Range(0, 361)
                .Select(i => p.PointAt(r1 * Math.Cos(i * Math.PI / 180), r2 * Math.Sin(i * Math.PI / 180))));
        }
    }

    public struct Rectangle3d
    {
        private readonly Plane plane;
        private readonly Interval x, y;

        public Rectangle3d(Plane plane, Interval xSize, Interval ySize)
        {
            this.plane = plane;
            x = xSize;
            y = ySize;
        }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(new[]
        {
            plane.PointAt(x.Min, y.Min), plane.PointAt(x.Max, y.Min), plane.PointAt(x.Max, y.Max),
            plane.PointAt(x.Min, y.Max), plane.PointAt(x.Min, y.Min)
        });
    }

    /// <summary>The ruled surface between two curves, kept as those two curves.</summary>
    public class NurbsSurface
    {
        private Curve[] edges;

        public static NurbsSurface CreateRuledSurface(Curve curveA, Curve curveB) =>
            curveA == null || curveB == null ? null : new NurbsSurface { edges = new[] { curveA, curveB } };

        public Brep ToBrep() => new Brep(edges);
    }

    public class Brep
    {
        private readonly Curve[] edges;

        internal Brep(Curve[] edges) { this.edges = edges; }

        public BoundingBox GetBoundingBox(bool accurate) =>
            new BoundingBox(edges.Select(e => e.GetBoundingBox(accurate)).SelectMany(box => new[] { box.Min, box.Max }));

        public override string ToString() => $"Brep {GetBoundingBox(true)}";
    }
}

namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        /// <summary>The arc length on the first curve.</summary>
        public double ParameterA { get; internal set; }

        /// <summary>The arc length on the second curve.</summary>
        public double ParameterB { get; internal set; }
    }

    public class CurveIntersections : List<IntersectionEvent>
    {
    }

    public static class Intersection
    {
        /// <summary>
        /// Each place where a segment of curveA passes within tolerance of a segment of curveB.
        /// Parallel segments give no event, and a crossing at a shared vertex may give two.
        /// </summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            // In this stub, overlapTolerance is ignored and parallel, overlapping segments give no
            // event, unlike RhinoCommon, which reports overlaps as intersection events.
            var events = new CurveIntersections();
            var a = curveA.Vertices;
            var b = curveB.Vertices;
            double startA = 0;
            for (int i = 0; i + 1 < a.Count; i++)
            {
                var u = a[i + 1] - a[i];
                double startB = 0;
                for (int j = 0; j + 1 < b.Count; j++)
                {
                    var v = b[j + 1] - b[j];
                    var w = a[i] - b[j];
                    double uu = Vector3d.Multiply(u, u), uv = Vector3d.Multiply(u, v), vv = Vector3d.Multiply(v, v);
                    double uw = Vector3d.Multiply(u, w), vw = Vector3d.Multiply(v, w);
                    double denominator = uu * vv - uv * uv;
                    if (denominator > 1e-12 * uu * vv)
                    {
                        // The closest points of the two lines, as fractions of each segment.
                        double s = (uv * vw - vv * uw) / denominator, t = (uu * vw - uv * uw) / denominator;
                        double slackA = tolerance / Math.Sqrt(uu), slackB = tolerance / Math.Sqrt(vv);
                        s = s < -slackA || s > 1 + slackA ? double.NaN : Math.Max(0, Math.Min(1, s));
                        t = t < -slackB || t > 1 + slackB ? double.NaN : Math.Max(0, Math.Min(1, t));
                        if (!double.IsNaN(s) && !double.IsNaN(t) && (a[i] + u * s - (b[j] + v * t)).Length <= tolerance)
                        {
                            events.Add(new IntersectionEvent { ParameterA = startA + s * Math.Sqrt(uu), ParameterB = startB + t * Math.Sqrt(vv) });
                        }
                    }
                    startB += Math.Sqrt(vv);
                }
                startA += u.Length;
            }
            return events;
        }
    }
}
