using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;
using Swordfish.Display;
using Xunit;

namespace Swordfish.Tests
{
    /// <summary>
    /// Display components on a V-shaped half hull: one planar face from the keel, (0, 0, -200) at the bow
    /// to (-4000, 0, -600) aft, up to the sheer at Z = 600 along (0, -600, 800). Its flare against -Y is
    /// atan(800 / 600) = 53.13 degrees, its waterline (0, -150, 0) to (-4000, -450, 0) is atan(300 / 4000)
    /// = 4.29 degrees off X and its keel atan(400 / 4000) = 5.71 degrees. A curve's direction is the cut's,
    /// so the waterline and keel angles read as themselves or as their supplements.
    /// </summary>
    public class DisplayTests
    {
        /// <summary>The hull with its keel's aft end at (-4000, keelY, keelZ), its face's corners listed the other way round when reversed.</summary>
        static Brep VHull(double keelY = 0, double keelZ = -600, double lift = 0, bool reversed = false)
        {
            var k0 = new Point3d(0, 0, -200 + lift);
            var k1 = new Point3d(-4000, keelY, keelZ + lift);
            var t = new Vector3d(0, -600, 800);
            Point3d Sheer(Point3d k) => k + t * ((600 + lift - k.Z) / 800);
            var face = new[] { k0, k1, Sheer(k1), Sheer(k0) };
            return DesignGridTests.Faces(reversed ? Enumerable.Reverse(face).ToArray() : face);
        }

        static List<object> Shown(GH_Component c) =>
            ((CustomDisplay)c.GetType().GetField("mydisplay", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c)).Items;

        static string[] Texts(GH_Component c) => Shown(c).OfType<Text3d>().Select(t => t.Text).ToArray();

        static IEnumerable<Point3d> Ends(GH_Component c) => Shown(c).OfType<Line>().SelectMany(l => new[] { l.From, l.To });

        static void Near(IEnumerable<Point3d> expected, IEnumerable<Point3d> actual)
        {
            Assert.Equal(expected.Count(), actual.Count());
            Assert.All(expected.Zip(actual, (e, a) => e.DistanceTo(a)), d => Assert.True(d < 1e-6));
        }

        static void Angle(double expected, string shown) =>
            Assert.True(Math.Abs(double.Parse(shown) - expected) < 0.006 || Math.Abs(double.Parse(shown) - (180 - expected)) < 0.006, $"{shown} is not {expected}");

