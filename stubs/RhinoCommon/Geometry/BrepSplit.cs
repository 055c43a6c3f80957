// Stand-in for the host (RhinoCommon): a Brep split by a cutter Brep. A closed convex cutter (a box) cuts
// by its face planes; any other cutter (a plane-like Brep, an extrusion of a curve) by a signed side: the
// distance to the plane of its nearest triangle, so that it cuts as if extended past its edges. Triangles
// are clipped where the side changes sign; the pieces are left open.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Brep
    {
        /// <summary>The parts outside and inside the cutter, or none when the cutter leaves the whole Brep on one side.</summary>
        public Brep[] Split(Brep cutter, double intersectionTolerance, out bool toleranceWasRaised)
        {
            toleranceWasRaised = false;
            var soup = cutter.Welded();
            var sides = ConvexPlanes(soup, intersectionTolerance)?.Select(p => (Func<Point3d, double>)p.DistanceTo).ToList()
                ?? new List<Func<Point3d, double>> { p => NearestSide(soup, p) };
            var pieces = new[] { new Brep(), new Brep() };
            foreach (var face in FaceMeshes)
            {
                var halves = new[] { new Mesh(), new Mesh() };
                foreach (var t in Soup.Triangles(face))
                    Fan(halves[1], ClipBySides(t.ToList(), sides, outside => Fan(halves[0], outside)));
                for (int k = 0; k < 2; k++)
                    if (halves[k].Faces.Count > 0) pieces[k].FaceMeshes.Add(halves[k]);
            }
            return pieces.All(p => p.FaceMeshes.Count > 0) ? pieces : new Brep[0];
        }

        /// <summary>The signed distance from the plane of the cutter's triangle nearest to p.</summary>
        static double NearestSide(Soup cutter, Point3d p)
        {
            double best = double.MaxValue, side = 0;
            for (int i = 0; i < cutter.T.Count; i++)
            {
                var t = cutter.Points(i);
                if (!Triangles.ClosestPoint(p, t[0], t[1], t[2], out Point3d q, out _, out _)) continue;
                double d = q.DistanceTo(p);
                if (d >= best) continue;
                var n = Vector3d.CrossProduct(t[1] - t[0], t[2] - t[0]);
                n.Unitize();
                best = d;
                side = (p - q) * n;
            }
            return side;
        }

        /// <summary>
        /// Clips a polygon by each side in turn: what lies outside a side (where it is positive) is handed to
        /// outside, what is inside goes on to the next side; returns what is inside them all.
        /// </summary>
        static List<Point3d> ClipBySides(List<Point3d> polygon, List<Func<Point3d, double>> sides, Action<List<Point3d>> outside)
        {
            var rest = polygon;
            foreach (var side in sides)
            {
                var f = rest.Select(side).ToList();
                var outer = new List<Point3d>();
                var inner = new List<Point3d>();
                for (int k = 0; k < rest.Count; k++)
                {
                    int n = (k + 1) % rest.Count;
                    (f[k] > 0 ? outer : inner).Add(rest[k]);
                    if (f[k] > 0 == f[n] > 0) continue;
                    var x = Crossing(rest[k], f[k], rest[n], f[n], side);
                    outer.Add(x);
                    inner.Add(x);
                }
                if (outer.Count >= 3) outside(outer);
                rest = inner;
                if (rest.Count < 3) break;
            }
            return rest;
        }

        /// <summary>A convex polygon as a fan of triangles.</summary>
        static void Fan(Mesh mesh, List<Point3d> polygon)
        {
            if (polygon.Count < 3) return;
            int first = mesh.Vertices.Count;
            foreach (var p in polygon) mesh.Vertices.Add(p);
            for (int k = 1; k + 1 < polygon.Count; k++) mesh.Faces.AddFace(first, first + k, first + k + 1);
        }

        /// <summary>Where the side changes sign between a and b (false position, a few steps), the same either way round.</summary>
        static Point3d Crossing(Point3d a, double fa, Point3d b, double fb, Func<Point3d, double> side)
        {
            if (a.X > b.X || a.X == b.X && (a.Y > b.Y || a.Y == b.Y && a.Z > b.Z)) return Crossing(b, fb, a, fa, side);
            for (int step = 0; step < 8; step++)
            {
                var m = a + (b - a) * (fa / (fa - fb));
                double fm = side(m);
                if (Math.Abs(fm) < 1e-6) return m;
                if (fm > 0 == fa > 0) { a = m; fa = fm; }
                else { b = m; fb = fm; }
            }
            return a + (b - a) * (fa / (fa - fb));
        }
    }
}
