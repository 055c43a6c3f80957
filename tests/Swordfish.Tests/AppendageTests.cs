using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Swordfish.Appendages;
using Xunit;

namespace Swordfish.Tests
{
    public class AppendageTests
    {
        static double Distance(Curve c, Point3d p)
        {
            c.ClosestPoint(p, out double t);
            return c.PointAt(t).DistanceTo(p);
        }

        static SFNaca Naca0010() => (SFNaca)HostSteps.Solve(new Ghc_NacaFromLibrary(), 0).Out(0);

        // The curve passes through (P2 + 4 P3 + P4) / 6 of its table: the clamped cubic B-spline at its knot 2/5.
        [Theory]
        [InlineData(0, 2.29 / 6, 0.294 / 6)]
        [InlineData(1, 2.1662 / 6, 0.2998 / 6)]
        [InlineData(2, 2.1662 / 6, 0.2998 / 6)]
        [InlineData(3, 2.1751 / 6, 0.2985 / 6)]
        public void NacaLibGivesAClosedProfileSymmetricAboutTheChord(int index, double x, double y)
        {
            var c = HostSteps.Solve(new Ghc_NacaFromLibrary(), index);
            var naca = (SFNaca)c.Out(0);
            var profile = (Curve)c.Out(1);
            Assert.True(profile.IsClosed);
            var box = profile.GetBoundingBox(true);
            Assert.Equal(0, box.Min.X, 9);
            Assert.Equal(1, box.Max.X, 9);
            Assert.Equal(box.Max.Y, -box.Min.Y, 9);
            Assert.True(Distance(naca.pRight, new Point3d(x, y, 0)) < 1e-5);
            Assert.True(Distance(naca.pLeft, new Point3d(x, -y, 0)) < 1e-5);
            Assert.True(Distance(profile, new Point3d(x, -y, 0)) < 1e-5);
        }

