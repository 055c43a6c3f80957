using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Swordfish.Appendages;
using Swordfish.Design;
using Swordfish.Hydrostatic;
using Xunit;

namespace Swordfish.Tests
{
    public class DesignTests
    {
        /// <summary>
        /// A 4 x 4 half hull: u along the length, its rows at x = -1000 (bow), -3000, -5000, -7000 unless
        /// given, v down the section from the sheer (y = -1000, z = 500) to the keel (y = 0, z = -500), each
        /// row as wide as asked.
        /// </summary>
        static NurbsSurface HalfHull(double[] x = null, double[] width = null)
        {
            x = x ?? new[] { -1000.0, -3000, -5000, -7000 };
            var yz = new[] { (-1000.0, 500.0), (-1000.0, -300.0), (-600.0, -500.0), (0.0, -500.0) };
            var pts = new List<Point3d>();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    pts.Add(new Point3d(x[i], yz[j].Item1 * (width?[i] ?? 1), yz[j].Item2));
            return NurbsSurface.CreateFromPoints(pts, 4, 4, 3, 3);
        }

        static Point3d ControlPoint(object surface, int u, int v)
        {
            ((NurbsSurface)surface).Points.GetPoint(u, v, out Point3d p);
            return p;
        }

        static void Near(Point3d expected, Point3d actual, double tolerance = 0.5) =>
            Assert.True(expected.DistanceTo(actual) <= tolerance, $"expected {expected}, got {actual}");

        static string Error(GH_Component c) => c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single();

        static string Warning(GH_Component c) => c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single();

        // LOA 12000, BOA 4000, widest at 0.6 LOA, draft 1500 there, stern 0.8 BOA, bow knuckle -200,
        // stern 300, chine 0.3, freeboard 1200, bow angle 0.
        static readonly object[] Yacht = { 12000.0, 4000.0, 0.6, 1500.0, 0.8, -200.0, 300.0, 0.3, 1200.0, 0.0 };

        [Fact]
        public void SailingHullFollowsLengthBeamDraftAndFreeboard()
        {
            var hh = (Surface)HostSteps.Solve(new Ghc_SailingHull(), Yacht).Out(0);
            var bb = hh.GetBoundingBox(true);
            // Stern at -LOA; a vertical bow set back by LOA / 100; sheer at the freeboard.
            Assert.Equal(-12000, bb.Min.X, 0);
            Assert.Equal(-120, bb.Max.X, 0);
            Assert.Equal(1200, bb.Max.Z, 0);
            Assert.Equal(0, bb.Max.Y, 1);
            // At the widest section (x = -0.6 LOA) the half beam is BOA / 2 and the keel is at -D.
            Assert.True(Intersection.BrepPlane(hh.ToBrep(), new Plane(new Point3d(-7200, 0, 0), Vector3d.XAxis), 0.01, out Curve[] cut, out _));
            var section = Assert.Single(cut).GetBoundingBox(true);
            Assert.Equal(-2000, section.Min.Y, 20.0);
            Assert.Equal(-1500, section.Min.Z, 15.0);
            // Closed on its mirror, its body under Z = 0 fills a canoe body's share of its waterline box,
            // which lies within the hull's length, beam and (interpolated keel) draft.
            var hull = (SFHull)HostSteps.Solve(new Ghc_CloseHull(), hh).Out(1);
            var h = (SFHull)HostSteps.Solve(new Ghc_Hydrostatic(), hull, 1025.0, null, 0).Out(0);
            Assert.InRange(h.Vol / (h.LWL * h.BWL * h.T), 0.3, 0.5);
            Assert.InRange(h.LWL, 0.9 * 11880, 11880);
            Assert.InRange(h.BWL, 0.9 * 4000, 4000);
            Assert.InRange(h.T, 1500, 1650);
        }

        [Theory]
        [InlineData(2, 1.5, "Bp (BOA position) must be a value between 0 and 1")]
        [InlineData(4, -0.1, "SWp (Stern Width Percentace) must be a value between 0 and 1")]
        [InlineData(7, 2.0, "C (Chine) must be a value between 0 and 1")]
        public void SailingHullRejectsRatiosOutsideZeroToOne(int input, double value, string message)
        {
            var inputs = (object[])Yacht.Clone();
            inputs[input] = value;
            var c = HostSteps.Solve(new Ghc_SailingHull(), inputs);
            Assert.Equal(message, Error(c));
            Assert.Null(c.Out(0));
        }

