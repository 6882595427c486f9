using System.Collections.Generic;
using Rhino.Geometry;

namespace Grandstand.Core
{
    /// <summary>
    /// The section profile that CValueEngine computes: one entry per seat row in each list, plus
    /// the inputs that the 3D and capacity components read back.
    /// </summary>
    public class GrandstandProfileData
    {
        public Point3d FocusPoint { get; set; }

        public double TreadDepth { get; set; }

        public double EyeHeight { get; set; }

        public double FirstRowDist { get; set; }

        public double FirstRowHeight { get; set; }

        public string Mode { get; set; }

        public List<Point3d> ToePoints { get; set; } = new List<Point3d>();

        public List<Point3d> EyePoints { get; set; } = new List<Point3d>();

        public List<Line> Sightlines { get; set; } = new List<Line>();

        public List<double> RiserHeights { get; set; } = new List<double>();

        public List<double> ActualCValues { get; set; } = new List<double>();

        public List<int> TierIndex { get; set; } = new List<int>();

        public List<int> RowsPerTier { get; set; } = new List<int>();

        public Polyline Profile { get; set; }

        public int TotalSeatRows { get; set; }
    }
}
