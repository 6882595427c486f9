/*
 * Produces an equal-riser grandstand section by passing the focus point, first-row placement, tier
 * string and step dimensions to CValueEngine.ComputeFixedC. The per-row C-values it returns are
 * then checked against C Min. Rows below the limit raise warnings, capped at five individual
 * messages plus one summary. The result is wrapped in GH_GrandstandData so the 3D and capacity
 * components can read it. Its profile, sightlines, eye points, C-values and riser heights are also
 * output directly.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grandstand.Core;

namespace Grandstand.Components;

public class FixedCProfileComponent : GH_Component
{
    public FixedCProfileComponent()
        : base("Fixed C Profile", "GS_FixC",
               "Generates grandstand profile with equal riser heights. C-Value varies per row. Warns if C drops below C_min. Use for simple, uniform-slope grandstands.",
               "Grandstand", "\u200B\u200BProfile")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddPointParameter("Focus Point", "FP", "Focus point at the stage edge (from Stage Setup component)", GH_ParamAccess.item, Point3d.Origin);
        pManager.AddNumberParameter("First Row Distance", "FD", "Horizontal distance from focus point to first row toe (mm)", GH_ParamAccess.item, 5000);
        pManager.AddNumberParameter("First Row Height", "FH", "Height from stage level to first row tread surface (mm)", GH_ParamAccess.item, 500);
        pManager.AddTextParameter("Tiers Config", "TC", "Tier layout: comma-separated. Numbers = seat rows, W = walkway. Example: '10,W,8,W,12'", GH_ParamAccess.item, "10,W,10");
        pManager.AddNumberParameter("Tread Depth", "TD", "Horizontal depth of each seating row (mm). Typical: 750-900mm.", GH_ParamAccess.item, 800);
        pManager.AddNumberParameter("Walkway Width", "WW", "Width of walkways between tiers (mm). Typical: 1500-2500mm.", GH_ParamAccess.item, 2000);
        pManager.AddNumberParameter("Eye Height", "EH", "Seated spectator eye height above tread surface (mm). Standard: 1200mm.", GH_ParamAccess.item, 1200);
        pManager.AddNumberParameter("C Min", "CM", "Minimum acceptable C-Value (mm). The component calculates a fixed riser height for each tier such that the last row of the tier has exactly this C-Value.", GH_ParamAccess.item, 60);
        pManager.AddNumberParameter("Walkway Step", "WS", "Height step-up immediately after a walkway (mm). Set to 0 to auto-calculate based on C-Value.", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddGenericParameter("Data", "D", "Grandstand data for 3D and Capacity components", GH_ParamAccess.item);
        pManager.AddCurveParameter("Profile", "P", "2D section profile polyline", GH_ParamAccess.item);
        pManager.AddLineParameter("Sightlines", "S", "Sightlines from each spectator to the focus point", GH_ParamAccess.list);
        pManager.AddPointParameter("Eye Points", "EP", "Eye positions of spectators", GH_ParamAccess.list);
        pManager.AddNumberParameter("C-Values", "CV", "Actual C-Values per row (mm). Varies with fixed risers.", GH_ParamAccess.list);
        pManager.AddNumberParameter("Riser Heights", "RH", "Riser heights per row (mm). All equal in fixed mode.", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        Point3d focusPoint = Point3d.Origin;
        double firstRowDist = 5000;
        double firstRowHeight = 500;
        double treadDepth = 800;
        double walkwayWidth = 2000;
        double eyeHeight = 1200;
        double cMin = 60;
        double walkwayStepParam = 0;
        string tiersConfig = "10,W,10";

        DA.GetData(0, ref focusPoint);
        DA.GetData(1, ref firstRowDist);
        DA.GetData(2, ref firstRowHeight);
        DA.GetData(3, ref tiersConfig);
        DA.GetData(4, ref treadDepth);
        DA.GetData(5, ref walkwayWidth);
        DA.GetData(6, ref eyeHeight);
        DA.GetData(7, ref cMin);
        DA.GetData(8, ref walkwayStepParam);

        // Only the first row distance is validated; a zero or negative value stops the solve with
        // an error before the engine runs.
        if (firstRowDist <= 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "First Row Distance must be positive.");
            return;
        }

        GrandstandProfileData result = CValueEngine.ComputeFixedC(
            focusPoint, firstRowDist, firstRowHeight, tiersConfig,
            treadDepth, walkwayWidth, eyeHeight, cMin, walkwayStepParam);

        // When the engine reports zero seat rows, nothing is output and the tier string is flagged
        // as the likely cause.
        if (result.TotalSeatRows == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No seating rows generated. Check Tiers Config.");
            return;
        }

        // C-Value warnings (in fixed mode, this indicates rows near the top have poor sightlines)
        int cWarningCount = 0;
        for (int i = 0; i < result.ActualCValues.Count; i++)
        {
            double c = result.ActualCValues[i];
            // The 0.01 mm margin keeps rows whose C equals C Min up to rounding from being
            // flagged. NaN values are skipped and never counted.
            if (!double.IsNaN(c) && c < cMin - 0.01)
            {
                cWarningCount++;
                // Only the first five offending rows get their own message. With eight such rows,
                // rows one to five are listed and the summary below reports 3 more.
                if (cWarningCount <= 5)
                {
                    // TierIndex is zero-based per row, so 1 is added for display, as with the row
                    // number.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        $"Row {i + 1} (Tier {result.TierIndex[i] + 1}): C = {c:F1}mm < C_min ({cMin:F0}mm). " +
                        $"Sightline may be obstructed!");
                }
            }
        }
        if (cWarningCount > 5)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                $"... and {cWarningCount - 5} more rows with C < C_min. " +
                $"Consider increasing Riser Height or switching to Variable C mode.");
        }

        // Wrapping the result lets downstream components unwrap it through Value, as the 3D and
        // capacity components do.
        DA.SetData(0, new GH_GrandstandData(result));
        DA.SetData(1, result.Profile.ToNurbsCurve());
        DA.SetDataList(2, result.Sightlines);
        DA.SetDataList(3, result.EyePoints);
        DA.SetDataList(4, result.ActualCValues);
        DA.SetDataList(5, result.RiserHeights);
    }

    protected override System.Drawing.Bitmap Icon => Icons.FixedCIcon;
    /// <summary>
    /// The GUID identifies this component in saved definitions; changing it breaks existing files
    /// that reference it.
    /// </summary>
    public override Guid ComponentGuid => new Guid("A1B2C3D4-3333-4444-AAAA-333333333333");
}