        [Fact]
        public void SailingHullStopsWhenItsNetworkSurfaceFails()
        {
            // A draft five times the length leaves the bow and stern edges too far apart for the network.
            var inputs = (object[])Yacht.Clone();
            inputs[3] = 60000.0;
            var c = HostSteps.Solve(new Ghc_SailingHull(), inputs);
            Assert.Equal("Problem creating network surface. Error code: 2", Error(c));
            Assert.Null(c.Out(0));
        }

        [Fact]
        public void BowRunsFromTheHullEdgeToTheRakedStem()
        {
            var bow = HostSteps.Solve(new Ghc_Bow(), HalfHull(), 25, 50, 10.0).Out(0);
            double tan = Math.Tan(10 * Math.PI / 180);
            // Each row starts on the hull's forward edge and ends on the stem line through the origin,
            // raked 10 degrees, at the height of that edge's control point; the last row closes at the keel.
            foreach (var (row, z) in new[] { (0, 500.0), (1, -300.0), (2, -500.0) })
                Near(new Point3d(z * tan, 0, z), ControlPoint(bow, row, 3));
            Near(new Point3d(-1000, -1000, 500), ControlPoint(bow, 0, 0));
            // The second point is tHH = 50 % along 10 %..90 % of the way to the stem: 0.5 * |(1088.2, 1000, 0)|.
            Near(new Point3d(-1000 + 0.5 * Math.Sqrt(Math.Pow(1000 + 500 * tan, 2) + 1e6), -1000, 500), ControlPoint(bow, 0, 1));
            for (int v = 0; v < 4; v++) Near(new Point3d(-1000, 0, -500), ControlPoint(bow, 3, v));
        }

        [Fact]
        public void BowChecksItsInputs()
        {
            Assert.Equal("tXZ and tHH myust be from 0 to 100", Warning(HostSteps.Solve(new Ghc_Bow(), HalfHull(), 101, 50, 0.0)));
            Assert.Equal("tXZ and tHH myust be from 0 to 100", Warning(HostSteps.Solve(new Ghc_Bow(), HalfHull(), 25, -1, 0.0)));
            // The second row of control points lies forward of the surface, where no section cuts it.
            Assert.Equal("Error during intersection", Warning(HostSteps.Solve(new Ghc_Bow(), HalfHull(new[] { -1000.0, 1000, -5000, -7000 }), 25, 50, 0.0)));
        }

        [Fact]
        public void DeckRisesToTheHeightsAskedOnTheCentreline()
        {
            var deck = (Surface)HostSteps.Solve(new Ghc_Deck(), HalfHull(), 300.0, 200.0, 100.0).Out(0);
            var bb = deck.GetBoundingBox(true);
            Near(new Point3d(-7000, -1000, 500), bb.Min);
            Near(new Point3d(-1000, 0, 800), bb.Max);
            // Its corners: the sheer's ends and the centreline raised 300 at the bow and 100 at the stern.
            var corners = deck.ToBrep().Vertices.Select(v => v.Location).ToList();
            foreach (var p in new[] { new Point3d(-1000, -1000, 500), new Point3d(-7000, -1000, 500), new Point3d(-1000, 0, 800), new Point3d(-7000, 0, 600) })
                Assert.Contains(corners, q => q.DistanceTo(p) < 0.5);
        }

        [Fact]
        public void DeckNeedsASheerAcrossTheMidLength()
        {
            // A sheer that runs aft and comes forward again, wider, crosses the mid plane twice.
            var c = HostSteps.Solve(new Ghc_Deck(), HalfHull(new[] { -1000.0, -9000, -9000, -1000 }, new[] { 1.0, 1, 5, 5 }), 300.0, 200.0, 100.0);
            Assert.Equal("There is a problem getting the mid point of your hull.", Error(c));
        }

