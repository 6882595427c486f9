/*
 * Builds a stepped grandstand section one seat row at a time from a comma-separated tier list. The
 * section lies in the vertical plane through the focus point: X grows away from the focus and Z is
 * height. ParseTiersConfig turns the list into row and walkway segments. ComputeVariableC solves
 * every later row's riser from the target C. ComputeFixedC gives each row segment a first riser
 * plus one shared riser for its remaining rows. Both fill parallel per-row lists and a polyline of
 * alternating risers and treads. ComputeActualC measures the clearance each new eye really gets.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Grandstand.Core
{
    public static class CValueEngine
    {
        /// <summary>
        /// Splits on commas, then trims and upper-cases each token. W or WALKWAY becomes a walkway,
        /// and a positive integer becomes that many seat rows. Anything else, including zero,
        /// negatives and other words, is dropped without error. For example "4, w, 3, x, 0" yields
        /// rows 4, walkway, rows 3.
        /// </summary>
        public static List<TierSegment> ParseTiersConfig(string config)
        {
            var tiers = new List<TierSegment>();
            
            var tokens = config.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var raw in tokens)
            {
                var token = raw.Trim().ToUpperInvariant();
                if (token == "W" || token == "WALKWAY")
                {
                    tiers.Add(new TierSegment { IsWalkway = true, RowCount = 0 });
                }
                else if (int.TryParse(token, out int count) && count > 0)
                {
                    tiers.Add(new TierSegment { IsWalkway = false, RowCount = count });
                }
            }
            return tiers;
        }

        public static GrandstandProfileData ComputeVariableC(
            Point3d focusPoint, double firstRowDist, double firstRowHeight,
            string tiersConfig, double treadDepth, double walkwayWidth,
            double eyeHeight, double cTarget, double walkwayStep)
        {
            var tiers = ParseTiersConfig(tiersConfig);
            var data = new GrandstandProfileData
            {
                FocusPoint = focusPoint,
                TreadDepth = treadDepth,
                EyeHeight = eyeHeight,
                FirstRowDist = firstRowDist,
                FirstRowHeight = firstRowHeight,
                Mode = "Variable C"
            };
            
            var ptsCrv = new List<Point3d>();
            double y = focusPoint.Y;
            double currDist = focusPoint.X + firstRowDist;
            double currH = focusPoint.Z + firstRowHeight;
            
            // The profile starts at focus level and rises by the first row height, giving the
            // front riser before any row is placed.
            ptsCrv.Add(new Point3d(currDist, y, focusPoint.Z));
            ptsCrv.Add(new Point3d(currDist, y, currH));

            // Stays Unset until the first row sets it, which is why the first row takes its own
            // branch.
            var lastEye = Point3d.Unset;
            int currTierIdx = 0;
            int currTierRows = 0;
            bool isFirstRow = true;

            foreach (var tier in tiers)
            {
                if (tier.IsWalkway)
                {
                    // A walkway closes the current tier only if the tier has rows. A leading
                    // walkway, or two walkways together, therefore adds flat width without
                    // advancing the tier index.
                    if (currTierRows > 0)
                    {
                        data.RowsPerTier.Add(currTierRows);
                        currTierIdx++;
                        currTierRows = 0;
                    }
                    currDist += walkwayWidth;
                    ptsCrv.Add(new Point3d(currDist, y, currH));
                }
                else
                {
                    for (int j = 0; j < tier.RowCount; j++)
                    {
                        // Its riser is the first row height already in the profile, and its C is
                        // recorded as cTarget rather than measured.
                        if (isFirstRow)
                        {
                            double eyeH0 = currH + eyeHeight;
                            var eye0 = new Point3d(currDist, y, eyeH0);
                            data.ToePoints.Add(new Point3d(currDist, y, currH));
                            data.EyePoints.Add(eye0);
                            data.Sightlines.Add(new Line(eye0, focusPoint));
                            data.RiserHeights.Add(firstRowHeight);
                            data.ActualCValues.Add(cTarget);
                            data.TierIndex.Add(currTierIdx);
                            
                            lastEye = eye0;
                            isFirstRow = false;
                            currTierRows++;
                            currDist += treadDepth;
                            ptsCrv.Add(new Point3d(currDist, y, currH));
                        }
                        else
                        {
                            double riserH;
                            // The fixed step applies to a segment's first row once a walkway has
                            // closed at least one tier and walkwayStep is positive. Every other
                            // row's riser is solved from the sightline.
                            if (j == 0 && currTierIdx > 0 && walkwayStep > 0)
                            {
                                riserH = walkwayStep;
                            }
                            else
                            {
                                // The needed eye height is where the line from the focus through a
                                // point cTarget above the previous eye reaches this X. The riser
                                // is that height minus eye height and floor, clamped at zero.
                                // Example: focus at origin, last eye at X 10 and Z 2, cTarget 0.1,
                                // this X 11. Needed eye = 2.1 × 11 / 10 = 2.31. With eye height
                                // 1.2 and floor 0.8, the riser is 0.31.
                                double dx = currDist - focusPoint.X;
                                double lastDx = lastEye.X - focusPoint.X;
                                // Uses 1.0 for a zero or negative previous distance so the
                                // division never uses zero.
                                if (lastDx <= 0) lastDx = 1.0;
                                riserH = focusPoint.Z + (cTarget + lastEye.Z - focusPoint.Z) * dx / lastDx - eyeHeight - currH;
                                if (riserH < 0) riserH = 0.0;
                            }

                            currH += riserH;
                            ptsCrv.Add(new Point3d(currDist, y, currH));
                            
                            var currentEye = new Point3d(currDist, y, currH + eyeHeight);
                            // C is measured rather than assumed, since the zero clamp or a fixed
                            // walkway step can leave it off cTarget.
                            var actualC = ComputeActualC(currentEye, lastEye, focusPoint);

                            // All six per-row lists grow together, so index i in each refers to
                            // the same row.
                            data.ToePoints.Add(new Point3d(currDist, y, currH));
                            data.EyePoints.Add(currentEye);
                            data.Sightlines.Add(new Line(currentEye, focusPoint));
                            data.RiserHeights.Add(riserH);
                            data.ActualCValues.Add(actualC);
                            data.TierIndex.Add(currTierIdx);

                            lastEye = currentEye;
                            currTierRows++;
                            currDist += treadDepth;
                            ptsCrv.Add(new Point3d(currDist, y, currH));
                        }
                    }
                }
            }

            // The last tier has no walkway after it, so its row count is recorded here.
            if (currTierRows > 0)
            {
                data.RowsPerTier.Add(currTierRows);
            }

            data.Profile = new Polyline(ptsCrv);
            data.TotalSeatRows = data.EyePoints.Count;
            return data;
        }

        /// <summary>
        /// Each row segment gets one riser for its first row and one shared riser for every row
        /// after it.
        /// </summary>
        public static GrandstandProfileData ComputeFixedC(
            Point3d focusPoint, double firstRowDist, double firstRowHeight,
            string tiersConfig, double treadDepth, double walkwayWidth,
            double eyeHeight, double cMin, double walkwayStep)
        {
            var tiers = ParseTiersConfig(tiersConfig);
            var data = new GrandstandProfileData
            {
                FocusPoint = focusPoint,
                TreadDepth = treadDepth,
                EyeHeight = eyeHeight,
                FirstRowDist = firstRowDist,
                FirstRowHeight = firstRowHeight,
                Mode = "Fixed C"
            };

            var ptsCrv = new List<Point3d>();
            double y = focusPoint.Y;
            double currDist = focusPoint.X + firstRowDist;
            // The floor starts at focus level, and the first row height is added in the loop as
            // that row's riser.
            double currH = focusPoint.Z;
            
            ptsCrv.Add(new Point3d(currDist, y, focusPoint.Z));

            var lastEye = Point3d.Unset;
            int currTierIdx = 0;
            int currTierRows = 0;
            bool isFirstRow = true;

            foreach (var tier in tiers)
            {
                if (tier.IsWalkway)
                {
                    if (currTierRows > 0)
                    {
                        data.RowsPerTier.Add(currTierRows);
                        currTierIdx++;
                        currTierRows = 0;
                    }
                    currDist += walkwayWidth;
                    ptsCrv.Add(new Point3d(currDist, y, currH));
                }
                else
                {
                    double dx = currDist - focusPoint.X;
                    double eyeH;
                    double riserH;

                    if (isFirstRow)
                    {
                        riserH = firstRowHeight;
                        eyeH = currH + riserH + eyeHeight;
                    }
                    else if (walkwayStep > 0)
                    {
                        // Any segment after the first takes walkwayStep when it is positive,
                        // whether or not a walkway precedes it.
                        riserH = walkwayStep;
                        eyeH = currH + riserH + eyeHeight;
                    }
                    else
                    {
                        double lastDx = lastEye.X - focusPoint.X;
                        if (lastDx <= 0) lastDx = 1.0;
                        eyeH = focusPoint.Z + (cMin + lastEye.Z - focusPoint.Z) * dx / lastDx;
                        riserH = eyeH - eyeHeight - currH;
                        if (riserH < 0.0) riserH = 0.0;
                        // Recomputed so that a clamped riser still gives the true eye height for
                        // the shared riser below.
                        eyeH = currH + riserH + eyeHeight;
                    }

                    int rows = tier.RowCount;
                    double globalMinRise = 0.0;
                    if (rows > 1)
                    {
                        // Shared rise = (cMin × last row's distance + first eye's height above
                        // focus × tread) / first row's distance. Example: cMin 0.1, dx 10, tread 1
                        // and 3 rows give a last distance of 12. With the eye 2 above the focus,
                        // the rise is (1.2 + 2) / 10 = 0.32. A single-row segment leaves it at
                        // zero, unused.
                        double lastRowDx = dx + (rows - 1) * treadDepth;
                        globalMinRise = ((cMin * lastRowDx) + (eyeH - focusPoint.Z) * treadDepth) / dx;
                    }

                    for (int j = 0; j < rows; j++)
                    {
                        double risePerRow = (j == 0) ? riserH : globalMinRise;
                        currH += risePerRow;
                        ptsCrv.Add(new Point3d(currDist, y, currH));
                        
                        var currentEye = new Point3d(currDist, y, currH + eyeHeight);
                        double actualC = double.NaN;
                        // The first row has no row in front, so its C is NaN.
                        if (!isFirstRow)
                        {
                            actualC = ComputeActualC(currentEye, lastEye, focusPoint);
                        }

                        data.ToePoints.Add(new Point3d(currDist, y, currH));
                        data.EyePoints.Add(currentEye);
                        data.Sightlines.Add(new Line(currentEye, focusPoint));
                        data.RiserHeights.Add(risePerRow);
                        data.ActualCValues.Add(actualC);
                        data.TierIndex.Add(currTierIdx);

                        lastEye = currentEye;
                        isFirstRow = false;
                        currTierRows++;
                        currDist += treadDepth;
                        ptsCrv.Add(new Point3d(currDist, y, currH));
                    }
                }
            }

            if (currTierRows > 0)
            {
                data.RowsPerTier.Add(currTierRows);
            }

            data.Profile = new Polyline(ptsCrv);
            data.TotalSeatRows = data.EyePoints.Count;
            return data;
        }

        /// <summary>
        /// Extends the line from the focus through the current eye back to the previous eye's X,
        /// then returns how far it passes above that eye. A negative result means it passes below.
        /// Example: focus at origin, current eye (11, 2.31), previous eye (10, 2.0). The slope is
        /// 0.21, giving 2.1 at X 10, so C is 0.1. An eye directly above the focus returns 0.
        /// </summary>
        private static double ComputeActualC(Point3d currentEye, Point3d prevEye, Point3d focus)
        {
            double dxScreen = currentEye.X - focus.X;
            if (Math.Abs(dxScreen) < 1e-10) return 0.0;
            
            double slope = (currentEye.Z - focus.Z) / dxScreen;
            double atPrevX = focus.Z + slope * (prevEye.X - focus.X);
            return atPrevX - prevEye.Z;
        }
    }

    /// <summary>
    /// Walkway entries carry a RowCount of zero.
    /// </summary>
    public class TierSegment
    {
        public bool IsWalkway { get; set; }

        public int RowCount { get; set; }
    }
}
