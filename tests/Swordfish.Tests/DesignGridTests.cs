using System;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Swordfish.Design;
using Swordfish.DesignGrid;
using Xunit;

namespace Swordfish.Tests
{
    /// <summary>
    /// Design grid on a half hull of planar faces, starboard (Y &lt;= 0), bow at x = 0, aft along -X, in
    /// millimetres: 4000 long, 1000 half beam, Z from -500 to 500, a flat bottom, a bow face from the
    /// stem (x = 0) to the knuckle at x = -1500, y = -1000, a flat side and a transom at x = -4000. It is
    /// open on the centreline and at the top. A plane at the far end of the box (the stem, the centreline,
    /// the top) touches the hull without cutting it and gives nothing.
    /// </summary>
    public class DesignGridTests
    {
        static readonly Point3d S0 = new Point3d(0, 0, -500), S1 = new Point3d(0, 0, 500), K0 = new Point3d(-1500, -1000, -500), K1 = new Point3d(-1500, -1000, 500),
            T0 = new Point3d(-4000, -1000, -500), T1 = new Point3d(-4000, -1000, 500), C0 = new Point3d(-4000, 0, -500), C1 = new Point3d(-4000, 0, 500);

        internal static Brep Faces(params Point3d[][] faces) =>
            Brep.JoinBreps(faces.Select(f => Brep.CreatePlanarBreps(new PolylineCurve(f.Concat(new[] { f[0] })), 0.01)[0]), 0.01)[0];

        static Brep HalfHull(bool transom = true) => transom
            ? Faces(new[] { S0, K0, T0, C0 }, new[] { S0, S1, K1, K0 }, new[] { K0, T0, T1, K1 }, new[] { C0, T0, T1, C1 })
            : Faces(new[] { S0, K0, T0, C0 }, new[] { S0, S1, K1, K0 }, new[] { K0, T0, T1, K1 });

        static Curve[] Curves(GH_Component c, int output = 0) => c.Outputs[output].Values.Cast<Curve>().ToArray();

        /// <summary>Where each curve lies along the axis (0 = X, 1 = Y, 2 = Z), checking that it lies flat there.</summary>
        static double[] Levels(Curve[] curves, int axis) => curves.Select(c =>
        {
            var bb = c.GetBoundingBox(true);
            Assert.Equal(bb.Min[axis], bb.Max[axis], 6);
            return Math.Round(bb.Min[axis], 6);
        }).ToArray();

        static bool Starboard(Curve c) => c.GetBoundingBox(true).Max.Y <= 1e-9;
        static bool Port(Curve c) => c.GetBoundingBox(true).Min.Y >= -1e-9;

        [Fact]
        public void SectionsByNumberAndByDistanceFromTheBow()
        {
            var c = HostSteps.Solve(new Ghc_Sections(), HalfHull(), 0, 4);
            Assert.Equal(new[] { -1000.0, -2000, -3000, -4000 }, Levels(Curves(c), 0));
            Assert.All(Curves(c), s => Assert.True(Starboard(s)));
            Assert.StartsWith("Exp Date", c.Message);

            c = HostSteps.Solve(new Ghc_Sections(), HalfHull(), 1, null, 1500.0);
            Assert.Equal(new[] { -1500.0, -3000 }, Levels(Curves(c), 0));
            // At x = -2000 the section runs along the bottom from the centreline to the side, then up the side.
            var mid = Curves(HostSteps.Solve(new Ghc_Sections(), HalfHull(), 0, 4))[1];
            Assert.Equal(1000 + 1000, mid.GetLength(), 6);
        }

        [Fact]
        public void SectionsDisplayedFullPortAndSplit()
        {
            var full = Curves(HostSteps.Solve(new Ghc_Sections(), HalfHull(), 0, 4, null, 0));
            Assert.Equal(8, full.Length);
            Assert.Equal(4, full.Count(Port));
            Assert.All(Curves(HostSteps.Solve(new Ghc_Sections(), HalfHull(), 0, 4, null, 2)), s => Assert.True(Port(s)));
            // Five planes (the bow's gives nothing): those past the middle one go to port when split,
            // the middle one and those before it when split inverse.
            var split = Curves(HostSteps.Solve(new Ghc_Sections(), HalfHull(), 0, 4, null, 3));
            Assert.Equal(new[] { true, true, false, false }, split.Select(Starboard));
            var inverse = Curves(HostSteps.Solve(new Ghc_Sections(), HalfHull(), 0, 4, null, 4));
            Assert.Equal(new[] { false, false, true, true }, inverse.Select(Starboard));
        }