        /// <summary>A box half hull 10 m long, 2 m wide on -Y, 2 m high about Z = 0, its stern at x = -10000.</summary>
        static Brep Box() => new BoundingBox(-10000, -2000, -1000, 0, 0, 1000).ToBrep();

        [Fact]
        public void SternCutFlatTiltsTheTransomAboutTheKeel()
        {
            var c = HostSteps.Solve(new Ghc_SternCut(), Box(), 0, null, 15.0);
            var hull = (Brep)c.Out(0);
            // The cut plane turns 15 degrees about the stern's bottom centre: at the top (z = 1000) the hull
            // is shorter by 2000 tan 15.
            double top = -10000 + 2000 * Math.Tan(15 * Math.PI / 180);
            Assert.Equal(top, hull.Vertices.Select(v => v.Location).Where(p => p.Z > 999).Min(p => p.X), 1);
            Assert.Equal(-10000, hull.GetBoundingBox(true).Min.X, 1);
            // The cutter, kept within 1.1 times the hull's height, lies in that plane.
            var cutter = ((Brep)c.Out(1)).GetBoundingBox(true);
            Assert.Equal(-1100, cutter.Min.Z, 1);
            Assert.Equal(1100, cutter.Max.Z, 1);
            Assert.Equal(-10000 - 100 * Math.Tan(15 * Math.PI / 180), cutter.Min.X, 1);
            Assert.Equal(-10000 + 2100 * Math.Tan(15 * Math.PI / 180), cutter.Max.X, 1);
        }

        [Fact]
        public void SternCutByACylinderCurvesTheTransom()
        {
            var c = HostSteps.Solve(new Ghc_SternCut(), Box(), 1, 12000.0, 0.0);
            Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            // The cylinder (R 12000) touches the stern at y = 0; at the side, y = -2000, it takes
            // 12000 - sqrt(12000² - 2000²) off the length.
            var side = ((Brep)c.Out(0)).Vertices.Select(v => v.Location).Where(p => p.Y < -1999);
            Assert.Equal(-10000 + 12000 - Math.Sqrt(12000 * 12000 - 2000 * 2000), side.Min(p => p.X), 0);
            var cutter = ((Brep)c.Out(1)).GetBoundingBox(true);
            Assert.Equal(-10000, cutter.Min.X, 0);
            Assert.Equal(2000 - Math.Sqrt(12000 * 12000 - 3000 * 3000), cutter.Max.X, 5.0);
        }

        [Fact]
        public void SternCutChecksTypeAndRadius()
        {
            Assert.Equal("Type input must be equal to 0 or 1.", Error(HostSteps.Solve(new Ghc_SternCut(), Box(), 2, null, null)));
            var c = HostSteps.Solve(new Ghc_SternCut(), Box(), 1, 2000.0, 0.0);
            Assert.Equal("Your radius seems too small, try to work with a radius greater than 2100", Warning(c));
            Assert.NotNull(c.Out(0));
        }

        // Bulbs on a sphere of radius 500 about the origin, nose at x = 500: 4/3 pi 500³ mm³.
        static readonly double Sphere = 4.0 / 3 * Math.PI * 500 * 500 * 500;

        /// <summary>Half of a circle of radius r about (x, 0, 0), from its +a side through its +b side.</summary>
        static Curve Half(double x, double r, Vector3d a, Vector3d b, double angle = Math.PI) =>
            new Arc(new Plane(new Point3d(x, 0, 0), a, b), r, angle).ToNurbsCurve();

        static Curve Top => Half(0, 500, Vector3d.XAxis, Vector3d.ZAxis);
        static Curve Side => Half(0, 500, Vector3d.XAxis, Vector3d.YAxis);
        static Curve Bottom => Half(0, 500, Vector3d.XAxis, -Vector3d.ZAxis);

        /// <summary>Half sections from the top through +Y to the bottom, at the given stations.</summary>
        static object[] Sections(params double[] xs) => xs.Select(x => (object)Half(x, Math.Sqrt(500 * 500 - x * x), Vector3d.ZAxis, Vector3d.YAxis)).ToArray();