        [Fact]
        public void NacaLibRefusesAnIndexOutsideItsTables()
        {
            var c = HostSteps.Solve(new Ghc_NacaFromLibrary(), 4);
            Assert.Equal(new[] { "Unknown index" }, c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Null(c.Out(0));
            Assert.Null(c.Out(1));
        }

        static readonly string[] DatLines = { "1.0 0.0", "0.5  0.05", " 0.1 0.03", "0.0 0.0", "0.1 -0.03", "0.5 -0.05", "1.0 0.0" };

        [Fact]
        public void NacaDatInterpolatesThePointsAndSplitsThemAtTheChordEnds()
        {
            var c = HostSteps.Solve(new Ghc_NacaFromDat(), new object[] { DatLines.Cast<object>().ToArray() });
            var curve = (Curve)c.Out(1);
            var naca = (SFNaca)c.Out(0);
            Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.True(curve.IsClosed);
            foreach (var p in new[] { new Point3d(0.5, 0.05, 0), new Point3d(0.1, 0.03, 0), new Point3d(0.1, -0.03, 0) })
                Assert.True(Distance(curve, p) < 1e-12);
            // Both halves run from the leading edge to the trailing edge, the upper one on the right.
            Assert.Equal(0, naca.pRight.PointAtStart.DistanceTo(Point3d.Origin), 12);
            Assert.Equal(0, naca.pLeft.PointAtEnd.DistanceTo(new Point3d(1, 0, 0)), 12);
            Assert.True(Distance(naca.pRight, new Point3d(0.5, 0.05, 0)) < 1e-12);
            Assert.True(Distance(naca.pLeft, new Point3d(0.5, -0.05, 0)) < 1e-12);
        }

        [Fact]
        public void NacaDatWarnsOfAThirdNumberOnALine()
        {
            var lines = DatLines.Select(l => l == "0.0 0.0" ? "0.0 0.0 7" : l).Cast<object>().ToArray();
            var c = HostSteps.Solve(new Ghc_NacaFromDat(), new object[] { lines });
            Assert.Equal(new[] { "Error parsing data." }, c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.NotNull(((SFNaca)c.Out(0)).pRight);
        }

        [Fact]
        public void NacaDatReportsACurveItCannotSplitInTwo()
        {
            // Open, from the middle of the upper side round to the middle of the upper side again: the chord
            // ends fall inside, so it splits in three.
            var lines = new object[] { "0.5 0.05", "0.0 0.0", "0.5 -0.05", "1.0 0.0", "0.7 0.04" };
            var c = HostSteps.Solve(new Ghc_NacaFromDat(), new object[] { lines });
            Assert.Single(c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.StartsWith("Error splitting the curve", c.RuntimeMessages(GH_RuntimeMessageLevel.Error)[0]);
            Assert.Null(((SFNaca)c.Out(0)).pRight);
            Assert.NotNull(c.Out(1));
        }

        [Fact]
        public void NacaCrvSplitsAClosedProfileIntoItsUpperAndLowerSides()
        {
            var profile = (Curve)HostSteps.Solve(new Ghc_NacaFromLibrary(), 3).Out(1);
            var c = HostSteps.Solve(new Ghc_NacaFromCrv(), profile);
            var naca = (SFNaca)c.Out(0);
            Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            foreach (var side in new[] { naca.pRight, naca.pLeft })
            {
                Assert.Equal(0, side.PointAtStart.DistanceTo(Point3d.Origin), 9);
                Assert.Equal(0, side.PointAtEnd.DistanceTo(new Point3d(1, 0, 0)), 9);
            }
            Assert.True(naca.pRight.GetBoundingBox(true).Min.Y > -1e-9);
            Assert.True(naca.pLeft.GetBoundingBox(true).Max.Y < 1e-9);
        }

        [Fact]
        public void NacaCrvWarnsOfACurveOffTheChordEndsAndReportsOneItCannotSplit()
        {
            var profile = (Curve)HostSteps.Solve(new Ghc_NacaFromLibrary(), 0).Out(1);
            profile.Translate(0.5, 0, 0);
            var c = HostSteps.Solve(new Ghc_NacaFromCrv(), profile);
            Assert.Equal(2, c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Count);
            Assert.Contains("Point 0,0,0", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning)[0]);
            Assert.Contains("Point 1,0,0", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning)[1]);

            var open = new PolylineCurve(new[] { new Point3d(0.5, 0.05, 0), new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0.5, -0.05, 0) });
            c = HostSteps.Solve(new Ghc_NacaFromCrv(), open);
            Assert.StartsWith("Error splitting the curve", c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }

        [Fact]
        public void NacaDimScalesTheProfileToItsLengthAndOpensTheGap()
        {
            // Defaults: a 1000 chord and a 3 gap.
            var profile = (Curve)HostSteps.Solve(new Ghc_SetNACADimensions(), Naca0010()).Out(0);
            Assert.True(profile.IsClosed);
            var box = profile.GetBoundingBox(true);
            Assert.Equal(0, box.Min.X, 6);
            Assert.Equal(1000, box.Max.X, 6);
            // The trailing edge is cut square: the ends of the two sides 1.5 each side of the chord.
            Assert.True(Distance(profile, new Point3d(1000, 1.5, 0)) < 1e-9);
            Assert.True(Distance(profile, new Point3d(1000, -1.5, 0)) < 1e-9);
            Assert.True(Distance(profile, new Point3d(1000, 0, 0)) < 1e-9);
            // Up to 70% of the chord the shape is the table's, scaled: thickness 2 x 50.0 near x = 300.
            Assert.Equal(100.0, box.Max.Y - box.Min.Y, 0);

            profile = (Curve)HostSteps.Solve(new Ghc_SetNACADimensions(), Naca0010(), 250.0, 1.0).Out(0);
            Assert.Equal(250, profile.GetBoundingBox(true).Max.X, 6);
            Assert.True(Distance(profile, new Point3d(250, 0.5, 0)) < 1e-9);
        }
    }
}
