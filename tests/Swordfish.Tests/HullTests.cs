/*
 * Tests for the Swordfish hull, appendage and hydrostatic components, each run through
 * HostSteps.Solve, which fills the inputs in order and solves; the first value of an output is
 * then read with Out. Most tests follow one chain: make a box Brep, wrap it with Ghc_NewHull,
 * optionally add sections, run Ghc_Hydrostatic in a mode, and compare the results with values
 * worked out by hand for a box. The tests also check the required order of steps: mode 2 needs
 * Ghc_AddHydroSections first, and Ghc_HydroCompound needs the hull's hydrostatics. A refused input
 * shows up as a null output plus one runtime message at the expected level.
 */
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Swordfish.Appendages;
using Swordfish.Design;
using Swordfish.Hydrostatic;
using Swordfish.Util;
using Xunit;

namespace Swordfish.Tests
{
    /// <summary>
    /// Hull objects and hydrostatics on a box hull 10000 x 2000 x 1000 mm, bow at x = 0, aft along -X,
    /// 500 below the water (Z = 0): 1e10 mm3 immersed, LCB at x = -5000, waterplane 2e7 mm2.
    /// </summary>
    public class HullTests
    {
        /// <summary>
        /// Multiplied out from the box: only half of the 1000 depth is under water, so Vol uses
        /// 500, while WPA is length times breadth. Expected values below are scaled from these
        /// rather than written as literals.
        /// </summary>
        const double Vol = 10000.0 * 2000 * 500, WPA = 10000.0 * 2000;

        /// <summary>
        /// Every test solid is an axis-aligned box from its min and max corners, so volumes,
        /// centres and areas are exact products.
        /// </summary>
        static Brep Box(double x0, double y0, double z0, double x1, double y1, double z1) => new BoundingBox(x0, y0, z0, x1, y1, z1).ToBrep();

        /// <summary>
        /// X runs from -10000 to 0, so nothing lies ahead of the bow (NewHull refuses that, see
        /// below). Y is symmetric about the XZ plane, and Z straddles the waterline at 0.
        /// </summary>
        static Brep HullBox() => Box(-10000, -1000, -500, 0, 1000, 500);

        /// <summary>
        /// If the component refuses the Brep, output 0 is empty and the cast gives null instead of
        /// throwing.
        /// </summary>
        static SFHull NewHull(Brep brep) => (SFHull)HostSteps.Solve(new Ghc_NewHull(), brep).Out(0);

        /// <summary>
        /// Inputs are hull, density 1025, an empty third input (HostSteps turns null into an empty
        /// list), and the mode.
        /// </summary>
        static GH_Component Hydrostatic(SFHull hull, int mode) => HostSteps.Solve(new Ghc_Hydrostatic(), hull, 1025.0, null, mode);

        /// <summary>
        /// The actual value must be a boxed Point3d; a null or any other type makes the cast throw
        /// rather than fail the assertion.
        /// </summary>
        static void Near(Point3d expected, object actual) => Assert.True(expected.DistanceTo((Point3d)actual) < 1e-6, $"{actual} is not {expected}");

        static void AssertBoxHydrostatics(SFHull h)
        {
            Assert.Equal(Vol, h.Vol, 0);
            // Volume in mm3 over 1e9 gives m3, and times 1025 that is 10250 kg.
            Assert.Equal(1025 * Vol / 1e9, h.Displ, 6);
            Assert.Equal(-5000, h.LCB, 6);
            Assert.Equal(WPA, h.WPA, 0);
            // The draft runs from the keel at Z = -500 up to the waterline at 0.
            Assert.Equal(500, h.T, 6);
        }

        [Fact]
        public void NewHullWrapsAClosedBrep()
        {
            var brep = HullBox();
            var c = HostSteps.Solve(new Ghc_NewHull(), brep);
            var hull = (SFHull)c.Out(0);
            // The hull keeps the very Brep it was given, not a copy.
            Assert.Same(brep, hull.Hull);
            // Source is 1 for a Brep hull; the mesh and CloseHull tests below expect 2 and 0.
            Assert.Equal(1, hull.Source);
            Assert.Equal("Swordfish SFHull", hull.Name);
            Assert.StartsWith("Exp Date", c.Message);
        }

