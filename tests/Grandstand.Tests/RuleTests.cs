/*
 * These xUnit tests cover the rules, branches and messages that the jobs rely on. They check
 * tier-config parsing, walkway steps and clamped risers in Variable C, and the capped warning list
 * of Fixed C. They also check stage shapes, angle clamps and custom focus points, validation
 * errors for bad inputs, and the capacity rules for aisles, staggering, the L Max warning and
 * flipping. Each test drives components through the Definition helpers and reads outputs or
 * runtime messages by level.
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
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void ParseTiersConfigReadsWalkwaysAnyCaseAndDropsBadTokens()
        {
            // Tokens are trimmed and matched in any case. "w" and " Walkway " become walkways,
            // "0", "-3" and "abc" are dropped, and "4" becomes a four-row tier, leaving three
            // entries.
            var tiers = CValueEngine.ParseTiersConfig("w, Walkway ,0,-3,abc,4");
            Assert.Equal(new[] { true, true, false }, tiers.Select(t => t.IsWalkway));
            Assert.Equal(4, tiers[2].RowCount);
        }

        [Fact]
        public void VariableCUsesWalkwayStepAfterWalkwayAndNeverANegativeRiser()
        {
            // In "3,W,3" the row at index 3 is the first row after the walkway, so its riser takes
            // the walkway step of 250. The row at index 4 uses the ordinary Variable C riser.
            var stepped = new VariableCProfileComponent().With("TC", "3,W,3").With("WS", 250.0);
            // A target C of −2000 would ask for negative risers; the test expects each riser after
            // the first to be 0 instead.
            var clear = new VariableCProfileComponent().With("TC", "5").With("CV", -2000.0);
            Definition.Solve(stepped, clear);
            Assert.Equal(250.0, stepped.Out<double>("RH")[3]);
            Assert.NotEqual(250.0, stepped.Out<double>("RH")[4]);
            Assert.All(clear.Out<double>("RH").Skip(1), r => Assert.Equal(0.0, r));
        }

        [Fact]
        public void FixedCWarnsForRowsBelowCMinAndMergesPastFive()
        {
            // Eight two-row tiers with a walkway step of only 1. Row 1 has no row in front, so its
            // C is NaN. The first row of each of tiers 2 to 8 falls below CMin, which makes seven
            // rows. Five of them are named, and the sixth warning sums up the other 2.
            var profile = new FixedCProfileComponent().With("TC", "2,W,2,W,2,W,2,W,2,W,2,W,2,W,2").With("WS", 1.0);
            profile.ComputeData();
            Assert.True(double.IsNaN(profile.Out<double>("CV")[0]));
            var warnings = profile.RuntimeMessages(GH_RuntimeMessageLevel.Warning);
            Assert.Equal(6, warnings.Count);
            Assert.StartsWith("Row 3 (Tier 2): C = ", warnings[0]);
            Assert.StartsWith("... and 2 more rows", warnings[5]);
        }

        [Theory]
        [InlineData(0, "End Stage", false)]
        [InlineData(2, "Arena", true)]
        public void StageShapesAreOpenOrClosed(int type, string name, bool closed)
        {
            // Type 0, End Stage, gives an open curve; type 2, Arena, gives a closed one.
            var stage = new StageSetupComponent().With("T", type);
            stage.ComputeData();
            Assert.Equal(name, stage.One<string>("ST"));
            Assert.Equal(closed, stage.One<Curve>("SC").IsClosed);
        }

        [Theory]
        [InlineData(100.0, "Circus Ring (180°, Ø12.0m)")]
        [InlineData(400.0, "Circus Ring (360°, Ø12.0m)")]
        public void CircusRingAngleIsClamped(double angle, string name)
        {
            // Type 5 takes angle A. The test expects 100 to be raised to 180 and 400 to be lowered
            // to 360 in the reported name.
            var stage = new StageSetupComponent().With("T", 5).With("A", angle);
            stage.ComputeData();
            Assert.Equal(name, stage.One<string>("ST"));
        }

        [Fact]
        public void CustomCurveFocusIsAtLargestXAndStageHeight()
        {
            // The apex at X 3000 has the largest X, so the focus is expected there, at the stage
            // height of 200. X and Y are rounded because they come from the curve.
            var curve = new PolylineCurve(new[] { new Point3d(0, -5000, 0), new Point3d(3000, 0, 0), new Point3d(0, 5000, 0) });
            var stage = new StageSetupComponent().With("T", 6).With("CC", curve).With("SH", 200.0);
            stage.ComputeData();
            var focus = stage.One<Point3d>("FP");
            Assert.Equal((3000.0, 0.0, 200.0), (Math.Round(focus.X, 6), Math.Round(focus.Y, 6), focus.Z));
        }

        [Theory]
        [InlineData(0, 0.0, "Width must be positive.")]
        [InlineData(9, 12000.0, "Unknown type 9. Use 0-6.")]
        [InlineData(6, 12000.0, "Failed to create stage curve. Check inputs.")]
        public void StageSetupErrors(int type, double width, string error)
        {
            // Width 0, type 9, and type 6 with no custom curve each give exactly one error and no
            // stage curve output.
            var stage = new StageSetupComponent().With("T", type).With("W", width);
            stage.ComputeData();
            Assert.Equal(new[] { error }, stage.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(stage.Out<object>("SC"));
        }

        [Fact]
        public void TierConfigRejectsTierWithoutRows()
        {
            // Tier numbers in the message count from 1, so the second value of 0 is reported as
            // Tier 2.
            var tiers = new TierConfigComponent().With("RPT", 10, 0);
            tiers.ComputeData();
            Assert.Equal(new[] { "Tier 2 has 0 rows. Must be positive." }, tiers.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(tiers.Out<object>("TC"));
        }

        [Theory]
        [InlineData(typeof(VariableCProfileComponent))]
        [InlineData(typeof(FixedCProfileComponent))]
        public void ProfilesRejectFirstRowDistanceAndWarnWithoutRows(Type type)
        {
            // Both profile types are created by reflection. A first-row distance of 0 is an error.
            // A config of only a walkway yields no rows, which gives a warning and no data output.
            var distance = ((GH_Component)Activator.CreateInstance(type)).With("FD", 0.0);
            var empty = ((GH_Component)Activator.CreateInstance(type)).With("TC", "W");
            Definition.Solve(distance, empty);
            Assert.Equal(new[] { "First Row Distance must be positive." }, distance.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { "No seating rows generated. Check Tiers Config." }, empty.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(empty.Out<object>("D"));
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(2, 0)]
        public void CapacityOpenStageHasOneMoreAisleThanSections(int type, int extraAisles)
        {
            var (_, capacity) = JobTests.CapacityDefinition(type);
            Assert.Equal(capacity.One<int>("NS") + extraAisles, capacity.One<int>("NA"));
        }

        [Fact]
        public void CapacityStaggeredDropsOneSeatOnOddRows()
        {
            // Max seats of 100 makes the End Stage yield a single section, so the per-row counts
            // compare one section.
            var (_, plain) = JobTests.CapacityDefinition(0, ("MS", 100));
            var (_, staggered) = JobTests.CapacityDefinition(0, ("MS", 100), ("ST", true));
            Assert.Equal(1, plain.One<int>("NS"));
            var rows = plain.Out<int>("SR");
            // The index r subtracts 1 on odd rows only. For example, plain counts [40, 42, 44] are
            // expected to become [40, 41, 44] when staggered.
            Assert.Equal(rows.Select((seats, r) => seats - r % 2), staggered.Out<int>("SR"));
        }

        [Fact]
        public void CapacityRejectsSeatWidth()
        {
            var (_, capacity) = JobTests.CapacityDefinition(0, ("SW", 0.0));
            Assert.Equal(new[] { "Seat Width must be positive." }, capacity.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        /// <summary>
        /// The default chain's largest viewing distance is 22.2 m. A limit of 20 warns and 24 does
        /// not; the limit prints with F1, as 20.0.
        /// </summary>
        [Theory]
        [InlineData(20.0, true)]
        [InlineData(24.0, false)]
        public void CapacityWarnsPastLMax(double lmax, bool warned)
        {
            var (_, capacity) = JobTests.CapacityDefinition(0, ("LMax", lmax));
            Assert.Equal(warned, capacity.RuntimeMessages(GH_RuntimeMessageLevel.Warning)
                .Contains($"Maximum viewing distance (22.2m) exceeds L Max limit of {lmax:F1}m."));
        }

        [Fact]
        public void CapacityFlipPutsRowsOnOtherSide()
        {
            var (_, plain) = JobTests.CapacityDefinition(0);
            var (_, flipped) = JobTests.CapacityDefinition(0, ("F", true));
            Assert.All(plain.Out<Point3d>("SP"), p => Assert.True(p.X > 0));
            // Without this check, the All assertion below would pass on an empty list.
            Assert.NotEmpty(flipped.Out<Point3d>("SP"));
            Assert.All(flipped.Out<Point3d>("SP"), p => Assert.True(p.X < 0));
        }

        [Fact]
        public void Build3DRejectsProfileOfOnePoint()
        {
            // One point makes no segment, so the data is set directly as an input value, not by
            // wire, and must be rejected.
            var data = new GrandstandProfileData { Profile = new Polyline(new[] { Point3d.Origin }) };
            var build = new Build3DComponent().With("D", new GH_GrandstandData(data)).With("SC", new LineCurve(Point3d.Origin, new Point3d(0, 1000, 0)));
            build.ComputeData();
            Assert.Equal(new[] { "Invalid grandstand data." }, build.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }
    }
}
