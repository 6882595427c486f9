/*
 * Offsets a stage outline in the world XY plane for grandstand rows. DetermineOffsetSign finds
 * which offset sign moves away from the focus. OffsetCurveAtHeight applies that sign, matches the
 * stage's direction and lifts the result to a row height.
 */
using System;
using Rhino.Geometry;

namespace Grandstand.Core
{
    public static class StadiumGeometry
    {
        public static int DetermineOffsetSign(Curve stageCurve, Point3d focusPoint, double tol)
        {
            // The test offset is 1% of the outline length but at least 1. The sign is +1 when the
            // offset's mid-domain point is farther from the focus in plan than the stage's, and
            // also +1 when the offset fails.
            double offsetDist = Math.Max(1.0, stageCurve.GetLength() * 0.01);
            var testOffset = stageCurve.Offset(Plane.WorldXY, offsetDist, tol, CurveOffsetCornerStyle.Sharp);
            if (testOffset == null || testOffset.Length == 0) return 1;

            double tParam = 0.5 * (stageCurve.Domain.Min + stageCurve.Domain.Max);
            var stagePt = stageCurve.PointAt(tParam);

            double tOff = 0.5 * (testOffset[0].Domain.Min + testOffset[0].Domain.Max);
            var offPt = testOffset[0].PointAt(tOff);

            var d1 = stagePt - focusPoint;
            d1.Z = 0;
            var d2 = offPt - focusPoint;
            d2.Z = 0;

            return d2.Length > d1.Length ? 1 : -1;
        }

        public static Curve OffsetCurveAtHeight(Curve stageCurve, double offsetDist, double targetZ, int offsetSign, bool flip, double tol)
        {
            int sign = offsetSign;
            if (flip) sign = -sign;

            Curve offsetCurve;
            if (Math.Abs(offsetDist) < tol)
            {
                offsetCurve = stageCurve.DuplicateCurve();
            }
            else
            {
                var offList = stageCurve.Offset(Plane.WorldXY, offsetDist * sign, tol, CurveOffsetCornerStyle.Sharp);
                if (offList == null || offList.Length == 0) return null;

                if (offList.Length == 1)
                {
                    offsetCurve = offList[0];
                }
                else
                {
                    // An offset that breaks into pieces is joined, and the first joined curve is
                    // kept.
                    var joinList = Curve.JoinCurves(offList, tol);
                    offsetCurve = joinList != null && joinList.Length > 0 ? joinList[0] : offList[0];
                }
            }

            var tan0 = stageCurve.TangentAtStart;
            var tan1 = offsetCurve.TangentAtStart;
            tan0.Z = 0;
            tan1.Z = 0;
            // The offset is reversed when it runs against the stage, so section cuts on every row
            // follow the same direction.
            if (Vector3d.Multiply(tan0, tan1) < 0)
            {
                offsetCurve.Reverse();
            }

            // Height is read from the start point, and the whole curve moves by the difference.
            var currentZ = offsetCurve.PointAtStart.Z;
            double zShift = targetZ - currentZ;
            if (Math.Abs(zShift) > 0.001)
            {
                offsetCurve.Transform(Transform.Translation(0, 0, zShift));
            }

            return offsetCurve;
        }
    }
}
