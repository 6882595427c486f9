/*
 * Builds the 3D grandstand from a 2D section. Each consecutive pair of profile points is placed on
 * copies of the stage curve, offset by each point's horizontal distance from the focus point and
 * lifted to its height. A ruled surface is then spanned between the two copies. Each distinct
 * offset distance is computed once and reused. A second pass draws one sightline per eye point
 * along the X axis to the focus point, reversed when Flip is set.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grandstand.Core;

namespace Grandstand.Components;

public class Build3DComponent : GH_Component
{
    public Build3DComponent()
        : base("Grandstand 3D", "GS_3D",
               "Creates 3D grandstand with proper seat layout, radial aisles, and section divisions. Each row offsets from stage curve.",
               "Grandstand", "\u200BBuild")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddGenericParameter("Data", "D", "Grandstand data from profile component (Variable C or Fixed C)", GH_ParamAccess.item);
        pManager.AddCurveParameter("Stage Curve", "SC", "Stage edge curve (from Stage Setup).", GH_ParamAccess.item);
        pManager.AddBooleanParameter("Flip", "F", "Flip offset direction if grandstand appears on the wrong side.", GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddBrepParameter("Surfaces", "S", "3D grandstand stepped surfaces (treads and risers)", GH_ParamAccess.list);
        pManager.AddLineParameter("Sightlines 3D", "SL", "One column of sightlines at the center of the grandstand", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        GH_GrandstandData data = null;
        Curve stageCurve = null;
        bool flip = false;

        if (!DA.GetData(0, ref data)) return;
        if (!DA.GetData(1, ref stageCurve)) return;
        DA.GetData(2, ref flip);

        GrandstandProfileData inData = data?.Value;
        // At least two profile points are needed to form a single segment.
        if (inData == null || inData.Profile == null || inData.Profile.Count < 2)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grandstand data.");
            return;
        }

        // Falls back to 0.01 when no Rhino document is open, so the offsets still get a tolerance.
        double tol = Rhino.RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.01;

        int offsetSign = StadiumGeometry.DetermineOffsetSign(stageCurve, inData.FocusPoint, tol);

        var offsetCache = new Dictionary<long, Curve>();
        Curve GetCachedOffset(double dist)
        {
            // Rounding dist * 100 makes distances within about 0.005 share one curve: 5000.004 and
            // 5000.0 both give key 500000.
            long key = (long)Math.Round(dist * 100);
            if (!offsetCache.ContainsKey(key))
                offsetCache[key] = StadiumGeometry.OffsetCurveAtHeight(stageCurve, dist, 0, offsetSign, flip, tol);
            return offsetCache[key];
        }

        // 1. Build 3D Surfaces
        List<Brep> treadsAndRisers = new List<Brep>();
        Point3d[] profilePoints = inData.Profile.ToArray();

        for (int i = 0; i < profilePoints.Length - 1; i++)
        {
            Point3d pA = profilePoints[i];
            Point3d pB = profilePoints[i + 1];

            double distA = pA.X - inData.FocusPoint.X;
            double distB = pB.X - inData.FocusPoint.X;
            // Points on the near side of the focus are treated as distance 0 rather than
            // offsetting in the opposite direction.
            if (distA < 0) distA = 0;
            if (distB < 0) distB = 0;

            Curve curveA = GetCachedOffset(distA);
            Curve curveB = GetCachedOffset(distB);

            if (curveA != null && curveB != null)
            {
                // The cached curve is copied before it is lifted. Transforming it in place would
                // move the shared cache entry, and every later segment at that distance would land
                // at the wrong height.
                Curve cA = curveA.DuplicateCurve();
                cA.Transform(Transform.Translation(0, 0, pA.Z));

                Curve cB = curveB.DuplicateCurve();
                cB.Transform(Transform.Translation(0, 0, pB.Z));

                // When both points share X, the two curves are the same offset at two heights and
                // the surface is vertical. When they share Z, it is a flat band between two
                // offsets.
                var ruled = NurbsSurface.CreateRuledSurface(cA, cB);
                if (ruled != null)
                    treadsAndRisers.Add(ruled.ToBrep());
            }
        }

        // 2. Create 3D Centerline Sightlines
        List<Line> sightlines = new List<Line>();
        Point3d focus = inData.FocusPoint;

        Vector3d dir = Vector3d.XAxis;
        if (flip) dir.Reverse();

        foreach (Point3d eye in inData.EyePoints)
        {
            double distToFocus = eye.X - inData.FocusPoint.X;
            // Example: focus (0,0,0) and eye (6000,0,1700) give the target (6000,0,1700), or
            // (-6000,0,1700) with Flip. The target keeps the focus Y, since only the X axis is
            // used.
            Point3d target = new Point3d(focus.X + dir.X * distToFocus, focus.Y + dir.Y * distToFocus, eye.Z);
            sightlines.Add(new Line(target, focus));
        }

        DA.SetDataList(0, treadsAndRisers);
        DA.SetDataList(1, sightlines);
    }

    protected override System.Drawing.Bitmap Icon => Icons.Build3DIcon;
    public override Guid ComponentGuid => new Guid("A1B2C3D4-4444-4444-AAAA-444444444444");
}
