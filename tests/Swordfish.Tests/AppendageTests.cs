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
        public void NacaDatSkipsTheNameAndBlankLinesAndReadsDotsInAnyCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
            try
            {
                var lines = new[] { "NACA 0010" }.Concat(DatLines).Concat(new[] { "" }).Cast<object>().ToArray();
                var naca = (SFNaca)HostSteps.Solve(new Ghc_NacaFromDat(), new object[] { lines }).Out(0);
                Assert.True(Distance(naca.pRight, new Point3d(0.5, 0.05, 0)) < 1e-12);
                Assert.True(Distance(naca.pLeft, new Point3d(0.1, -0.03, 0)) < 1e-12);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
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

        // A keel 1000 deep: the leading edge, drawn upwards, swept back 100; the trailing edge forward 100, so the
        // chord is 400 at the top, 300 halfway down and 200 at the bottom.
        static Curve Le() => new Line(new Point3d(100, 0, -1000), new Point3d(0, 0, 0)).ToNurbsCurve();
        static Curve Te() => new Line(new Point3d(400, 0, 0), new Point3d(300, 0, -1000)).ToNurbsCurve();

        /// <summary>An edge mirrored about x = 200, so that the leading edge lies aft of the trailing edge.</summary>
        static Curve Aft(Curve edge)
        {
            edge.Transform(Transform.Mirror(new Plane(new Point3d(200, 0, 0), Vector3d.XAxis)));
            return edge;
        }

        /// <summary>Each profile runs from its leading edge point to its trailing edge point, opened by the gap there.</summary>
        static void AssertProfiles(GH_Component c, double gap, params Point3d[] leTe)
        {
            Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            var profiles = c.Outputs[1].Values.Cast<Curve>().ToList();
            Assert.Equal(leTe.Length / 2, profiles.Count);
            for (int i = 0; i < profiles.Count; i++)
            {
                Point3d le = leTe[2 * i], te = leTe[2 * i + 1];
                Assert.True(profiles[i].IsClosed);
                Assert.True(Distance(profiles[i], le) < 1e-6);
                Assert.True(Distance(profiles[i], te + new Vector3d(0, gap / 2, 0)) < 1e-6);
                Assert.True(Distance(profiles[i], te - new Vector3d(0, gap / 2, 0)) < 1e-6);
                // The thickest point of the 0010 table, 5% of the chord, stays within its first 70%.
                Assert.Equal(0.1, profiles[i].GetBoundingBox(true).Diagonal.Y / le.DistanceTo(te), 2);
            }
        }

        [Fact]
        public void FoilBasicSpansItsEdgesWithTheProfileScaledToTheChords()
        {
            var c = HostSteps.Solve(new Ghc_FoilCreatorBasic(), Naca0010(), Le(), Te());
            // Top, middle and bottom sections, each at the leading edge and across to the trailing edge; gap 1.
            AssertProfiles(c, 1, new Point3d(0, 0, 0), new Point3d(400, 0, 0), new Point3d(50, 0, -500), new Point3d(350, 0, -500),
                new Point3d(100, 0, -1000), new Point3d(300, 0, -1000));
            var edges = c.Outputs[0].Values.Cast<Curve>().ToList();
            Assert.Equal(new Point3d(0, 0, 0), edges[0].PointAtStart);
            Assert.Equal(new Point3d(100, 0, -1000), edges[0].PointAtEnd);
            Assert.Equal(0, edges[1].PointAtEnd.DistanceTo(new Point3d(300, 0, -1000)), 9);
            var foil = (Brep)c.Out(2);
            var box = foil.GetBoundingBox(true);
            Assert.Equal(new[] { 0.0, -1000, 400, 0 }, new[] { box.Min.X, box.Min.Z, box.Max.X, box.Max.Z }.Select(x => System.Math.Round(x, 3)));
            Assert.Equal(-box.Min.Y, box.Max.Y, 6);
            // Sections alike, their chord going linearly from 400 to 200 over 1000: the volume is the top section's
            // area times 1000 (400^2 + 400 x 200 + 200^2) / 3 / 400^2.
            var top = AreaMassProperties.Compute((Curve)c.Outputs[1].Values[0]).Area;
            Assert.InRange(foil.GetVolume() / (top * 1000 * 280000 / 3 / 160000), 0.995, 1.005);

            // The foil and its edges make an appendage under the water from its root at Z = 0: its side area is
            // the trapezoid between the edges.
            var app = (SFApp)HostSteps.Solve(new Ghc_NewApp(), foil, "Keel", edges.ToArray(), 1000.0).Out(0);
            Assert.Equal(2, app.IsImmersed);
            Assert.Equal(foil.GetVolume(), app.Vol, 6);
            Assert.Equal(app.Vol / 1e6, app.Displ, 6);
            Assert.Equal((400 + 200) / 2 * 1000, app.PA, 6);

            // With the leading edge aft, every section still runs from it to the trailing edge.
            c = HostSteps.Solve(new Ghc_FoilCreatorBasic(), Naca0010(), Aft(Le()), Aft(Te()));
            AssertProfiles(c, 1, new Point3d(400, 0, 0), new Point3d(0, 0, 0), new Point3d(350, 0, -500), new Point3d(50, 0, -500),
                new Point3d(300, 0, -1000), new Point3d(100, 0, -1000));
        }

        [Fact]
        public void FoilBasicProjectsEdgesOffTheXZPlane()
        {
            var le = Le();
            var te = Te();
            le.Translate(0, 30, 0);
            te.Translate(0, 30, 0);
            var c = HostSteps.Solve(new Ghc_FoilCreatorBasic(), Naca0010(), le, te);
            Assert.Equal(new[] { "Leading edge curve is not planar. It will be projected onto the XZ plane", "Trailing edge curve is not planar. It will be projected onto the XZ plane" },
                c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(0, ((Curve)c.Out(0)).PointAtEnd.DistanceTo(new Point3d(100, 0, -1000)), 9);
            var box = ((Brep)c.Out(2)).GetBoundingBox(true);
            Assert.Equal(-box.Min.Y, box.Max.Y, 6);
        }

        [Fact]
        public void FoilAdvPlacesEachProfileAtItsPositionAlongTheEdges()
        {
            var n = Naca0010();
            var c = HostSteps.Solve(new Ghc_FoilCreatorAdv(), new object[] { n, n }, new object[] { 0.25, 1.0 }, null, Le(), Te());
            // Positions go along the straight edges from their top ends; the default gap is 2.5.
            AssertProfiles(c, 2.5, new Point3d(25, 0, -250), new Point3d(375, 0, -250), new Point3d(100, 0, -1000), new Point3d(300, 0, -1000));
            var box = ((Brep)c.Out(2)).GetBoundingBox(true);
            Assert.Equal(new[] { 25.0, -1000, 375, -250 }, new[] { box.Min.X, box.Min.Z, box.Max.X, box.Max.Z }.Select(x => System.Math.Round(x, 3)));

            c = HostSteps.Solve(new Ghc_FoilCreatorAdv(), new object[] { n, n }, new object[] { 0.25, 1.0 }, null, Aft(Le()), Aft(Te()));
            AssertProfiles(c, 2.5, new Point3d(375, 0, -250), new Point3d(25, 0, -250), new Point3d(300, 0, -1000), new Point3d(100, 0, -1000));
        }

        [Fact]
        public void FoilFreeCutsItsProfilesSquareToTheLeadingEdge()
        {
            var n = Naca0010();
            var c = HostSteps.Solve(new Ghc_FoilCreatorFree(), new object[] { n, n }, new object[] { 0.0, 1.0 }, 2.0, Le(), Te());
            // The plane square to the leading edge (-100, 0, 1000) at its start meets the trailing edge at
            // s = 9700 / 9900 along it; at its end, the trailing edge extended above its top, at s = -400 / 9900.
            Point3d TeAt(double s) => new Point3d(400 - 100 * s, 0, -1000 * s);
            AssertProfiles(c, 2, new Point3d(100, 0, -1000), TeAt(9700.0 / 9900), Point3d.Origin, TeAt(-400.0 / 9900));
            var edges = c.Outputs[0].Values.Cast<Curve>().ToList();
            Assert.Equal(0, edges[1].PointAtStart.DistanceTo(TeAt(-400.0 / 9900)), 6);
            Assert.Equal(0, edges[1].PointAtEnd.DistanceTo(TeAt(9700.0 / 9900)), 6);
            Assert.Equal(-1000, ((Brep)c.Out(2)).GetBoundingBox(true).Min.Z, 6);
        }

        [Fact]
        public void FoilAdvAndFreeRefuseProfilesAndPositionsOfOtherNumbers()
        {
            var n = Naca0010();
            foreach (var c in new GH_Component[] { new Ghc_FoilCreatorAdv(), new Ghc_FoilCreatorFree() })
            {
                HostSteps.Solve(c, new object[] { n, n }, new object[] { 0.0, 0.5, 1.0 }, 1.0, Le(), Te());
                Assert.Equal(new[] { "Naca profiles and positions must be equal number" }, c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
                Assert.Null(c.Out(2));
            }
        }
    }
}
