// Stand-in for the host (RhinoCommon): a Brep split by a cutter Brep. The cutter's side of a point is its
// distance to the cutter's nearest triangle, signed by that triangle's normal, so a plane-like cutter or
// an extrusion of a curve cuts as if extended past its edges. Triangles are clipped along that side's
// zero; the pieces are left open.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Brep
    {
        /// <summary>The two sides of the cut, or none when the cutter leaves the whole Brep on one side.</summary>
        public Brep[] Split(Brep cutter, double intersectionTolerance, out bool toleranceWasRaised)
        {
            toleranceWasRaised = false;
            var tris = new List<Point3d[]>();
            foreach (var m in cutter.FaceMeshes)
                foreach (var f in m.Faces)
                {
                    tris.Add(new Point3d[] { m.Vertices[f.A], m.Vertices[f.B], m.Vertices[f.C] });
                    if (f.IsQuad) tris.Add(new Point3d[] { m.Vertices[f.A], m.Vertices[f.C], m.Vertices[f.D] });
                }
            double Side(Point3d p)
            {
                double best = double.MaxValue, side = 0;
                foreach (var t in tris)
                {
                    if (!Triangles.ClosestPoint(p, t[0], t[1], t[2], out Point3d q, out _, out _)) continue;
                    double d = q.DistanceTo(p);
                    if (d >= best) continue;
                    best = d;
                    side = (p - q) * Vector3d.CrossProduct(t[1] - t[0], t[2] - t[0]) >= 0 ? d : -d;
                }
                return side;
            }
            var pieces = new[] { new Brep(), new Brep() };
            foreach (var mesh in FaceMeshes)
            {
                var halves = Clip(mesh, Side);
                for (int k = 0; k < 2; k++)
                    if (halves[k].Faces.Count > 0) pieces[k].FaceMeshes.Add(halves[k]);
            }
            return pieces.All(p => p.FaceMeshes.Count > 0) ? pieces : new Brep[0];
        }

        /// <summary>The mesh's parts where side(p) is at least 0 and where it is below 0.</summary>
        static Mesh[] Clip(Mesh mesh, Func<Point3d, double> side)
        {
            var f = mesh.Vertices.Select(v => side(v)).ToArray();
            var halves = new[] { new Mesh(), new Mesh() };
            var index = new[] { new Dictionary<(int, int), int>(), new Dictionary<(int, int), int>() };
            int Vertex(int k, int i, int j)
            {
                // (i, i) is an input vertex; (i, j) with i < j the crossing on that edge, found once per side.
                if (index[k].TryGetValue((i, j), out int n)) return n;
                var p = i == j ? (Point3d)mesh.Vertices[i] : Crossing(mesh.Vertices[i], f[i], mesh.Vertices[j], f[j], side);
                return index[k][(i, j)] = halves[k].Vertices.Add(p);
            }
            foreach (var face in mesh.Faces)
                foreach (var tri in face.IsQuad ? new[] { new[] { face.A, face.B, face.C }, new[] { face.A, face.C, face.D } } : new[] { new[] { face.A, face.B, face.C } })
                    for (int k = 0; k < 2; k++)
                    {
                        var poly = new List<int>();
                        for (int e = 0; e < 3; e++)
                        {
                            int i = tri[e], j = tri[(e + 1) % 3];
                            bool inI = (f[i] >= 0) == (k == 0), inJ = (f[j] >= 0) == (k == 0);
                            if (inI) poly.Add(Vertex(k, i, i));
                            if (inI != inJ) poly.Add(Vertex(k, Math.Min(i, j), Math.Max(i, j)));
                        }
                        for (int e = 1; e + 1 < poly.Count; e++) halves[k].Faces.AddFace(poly[0], poly[e], poly[e + 1]);
                    }
            return halves;
        }

        /// <summary>Where the side changes sign between a and b (false position, a few steps).</summary>
        static Point3d Crossing(Point3d a, double fa, Point3d b, double fb, Func<Point3d, double> side)
        {
            for (int step = 0; step < 8; step++)
            {
                var m = a + (b - a) * (fa / (fa - fb));
                double fm = side(m);
                if (Math.Abs(fm) < 1e-6) return m;
                if (fm >= 0 == fa >= 0) { a = m; fa = fm; }
                else { b = m; fb = fm; }
            }
            return a + (b - a) * (fa / (fa - fb));
        }
    }
}
