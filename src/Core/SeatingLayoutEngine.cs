/*
 * Lays out seats in plan for a grandstand whose rows come from a computed profile. Each row's
 * distance from the focus becomes an offset of the stage outline at that row's height. The
 * outermost offset sets the section count. Aisle rays from one origin then cut every row into
 * sections, and each section is filled with centred seats. Results are kept per row, per section
 * and as one flat list, with one rectangle per seat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Grandstand.Core
{
    public static class SeatingLayoutEngine
    {
        public static SeatingLayoutData ComputeLayout(
            Curve stageCurve, 
            GrandstandProfileData profileData,
            Point3d focusPoint,
            double seatWidth, 
            int maxSeatsPerSection, 
            double aisleWidth, 
            bool flip, 
            double tol,
            Point3d? layoutFocusPoint = null,
            bool staggered = false)
        {
            var res = new SeatingLayoutData();
            if (profileData == null || profileData.ToePoints.Count == 0) return res;

            int offsetSign = StadiumGeometry.DetermineOffsetSign(stageCurve, focusPoint, tol);
            bool isClosed = stageCurve.IsClosed;

            var lastToePt = profileData.ToePoints[profileData.ToePoints.Count - 1];
            // The back row's distance fixes the outermost band, whose length drives the section
            // count.
            double maxOffset = lastToePt.X - focusPoint.X;
            if (maxOffset < 0) maxOffset = 0;

            var bandCurve = StadiumGeometry.OffsetCurveAtHeight(stageCurve, maxOffset, 0, offsetSign, flip, tol);
            if (bandCurve == null) return res;

            double bandLength = bandCurve.GetLength();

            // 1. DIVIDE INTO SECTIONS
            double sectionLength = maxSeatsPerSection * seatWidth;
            // Each section holds maxSeatsPerSection seats plus one aisle. Example: a band of
            // 100000 with 20 seats of 500 and an aisle of 1200 gives 100000 / 11200 = 8.93, so 9
            // sections. A closed outline has at least 2 sections and as many aisles as sections.
            // An open outline has one aisle more, so both ends are bounded.
            int numSections;
            if (isClosed)
            {
                numSections = Math.Max(2, (int)Math.Ceiling(bandLength / (sectionLength + aisleWidth)));
            }
            else
            {
                numSections = Math.Max(1, (int)Math.Ceiling(bandLength / (sectionLength + aisleWidth)));
            }

            int numAisles = isClosed ? numSections : numSections + 1;

            res.NumberOfSections = numSections;
            res.NumberOfAisles = numAisles;

            var aisleDirs = new List<Vector3d>();
            Point3d rayOrigin = layoutFocusPoint ?? stageCurve.GetBoundingBox(true).Center;

            // Directions point from the ray origin to points evenly spaced by length along the
            // band, flattened to plan. Closed bands use i / numAisles so the seam point is not
            // repeated. Open bands use i / (numAisles − 1) to reach both ends, and numAisles is at
            // least 2 there. A direction shorter than tol is left unnormalised.
            if (isClosed)
            {
                for (int i = 0; i < numAisles; i++)
                {
                    double frac = (double)i / numAisles;
                    bandCurve.LengthParameter(frac * bandLength, out double tParam);
                    var pt = bandCurve.PointAt(tParam);
                    var dVec = (pt - rayOrigin);
                    dVec.Z = 0;
                    if (dVec.Length > tol) dVec.Unitize();
                    aisleDirs.Add(dVec);
                }
            }
            else
            {
                for (int i = 0; i < numAisles; i++)
                {
                    double frac = (double)i / (numAisles - 1);
                    bandCurve.LengthParameter(frac * bandLength, out double tParam);
                    var pt = bandCurve.PointAt(tParam);
                    var dVec = (pt - rayOrigin);
                    dVec.Z = 0;
                    if (dVec.Length > tol) dVec.Unitize();
                    aisleDirs.Add(dVec);
                }
            }

            double seatZoneWidth = profileData.ToePoints[0].X - focusPoint.X;
            if (seatZoneWidth < 0) seatZoneWidth = 0;

            // Build AisleLines radiating from the ray origin across the grandstand extent. Their
            // offsets are measured from where the ray crosses the stage outline, or from the ray
            // origin when it does not cross it.
            var stageOrigin = new Point3d(rayOrigin.X, rayOrigin.Y, stageCurve.PointAtStart.Z);
            for (int i = 0; i < aisleDirs.Count; i++)
            {
                var dvec = aisleDirs[i];
                double edge = FirstCrossing(stageCurve, stageOrigin, dvec, tol)?.ParameterB ?? 0;
                // Each aisle line runs from the first row to beyond the back row, reaching 1.5 ×
                // the back offset plus one tread.
                var pt1 = new Point3d(rayOrigin.X + dvec.X * (edge + seatZoneWidth), rayOrigin.Y + dvec.Y * (edge + seatZoneWidth), rayOrigin.Z);
                var pt2 = new Point3d(rayOrigin.X + dvec.X * (edge + maxOffset * 1.5 + profileData.TreadDepth), 
                                       rayOrigin.Y + dvec.Y * (edge + maxOffset * 1.5 + profileData.TreadDepth), rayOrigin.Z);
                res.AisleLines.Add(new Line(pt1, pt2));
            }

            // 2. Generate Seat Points per Row and Section
            var seatsBySec = new List<List<Point3d>>();
            for (int s = 0; s < numSections; s++)
            {
                seatsBySec.Add(new List<Point3d>());
            }
            
            int grandTotalSeats = 0;

            for (int r = 0; r < profileData.ToePoints.Count; r++)
            {
                var tPt = profileData.ToePoints[r];
                double offset = tPt.X - focusPoint.X;
                if (offset < 0) offset = 0;

                // A row whose offset fails still gets a zero count and an empty seat list, so
                // SeatsPerRow and SeatsByRow stay aligned with the profile rows. RowCurves only
                // gains curves that exist, so its indices can drift from them.
                var rowCrv = StadiumGeometry.OffsetCurveAtHeight(stageCurve, offset, tPt.Z, offsetSign, flip, tol);
                if (rowCrv == null)
                {
                    res.SeatsPerRow.Add(0);
                    res.SeatsByRow.Add(new List<Point3d>());
                    continue;
                }

                res.RowCurves.Add(rowCrv);
                var rowSeats = new List<Point3d>();
                int rowTotalSeats = 0;
                // Each aisle ray's first crossing with this row; neighbouring sections share one.
                var rowCuts = aisleDirs.Select(v => FirstCrossing(rowCrv, new Point3d(rayOrigin.X, rayOrigin.Y, tPt.Z), v, tol)).ToList();

                for (int s = 0; s < numSections; s++)
                {
                    int aisleA = s;
                    // Section s lies between aisle s and the next one. On a closed band the last
                    // section wraps back to aisle 0.
                    int aisleB = isClosed ? (s + 1) % numSections : s + 1;

                    var vecA = aisleDirs[aisleA];
                    var vecB = aisleDirs[aisleB];
                    
                    // These long lines only supply a midpoint for the fallback cut below.
                    var aisleLineA = new Line(new Point3d(rayOrigin.X, rayOrigin.Y, tPt.Z), 
                                              new Point3d(rayOrigin.X, rayOrigin.Y, tPt.Z) + vecA * (maxOffset * 2 + 10000));
                    var aisleLineB = new Line(new Point3d(rayOrigin.X, rayOrigin.Y, tPt.Z), 
                                              new Point3d(rayOrigin.X, rayOrigin.Y, tPt.Z) + vecB * (maxOffset * 2 + 10000));

                    // The row is cut where each aisle ray first crosses it; a ray that misses the
                    // row falls back to the row point closest to the ray's midpoint.
                    rowCrv.ClosestPoint(aisleLineA.PointAt(0.5), out double tA);
                    rowCrv.ClosestPoint(aisleLineB.PointAt(0.5), out double tB);
                    tA = rowCuts[aisleA]?.ParameterA ?? tA;
                    tB = rowCuts[aisleB]?.ParameterA ?? tB;

                    // On an open curve the cuts are put in increasing order for Trim. On a closed
                    // curve, tA past tB means the section spans the seam and is built from two
                    // pieces.
                    if (tA > tB && !isClosed)
                    {
                        var temp = tA;
                        tA = tB;
                        tB = temp;
                    }

                    Curve secCurve = null;
                    if (isClosed && tA > tB)
                    {
                        secCurve = GetSubCurveWrapping(rowCrv, tA, tB);
                    }
                    else
                    {
                        secCurve = rowCrv.Trim(tA, tB);
                    }

                    if (secCurve == null) continue;

                    double curveLen = secCurve.GetLength();
                    // Half an aisle stays clear at each end of the section.
                    double usableLen = curveLen - aisleWidth;
                    if (usableLen <= 0) continue;

                    int maxSeats = Math.Min(maxSeatsPerSection, (int)Math.Floor(usableLen / seatWidth));
                    // Staggered rows drop one seat on odd row indices, which also count rows whose
                    // offset failed.
                    if (staggered && (r % 2 == 1) && maxSeats > 0)
                    {
                        maxSeats -= 1;
                    }
                    if (maxSeats <= 0) continue;

                    double innerOffset = aisleWidth * 0.5;
                    // Leftover length is split evenly to centre the seats. Example: a section of
                    // 11000 with an aisle of 1200 leaves 9800 usable, fitting 19 seats of 500. The
                    // excess is 300 and the start offset 750. Seat centres run from 1000 to 10000,
                    // leaving 1000 at each end.
                    double excessLen = usableLen - (maxSeats * seatWidth);
                    double startOff = innerOffset + excessLen * 0.5;

                    for (int sc = 0; sc < maxSeats; sc++)
                    {
                        double pOff = startOff + (sc + 0.5) * seatWidth;
                        secCurve.LengthParameter(pOff, out double pT);

                        var seatPos = secCurve.PointAt(pT);
                        rowSeats.Add(seatPos);
                        seatsBySec[s].Add(seatPos);

                        var tangent = secCurve.TangentAt(pT);
                        tangent.Z = 0;
                        if (tangent.Length > tol) tangent.Unitize(); else tangent = Vector3d.XAxis;

                        // The seat plane's X follows the flattened tangent, and its Y is that
                        // tangent turned a quarter turn in plan. Breadth, 90% of seat width, lies
                        // along the row, and the fixed 400 depth lies across it.
                        var normal = new Vector3d(-tangent.Y, tangent.X, 0);
                        var plane = new Plane(seatPos, tangent, normal);

                        double seatBreadth = seatWidth * 0.9;
                        double seatDepth = 400.0;

                        var rect = new Rectangle3d(plane, new Interval(-seatBreadth / 2, seatBreadth / 2), new Interval(-seatDepth / 2, seatDepth / 2));
                        res.SeatRectangles.Add(rect.ToNurbsCurve());

                        rowTotalSeats++;
                        grandTotalSeats++;
                    }
                }

                res.SeatsByRow.Add(rowSeats);
                res.SeatsPerRow.Add(rowTotalSeats);
            }

            res.TotalSeats = grandTotalSeats;
            res.SeatsBySection = seatsBySec;
            // The flat list keeps row order, with each row in section order.
            res.AllSeatPoints = FlattenSeats(res.SeatsByRow);

            foreach(var sec in seatsBySec)
            {
                res.SeatsPerSection.Add(sec.Count);
            }

            return res;
        }

        /// <summary>
        /// Joins the part from tStart to the domain end with the part from the domain start to
        /// tEnd, at 0.01 tolerance. If one piece is missing the other is returned alone, and a
        /// failed join falls back to the first piece. Any exception yields null, so the caller
        /// skips that section.
        /// </summary>
        private static Curve GetSubCurveWrapping(Curve crv, double tStart, double tEnd)
        {
            try
            {
                var c1 = crv.Trim(tStart, crv.Domain.Max);
                var c2 = crv.Trim(crv.Domain.Min, tEnd);
                if (c1 == null && c2 == null) return null;
                if (c1 == null) return c2;
                if (c2 == null) return c1;
                var joined = Curve.JoinCurves(new[] { c1, c2 }, 0.01);
                return joined != null && joined.Length > 0 ? joined[0] : c1;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Casts a ray from start along the unit vector dir past the far side of the curve's
        /// bounding box. Returns its crossing with the curve nearest start, whose ParameterB is the
        /// distance from start, or null when it misses.
        /// </summary>
        private static IntersectionEvent FirstCrossing(Curve crv, Point3d start, Vector3d dir, double tol)
        {
            var box = crv.GetBoundingBox(true);
            // The start's distance to the box centre plus the whole diagonal is enough for the
            // segment to pass every point of the box.
            double reach = (box.Center - start).Length + (box.Max - box.Min).Length;
            var hits = Intersection.CurveCurve(crv, new LineCurve(start, start + dir * reach), tol, tol);
            return hits?.OrderBy(h => h.ParameterB).FirstOrDefault();
        }

        private static List<Point3d> FlattenSeats(List<List<Point3d>> seatsByRow)
        {
            var list = new List<Point3d>();
            foreach(var row in seatsByRow)
            {
                list.AddRange(row);
            }
            return list;
        }
    }
}