        [Fact]
        public void NewHullRefusesAHullAtPositiveXAndAnOpenBrep()
        {
            // This box spans X from -1000 to 9000, reaching past the bow, so it gets an error and
            // no output.
            var ahead = HostSteps.Solve(new Ghc_NewHull(), Box(-1000, -1000, -500, 9000, 1000, 500));
            Assert.Null(ahead.Out(0));
            Assert.StartsWith("Your hull seems not to be correctly positioned.", ahead.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());

            // A single rectangle in the XZ plane is an open Brep.
            var c = HostSteps.Solve(new Ghc_NewHull(), Planar(new Point3d(-10000, 0, -500), new Point3d(0, 0, -500), new Point3d(0, 0, 500), new Point3d(-10000, 0, 500)));
            Assert.Null(c.Out(0));
            Assert.Equal("The brep is open. Cannot convert Brep into a SFHull object", c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }

        [Fact]
        public void NewHullWarnsWhenOffTheCentrePlane()
        {
            // A hull off the centre plane is still built, with only a warning; the second input
            // sets its name.
            var c = HostSteps.Solve(new Ghc_NewHull(), Box(-10000, 0, -500, 0, 2000, 500), "Off");
            Assert.Equal("Off", ((SFHull)c.Out(0)).Name);
            Assert.StartsWith("Your hull seems not to be centered on the XZ plane.", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
        }

        /// <summary>A planar Brep bounded by the corners, as a user would make one from a closed polyline.</summary>
        static Brep Planar(params Point3d[] corners) => Brep.CreatePlanarBreps(new[] { new PolylineCurve(corners.Concat(new[] { corners[0] })) }, 0.01)[0];

        [Fact]
        public void NewHullMeshWrapsAMeshAndWarnsWhenItIsOpen()
        {
            var mesh = new Mesh();
            // CreateFromBrep returns one mesh per face, and each is appended into a single mesh.
            foreach (var face in Mesh.CreateFromBrep(HullBox(), MeshingParameters.QualityRenderMesh)) mesh.Append(face);
            var c = HostSteps.Solve(new Ghc_NewHullMesh(), mesh, "M");
            var hull = (SFHull)c.Out(0);
            Assert.Equal(2, hull.Source);
            Assert.Same(mesh, hull.HullMesh);
            Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));

            // Dropping a face opens the mesh. Unlike an open Brep, an open mesh is still accepted,
            // with a warning.
            mesh.Faces.RemoveAt(0);
            c = HostSteps.Solve(new Ghc_NewHullMesh(), mesh);
            Assert.NotNull(c.Out(0));
            Assert.Equal("The mesh is open. This may create issues.", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());

            // The shift moves the mesh to X 10000..20000, ahead of the bow.
            mesh.Translate(20000, 0, 0);
            c = HostSteps.Solve(new Ghc_NewHullMesh(), mesh);
            Assert.Null(c.Out(0));
            Assert.StartsWith("Your hull seems not to be correctly positioned.", c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }

        [Fact]
        public void HydrostaticOfABoxHullCutsItAtTheWaterline()
        {
            var c = Hydrostatic(NewHull(HullBox()), 0);
            var h = (SFHull)c.Out(0);
            AssertBoxHydrostatics(h);
            // Wetted: bottom 2e7, sides 2 x 10000 x 500 and ends 2 x 2000 x 500.
            Assert.Equal(3.2e7, h.WSA, 0);
            // The CB sits at the box's mid-length and mid-breadth, halfway down the 500 draft.
            Near(new Point3d(-5000, 0, -250), h.CB);
            // BM_t = I / V = 10000 x 2000^3 / 12 / 1e10.
            Assert.Equal(10000 * 8e9 / 12 / Vol, h.BM_t, 6);
            // For a box the immersed volume fills L x B x T, so Cb is 1.
            Assert.Equal(1, h.Cb, 9);
            Assert.Equal(2000, h.BWL, 6);
            Assert.Single(h.ImmersedBrep);
            // Output 2 holds report lines, converted to m: 1e10 mm3 gives 10 m^3 and -5000 mm
            // gives -5 m.
            var report = c.Outputs[2].Values.Cast<string>().ToList();
            Assert.Contains("Vol = 10 m^3", report);
            Assert.Contains("Displacement = 10250 kg", report);
            Assert.Contains("LCB = -5 m", report);
            Assert.Contains("WPA = 20 m^2", report);
            Assert.Contains("T = 0.5 m", report);
        }

        [Fact]
        public void AddHydroSectionsCutsSectionsAtTheDistanceGiven()
        {
            var c = HostSteps.Solve(new Ghc_AddHydroSections(), NewHull(HullBox()), 500.0);
            var sections = c.Outputs[1].Values.Cast<Curve>().ToList();
            // 9500 between the first and the last plane, half a step in from each end: 20 planes.
            Assert.Equal(20, sections.Count);
            // The first plane sits half a step in from the stern: -10000 + 250. A planar section's
            // bounding box has that X as its minimum.
            Assert.Equal(-9750, sections[0].GetBoundingBox(true).Min.X, 6);
            Assert.All(sections, s => Assert.True(s.IsClosed));
            Assert.Equal(500, ((SFHull)c.Out(0)).step, 6);

            // A distance longer than the hull leaves one plane, at the middle, standing for the whole length.
            c = HostSteps.Solve(new Ghc_AddHydroSections(), NewHull(HullBox()), 15000.0);
            var one = (SFHull)c.Out(0);
            Assert.Equal(-5000, Assert.Single(one.HydroSections).GetBoundingBox(true).Min.X, 6);
            // With one plane, the stored step is the whole length.
            Assert.Equal(10000, one.step, 6);
            // The box's section is the same along its length, so one section integrated over 10000
            // gives exact box values in mode 2.
            AssertBoxHydrostatics((SFHull)Hydrostatic(one, 2).Out(0));
        }

        [Fact]
        public void HydrostaticThroughHydroSectionsOfABrepAndOfAMesh()
        {
            // No distance is given, so the component's default spacing is used.
            var brepHull = (SFHull)HostSteps.Solve(new Ghc_AddHydroSections(), NewHull(HullBox())).Out(0);
            AssertBoxHydrostatics((SFHull)Hydrostatic(brepHull, 2).Out(0));

            // The Brep is meshed where the mesh is asked, as Grasshopper does.
            var meshHull = (SFHull)HostSteps.Solve(new Ghc_NewHullMesh(), HullBox()).Out(0);
            Assert.True(meshHull.HullMesh.IsSolid);
            meshHull = (SFHull)HostSteps.Solve(new Ghc_AddHydroSections(), meshHull).Out(0);
            AssertBoxHydrostatics((SFHull)Hydrostatic(meshHull, 2).Out(0));
        }

        [Fact]
        public void SacThroughHydroSectionsGivesTheMidshipAreaOfTheWholeHull()
        {
            // With no immersed Brep the SAC cuts the whole hull at Z = 0: the box's midship section is
            // 2000 x 500, and Cp = 1e10 / (1e6 x 10000). What needs the immersed Brep is left out.
            var hull = (SFHull)HostSteps.Solve(new Ghc_AddHydroSections(), NewHull(HullBox())).Out(0);
            // The fifth input, true, asks for the sectional area curve values.
            var c = HostSteps.Solve(new Ghc_Hydrostatic(), hull, 1025.0, null, 2, true);
            var h = (SFHull)c.Out(0);
            // Am = 2000 x 500 = 1e6 mm2, which the report shows as 1 m^2.
            Assert.Equal(1e6, h.Am.Value, 0);
            Assert.Equal(1, h.Cp.Value, 6);
            Assert.Null(h.Cp_aft);
            Assert.Null(h.Cp_fwd);
            Assert.Null(h.Cm);
            var report = c.Outputs[2].Values.Cast<string>().ToList();
            Assert.Contains("Am = 1 m^2", report);
            Assert.Contains("Cp = 1", report);
        }

        [Fact]
        public void HydrostaticRefusesMode1AndMode2WithoutSections()
        {
            // Mode 1 gives a warning and no hull.
            var c = Hydrostatic(NewHull(HullBox()), 1);
            Assert.Null(c.Out(0));
            Assert.StartsWith("Mode = 1 is under development.", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            // Mode 2 is refused here because the hull has no sections yet.
            c = Hydrostatic(NewHull(HullBox()), 2);
            Assert.Null(c.Out(0));
            Assert.StartsWith("You can not run this component with mode = 2", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
        }

        [Fact]
        public void AddQuickSectionsTakesAQualityByName()
        {
            // With "low", the 10000 length gets 100 sections at a step of 100.
            var c = HostSteps.Solve(new Ghc_AddQuickSections(), NewHull(HullBox()), "low");
            Assert.Equal(100, c.Outputs[1].Values.Count);
            Assert.Equal(100, ((SFHull)c.Out(0)).step, 6);
            // The quality name is matched by case, so "Low" is an error.
            c = HostSteps.Solve(new Ghc_AddQuickSections(), NewHull(HullBox()), "Low");
            Assert.Null(c.Out(0));
            Assert.Equal("Type input is not valid", c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }

        [Fact]
        public void GetPropertyReturnsAPropertyByName()
        {
            var hull = (SFHull)Hydrostatic(NewHull(HullBox()), 0).Out(0);
            var c = HostSteps.Solve(new Ghc_GetProperty(), hull, "Displ");
            // Outputs 0 to 2 are the name, its description with units, and an empty string; output
            // 3 is the value.
            Assert.Equal(new object[] { "Displ", "[kg] Displacement.", "" }, Enumerable.Range(0, 3).Select(i => c.Out(i)));
            Assert.Equal(10250, (double)c.Out(3), 6);
            c = HostSteps.Solve(new Ghc_GetProperty(), hull, "Draft");
            // An unknown name gives a null value and an empty description.
            Assert.Null(c.Out(3));
            Assert.Equal("", c.Out(1));
        }

        static SFApp NewApp(Brep brep) => (SFApp)HostSteps.Solve(new Ghc_NewApp(), brep).Out(0);

        // A keel fully under the water and a rudder through the waterline.
        static Brep Keel() => Box(-6000, -50, -1500, -5000, 50, -500);

        /// <summary>
        /// X runs from -10500 to -10200, aft of the hull's stern at -10000; Z runs from -1000 to
        /// 200, through the waterline.
        /// </summary>
        static Brep Rudder() => Box(-10500, -25, -1000, -10200, 25, 200);

        [Fact]
        public void NewAppComputesAnImmersedAppendage()
        {
            var c = HostSteps.Solve(new Ghc_NewApp(), Keel(), "Keel");
            var app = (SFApp)c.Out(0);
            // IsImmersed 2 matches the report text "Fully immersed" below.
            Assert.Equal(2, app.IsImmersed);
            // 1000 x 100 x 1000 = 1e8 mm3.
            Assert.Equal(1e8, app.Vol, 0);
            Near(new Point3d(-5500, 0, -1000), app.CoB);
            // Draft is the depth of the bottom at -1500 below the water.
            Assert.Equal(1500, app.T, 9);
            // Fully immersed, so all six faces are wetted: 2 x (1000x100 + 100x1000 + 1000x1000).
            Assert.Equal(2 * (1e5 + 1e5 + 1e6), app.WSA, 0);
            Assert.Equal(new[] { "Name = Keel", "IsSubmerged = Fully immersed", "Vol = 0.1 m^3" }, c.Outputs[1].Values.Take(3));
            // A duplicate recomputed at the same density gives the same volume.
            var copy = app.DuplicateSFApp(true);
            copy.ComputeHydroProp(1025);
            Assert.Equal(app.Vol, copy.Vol, 0);
        }

        [Fact]
        public void NewAppCutsAnAppendageThroughTheWaterlineAndLeavesOneOutOfIt()
        {
            var app = NewApp(Rudder());
            // IsImmersed 1 stands for an appendage cut by the waterline.
            Assert.Equal(1, app.IsImmersed);
            Assert.Equal("Swordfish SFApp", app.Name);
            // Only the part from -1000 up to 0 counts: 300 x 50 x 1000 = 1.5e7 mm3.
            Assert.Equal(300 * 50 * 1000, app.Vol, 0);
            Assert.Equal(-10350, app.CoB.X, 6);
            Assert.Equal(-500, app.CoB.Z, 6);
            // The waterplane is the rudder's full 300 x 50 section at Z = 0.
            Assert.Equal(300 * 50, app.WPA, 6);
            // Its aft edge drawn only from 100 below the water down: taken whole, the side area is a trapezoid.
            var edges = new object[] { new Line(new Point3d(-10200, 0, -100), new Point3d(-10200, 0, -1000)).ToNurbsCurve(), new Line(new Point3d(-10500, 0, 200), new Point3d(-10500, 0, -1000)).ToNurbsCurve() };
            // The third input takes the edge curves and the name is left empty. PA = 300 x (900 +
            // 1000) / 2 = 285000.
            Assert.Equal(300 * (900 + 1000) / 2, ((SFApp)HostSteps.Solve(new Ghc_NewApp(), Rudder(), null, edges).Out(0)).PA, 6);

            // This box lies wholly above Z = 0, so its volume is zero.
            var c = HostSteps.Solve(new Ghc_NewApp(), Box(-6000, -50, 0, -5000, 50, 1000));
            Assert.Equal(0, ((SFApp)c.Out(0)).Vol);
            Assert.Equal("IsSubmerged = Fully out of water", c.Outputs[1].Values[1]);
        }

        [Fact]
        public void NewAppRefusesAnOpenBrep()
        {
            var c = HostSteps.Solve(new Ghc_NewApp(), Planar(new Point3d(-6000, 0, -1500), new Point3d(-5000, 0, -1500), new Point3d(-5000, 0, -500)));
            Assert.Null(c.Out(0));
            Assert.Equal("The brep is open. Cannot convert Brep into a SFApp object", c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }

        [Fact]
        public void HydroCompoundAddsTheAppendagesToTheHull()
        {
            // The hull needs hydrostatics before compounding (see the next test).
            var hull = (SFHull)Hydrostatic(NewHull(HullBox()), 0).Out(0);
            var c = HostSteps.Solve(new Ghc_HydroCompound(), hull, new object[] { NewApp(Keel()), NewApp(Rudder()) });
            double vol = Vol + 1e8 + 1.5e7;
            // The combined LCB is the volume-weighted mean of the hull at -5000, the keel at -5500
            // and the rudder at -10350.
            Assert.Equal((-5000 * Vol - 5500 * 1e8 - 10350 * 1.5e7) / vol, ((Point3d)c.Out(0)).X, 6);
            var report = c.Outputs[1].Values.Cast<string>().ToList();
            Assert.Equal("Vol = " + System.Math.Round(vol / 1e9, 3) + " m^3", report[0]);
            // The compound draft comes from the keel bottom at -1500.
            Assert.Equal("T = 1.5 m", report[2]);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        public void HydroCompoundTakesTheRightingMomentAboutTheCombinedCentreOfFlotation(int mode)
        {
            // The keel given its edges has a side area but no waterplane; a float 1000 x 200 through the
            // waterline, 1300 off the centreline, moves the centre of flotation and adds its own inertia.
            var keel = (SFApp)HostSteps.Solve(new Ghc_NewApp(), Keel(), "Keel", new object[] {
                new Line(-5000, 0, -500, -5000, 0, -1500).ToNurbsCurve(), new Line(-6000, 0, -500, -6000, 0, -1500).ToNurbsCurve() }).Out(0);
            // The side area between the two edges is 1000 x 1000.
            Assert.Equal(1e6, keel.PA, 6);
            var hull = NewHull(HullBox());
            // Mode 2 needs sections first, cut here every 250.
            if (mode == 2) hull = (SFHull)HostSteps.Solve(new Ghc_AddHydroSections(), hull, 250.0).Out(0);
            hull = (SFHull)Hydrostatic(hull, mode).Out(0);
            // The float box is centred 1300 off the centreline and spans Z -300..300, so 300 of it
            // is immersed.
            var c = HostSteps.Solve(new Ghc_HydroCompound(), hull, new object[] { keel, NewApp(Box(-6000, 1200, -300, -5000, 1400, 300)) });
            double vFloat = 1000 * 200 * 300, wFloat = 1000 * 200, vol = Vol + 1e8 + vFloat;
            // Only the hull and the float have waterplane area. The centre of flotation moves to
            // 1300 x 2e5 / 2.02e7, about 12.87.
            double cf = 1300 * wFloat / (WPA + wFloat);
            // Parallel-axis sum about the combined centre of flotation: each waterplane's own B^3
            // L / 12 plus its area times its offset squared. The keel adds nothing.
            double inertia = 10000 * 8e9 / 12 + WPA * cf * cf + 1000 * 8e6 / 12 + wFloat * (1300 - cf) * (1300 - cf);
            // Volume-weighted vertical centres: hull -250, keel -1000, float -150.
            double kb = (-250 * Vol - 1000 * 1e8 - 150 * vFloat) / vol;
            // KM = I / V + KB, converted from mm to m, less the hull's VCG, times sin 1 degree and
            // the displacement in kg.
            double rm = ((inertia / vol + kb) / 1000 - hull.VCG) * System.Math.Sin(System.Math.PI / 180) * vol / 1e9 * 1025;
            Assert.Equal("RMat1deg = " + System.Math.Round(rm, 3) + " kg*m", c.Outputs[1].Values.Cast<string>().Last());
        }

        [Fact]
        public void HydroCompoundWantsTheHullsHydrostaticsFirst()
        {
            // Hydrostatic was not run, so there is a warning and no centre.
            var c = HostSteps.Solve(new Ghc_HydroCompound(), NewHull(HullBox()), new object[] { NewApp(Keel()) });
            Assert.Null(c.Out(0));
            Assert.Equal("Compute Hydrostatic of the SFHull before compounding.", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
        }

        [Fact]
        public void DeconstructGivesTheGeometryOfAHullAndOfAnAppendage()
        {
            var hull = (SFHull)Hydrostatic(NewHull(HullBox()), 0).Out(0);
            var c = HostSteps.Solve(new Ghc_DeSFObject(), hull);
            // Output 0 is the hull's own Brep object.
            Assert.Same(hull.Hull, c.Out(0));
            Near(new Point3d(-5000, 0, -250), c.Out(2));
            // The frame of a hull that has not been moved is the world XY plane.
            Assert.Equal(Plane.WorldXY, c.Out(5));
            Assert.Single(c.Outputs[6].Values);

            var keel = NewApp(Keel());
            c = HostSteps.Solve(new Ghc_DeSFObject(), keel);
            Assert.Same(keel.Appendage, c.Out(0));
            Near(new Point3d(-5500, 0, -1000), c.Out(2));

            // Any input other than an SFHull or an SFApp is an error.
            c = HostSteps.Solve(new Ghc_DeSFObject(), "hull");
            Assert.Equal("Object type not allowed. You can deconstruct SFHull or SFApp ojects", c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }

        [Fact]
        public void CloseHullMirrorsAnOpenHalfHull()
        {
            // The box's half at -Y without its face on Y = 0.
            var p = new BoundingBox(-10000, -1000, -500, 0, 0, 500).GetCorners();
            // Corner indices follow GetCorners: 0-3 form the bottom ring and 4-7 the top. The side
            // with corners 2, 3, 6, 7 (Y = 0) is left out.
            var faces = new[] { new[] { 0, 1, 2, 3 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 3, 0, 4, 7 } };
            var half = Brep.JoinBreps(faces.Select(f => Planar(f.Select(i => p[i]).ToArray())), 0.01)[0];
            // The SFHull comes out on output 1; output 0 carries the Brep, as the next test shows.
            var c = HostSteps.Solve(new Ghc_CloseHull(), half, "Half");
            var hull = (SFHull)c.Out(1);
            Assert.Equal(0, hull.Source);
            Assert.Same(half, hull.HalfHull);
            Assert.True(hull.Hull.IsSolid);
            // Mirroring doubles the half's 10000 x 1000 x 1000 = 1e10.
            Assert.Equal(2e10, hull.Hull.GetVolume(), 0);
        }

        [Fact]
        public void CloseHullPassesAClosedBrepAndRefusesOneAcrossTheCentrePlane()
        {
            var box = HullBox();
            var c = HostSteps.Solve(new Ghc_CloseHull(), box);
            // A Brep that is already closed passes through unchanged, with a warning.
            Assert.Same(box, c.Out(0));
            Assert.Equal("Your Brep is already closed.", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            // This rectangle spans Y from -1000 to 500, crossing the XZ plane, so no hull is made.
            c = HostSteps.Solve(new Ghc_CloseHull(), Planar(new Point3d(-10000, -1000, -500), new Point3d(0, -1000, -500), new Point3d(0, 500, -500), new Point3d(-10000, 500, -500)));
            Assert.Null(c.Out(1));
            Assert.Equal("Your Brep seems positioned across the XZ plane. Operation aborted.", c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
        }
    }
}
