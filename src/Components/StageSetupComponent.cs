/*
 * Turns a chosen auditorium type and its dimensions into a stage edge curve, a focus point and a
 * stage centre. SolveInstance reads the seven inputs and rejects a non-positive width. It then
 * switches on the type to one builder per layout, and each builder returns a tuple of curve, focus
 * point and display name. Every builder sets Z to the stage height, so the focus point used for
 * sightlines sits on the stage surface. A null curve stops the solve with an error before any
 * output is set; otherwise the stage centre is the origin's X and Y at stage height.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Grandstand.Components
{
    /// <summary>
    /// Grandstand Stage Setup Component
    /// Type 0 = End stage, 1 = Thrust, 2 = Arena/Grid, 3 = Fan-shaped, 4 = Horseshoe,
    /// 5 = Circus Ring (42ft standard, audience arc), 6 = Custom Curve
    /// </summary>
    public class StageSetupComponent : GH_Component
    {
        public StageSetupComponent()
          : base("Stage Setup", "GS_Stage",
              "Defines stage geometry and focus point based on standard auditorium types. " +
              "Types: 0=End, 1=Thrust, 2=Arena, 3=Fan, 4=Horseshoe, 5=Circus Ring, 6=Custom.",
              "Grandstand", "\u200B\u200B\u200BSetup")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads these inputs by position, 0 through 6, so inserting or
            // reordering a parameter here means shifting every DA.GetData index to match.
            pManager.AddIntegerParameter("Type", "T",
                "Auditorium type:\n0 = End Stage (audience 1 side)\n1 = Thrust Stage (audience 3 sides, U-shape)\n" +
                "2 = Arena (audience 360°, circle)\n3 = Fan-shaped (arc)\n4 = Horseshoe (240° arc)\n" +
                "5 = Circus Ring (42ft standard, audience arc)\n6 = Custom Curve", GH_ParamAccess.item, 0);
            // Width plays a different role per type: the full length of the End stage line, the
            // front edge of the Thrust, twice the second ellipse semi-axis for Arena, and the
            // diameter for Fan, Horseshoe and Circus Ring.
            pManager.AddNumberParameter("Width", "W",
                "Stage width (mm). For Circus Ring: diameter of ring.", GH_ParamAccess.item, 12000.0);
            // Depth is read by the Thrust builder as how far the side edges run back from the
            // front, and by the Arena builder as twice the first ellipse semi-axis.
            pManager.AddNumberParameter("Depth", "Dp",
                "Stage depth (mm). Used for Thrust and Arena types.", GH_ParamAccess.item, 8000.0);
            pManager.AddNumberParameter("Stage Height", "SH",
                "Height of the stage surface above ground (mm). Focus point Z = this value.", GH_ParamAccess.item, 0.0);
            pManager.AddPointParameter("Origin", "O",
                "Origin point for stage placement. Default: World Origin.", GH_ParamAccess.item, Point3d.Origin);
            // SolveInstance clamps this angle to 180–360 degrees only in the Circus Ring branch.
            pManager.AddNumberParameter("Angle", "A",
                "Audience arc angle in degrees (used for Circus Ring Type 5). Default 300° leaves 60° for backstage. Range: 180-360.",
                GH_ParamAccess.item, 300.0);
            pManager.AddCurveParameter("Custom Curve", "CC",
                "Custom stage edge curve (only used when Type = 6).", GH_ParamAccess.item);
            // Index 6 is the custom curve; marking it optional lets types 0 to 5 solve without a
            // curve connected, while the other inputs fall back to their registered defaults.
            pManager[6].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // SolveInstance writes these outputs by position 0 to 3, so their order must match the
            // DA.SetData calls.
            pManager.AddPointParameter("Focus Point", "FP",
                "Focus point on the stage edge for C-Value sightline calculations.", GH_ParamAccess.item);
            pManager.AddCurveParameter("Stage Curve", "SC",
                "Stage edge curve used for grandstand row offsetting.", GH_ParamAccess.item);
            pManager.AddTextParameter("Stage Type", "ST",
                "Name of the selected stage type.", GH_ParamAccess.item);
            pManager.AddPointParameter("Stage Center", "SC_Pt",
                "Center point of the stage. Use as Layout Focus Point for radial aisle distribution and L Max measurement.",
                GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These initial values repeat the registered defaults; a GetData call that fails
            // leaves its local unchanged, so the solve still has a usable value.
            int type = 0;
            double width = 12000.0;
            double stageDepth = 8000.0;
            double stageHeight = 0.0;
            double arcAngle = 300.0;
            Point3d origin = Point3d.Origin;
            Curve customCurve = null;
            DA.GetData(0, ref type);
            DA.GetData(1, ref width);
            DA.GetData(2, ref stageDepth);
            DA.GetData(3, ref stageHeight);
            DA.GetData(4, ref origin);
            DA.GetData(5, ref arcAngle);
            // customCurve stays null when nothing is connected, and CreateCustom turns that into a
            // null curve result.
            DA.GetData(6, ref customCurve);
            // Validate
            if (width <= 0.0)
            {
                // Width is the only dimension checked here; a zero or negative value ends the
                // solve before any builder runs, leaving all outputs empty.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Width must be positive.");
                return;
            }
            Curve stageCurve;
            Point3d focusPoint;
            string stageName;
            // Each case deconstructs the builder's returned tuple straight into the three locals
            // declared above.
            switch (type)
            {
                case 0:
                    (stageCurve, focusPoint, stageName) = CreateEndStage(origin, width, stageHeight);
                    break;
                case 1:
                    (stageCurve, focusPoint, stageName) = CreateThrustStage(origin, width, stageDepth, stageHeight);
                    break;
                case 2:
                    (stageCurve, focusPoint, stageName) = CreateArena(origin, width, stageDepth, stageHeight);
                    break;
                case 3:
                    (stageCurve, focusPoint, stageName) = CreateFanShaped(origin, width, stageDepth, stageHeight);
                    break;
                case 4:
                    (stageCurve, focusPoint, stageName) = CreateHorseshoe(origin, width, stageDepth, stageHeight);
                    break;
                case 5:
                    // Circus Ring: clamp angle to sensible range
                    if (arcAngle < 180.0) arcAngle = 180.0;
                    // The clamp runs before the builder, so the generated name shows the clamped
                    // angle: an input of 400 becomes a full 360-degree ring, and 90 becomes 180.
                    if (arcAngle > 360.0) arcAngle = 360.0;
                    (stageCurve, focusPoint, stageName) = CreateCircusRing(origin, width, stageHeight, arcAngle);
                    break;
                case 6:
                    (stageCurve, focusPoint, stageName) = CreateCustom(customCurve, stageHeight);
                    break;
                default:
                    // Any other integer, negatives included, reports an error and leaves every
                    // output unset.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Unknown type {type}. Use 0-6.");
                    return;
            }
            // CreateCustom returns a null curve when no curve is connected, and that case ends the
            // solve here.
            if (stageCurve == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create stage curve. Check inputs.");
                return;
            }
            // The centre depends only on the origin and stage height, not on the built geometry,
            // so for type 6 it does not follow where the custom curve lies.
            Point3d stageCenter = new Point3d(origin.X, origin.Y, stageHeight);
            DA.SetData(0, focusPoint);
            DA.SetData(1, stageCurve);
            DA.SetData(2, stageName);
            DA.SetData(3, stageCenter);
        }
        /// <summary>
        /// Builds a straight segment along world Y through the origin at stage height; a width of
        /// 12000 runs it from origin Y minus 6000 to plus 6000, with the focus at its midpoint.
        /// </summary>
        private (Curve, Point3d, string) CreateEndStage(Point3d origin, double width, double stageH)
        {
            Point3d p1 = new Point3d(origin.X, origin.Y - width / 2.0, stageH);
            Point3d p2 = new Point3d(origin.X, origin.Y + width / 2.0, stageH);
            LineCurve lc = new LineCurve(p1, p2);
            Point3d fp = new Point3d(origin.X, origin.Y, stageH);
            return (lc, fp, "End Stage");
        }
        /// <summary>
        /// Traces three sides of a rectangle as an open polyline: the front edge at origin X, with
        /// two sides running back by depth in minus X. For width 12000 and depth 8000 the points
        /// relative to the origin are (-8000, 6000), (0, 6000), (0, -6000), (-8000, -6000). The
        /// focus is the midpoint of the front edge.
        /// </summary>
        private (Curve, Point3d, string) CreateThrustStage(Point3d origin, double width, double depth, double stageH)
        {
            var pts = new List<Point3d>
        {
            new Point3d(origin.X - depth, origin.Y + width / 2.0, stageH),
            new Point3d(origin.X, origin.Y + width / 2.0, stageH),
            new Point3d(origin.X, origin.Y - width / 2.0, stageH),
            new Point3d(origin.X - depth, origin.Y - width / 2.0, stageH)
        };
            PolylineCurve pc = new PolylineCurve(pts);
            Point3d fp = new Point3d(origin.X, origin.Y, stageH);
            return (pc, fp, "Thrust Stage");
        }
        /// <summary>
        /// Builds a closed ellipse centred on the origin at stage height with semi-axes depth/2 and
        /// width/2. The focus sits depth/2 along world plus X from the centre, so a depth of 8000
        /// puts it 4000 away.
        /// </summary>
        private (Curve, Point3d, string) CreateArena(Point3d origin, double width, double depth, double stageH)
        {
            double a = depth / 2.0;
            double b = width / 2.0;
            Plane plane = new Plane(new Point3d(origin.X, origin.Y, stageH), Vector3d.ZAxis);
            Ellipse ellipse = new Ellipse(plane, a, b);
            NurbsCurve nc = ellipse.ToNurbsCurve();
            Point3d fp = new Point3d(origin.X + a, origin.Y, stageH);
            return (nc, fp, "Arena");
        }
        /// <summary>
        /// Radius is width/2, and the sweep is endAngle minus startAngle, 2π/3 + π/3 = π, a half
        /// circle. The arc is built from the plane's X axis and then rotated by minus 60 degrees
        /// about the vertical through the centre, so it runs from -60 to +120 degrees. The
        /// half-length point, and so the focus, lies at +30 degrees on the radius.
        /// </summary>
        private (Curve, Point3d, string) CreateFanShaped(Point3d origin, double width, double depth, double stageH)
        {
            double radius = width / 2.0;
            double startAngle = -Math.PI / 3.0;
            double endAngle = 2.0 * Math.PI / 3.0;
            Plane plane = new Plane(new Point3d(origin.X, origin.Y, stageH), Vector3d.ZAxis);
            Arc arc = new Arc(plane, radius, endAngle - startAngle);
            NurbsCurve nc = arc.ToNurbsCurve();
            var xform = Transform.Rotation(startAngle, Vector3d.ZAxis, new Point3d(origin.X, origin.Y, stageH));
            nc.Transform(xform);
            // Focus point at the center of the arc path
            double midParam;
            // LengthParameter turns half the curve length into a parameter, so the focus is the
            // midpoint by distance along the arc rather than by parameter value.
            nc.LengthParameter(nc.GetLength() * 0.5, out midParam);
            Point3d fp = nc.PointAt(midParam);
            return (nc, fp, "Fan-shaped");
        }
        /// <summary>
        /// Builds a 240-degree arc (4π/3) of radius width/2 and rotates it by minus 120 degrees, so
        /// it runs symmetrically from -120 to +120 degrees about the plane's X axis. Its
        /// half-length focus therefore lies on that axis, one radius from the centre.
        /// </summary>
        private (Curve, Point3d, string) CreateHorseshoe(Point3d origin, double width, double depth, double stageH)
        {
            double radius = width / 2.0;
            double arcAngle = 4.0 * Math.PI / 3.0;
            double rotation = -arcAngle / 2.0;
            Plane plane = new Plane(new Point3d(origin.X, origin.Y, stageH), Vector3d.ZAxis);
            Arc arc = new Arc(plane, radius, arcAngle);
            NurbsCurve nc = arc.ToNurbsCurve();
            var xform = Transform.Rotation(rotation, Vector3d.ZAxis, new Point3d(origin.X, origin.Y, stageH));
            nc.Transform(xform);
            // Focus point at the center of the arc path
            double midParam;
            nc.LengthParameter(nc.GetLength() * 0.5, out midParam);
            Point3d fp = nc.PointAt(midParam);
            return (nc, fp, "Horseshoe");
        }
        /// <summary>
        /// Works on a duplicate, so moving the curve does not alter the connected input. The copy
        /// is shifted vertically until its start point's Z equals the stage height, but only when
        /// they differ by more than 0.001. Only the start point is compared, so other points keep
        /// their Z offsets from it.
        /// </summary>
        private (Curve, Point3d, string) CreateCustom(Curve customCurve, double stageH)
        {
            if (customCurve == null)
            {
                return (null, Point3d.Origin, "Custom Curve (No Curve!)");
            }
            Curve c = customCurve.DuplicateCurve();
            double curZ = c.PointAtStart.Z;
            if (Math.Abs(stageH - curZ) > 0.001)
            {
                var xform = Transform.Translation(0, 0, stageH - curZ);
                c.Transform(xform);
            }
            // Determine focus point: sampled curve point with the greatest X
            Point3d fp = c.PointAtStart;
            double dMin = c.Domain.Min;
            double dMax = c.Domain.Max;
            double maxX = fp.X;
            // Samples evenly in parameter space: 201 points including both ends, which is a step
            // of 0.005 on a 0 to 1 domain. The focus is therefore the best sample, not an exact
            // extreme point.
            int samples = 200;
            for (int i = 0; i <= samples; i++)
            {
                double t = dMin + (dMax - dMin) * i / samples;
                Point3d pt = c.PointAt(t);
                // The strict comparison keeps the earliest sample on ties, so when several samples
                // share the greatest X, the first one reached along the curve becomes the focus.
                if (pt.X > maxX)
                {
                    maxX = pt.X;
                    fp = pt;
                }
            }
            // The focus Z is forced to the stage height regardless of where the sampled point lies
            // vertically.
            return (c, new Point3d(fp.X, fp.Y, stageH), "Custom Curve");
        }
        /// <summary>
        /// Converts the clamped angle to radians and rotates the arc by minus half of it, so the
        /// seating arc is symmetric about the plane's X axis and its half-length focus lies on that
        /// axis at the radius. For example, 300 degrees with width 12000 spans -150 to +150 degrees
        /// with radius 6000. That leaves a 60-degree gap opposite the focus and gives the name
        /// "Circus Ring (300°, Ø12.0m)", since the width is divided by 1000.
        /// </summary>
        private (Curve, Point3d, string) CreateCircusRing(Point3d origin, double diameter, double stageH, double angleDeg)
        {
            double radius = diameter / 2.0;
            double arcAngle = angleDeg * Math.PI / 180.0;
            double rotation = -arcAngle / 2.0;
            Plane plane = new Plane(new Point3d(origin.X, origin.Y, stageH), Vector3d.ZAxis);
            Arc arc = new Arc(plane, radius, arcAngle);
            NurbsCurve nc = arc.ToNurbsCurve();
            var xform = Transform.Rotation(rotation, Vector3d.ZAxis, new Point3d(origin.X, origin.Y, stageH));
            nc.Transform(xform);
            double midParam;
            nc.LengthParameter(nc.GetLength() * 0.5, out midParam);
            Point3d fp = nc.PointAt(midParam);
            string name = $"Circus Ring ({angleDeg:F0}°, Ø{diameter / 1000.0:F1}m)";
            return (nc, fp, name);
        }
        protected override System.Drawing.Bitmap Icon => Icons.StageSetupIcon;
        public override Guid ComponentGuid => new Guid("A1B2C3D4-1111-4444-AAAA-111111111111");
    }
}
