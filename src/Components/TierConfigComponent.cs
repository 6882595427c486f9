using System;
using System.Collections.Generic;
using System.Text;
using Grasshopper.Kernel;

namespace Grandstand.Components
{
    /// <summary>
    /// Grasshopper component for building a Tiers Config string from a list of tier row counts.
    /// This tool eliminates the need to manually edit long configuration strings and makes scenario sweeps easier.
    /// </summary>
    public class TierConfigComponent : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TierConfigComponent class.
        /// </summary>
        public TierConfigComponent()
          : base("Tier Config", "GS_Tier",
              "Builds a Tiers Config string from row counts and walkway options. " +
              "Connect output to Variable C or Fixed C profile components.",
              "Grandstand", "\u200B\u200B\u200BSetup")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // A list input with no default, so nothing connected leaves the component without
            // output.
            pManager.AddIntegerParameter("Rows Per Tier", "RPT",
                "Number of seating rows in each tier. Provide a list: e.g. {10, 8, 12} for 3 tiers.",
                GH_ParamAccess.list);
            pManager.AddBooleanParameter("Walkway Between Tiers", "W",
                "If true, insert a walkway (W) between each tier.",
                GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Tiers Config", "TC",
                "Formatted tiers configuration string. Connect this to the 'Tiers Config' input of profile components.",
                GH_ParamAccess.item);
            pManager.AddIntegerParameter("Total Rows", "TR",
                "Total number of seating rows across all tiers.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number of Tiers", "NT",
                "Number of seating tiers.", GH_ParamAccess.item);
            pManager.AddTextParameter("Summary", "SM",
                "Human-readable summary of the tier configuration.", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the main method that performs the logic of the component. It is called when any input parameter changes.
        /// </summary>
        /// <param name="DA">The IGH_DataAccess object used to retrieve input data and set output data.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Walkways default to on if the boolean input yields no value.
            var rowsPerTier = new List<int>();
            bool walkways = true;
            // An empty or failed list stops quietly; a list that arrives but is empty gets the
            // error below.
            if (!DA.GetDataList(0, rowsPerTier))
                return;
            DA.GetData(1, ref walkways);
            if (rowsPerTier.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Provide at least one tier (Rows Per Tier list cannot be empty).");
                return;
            }
            int totalRows = 0;
            // All tiers are checked before any output is set, so one zero or negative count yields
            // no partial string.
            for (int i = 0; i < rowsPerTier.Count; i++)
            {
                if (rowsPerTier[i] <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        $"Tier {i + 1} has {rowsPerTier[i]} rows. Must be positive.");
                    return;
                }
                // Tier sizes are summed with no overflow check.
                totalRows += rowsPerTier[i];
            }
            // Build config string
            var parts = new List<string>();
            // W goes only between tiers, never after the last; {10, 8, 12} gives "10,W,8,W,12" and
            // one tier gives "10".
            for (int i = 0; i < rowsPerTier.Count; i++)
            {
                parts.Add(rowsPerTier[i].ToString());
                if (walkways && i < rowsPerTier.Count - 1)
                {
                    parts.Add("W");
                }
            }
            // Comma-joined with no spaces, the same format the profile component reads as Tiers
            // Config.
            string config = string.Join(",", parts);
            // Build summary
            var summary = new StringBuilder();
            summary.AppendLine($"=== TIER CONFIGURATION ===");
            for (int i = 0; i < rowsPerTier.Count; i++)
            {
                summary.AppendLine($"  Tier {i + 1}: {rowsPerTier[i]} rows");
                if (walkways && i < rowsPerTier.Count - 1)
                    summary.AppendLine($"  --- Walkway ---");
            }
            summary.AppendLine($"  Total: {totalRows} rows, {rowsPerTier.Count} tiers");
            // Walkways are counted as tiers minus one only when there are at least two tiers,
            // matching the W count in the string.
            if (walkways && rowsPerTier.Count > 1)
                summary.AppendLine($"  Walkways: {rowsPerTier.Count - 1}");
            summary.AppendLine($"  Config: \"{config}\"");
            DA.SetData(0, config);
            DA.SetData(1, totalRows);
            DA.SetData(2, rowsPerTier.Count);
            DA.SetData(3, summary.ToString());
        }



        /// <summary>
        /// Gets the icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Icons.TierConfigIcon;

        /// <summary>
        /// Gets the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A1B2C3D4-7777-4444-AAAA-777777777777");
    }
}
