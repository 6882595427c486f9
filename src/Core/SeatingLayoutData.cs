using System.Collections.Generic;
using Rhino.Geometry;

namespace Grandstand.Core
{
    /// <summary>
    /// The seat layout that SeatingLayoutEngine computes: seats per row and per section, the
    /// aisles between sections, and the geometry of rows and seats.
    /// </summary>
    public class SeatingLayoutData
    {
        public int TotalSeats { get; set; }

        public int NumberOfSections { get; set; }

        public int NumberOfAisles { get; set; }

        public List<int> SeatsPerRow { get; set; } = new List<int>();

        public List<int> SeatsPerSection { get; set; } = new List<int>();

        public List<List<Point3d>> SeatsByRow { get; set; } = new List<List<Point3d>>();

        public List<List<Point3d>> SeatsBySection { get; set; } = new List<List<Point3d>>();

        public List<Point3d> AllSeatPoints { get; set; } = new List<Point3d>();

        public List<Curve> SeatRectangles { get; set; } = new List<Curve>();

        public List<Curve> RowCurves { get; set; } = new List<Curve>();

        public List<Line> AisleLines { get; set; } = new List<Line>();
    }
}