        [Fact]
        public void WaterlinesByNumberAndByDistanceFromTheBottom()
        {
            var c = HostSteps.Solve(new Ghc_Waterlines(), HalfHull(), 0, 4);
            Assert.Equal(new[] { 250.0, 0, -250, -500 }, Levels(Curves(c), 2));
            Assert.All(Curves(c), w => Assert.True(Starboard(w)));
            c = HostSteps.Solve(new Ghc_Waterlines(), HalfHull(), 1, null, 400.0);
            Assert.Equal(new[] { -500.0, -100, 300 }, Levels(Curves(c), 2));
            // The waterline at Z = 0 runs from the stem along the bow face, the side and the transom back to the centreline.
            var wl = Curves(c)[1];
            Assert.Equal(Math.Sqrt(1500 * 1500 + 1000 * 1000) + 2500 + 1000, wl.GetLength(), 6);
            Assert.Equal(8, Curves(HostSteps.Solve(new Ghc_Waterlines(), HalfHull(), 0, 4, null, 0)).Length);
            Assert.All(Curves(HostSteps.Solve(new Ghc_Waterlines(), HalfHull(), 0, 4, null, 2)), w => Assert.True(Port(w)));
        }

        [Fact]
        public void ButtocksByNumberAndByDistanceFromTheSide()
        {
            var c = HostSteps.Solve(new Ghc_Buttocks(), HalfHull(), 0, 4);
            Assert.Equal(new[] { -250.0, -500, -750, -1000 }, Levels(Curves(c), 1));
            c = HostSteps.Solve(new Ghc_Buttocks(), HalfHull(), 1, null, 300.0);
            Assert.Equal(new[] { -1000.0, -700, -400, -100 }, Levels(Curves(c), 1));
            Assert.Equal(8, Curves(HostSteps.Solve(new Ghc_Buttocks(), HalfHull(), 0, 4, null, 0)).Length);
            var port = Curves(HostSteps.Solve(new Ghc_Buttocks(), HalfHull(), 0, 4, null, 2));
            Assert.Equal(new[] { 250.0, 500, 750, 1000 }, Levels(port, 1));
        }

        static Point3d[] Mirrored(Point3d[] face) => face.Select(p => new Point3d(p.X, -p.Y, p.Z)).ToArray();

        /// <summary>Both halves of the hull, for the linesplan: 4000 x 2000 x 1000, so its sheet border is 4000 / 6.</summary>
        static SFHull WholeHull()
        {
            var faces = new[] { new[] { S0, K0, T0, C0 }, new[] { S0, S1, K1, K0 }, new[] { K0, T0, T1, K1 }, new[] { C0, T0, T1, C1 } };
            return new SFHull(Faces(faces.Concat(faces.Select(Mirrored)).ToArray()), HalfHull());
        }

        static BoundingBox Box(System.Collections.Generic.IEnumerable<Curve> curves) =>
            curves.Select(c => c.GetBoundingBox(true)).Aggregate((a, b) => BoundingBox.Union(a, b));

        static void Sheet(BoundingBox box, double x0, double y0, double x1, double y1) =>
            Assert.Equal(new[] { x0, y0, x1, y1 }.Select(v => Math.Round(v, 6)), new[] { box.Min.X, box.Min.Y, box.Max.X, box.Max.Y }.Select(v => Math.Round(v, 6)));

        static void Within(BoundingBox box, double x0, double y0, double x1, double y1)
        {
            Assert.True(box.Min.X >= x0 - 1e-6 && box.Min.Y >= y0 - 1e-6 && box.Max.X <= x1 + 1e-6 && box.Max.Y <= y1 + 1e-6 && Math.Abs(box.Max.Z) < 1e-6 && Math.Abs(box.Min.Z) < 1e-6, $"{box}");
        }

