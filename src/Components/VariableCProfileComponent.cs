/*
 * Collects the section inputs for a stepped seating profile and checks that the first row lies a
 * positive distance from the focus point. It then hands everything to
 * CValueEngine.ComputeVariableC, which returns a single GrandstandProfileData. The component
 * builds no geometry itself. It validates, delegates, spreads the returned data over six outputs,
 * and wraps the whole record for downstream 3D and capacity components. A result with no seat rows
 * ends the solve with a warning and no outputs.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grandstand.Core;

namespace Grandstand.Components
{
    public class VariableCProfileComponent : GH_Component
    {
        public VariableCProfileComponent()
          : base("Variable C Profile", "GS_VarC",
              "Generates grandstand profile with variable riser heights. " +
              "Each riser adjusts to maintain a constant C-Value. " +
              "Risers are taller after walkways to clear sightlines.",
              "Grandstand", "\u200B\u200BProfile")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Focus Point", "FP",
                "Focus point at the stage edge (from Stage Setup component)",
                GH_ParamAccess.item, Point3d.Origin);
            pManager.AddNumberParameter("First Row Distance", "FD",
                "Horizontal distance from focus point to first row toe (mm)", GH_ParamAccess.item, 5000.0);
            pManager.AddNumberParameter("First Row Height", "FH",
                "Height from stage level to the first row tread surface (mm)", GH_ParamAccess.item, 500.0);
            // The text is passed unchanged to the engine; TierConfigComponent produces strings in
            // this same comma-separated form.
            pManager.AddTextParameter("Tiers Config", "TC",
                "Tier layout: comma-separated. Numbers = seat rows, W = walkway. " +
                "Example: '10,W,8,W,12' = 3 tiers with walkways between them.",
                GH_ParamAccess.item, "10,W,10");
            pManager.AddNumberParameter("Tread Depth", "TD",
                "Horizontal depth of each seating row (mm). Typical: 750-900mm.", GH_ParamAccess.item, 800.0);
            pManager.AddNumberParameter("Walkway Width", "WW",
                "Width of walkways between tiers (mm). Typical: 1500-2500mm.", GH_ParamAccess.item, 2000.0);
            pManager.AddNumberParameter("Eye Height", "EH",
                "Seated spectator eye height above tread surface (mm). Standard: 1200mm.",
                GH_ParamAccess.item, 1200.0);
            pManager.AddNumberParameter("C-Value", "CV",
                "Target C-Value clearance (mm). Standard: 90mm general, 120mm premium/VIP.",
                GH_ParamAccess.item, 90.0);
            // This value is passed through unchanged, so how zero is treated is decided by the
            // engine.
            pManager.AddNumberParameter("Walkway Step", "WS",
                "Height step-up immediately after a walkway (mm). " +
                "Set to 0 to auto-calculate based on C-Value.",
                GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D",
                "Grandstand data for 3D and Capacity components", GH_ParamAccess.item);
            pManager.AddCurveParameter("Profile", "P",
                "2D section profile polyline", GH_ParamAccess.item);
            pManager.AddLineParameter("Sightlines", "S",
                "Sightlines from each spectator to the focus point", GH_ParamAccess.list);
            pManager.AddPointParameter("Eye Points", "EP",
                "Eye positions of spectators", GH_ParamAccess.list);
            pManager.AddNumberParameter("C-Values", "CV",
                "Actual C-Values achieved for each row (mm)", GH_ParamAccess.list);
            pManager.AddNumberParameter("Riser Heights", "RH",
                "Riser height for each row (mm)", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These initial values repeat the registered defaults, and each one stays in place if
            // its GetData read fails.
            Point3d focusPoint = Point3d.Origin;
            double firstRowDist = 5000.0;
            double firstRowH = 500.0;
            double treadDepth = 800.0;
            double walkwayWidth = 2000.0;
            double eyeHeight = 1200.0;
            double cValue = 90.0;
            double walkwayStep = 0.0;
            string tiersConfig = "10,W,10";

            DA.GetData(0, ref focusPoint);
            DA.GetData(1, ref firstRowDist);
            DA.GetData(2, ref firstRowH);
            DA.GetData(3, ref tiersConfig);
            DA.GetData(4, ref treadDepth);
            DA.GetData(5, ref walkwayWidth);
            DA.GetData(6, ref eyeHeight);
            DA.GetData(7, ref cValue);
            DA.GetData(8, ref walkwayStep);

            // First Row Distance is the only input checked here; zero or a negative value ends the
            // solve before the engine is called.
            if (firstRowDist <= 0.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "First Row Distance must be positive.");
                return;
            }

            // Arguments follow the input order 0 to 8. Most are doubles passed by position, so
            // swapping two of them would still compile while silently changing the profile.
            GrandstandProfileData data = CValueEngine.ComputeVariableC(
                focusPoint, firstRowDist, firstRowH, tiersConfig,
                treadDepth, walkwayWidth, eyeHeight, cValue, walkwayStep);

            // When the engine reports zero seat rows, the solve stops with a warning and leaves
            // every output empty instead of emitting an empty profile.
            if (data.TotalSeatRows == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "No seating rows generated. Check Tiers Config.");
                return;
            }

            // Outputs are written by position 0 to 5 in registration order. The wrapper carries
            // the full record through the generic Data output, while the remaining outputs expose
            // its individual parts.
            DA.SetData(0, new GH_GrandstandData(data));
            // The profile is converted to a NURBS curve because this output was registered as a
            // curve parameter.
            DA.SetData(1, data.Profile.ToNurbsCurve());
            DA.SetDataList(2, data.Sightlines);
            DA.SetDataList(3, data.EyePoints);
            DA.SetDataList(4, data.ActualCValues);
            DA.SetDataList(5, data.RiserHeights);
        }

        protected override System.Drawing.Bitmap Icon => Icons.VariableCIcon;
        public override Guid ComponentGuid => new Guid("A1B2C3D4-2222-4444-AAAA-222222222222");
    }
}
