using System;
using System.Globalization;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Swordfish.Design;
using Swordfish.Hydrostatic;
using Swordfish.Util;
using Xunit;

namespace Swordfish.Tests
{
    /// <summary>
    /// Balance and stability of a box hull 10000 x 2000 x 1000 mm, bow at x = 0, aft along -X, keel at
    /// Z = -500. A load of 8200 kg (8e9 mm3 at 1025) floats it at T = 400: KB = 200, BM = B^2 / (12 T) =
    /// 833.33; with the CG 300 above the keel GM = 733.33, and a box heeled by phi while its deck edge and
    /// bilge stay out of and under the water has GZ = sin(phi) (GM + BM / 2 tan^2(phi)) exactly.
    /// </summary>
    public class StabilityTests
    {
        const double KG = 300, T = 400, BM = 2000.0 * 2000 / (12 * T), GM = T / 2 + BM - KG;

        static double HandGZ(int degrees)
        {
            double phi = degrees * Math.PI / 180;
            return Math.Sin(phi) * (GM + BM / 2 * Math.Tan(phi) * Math.Tan(phi));
        }

        static SFHull NewHull() => (SFHull)HostSteps.Solve(new Ghc_NewHull(), new BoundingBox(-10000, -1000, -500, 0, 1000, 500).ToBrep()).Out(0);

        /// <summary>The same box from its half at -Y, without a face on Y = 0, closed by SF_CloseHull.</summary>
        static SFHull ClosedHalf()
        {
            var p = new BoundingBox(-10000, -1000, -500, 0, 0, 500).GetCorners();
            var faces = new[] { new[] { 0, 1, 2, 3 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 3, 0, 4, 7 } };
            return (SFHull)HostSteps.Solve(new Ghc_CloseHull(), DesignGridTests.Faces(faces.Select(f => f.Select(i => p[i]).ToArray()).ToArray())).Out(1);
        }

        static SFHull WithSections(SFHull hull) => (SFHull)HostSteps.Solve(new Ghc_AddHydroSections(), hull, 500.0).Out(0);

        static SFLoadCase Load(double x, double kg) => (SFLoadCase)HostSteps.Solve(new Ghc_SetLoadCase(), new Point3d(x, 0, KG - 500), kg).Out(0);

        /// <summary>SF_Stability with the defaults for density and tolerances.</summary>
        static Stability Stability(SFHull hull, SFLoadCase load, int start, int target, string iMax, int mode, bool run, object density = null) =>
            HostSteps.Solve(new Stability(), hull, load, density, null, null, start, target, iMax, mode, run);

        [Fact]
        public void BalanceSinksAndTrimsTheHullUntilItFloatsWithTheLoad()
        {
            // 12000 kg in fresh water is 1.2e10 mm3: a mean draft of 600 where the hull starts at 500. With the CG 200
            // forward of the mid-length the bow goes down until CB is under CG: the trapezoid's centroid
            // moves by L^2 tan(theta) / (12 T), less (KB' - KG) tan(theta) since CB and CG are at other
            // heights, KB' = T/2 (1 + L^2 tan^2(theta) / (12 T^2)).
            var c = HostSteps.Solve(new Ghc_Balance(), ClosedHalf(), Load(-4800, 12000), 1000.0, null, null, null, 0, true);
            var h = (SFHull)c.Out(1);
            double tan = 0.0144;
            for (int k = 0; k < 5; k++)
                tan = 200 / (1e8 / 7200 - KG + 300 * (1 + 1e8 * tan * tan / (12 * 600 * 600)));
            double theta = Math.Atan(tan);
            Assert.Equal(1.2e10, h.Vol, 1.2e10 * 1e-4);
            Assert.Equal(-theta * 180 / Math.PI, h.Trim, 0.005);
            // The draft at the bow: 600 + 5000 tan(theta) across the hull, measured upright.
            Assert.Equal(600 * Math.Cos(theta) + 5000 * Math.Sin(theta), h.T, 0.5);
            Assert.True(h.IsInBalance);
            var cg = (Point3d)c.Out(3);
            var cb = (Point3d)c.Out(4);
            Assert.InRange(new Line(cb, Vector3d.ZAxis).DistanceTo(cg, false), 0, 1e-4 * 10000);
            Assert.Equal(((Plane)c.Out(2)).XAxis, h.FoR.XAxis);
            var report = c.Outputs[0].Values.Cast<string>().ToList();
            Assert.Contains("Target volume = 12000000000 mm3 = 12000 kg", report);
            Assert.Contains("Result: Success", report);
        }