        [Fact]
        public void LinesplanLaysOutTheThreeViewsAndBakesThemOnLayers()
        {
            var half = HalfHull();
            var sections = Curves(HostSteps.Solve(new Ghc_Sections(), half, 0, 4));
            var buttocks = Curves(HostSteps.Solve(new Ghc_Buttocks(), half, 0, 4));
            var waterlines = Curves(HostSteps.Solve(new Ghc_Waterlines(), half, 0, 4));
            var dwl = Curves(HostSteps.Solve(new Ghc_Dwl(), new SFHull(null, half), 1));
            var c = HostSteps.Solve(new Ghc_Linesplan(), WholeHull(), sections, buttocks, waterlines, dwl, 0, true);

            // Side sheet 4000 + 2 borders by 1000 + 2 borders; the stern sheet to its right, the top sheet above it.
            double b = 4000 / 6.0;
            var sheets = Curves(c).Select(s => s.GetBoundingBox(true)).ToArray();
            Sheet(sheets[0], 0, 0, 4000 + 2 * b, 1000 + 2 * b);
            Sheet(sheets[1], 4000 + 2 * b, 0, 4000 + 2 * b + 2000 + 2 * b, 1000 + 2 * b);
            Sheet(sheets[2], 0, 1000 + 2 * b, 4000 + 2 * b, 1000 + 2 * b + 2000 + 2 * b);

            var stern = (DataTree<Curve>)c.Outputs[1].Tree;
            var side = (DataTree<Curve>)c.Outputs[2].Tree;
            var top = (DataTree<Curve>)c.Outputs[3].Tree;
            // Each view sits one border inside its sheet: the hull's edges and silhouette, and the lines.
            Within(Box(side.Branches.Take(6).SelectMany(x => x)), b, b, b + 4000, b + 1000);
            Within(Box(stern.Branches.Take(6).SelectMany(x => x)), 4000 + 3 * b, b, 4000 + 3 * b + 2000, b + 1000);
            Within(Box(top.Branches.Take(6).SelectMany(x => x)), b, 1000 + 3 * b, b + 4000, 1000 + 3 * b + 2000);
            Assert.Equal(new[] { 4, 4, 4, 1 }, new[] { 1, 2, 3, 4 }.Select(i => side.Branch(i).Count));
            // The stern view shows the buttocks and waterlines on both sides.
            Assert.Equal(new[] { 4, 8, 8, 1 }, new[] { 1, 2, 3, 4 }.Select(i => stern.Branch(i).Count));
            Assert.All(new[] { stern, side, top }, v => Assert.NotEmpty(v.Branch(0)));
            Assert.All(new[] { stern, side, top }, v => Assert.NotEmpty(v.Branch(5)));

            var doc = RhinoDoc.ActiveDoc;
            var parent = doc.Layers.Last(l => l.FullPath.StartsWith("My Hull Name_") && l.ParentLayerId == Guid.Empty);
            int On(string layer) => doc.Objects.Count(o => o.Attributes.LayerIndex == doc.Layers.FindByFullPath(parent.FullPath + layer, -1));
            Assert.Equal(new[] { 3, 12, 16, 16, 3 }, new[] { "", "::Sections", "::Buttocks", "::Waterlines", "::DWL" }.Select(On));
            Assert.Equal(new[] { "Edges", "Sections", "Buttocks", "Waterlines", "DWL", "Silhouettes", "Support lines" },
                doc.Layers.Where(l => l.ParentLayerId == parent.Id).Select(l => l.Name));
        }

        [Fact]
        public void LinesplanPutsTheSectionsOnTheSidesAsked()
        {
            // In the stern view a starboard curve (y < 0) lies right of the sheet's middle, x = 4000 + 3 border + 1000.
            double middle = 4000 + 3 * 4000 / 6.0 + 1000;
            foreach (var (display, port) in new[] { (0, "----"), (1, "---P"), (2, "PPP-"), (3, "PPPP") })
            {
                var sections = Curves(HostSteps.Solve(new Ghc_Sections(), HalfHull(), 0, 4));
                var c = HostSteps.Solve(new Ghc_Linesplan(), WholeHull(), sections, null, null, null, display);
                var stern = ((DataTree<Curve>)c.Outputs[1].Tree).Branch(1);
                Assert.Equal(port, string.Concat(stern.Select(s => s.GetBoundingBox(true).Max.X <= middle + 1e-6 ? 'P' : '-')));
            }
        }