        /// <summary>The flare is taken on the tangent turned upward, whichever way the section runs: the red arc ends on it.</summary>
        static void AssertHullAngles(GH_Component c)
        {
            var texts = Texts(c);
            Assert.Equal(3, texts.Length);
            Assert.Equal(Math.Round(Math.Atan2(800, 600) * 180 / Math.PI, 2), double.Parse(texts[0]));
            var flare = Shown(c).OfType<Arc>().First();
            var tangent = Shown(c).OfType<Line>().ElementAt(1);
            Assert.True(tangent.DistanceTo(flare.Plane.PointAt(flare.Radius * Math.Cos(flare.Angle), flare.Radius * Math.Sin(flare.Angle)), false) < 1e-6);
            Angle(Math.Atan2(300, 4000) * 180 / Math.PI, texts[1]);
            Angle(Math.Atan2(400, 4000) * 180 / Math.PI, texts[2]);
            Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(6, Shown(c).OfType<Line>().Count());
            Assert.Equal(3, Shown(c).OfType<Arc>().Count());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnglesAtASectionCurve(bool reversed)
        {
            var c = HostSteps.Solve(new Ghc_AnglesCrv(), VHull(reversed: reversed), new Line(new Point3d(-2000, 0, -400), new Point3d(-2000, -750, 600)).ToNurbsCurve());
            AssertHullAngles(c);
            // The waterline and the section are drawn too; the section crosses the waterline at y = -300.
            var drawn = Shown(c).OfType<Curve>().ToArray();
            Assert.Equal(2, drawn.Length);
            Near(new[] { new Point3d(-2000, -300, 0) }, new[] { Shown(c).OfType<Line>().First().From });
        }

        [Fact]
        public void AnglesAtAPosition()
        {
            // 0.25 along the waterline's box from its forward end: x = -1000; the hull's section there runs downward.
            var c = HostSteps.Solve(new Ghc_AnglesPos(), VHull(reversed: true), 0.25);
            AssertHullAngles(c);
            Assert.Empty(Shown(c).OfType<Curve>());
            Near(new[] { new Point3d(-1000, -225, 0) }, new[] { Shown(c).OfType<Line>().First().From });
        }

        [Fact]
        public void AnglesWarnOfACurveOutOfPlaneAndOfAKeelOffTheCentrePlane()
        {
            var twisted = new PolylineCurve(new[] { new Point3d(-2000, 0, -400), new Point3d(-2100, -300, 0), new Point3d(-2000, -500, 300), new Point3d(-1800, -750, 600) });
            var c = HostSteps.Solve(new Ghc_AnglesCrv(), VHull(), twisted);
            Assert.Equal("The curve seems to be not planar. The result will be calculate on the mid point of the section", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            Assert.Equal(3, Texts(c).Length);

            // A keel drifting 100 to one side or the other is told either way.
            var warned = new[] { -100.0, 100 }.Select(y => HostSteps.Solve(new Ghc_AnglesPos(), VHull(keelY: y), 0.5))
                .Where(p => p.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Contains("Attenzione chiglia non perfettamente lungo il piano XZ"));
            Assert.Equal(2, warned.Count());
        }

        [Fact]
        public void AnglesNeedOneWaterlineOneSectionAndOneCrossing()
        {
            var section = new Line(new Point3d(-3000, 0, 0), new Point3d(-3000, -500, 600)).ToNurbsCurve();
            // Above the water there is no waterline; ahead of the bow no section; where the keel
            // (rising to Z = 200 aft) is out of the water the section does not reach the waterline.
            var cases = new (GH_Component Crv, GH_Component Pos, string Message)[]
            {
                (HostSteps.Solve(new Ghc_AnglesCrv(), VHull(lift: 1000), section), HostSteps.Solve(new Ghc_AnglesPos(), VHull(lift: 1000), 0.5), "This component can run with a single dwl curve."),
                (HostSteps.Solve(new Ghc_AnglesCrv(), VHull(), new Line(new Point3d(1000, 0, 0), new Point3d(1000, -500, 0)).ToNurbsCurve()), HostSteps.Solve(new Ghc_AnglesPos(), VHull(), 3.0), "This component can run with a single section curve."),
                (HostSteps.Solve(new Ghc_AnglesCrv(), VHull(keelZ: 200), section), HostSteps.Solve(new Ghc_AnglesPos(), VHull(keelZ: 200), 1.5), "This component can run with a single intersection section-curve."),
            };
            foreach (var (crv, pos, message) in cases)
                foreach (var c in new[] { crv, pos })
                {
                    Assert.Equal(message, c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
                    Assert.Empty(Texts(c));
                }
        }

        [Fact]
        public void ApMsFpMarksTheEndsOfTheWaterlineAndMidshipOnTheKeel()
        {
            var c = HostSteps.Solve(new Ghc_ApMsFp(), VHull());
            Assert.Equal(new[] { "AP", "AP", "FP", "FP", "MS", "MS" }, Texts(c));
            // Markers a fifth of the 4000 waterline long; the midship one from the keel (Z = -400) up to their height.
            Near(new[] { new Point3d(-4000, 0, 0), new Point3d(-4000, 0, 800), new Point3d(-4000, 0, 0), new Point3d(-4000, 800, 0), new Point3d(0, 0, 0), new Point3d(0, 0, 800),
                new Point3d(0, 0, 0), new Point3d(0, 800, 0), new Point3d(-2000, 0, -400), new Point3d(-2000, 0, 800), new Point3d(-2000, 0, 0), new Point3d(-2000, 800, 0) }, Ends(c));

            c = HostSteps.Solve(new Ghc_ApMsFp(), VHull(lift: 1000));
            Assert.Equal("Problem getting dwl", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            Assert.Empty(Shown(c));
        }

        [Fact]
        public void DisplayFollowsTheHiddenFlagAndIsReleasedWhenRemoved()
        {
            var c = HostSteps.Solve(new Ghc_ApMsFp(), VHull());
            var display = (CustomDisplay)c.GetType().GetField("mydisplay", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
            c.Hidden = true;
            c.ExpirePreview(true);
            Assert.False(display.Enabled);
            c.RemovedFromDocument(new GH_Document());
            Assert.True(display.IsDisposed);
            Assert.Empty(display.Items);
        }

        [Fact]
        public void HydroPreviewShowsTheHullsCentresAsAsked()
        {
            // A box hull 4000 x 2000 x 1000 floating 500 deep: B at (-2000, 0, -250), F at (-2000, 0, 0), the
            // lateral area's centre at (-2000, 0, -250); G given here.
            var box = new BoundingBox(-4000, -1000, -500, 0, 1000, 500).ToBrep();
            var hull = (SFHull)HostSteps.Solve(new Swordfish.Hydrostatic.Ghc_Hydrostatic(), HostSteps.Solve(new Swordfish.Design.Ghc_NewHull(), box).Out(0), 1025.0, null, 0).Out(0);
            hull.CG = new Point3d(-2000, 0, 100);
            var c = HostSteps.Solve(new Ghc_HydroPreview(), hull);
            var texts = Shown(c).OfType<Text3d>().ToArray();
            Assert.Equal(new[] { " B", " G", "\nCPA", " CF" }, texts.Select(t => t.Text));
            Near(new[] { new Point3d(-2000, 0, -250), hull.CG, new Point3d(-2000, 0, -250), new Point3d(-2000, 0, 0) }, texts.Select(t => t.TextPlane.Origin));
            // B pushes up and G down, seven text heights (600) long; the waterline, the lateral area and the 12 edges are drawn.
            Near(new[] { new Point3d(-2000, 0, -250), new Point3d(-2000, 0, 3950), hull.CG, new Point3d(-2000, 0, -4100) }, Ends(c));
            Assert.Equal(1 + 1 + 12, Shown(c).OfType<Curve>().Count());

            // Only G, at text height 300; a centre at the origin counts as not computed.
            hull.CG = Point3d.Origin;
            Assert.Empty(Shown(HostSteps.Solve(new Ghc_HydroPreview(), hull, false, true, false, false, false)));
            hull.CG = new Point3d(-2000, 0, 100);
            c = HostSteps.Solve(new Ghc_HydroPreview(), hull, false, true, false, false, false, 300.0);
            Assert.Equal(new[] { typeof(Text3d), typeof(Line), typeof(Point3d) }, Shown(c).Select(o => o.GetType()));
            Near(new[] { hull.CG, new Point3d(-2000, 0, -2000) }, Ends(c));
        }
    }
}
