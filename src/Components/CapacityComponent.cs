/*
 * Computes seating capacity by passing the profile data, stage curve and seat parameters to
 * SeatingLayoutEngine.ComputeLayout. Its per-row seat counts are then regrouped by tier, each
 * row's horizontal distance to the focus point is measured, and a text report is composed. Seat
 * counts, sections, aisles, seat points, rectangles and aisle lines come straight from the layout
 * result. Tier totals, row distances and C-value statistics are derived here from the profile
 * data. Lengths are in millimetres, except row distances and L Max, which are in metres.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grandstand.Core;

namespace Grandstand.Components;

public class CapacityComponent : GH_Component
{
    public CapacityComponent()
        : base("Grandstand Capacity", "GS_Cap",
               "Calculates seating capacity with section and aisle breakdown. Reports per-row, per-tier, and per-section seat counts.",
               "Grandstand", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddGenericParameter("Data", "D", "Grandstand data from profile component", GH_ParamAccess.item);
        pManager.AddCurveParameter("Stage Curve", "SC", "Stage edge curve (from Stage Setup).", GH_ParamAccess.item);
        pManager.AddNumberParameter("Seat Width", "SW", "Width per seat along the row (mm). Standard: 450-500mm.", GH_ParamAccess.item, 500);
        pManager.AddIntegerParameter("Max Seats Per Section", "MS", "Maximum seats between two aisles.", GH_ParamAccess.item, 14);
        pManager.AddNumberParameter("Aisle Width", "AW", "Width of radial aisles (mm).", GH_ParamAccess.item, 1200);
        pManager.AddBooleanParameter("Flip", "F", "Flip offset direction.", GH_ParamAccess.item, false);
        pManager.AddPointParameter("Layout Focus Point", "LFP", "Optional. Point from which aisles radiate. If empty, uses stage center.", GH_ParamAccess.item);
        // Index 6 is the Layout Focus Point just registered; making it optional lets the component
        // solve with nothing connected there.
        pManager[6].Optional = true;
        pManager.AddBooleanParameter("Staggered", "ST", "Staggered seating (offsets alternate rows by half a seat).", GH_ParamAccess.item, false);
        pManager.AddNumberParameter("L Max", "LMax", "Maximum allowed viewing distance in meters (e.g. 24m for drama, 32m for opera).", GH_ParamAccess.item, 24.0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddIntegerParameter("Total Seats", "TS", "Total number of seats across all rows", GH_ParamAccess.item);
        pManager.AddIntegerParameter("Seats Per Row", "SR", "Number of seats in each row", GH_ParamAccess.list);
        pManager.AddIntegerParameter("Rows Per Tier", "RT", "Number of seating rows in each tier", GH_ParamAccess.list);
        pManager.AddIntegerParameter("Seats Per Section", "SS", "Total seats in each section (block between aisles)", GH_ParamAccess.list);
        pManager.AddIntegerParameter("Number Of Sections", "NS", "Number of seating sections", GH_ParamAccess.item);
        pManager.AddIntegerParameter("Number Of Aisles", "NA", "Number of radial aisles", GH_ParamAccess.item);
        pManager.AddPointParameter("Seat Points", "SP", "All seat positions in 3D, organized by section and row", GH_ParamAccess.list);
        pManager.AddCurveParameter("Seat Rectangles", "SRect", "2D Rectangles representing the physical seats, aligned with the row curve", GH_ParamAccess.list);
        pManager.AddLineParameter("Aisle Lines", "AL", "Radial aisle lines running from inner to outer rows", GH_ParamAccess.list);
        pManager.AddNumberParameter("Row Distances", "RD", "Maximum viewing distance from the focus point to each row (in meters)", GH_ParamAccess.list);
        pManager.AddTextParameter("Summary", "SM", "Detailed capacity report", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        GH_GrandstandData data = null;
        Curve stageCurve = null;
        double seatWidth = 500;
        int maxSeatsPerSection = 14;
        double aisleWidth = 1200;
        bool flip = false;
        bool staggered = false;

        if (!DA.GetData(0, ref data)) return;
        if (!DA.GetData(1, ref stageCurve)) return;
        DA.GetData(2, ref seatWidth);
        DA.GetData(3, ref maxSeatsPerSection);
        DA.GetData(4, ref aisleWidth);
        DA.GetData(5, ref flip);

        Point3d? customFocus = null;
        Point3d tmpFocus = Point3d.Unset;
        // GetData returns false for the empty optional input, which leaves customFocus null, so no
        // custom point reaches the layout engine.
        if (DA.GetData(6, ref tmpFocus)) customFocus = tmpFocus;

        DA.GetData(7, ref staggered);
        double lmax = 24.0; // Default to 24m
        DA.GetData(8, ref lmax);

        GrandstandProfileData profileData = data?.Value;

        if (profileData == null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No grandstand data provided.");
            return;
        }

        // A zero or negative seat width stops the solve before the layout runs.
        if (seatWidth <= 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Seat Width must be positive.");
            return;
        }

        double tol = Rhino.RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.01;
        // Both the profile's focus point and the optional custom one are passed in, and tol falls
        // back to 0.01 when no document is open.
        var layout = SeatingLayoutEngine.ComputeLayout(
            stageCurve, profileData, profileData.FocusPoint, seatWidth,
            maxSeatsPerSection, aisleWidth, flip, tol, customFocus, staggered);

        // Aggregate seats per tier
        var seatsPerTier = new List<int>();
        int seatRowIdx = 0;
        // One running index walks SeatsPerRow across all tiers, consuming rows in order. With
        // RowsPerTier [10, 8] and 18 counts, tier 1 sums counts 0 to 9 and tier 2 sums counts 10
        // to 17. If the layout returned fewer rows than the tiers list, the missing rows add
        // nothing instead of throwing.
        for (int t = 0; t < profileData.RowsPerTier.Count; t++)
        {
            int tierTotal = 0;
            for (int r = 0; r < profileData.RowsPerTier[t]; r++)
            {
                if (seatRowIdx < layout.SeatsPerRow.Count)
                {
                    tierTotal += layout.SeatsPerRow[seatRowIdx];
                    seatRowIdx++;
                }
            }
            seatsPerTier.Add(tierTotal);
        }

        var rowDistances = new List<double>();
        double maxDistance = 0.0;

        for (int i = 0; i < profileData.ToePoints.Count; i++)
        {
            // The distance is the absolute X gap between a row's toe point and the focus, in
            // millimetres. A toe at X 26000 with the focus at X 0 is output as 26.0 m.
            double dist = Math.Abs(profileData.ToePoints[i].X - profileData.FocusPoint.X);
            // Convert to meters for output
            rowDistances.Add(dist / 1000.0);

            // maxDistance stays in millimetres, hence the lmax * 1000 comparison below. A maximum
            // of 26000 mm against the default 24 m exceeds 24000 and raises a warning.
            if (dist > maxDistance) maxDistance = dist;
        }

        if (maxDistance > lmax * 1000.0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Maximum viewing distance ({(maxDistance / 1000.0):F1}m) exceeds L Max limit of {lmax:F1}m.");
        }

        double stageLength = stageCurve.GetLength();

        var sb = new StringBuilder();
        // The report is plain text built line by line. F0 rounds to whole millimetres, and F1
        // gives one decimal place.
        sb.AppendLine($"===========================================");
        sb.AppendLine($"  GRANDSTAND CAPACITY REPORT");
        sb.AppendLine($"  Mode: {profileData.Mode}");
        sb.AppendLine($"===========================================");
        sb.AppendLine($"  Stage Curve Length  : {stageLength:F0} mm");
        sb.AppendLine($"  Stage Curve Type    : {(stageCurve.IsClosed ? "Closed" : "Open")}");
        sb.AppendLine($"  Seat Width          : {seatWidth:F0} mm");
        sb.AppendLine($"  Max Seats/Section   : {maxSeatsPerSection}");
        sb.AppendLine($"  Aisle Width         : {aisleWidth:F0} mm");
        sb.AppendLine($"  Total Seat Rows     : {profileData.TotalSeatRows}");
        sb.AppendLine($"  Tread Depth         : {profileData.TreadDepth:F0} mm");
        sb.AppendLine($"-------------------------------------------");
        sb.AppendLine($"  Sections            : {layout.NumberOfSections}");
        sb.AppendLine($"  Aisles              : {layout.NumberOfAisles}");
        sb.AppendLine($"-------------------------------------------");

        // Per-tier breakdown
        seatRowIdx = 0;
        for (int t = 0; t < profileData.RowsPerTier.Count; t++)
        {
            sb.AppendLine($"  == Tier {t + 1} ({profileData.RowsPerTier[t]} rows) ==");
            for (int r = 0; r < profileData.RowsPerTier[t]; r++)
            {
                if (seatRowIdx < layout.SeatsPerRow.Count)
                {
                    // The alignment specifiers pad the row number to 2 characters and the seat
                    // count to 4, so the columns line up.
                    sb.AppendLine($"    Row {seatRowIdx + 1,2}: {layout.SeatsPerRow[seatRowIdx],4} seats");
                    seatRowIdx++;
                }
            }
            sb.AppendLine($"    Tier {t + 1} subtotal: {seatsPerTier[t]} seats");
            sb.AppendLine();
        }

        // Per-section breakdown
        sb.AppendLine($"  == Sections ==");
        // Sections are listed in the order ComputeLayout returned them.
        for (int s = 0; s < layout.SeatsPerSection.Count; s++)
        {
            sb.AppendLine($"    Section {s + 1}: {layout.SeatsPerSection[s]} seats");
        }

        sb.AppendLine($"-------------------------------------------");
        sb.AppendLine($"  >>> TOTAL SEATS: {layout.TotalSeats} <<<");
        sb.AppendLine($"===========================================");

        sb.AppendLine($"  == Viewing Distance ==");
        sb.AppendLine($"    Maximum Distance: {(maxDistance / 1000.0):F1} m");
        sb.AppendLine($"    Limit (L Max)   : {lmax:F1} m");
        sb.AppendLine();

        // C-Value stats
        if (profileData.ActualCValues.Count > 0)
        {
            sb.AppendLine($"  == C-Value Statistics ==");
            // Min and max start at opposite extremes, so the first valid value replaces both. NaN
            // entries are skipped, and the three lines are left out when no value is valid.
            double minC = double.MaxValue, maxC = double.MinValue, avgC = 0;
            int validCount = 0;
            foreach (double c in profileData.ActualCValues)
            {
                if (!double.IsNaN(c))
                {
                    if (c < minC) minC = c;
                    if (c > maxC) maxC = c;
                    avgC += c;
                    validCount++;
                }
            }
            if (validCount > 0)
            {
                sb.AppendLine($"  Min C-Value : {minC:F1} mm");
                sb.AppendLine($"  Max C-Value : {maxC:F1} mm");
                // Example: the values 80, 60 and NaN give min 60, max 80 and average 70 over two
                // valid values.
                sb.AppendLine($"  Avg C-Value : {avgC / validCount:F1} mm");
            }
        }

        DA.SetData(0, layout.TotalSeats);
        DA.SetDataList(1, layout.SeatsPerRow);
        // Rows per tier is passed through from the profile, not recounted from the layout.
        DA.SetDataList(2, profileData.RowsPerTier);
        DA.SetDataList(3, layout.SeatsPerSection);
        DA.SetData(4, layout.NumberOfSections);
        DA.SetData(5, layout.NumberOfAisles);
        DA.SetDataList(6, layout.AllSeatPoints);
        DA.SetDataList(7, layout.SeatRectangles);
        DA.SetDataList(8, layout.AisleLines);
        DA.SetDataList(9, rowDistances);
        DA.SetData(10, sb.ToString());
    }

    protected override System.Drawing.Bitmap Icon => Icons.CapacityIcon;
    /// <summary>
    /// The GUID identifies this component in saved definitions; changing it breaks existing files
    /// that reference it.
    /// </summary>
    public override Guid ComponentGuid => new Guid("A1B2C3D4-5555-4444-AAAA-555555555555");
}