        [Theory]
        [InlineData(0, 0, 600.0, " The \"Number\" parameter must be greater than zero.")]
        [InlineData(0, 5, 0.0, " The \"Distance\" parameter must be greater than zero.")]
        [InlineData(2, 5, 600.0, "The \"Type\" input must be equal to 0 or 1")]
        public void SectionsWaterlinesAndButtocksCheckTheirInputs(int type, int number, double distance, string message)
        {
            foreach (var component in new GH_Component[] { new Ghc_Sections(), new Ghc_Waterlines(), new Ghc_Buttocks() })
            {
                var c = HostSteps.Solve(component, HalfHull(), type, number, distance);
                Assert.Equal(message, c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
                Assert.Empty(c.Outputs[0].Values);
            }
        }

        [Fact]
        public void SectionButtockAndWaterlineThroughAPoint()
        {
            var c = HostSteps.Solve(new Ghc_SaSP(), HalfHull(), new Point3d(-2000, -500, 0));
            Assert.Equal(new[] { -2000.0 }, Levels(Curves(c, 0), 0));
            Assert.Equal(new[] { -500.0 }, Levels(Curves(c, 1), 1));
            Assert.Equal(new[] { 0.0 }, Levels(Curves(c, 2), 2));
            // The buttock at y = -500: up the bow face from its bottom at x = -750, along the bottom, up the transom.
            Assert.Equal(1000 + 3250 + 1000, Curves(c, 1)[0].GetLength(), 6);
        }

        [Fact]
        public void DesignWaterlineIsClosedToTheCentrelineAndMirrored()
        {
            // Without a transom the cut at Z = 0 ends at the side; a line at the same X closes it to the centreline.
            var hull = new SFHull(null, HalfHull(transom: false));
            var c = HostSteps.Solve(new Ghc_Dwl(), hull, 1);
            var dwl = Curves(c).Single();
            Assert.Equal(new[] { 0.0 }, Levels(new[] { dwl }, 2));
            Assert.Equal(Math.Sqrt(1500 * 1500 + 1000 * 1000) + 2500 + 1000, dwl.GetLength(), 6);
            Assert.Equal(0, dwl.PointAtStart.Y, 9);
            Assert.Equal(0, dwl.PointAtEnd.Y, 9);
            Assert.True(Starboard(dwl));

            var full = Curves(HostSteps.Solve(new Ghc_Dwl(), hull));
            Assert.Equal(new[] { true, false }, full.Select(Starboard));
            Assert.Equal(dwl.GetLength(), full[1].GetLength(), 6);
            Assert.True(Port(Curves(HostSteps.Solve(new Ghc_Dwl(), hull, 2)).Single()));
        }

        [Fact]
        public void DesignWaterlineOfAHullFromABrepOrAMesh()
        {
            var box = new BoundingBox(-6400, -1250, -600, 0, 1250, 900).ToBrep();
            foreach (var hull in new[] { (SFHull)HostSteps.Solve(new Ghc_NewHull(), box).Out(0), (SFHull)HostSteps.Solve(new Ghc_NewHullMesh(), box).Out(0) })
            {
                int source = hull.Source;
                var full = Curves(HostSteps.Solve(new Ghc_Dwl(), hull, 0)).Single();
                Assert.True(full.IsClosed);
                Assert.Equal(2 * (6400 + 2500), full.GetLength(), 6);
                var starboard = Curves(HostSteps.Solve(new Ghc_Dwl(), hull, 1)).Single();
                Assert.True(Starboard(starboard));
                Assert.Equal(6400 + 2500, starboard.GetLength(), 6);
                var port = Curves(HostSteps.Solve(new Ghc_Dwl(), hull, 2)).Single();
                Assert.True(Port(port));
                Assert.Equal(6400 + 2500, port.GetLength(), 6);
                Assert.Equal(source, hull.Source);
            }
        }
    }
}
