// Stand-in for the host (RhinoCommon): plane cuts of Breps and meshes. Each triangle that the plane
// crosses gives a segment between the crossings of its edges; segments sharing an edge are chained
// into polylines, closed where the surface is.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    internal static class Section
    {
        internal static List<List<Point3d>> Cut(IEnumerable<Mesh> faces, Plane plane)
        {
            // Only the triangles that the plane crosses; a vertex on the plane counts as below it, so that
            // each crossing is found once.
            var s = new Soup();
            foreach (var t in faces.SelectMany(Soup.Triangles))
                if (t.Any(p => plane.DistanceTo(p) > 0) && t.Any(p => plane.DistanceTo(p) <= 0)) s.Add(t, 0);
            var d = s.V.Select(plane.DistanceTo).ToList();
            var ids = new Dictionary<(int, int), int>();
            var pts = new List<Point3d>();
            int Crossing(int a, int b)
            {
                int lo = System.Math.Min(a, b), hi = System.Math.Max(a, b);
                if (!ids.TryGetValue((lo, hi), out int id))
                {
                    ids[(lo, hi)] = id = pts.Count;
                    pts.Add(s.V[lo] + (s.V[hi] - s.V[lo]) * (d[lo] / (d[lo] - d[hi])));
                }
                return id;
            }
            var segs = new List<(int, int, string)>();
            foreach (var t in s.T)
            {
                var x = Enumerable.Range(0, 3).Where(e => d[t[e]] > 0 != d[t[(e + 1) % 3]] > 0).Select(e => Crossing(t[e], t[(e + 1) % 3])).ToList();
                if (x.Count == 2) segs.Add((x[0], x[1], ""));
            }
            var chains = new List<List<Point3d>>();
            foreach (var c in Soup.Chain(segs))
            {
                var chain = new List<Point3d>();
                foreach (var p in c.Vertices.Select(i => pts[i]))
                    if (chain.Count == 0 || chain[chain.Count - 1].DistanceTo(p) > 1e-9) chain.Add(p);
                if (chain.Count > 1) chains.Add(chain);
            }
            return chains;
        }
    }

    public partial class Brep
    {
        public static Curve[] CreateContourCurves(Brep brepToContour, Plane sectionPlane) =>
            Section.Cut(brepToContour.FaceMeshes, sectionPlane).Select(c => (Curve)new PolylineCurve(c)).ToArray();
    }

    public partial class Mesh
    {
        public static Curve[] CreateContourCurves(Mesh meshToContour, Plane sectionPlane, double tolerance) =>
            Section.Cut(new[] { meshToContour }, sectionPlane).Select(c => (Curve)new PolylineCurve(c)).ToArray();
    }
}

namespace Rhino.Geometry.Intersect
{
    public static partial class Intersection
    {
        public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = Brep.CreateContourCurves(brep, plane);
            intersectionPoints = new Point3d[0];
            return true;
        }

        /// <summary>The mesh's cut by the plane; null when the plane misses it.</summary>
        public static Polyline[] MeshPlane(Mesh mesh, Plane plane)
        {
            var cut = Section.Cut(new[] { mesh }, plane);
            return cut.Count == 0 ? null : cut.Select(c => new Polyline(c)).ToArray();
        }
    }
}