        [Fact]
        public void BulbFromOneProfileIsItsRevolution()
        {
            var c = HostSteps.Solve(new Ghc_Bulb(), Top, null, null, null, 10.0);
            Assert.True(((Brep)c.Out(1)).IsSolid);
            // kg: mm³ / 10⁶ = dm³, times 10 kg/dm³.
            Assert.Equal(Sphere / 1e6 * 10, (double)c.Out(2), Sphere / 1e6 * 10 * 0.01);
            Assert.Equal(2, c.Outputs[0].Values.Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BulbLoftedThroughProfilesIsClosed(bool lower)
        {
            // Top, side, bottom (given, or the top mirrored) and the side mirrored, lofted round: a body inside
            // the sphere through its four meridians, weighing its volume times the density.
            var c = HostSteps.Solve(new Ghc_Bulb(), Top, Side, lower ? Bottom : null, null, 7.85);
            var bulb = (Brep)c.Out(1);
            Assert.True(bulb.IsSolid);
            Assert.InRange(bulb.GetVolume(), 0.8 * Sphere, Sphere);
            Assert.Equal(bulb.GetVolume() / 1e6 * 7.85, (double)c.Out(2), 1e-9);
            Assert.Equal(2, c.Outputs[0].Values.Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BulbThroughProfilesAndSectionsIsClosed(bool lower)
        {
            // The surface runs between the end sections, capped flat: the sphere's zone |x| <= 400
            // (without the lower profile the bottom is interpolated between the sides, a little inside).
            var c = HostSteps.Solve(new Ghc_Bulb(), Top, Side, lower ? Bottom : null, Sections(400, 0, -400), null);
            Assert.True(((Brep)c.Out(1)).IsSolid);
            double zone = Math.PI * (2 * 400 * 500 * 500 - 2 * Math.Pow(400, 3) / 3);
            Assert.Equal(zone / 1e6 * 11.34, (double)c.Out(2), zone / 1e6 * 11.34 * 0.03);
        }

        [Fact]
        public void BulbChecksItsProfilesAndSections()
        {
            Assert.Equal(new[] { "Case not found. You can build bulbs using P1, P1+P2, P1+P2+P3, P1+P2+sections or P1+P2+P3+sections", "Brep result is open." },
                HostSteps.Solve(new Ghc_Bulb(), Top, null, Bottom, null, null).RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // A quarter section ends off the ZX plane, so it and its mirror do not close.
            var quarter = Half(0, 500, Vector3d.ZAxis, Vector3d.YAxis, Math.PI / 2);
            Assert.Equal("One of the sections cannot be closed. Be sure to make them start and end on the ZX plane", Error(HostSteps.Solve(new Ghc_Bulb(), Top, Side, null, quarter, null)));
            Assert.Equal("Sections number must be 2 or greater", Error(HostSteps.Solve(new Ghc_Bulb(), Top, Side, null, Sections(0), null)));
            Assert.Equal("Sections must be ordered in the correct sequence", Error(HostSteps.Solve(new Ghc_Bulb(), Top, Side, null, Sections(250, -250, 0), null)));
            // Sections smaller than the profiles do not meet them: no network surface.
            var small = new[] { 250.0, -250 }.Select(x => (object)Half(x, 100, Vector3d.ZAxis, Vector3d.YAxis)).ToArray();
            Assert.Equal(new[] { "2 - Error creating NurbsSurface", "Brep result is open." }, HostSteps.Solve(new Ghc_Bulb(), Top, Side, null, small, null).RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // A top profile that ends lower than it starts and a side that ends off the ZX plane leave the loft
            // open aft, with no planar hole to cap: the open loft is output.
            var top = new PolylineCurve(new[] { new Point3d(500, 0, 0), new Point3d(0, 0, 300), new Point3d(-500, 0, -100) });
            var side = new PolylineCurve(new[] { new Point3d(500, 0, 0), new Point3d(0, 300, 0), new Point3d(-480, 50, 0) });
            var c = HostSteps.Solve(new Ghc_Bulb(), top, side, null, null, null);
            Assert.Equal("Brep result is open.", Error(c));
            Assert.False(((Brep)c.Out(1)).IsSolid);
        }
    }
}