        [Fact]
        public void BalanceRefusesWhatTheRoutineCannotRun()
        {
            var off = HostSteps.Solve(new Ghc_Balance(), NewHull(), Load(-5000, 8200), null, null, null, null, 0, false);
            Assert.Equal("\"Set 'run' toggle to True", off.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            Assert.Empty(off.Outputs[0].Values);

            var noIt = HostSteps.Solve(new Ghc_Balance(), NewHull(), Load(-5000, 8200), null, null, null, "none", 0, true);
            Assert.Equal("iMax must be greater than 0", noIt.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());

            foreach (var (mode, text) in new[] { (1, "*** ERROR *** : Mode = 1 is under development."), (2, "*** ERROR *** : You can not run this component with mode = 2") })
            {
                var c = HostSteps.Solve(new Ghc_Balance(), NewHull(), Load(-5000, 8200), null, null, null, null, mode, true);
                Assert.StartsWith(text, c.Outputs[0].Values.Cast<string>().Single());
                Assert.Null(c.Out(1));
                Assert.Equal("Somethig went wrong during the balancing routine.", c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            }
        }

        [Fact]
        public void WithoutALoadCaseTheHullFloatsWhereItIsWithItsCGAtTheCB()
        {
            var c = HostSteps.Solve(new Ghc_Balance(), NewHull(), null, null, null, null, null, 0, true);
            Assert.Equal(new[] { "CG not set. It will be set in the same position of CB", "Weight not set.It will be set as Volume* Waterdensity / 10 ^ 9" },
                c.RuntimeMessages(GH_RuntimeMessageLevel.Blank));
            var h = (SFHull)c.Out(1);
            Assert.Equal(1e10, h.Vol, 1);
            Assert.Equal(500, h.T, 1e-6);
            Assert.InRange(new Point3d(-5000, 0, -250).DistanceTo((Point3d)c.Out(3)), 0, 1e-6);

            // Upright at T = 500 with KG = KB = 250: GM = BM = 2000^2 / (12 x 500).
            var s = Stability(NewHull(), null, 0, 1, null, 0, true);
            Assert.Equal(2, s.RuntimeMessages(GH_RuntimeMessageLevel.Remark).Count);
            double bm = 2000.0 * 2000 / 6000, phi = Math.PI / 180;
            Assert.Equal(Math.Sin(phi) * (bm + bm / 2 * Math.Tan(phi) * Math.Tan(phi)), (double)s.Outputs[5].Values[1], 0.01);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        public void StabilityGivesTheRightingArmAtEachDegree(int mode)
        {
            // Mode 0 heels the hull as SF_CloseHull makes it from its half, mode 2 the whole box's sections;
            // 8000 kg in fresh water is 8e9 mm3.
            var c = Stability(WithSections(mode == 0 ? ClosedHalf() : NewHull()), Load(-5000, 8000), 0, 10, null, mode, true, 1000.0);
            var gz = c.Outputs[5].Values.Cast<double>().ToList();
            // One value for each of the 181 slots of the hull: the degrees run and NaN for the others.
            Assert.Equal(181, gz.Count);
            Assert.Equal(0, gz[0], 1e-6);
            for (int d = 1; d <= 10; d++)
                Assert.Equal(HandGZ(d), gz[d], 0.01);
            Assert.All(gz.Skip(11), v => Assert.True(double.IsNaN(v)));
            Assert.All(c.Outputs[2].Values.Skip(11), p => Assert.Equal(Plane.Unset, p));
            Assert.All(c.Outputs[3].Values.Skip(11), p => Assert.Equal(Point3d.Unset, p));

            var hull = (SFHull)c.Out(1);
            Assert.Equal(Enumerable.Range(0, 11), Enumerable.Range(0, 181).Where(d => hull.Stability[d] != null));
            Assert.Equal(10, hull.Stability[10].Heel, 1e-6);
            Assert.Equal(8e9, hull.Stability[10].Vol, 8e9 * 1e-4);
            // The CG came along with the hull: 300 above the keel on the centre plane, where the heeled
            // waterline still crosses it 400 above the keel.
            var cg = (Point3d)c.Outputs[3].Values[10];
            Assert.Equal(-(T - KG) * Math.Cos(Math.PI / 18), cg.Z, 0.05);

            var report = c.Outputs[0].Values.Cast<string>().ToList();
            Assert.Contains("Volume = 8000000000 mm3 = 8000 kg", report);
            Assert.Equal(Enumerable.Range(0, 11).Select(d => "Starting rotation degrees: " + d), report.Where(l => l.StartsWith("Starting rotation")));
            Assert.Equal(11, report.Count(l => l == "Result: Success"));
            Assert.StartsWith("Total iterations: ", report.Last());
        }

        [Fact]
        public void StabilityTakesTheRightingArmAcrossTheHullOnly()
        {
            // The CG 1000 forward of the CB, within a distance tolerance of 0.2 x 10000: the box floats
            // level, and its righting arm is the box's own, with nothing of the CG's offset along it.
            var c = HostSteps.Solve(new Stability(), NewHull(), Load(-4000, 8000), 1000.0, null, 0.2, 0, 3, null, 0, true);
            var gz = c.Outputs[5].Values.Cast<double>().ToList();
            for (int d = 0; d <= 3; d++)
                Assert.Equal(HandGZ(d), gz[d], 0.01);
            var heeled = ((SFHull)c.Out(1)).Stability[3];
            Assert.Equal(HandGZ(3) / 1000 * 8000, heeled.RM, 0.01);
        }

        [Fact]
        public void BalanceAndStabilityGiveNoHullWhenTheIterationsRunOut()
        {
            // A V-shaped hull (its breadth equals its height above the keel): 4000 kg in fresh water floats
            // it 632.5 above the keel, which the linear steps reach only after more than two, while the CG
            // stays over the CB. One iteration allowed, the volume is never matched.
            var v = new[] { new Point3d(-10000, 0, -500), new Point3d(0, 0, -500), new Point3d(-10000, -1000, 500), new Point3d(0, -1000, 500), new Point3d(-10000, 1000, 500), new Point3d(0, 1000, 500) };
            var vHull = (SFHull)HostSteps.Solve(new Ghc_NewHull(), DesignGridTests.Faces(new[] { v[0], v[2], v[4] }, new[] { v[1], v[3], v[5] },
                new[] { v[0], v[1], v[3], v[2] }, new[] { v[0], v[4], v[5], v[1] }, new[] { v[2], v[3], v[5], v[4] })).Out(0);
            var c = HostSteps.Solve(new Ghc_Balance(), vHull, Load(-5000, 4000), 1000.0, null, null, "1", 0, true);
            Assert.Null(c.Out(1));
            var report = c.Outputs[0].Values.Cast<string>().ToList();
            Assert.Contains("iTotMax REACHED. Operation aborted", report);
            Assert.DoesNotContain("Result: Success", report);

            // The box sinks to its volume in the one iteration allowed, and none is left to trim it: the
            // upright angle is not balanced and keeps no hull.
            var s = Stability(NewHull(), Load(-4000, 8000), 0, 1, "1", 0, true, 1000.0);
            Assert.Null(((SFHull)s.Out(1)).Stability[0]);
            Assert.True(double.IsNaN((double)s.Outputs[5].Values[0]));
        }

        [Fact]
        public void StabilityRefusesWhatTheRoutineCannotRun()
        {
            var hull = NewHull();
            var load = Load(-5000, 8200);
            Assert.Equal("iMax must be greater than 0", Stability(hull, load, 0, 10, "0", 0, true).RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Equal("The targetAngle must be greater than the startAngle.", Stability(hull, load, 5, 5, null, 0, true).RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            var off = Stability(hull, load, 0, 10, null, 0, false);
            Assert.Equal("Set 'run' toggle to True", off.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            Assert.Empty(off.Outputs[5].Values);

            foreach (var (mode, text) in new[] { (1, "Mode = 1 is under development."), (2, "You can not run this component with mode = 2") })
            {
                var c = Stability(hull, load, 0, 10, null, mode, true);
                Assert.StartsWith(text, c.Outputs[0].Values.Cast<string>().Single());
                Assert.Null(c.Out(1));
                Assert.Empty(c.Outputs[5].Values);
            }
        }

        [Fact]
        public void StabResultGivesTheDegreesInTheUnitsSet()
        {
            var stab = Stability(WithSections(NewHull()), Load(-5000, 8200), 0, 2, null, 2, true);
            var units = HostSteps.Solve(new Ghc_Units(), "cm", null, null, "rad", "ton*m", null).Out(0);
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var props = new object[] { "GZ", "Vol", "Heel", "RM", "Nope", "Displ" };
                var c = HostSteps.Solve(new Ghc_PrintStabilityResult(), stab.Out(1), props, null, units, 2, true);
                var hulls = c.Outputs[0].Values;
                Assert.Equal(181, hulls.Count);
                Assert.Same(((SFHull)stab.Out(1)).Stability[2], hulls[2]);
                Assert.Null(hulls[3]);

                var tree = (DataTree<object>)c.Outputs[1].Tree;
                Assert.Equal(6, tree.BranchCount);
                Assert.All(tree.Branches, b => Assert.Equal(181, b.Count));
                Assert.Equal(HandGZ(2), (double)tree.Branch(0)[2], 0.01);
                Assert.True(double.IsNaN((double)tree.Branch(0)[3]));
                Assert.Null(tree.Branch(4)[0]);

                // GZ in cm, the volume in m3, the heel in radians, RM = GZ x displacement in tonne metres, the
                // displacement (kept in kg) in tonnes.
                var csv = c.Outputs[2].Values.Cast<string>().ToList();
                Assert.Equal(";" + string.Concat(Enumerable.Range(0, 181).Select(d => d + ";")), csv[0]);
                string empty = new string(';', 178);
                Assert.Equal("GZ;0;1,28;2,56" + empty, csv[1]);
                Assert.Equal("Vol;8;8;8" + empty, csv[2]);
                Assert.Equal("Heel;0;0,02;0,03" + empty, csv[3]);
                Assert.Equal("RM;0;0,1;0,21" + empty, csv[4]);
                Assert.Equal("Nope;;;" + empty, csv[5]);
                Assert.Equal("Displ;8,2;8,2;8,2" + empty, csv[6]);

                c = HostSteps.Solve(new Ghc_PrintStabilityResult(), stab.Out(1), null, null, null, 3, false);
                csv = c.Outputs[2].Values.Cast<string>().ToList();
                // The default properties, in metres and kg*m, with the dot.
                Assert.Equal(new[] { "GZ", "LWL", "BWL", "WSA", "LCB", "BM_t", "RM", "Trim" }, csv.Skip(1).Select(l => l.Split(';')[0]));
                Assert.StartsWith("GZ;0;0.013;0.026;;", csv[1]);
                Assert.StartsWith("LWL;10;10;10;;", csv[2]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ProgressWindowBarFollowsTheStepsWithinItsRange()
        {
            Rhino.UI.StandInPlatform.Start();
            var window = new ProgressWindow(0, 10, "Stability progress bar", "Computing heel angle: ", "Swordfish.Resources.progress.png");
            var bar = window.Children.OfType<Eto.Forms.ProgressBar>().Single();
            var label = window.Children.OfType<Eto.Forms.Label>().First();
            window.Increment(3);
            Assert.Equal(3, bar.Value);
            Assert.Equal("Computing heel angle: 3 / 10", label.Text);
            window.Increment(20);
            Assert.Equal(10, bar.Value);
            window.Increment(-30);
            Assert.Equal(0, bar.Value);
        }
    }
}
