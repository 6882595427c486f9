/*
 * These xUnit tests build Grandstand components, set inputs by nickname, wire outputs to inputs
 * and solve them in upstream order. Each test then checks outputs against expected counts, sums or
 * geometric rules. CapacityDefinition chains a stage of a chosen type into a Variable C profile
 * and a capacity component, and RuleTests reuses it for its capacity checks.
 */
using System;
using System.Linq;
using Grandstand.Components;
using Grandstand.Core;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Grandstand.Tests
{
    /// <summary>One test for each job of the plug-in, driven as the host drives the components.</summary>
    public class JobTests
    {
        [Fact]
        public void PluginLoadCreatesEveryComponentWithDistinctGuidAndIcon()
        {
            Assert.Equal("Grandstand C-Value Suite", new GrandstandInfo().Name);
            var components = new GH_Component[]
            {
                new StageSetupComponent(), new TierConfigComponent(), new VariableCProfileComponent(),
                new FixedCProfileComponent(), new Build3DComponent(), new CapacityComponent()
            };
            // Six components, so six distinct GUIDs prove that no two share one.
            Assert.Equal(6, components.Select(c => c.ComponentGuid).Distinct().Count());
            Assert.All(components, c => Assert.Equal(new System.Drawing.Size(24, 24), c.Icon_24x24.Size));
        }

        [Fact]
        public void StageSetupBuildsEndStage()
        {
            // End Stage is type 0 in RuleTests. The test expects its stage curve to be exactly as
            // long as the width of 9000, and the focus to sit at X = 0, Y = 0, raised to the stage
            // height of 300.
            var stage = new StageSetupComponent().With("W", 9000.0).With("SH", 300.0);
            stage.ComputeData();
            Assert.Equal(9000.0, stage.One<Curve>("SC").GetLength(), 6);
            var focus = stage.One<Point3d>("FP");
            Assert.Equal((0.0, 0.0, 300.0), (focus.X, focus.Y, focus.Z));
            Assert.Equal("End Stage", stage.One<string>("ST"));
        }

        [Fact]
        public void TierConfigJoinsTiersWithWalkways()
        {
            // Three values set on one input give three tiers. The expected config puts a W walkway
            // token between tiers, and the rows total 10 + 8 + 12 = 30.
            var tiers = new TierConfigComponent().With("RPT", 10, 8, 12);
            tiers.ComputeData();
            Assert.Equal("10,W,8,W,12", tiers.One<string>("TC"));
            Assert.Equal(30, tiers.One<int>("TR"));
            Assert.Equal(3, tiers.One<int>("NT"));
        }

        [Fact]
        public void VariableCClearsEachRowInFrontByTargetC()
        {
            // Tiers of 6 and 5 rows give 11 eye points, one per row.
            var profile = new VariableCProfileComponent().With("TC", "6,W,5").With("CV", 120.0);
            profile.ComputeData();
            var eyes = profile.Out<Point3d>("EP");
            Assert.Equal(11, eyes.Count);
            for (int i = 1; i < eyes.Count; i++)
            {
                // This is the height, above the row in front, of the line from eye i through X =
                // 0, Z = 0, found by similar triangles. Example: an eye at X 10000, Z 2000 with
                // the row in front at X 9200 gives 2000 × 9200 / 10000 = 1840. If that row's eye
                // is at 1720, the clearance is 120.
                double sightlineAtRowInFront = eyes[i].Z * eyes[i - 1].X / eyes[i].X;
                Assert.Equal(120.0, sightlineAtRowInFront - eyes[i - 1].Z, 6);
            }
        }

        [Fact]
        public void FixedCHasEqualRisersAndCMinAtEachTiersLastRow()
        {
            var profile = new FixedCProfileComponent().With("TC", "6,W,5").With("CM", 70.0);
            profile.ComputeData();
            var risers = profile.Out<double>("RH");
            var cValues = profile.Out<double>("CV");
            int start = 0;
            // Tiers of 6 and 5 rows: the first pass checks risers 1 to 5 against risers[1] and C
            // at index 5. The second pass starts at 6, checks risers 7 to 10 against risers[7] and
            // C at index 10. Each tier's first riser is left out of the equality check.
            foreach (int rows in profile.One<GH_GrandstandData>("D").Value.RowsPerTier)
            {
                Assert.All(risers.GetRange(start + 1, rows - 1), r => Assert.Equal(risers[start + 1], r, 6));
                Assert.Equal(70.0, cValues[start + rows - 1], 6);
                start += rows;
            }
            // The tier row counts must add up to all 11 rows.
            Assert.Equal(11, start);
        }

        [Fact]
        public void Build3DGivesASurfacePerProfileSegmentAndASightlinePerRow()
        {
            var stage = new StageSetupComponent();
            var profile = new VariableCProfileComponent().With("TC", "4,W,3");
            var build = new Build3DComponent();
            // The tiers come from the input; the focus point and stage curve arrive by wire. Solve
            // is given stage first, so each target reads outputs that are already computed.
            Definition.Wire(stage, "FP", profile, "FP");
            Definition.Wire(profile, "D", build, "D");
            Definition.Wire(stage, "SC", build, "SC");
            Definition.Solve(stage, profile, build);
            var data = profile.One<GH_GrandstandData>("D").Value;
            // A polyline of n points has n − 1 segments, each expected to become one surface.
            Assert.Equal(data.Profile.Count - 1, build.Out<Brep>("S").Count);
            // Tiers of 4 and 3 rows give 7 rows, hence 7 sightlines.
            Assert.Equal(7, build.Out<Line>("SL").Count);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        public void CapacityTotalsAgreeWithRowsSectionsAndReport(int type)
        {
            // Type 0 is the open End Stage and type 2 the closed Arena. The totals must agree
            // whether summed per row, summed per section, or printed in the report.
            var (_, capacity) = CapacityDefinition(type);
            int total = capacity.One<int>("TS");
            Assert.True(total > 0);
            Assert.Equal(total, capacity.Out<int>("SR").Sum());
            Assert.Equal(total, capacity.Out<int>("SS").Sum());
            Assert.Contains($">>> TOTAL SEATS: {total} <<<", capacity.One<string>("SM"));
            // Each aisle starts by the first row, 5000 from the stage edge, and every seat keeps
            // clear of it by half the aisle width of 1200.
            var stage = (Curve)capacity.Params.Input.First(p => p.NickName == "SC").VolatileData[0];
            var seats = capacity.Out<Point3d>("SP");
            foreach (var aisle in capacity.Out<Line>("AL"))
            {
                stage.ClosestPoint(aisle.From, out double t);
                // The check allows 1000 of slack below the 5000 named above.
                Assert.True((stage.PointAt(t) - aisle.From).Length > 4000);
                // Half of the 1200 aisle width is 600, measured in plan from every seat to every
                // aisle segment.
                Assert.All(seats, seat => Assert.True(PlanDistance(aisle, seat) >= 600));
            }
        }

        /// <summary>
        /// Plan distance from a point to a segment, ignoring Z. The projection parameter is clamped
        /// to 0..1, so points beyond an end are measured to that endpoint. Example: segment
        /// (0,0)-(0,1000) and point (300,1500) give along = 1.5, clamped to 1. The offset is then
        /// (300,500), and the distance is about 583.1.
        /// </summary>
        private static double PlanDistance(Line line, Point3d point)
        {
            var d = line.To - line.From;
            var w = point - line.From;
            double along = Math.Max(0, Math.Min(1, (w.X * d.X + w.Y * d.Y) / (d.X * d.X + d.Y * d.Y)));
            return Math.Sqrt(Math.Pow(w.X - d.X * along, 2) + Math.Pow(w.Y - d.Y * along, 2));
        }

        /// <summary>Stage Setup of the given type feeding a Variable C profile and Grandstand Capacity.</summary>
        internal static (VariableCProfileComponent, CapacityComponent) CapacityDefinition(int type, params (string, object)[] capacityInputs)
        {
            var stage = new StageSetupComponent().With("T", type);
            var profile = new VariableCProfileComponent();
            var capacity = new CapacityComponent();
            // Extra capacity inputs become persistent data before wiring. D and SC still come by
            // wire, and the profile keeps its own default tiers.
            foreach (var (input, value) in capacityInputs) capacity.With(input, value);
            Definition.Wire(stage, "FP", profile, "FP");
            Definition.Wire(profile, "D", capacity, "D");
            Definition.Wire(stage, "SC", capacity, "SC");
            Definition.Solve(stage, profile, capacity);
            return (profile, capacity);
        }
    }
}
