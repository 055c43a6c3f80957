// Stand-in for the host (RhinoCommon): planar loops made into triangle meshes (ear clipping), for
// planar Breps and capped holes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    internal static class Tessellate
    {
        /// <summary>Newell's normal of a closed loop: its direction is the loop's winding, its length twice its area.</summary>
        internal static Vector3d LoopNormal(IList<Point3d> loop)
        {
            var n = Vector3d.Zero;
            for (int i = 0; i < loop.Count; i++)
            {
                var a = loop[i];
                var b = loop[(i + 1) % loop.Count];
                n.X += (a.Y - b.Y) * (a.Z + b.Z);
                n.Y += (a.Z - b.Z) * (a.X + b.X);
                n.Z += (a.X - b.X) * (a.Y + b.Y);
            }
            return n;
        }

        /// <summary>The loop without a repeated closing point and without repeated points.</summary>
        internal static List<Point3d> OpenLoop(IEnumerable<Point3d> points, double tolerance = 1e-9)
        {
            var loop = new List<Point3d>();
            foreach (var p in points)
                if (loop.Count == 0 || loop[loop.Count - 1].DistanceTo(p) > tolerance) loop.Add(p);
            while (loop.Count > 1 && loop[0].DistanceTo(loop[loop.Count - 1]) <= tolerance) loop.RemoveAt(loop.Count - 1);
            return loop;
        }

        /// <summary>Triangulates one closed planar loop; the triangles wind as the loop does.</summary>
        internal static Mesh Loop(IEnumerable<Point3d> points)
        {
            var loop = OpenLoop(points);
            var mesh = new Mesh();
            if (loop.Count < 3) return mesh;
            foreach (var p in loop) mesh.Vertices.Add(p);
            var n = LoopNormal(loop);
            if (!n.Unitize()) return mesh;
            var plane = new Plane(loop[0], n);
            var uv = loop.Select(p => { plane.ClosestParameter(p, out double s, out double t); return new[] { s, t }; }).ToList();
            var idx = Enumerable.Range(0, loop.Count).ToList();
            int guard = 0;
            while (idx.Count > 3 && guard++ < 10 * loop.Count * loop.Count)
            {
                bool clipped = false;
                for (int k = 0; k < idx.Count; k++)
                {
                    int i0 = idx[(k + idx.Count - 1) % idx.Count], i1 = idx[k], i2 = idx[(k + 1) % idx.Count];
                    if (Cross(uv[i0], uv[i1], uv[i2]) <= 1e-12) continue;
                    bool inside = false;
                    foreach (int j in idx)
                        if (j != i0 && j != i1 && j != i2 && InTriangle(uv[j], uv[i0], uv[i1], uv[i2])) { inside = true; break; }
                    if (inside) continue;
                    mesh.Faces.AddFace(i0, i1, i2);
                    idx.RemoveAt(k);
                    clipped = true;
                    break;
                }
                if (!clipped)
                {
                    // Degenerate remainder: fan it so that no area is lost.
                    for (int k = 1; k + 1 < idx.Count; k++) mesh.Faces.AddFace(idx[0], idx[k], idx[k + 1]);
                    return mesh;
                }
            }
            if (idx.Count == 3) mesh.Faces.AddFace(idx[0], idx[1], idx[2]);
            return mesh;
        }

        static double Cross(double[] a, double[] b, double[] c) => (b[0] - a[0]) * (c[1] - a[1]) - (b[1] - a[1]) * (c[0] - a[0]);

        static bool InTriangle(double[] p, double[] a, double[] b, double[] c) =>
            Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0;
    }
}
