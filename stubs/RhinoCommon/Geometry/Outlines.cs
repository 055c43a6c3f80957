// Stand-in for the host (RhinoCommon): a mesh's outlines on a plane, as the union of its triangles
// projected onto that plane (Clipper2).
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace Rhino.Geometry
{
    public partial class Mesh
    {
        /// <summary>The closed outlines of the mesh seen along the plane's normal, in world coordinates on the plane.</summary>
        public Polyline[] GetOutlines(Plane plane)
        {
            var triangles = new PathsD();
            foreach (var f in Faces)
            {
                var corners = f.IsTriangle ? new[] { f.A, f.B, f.C } : new[] { f.A, f.B, f.C, f.D };
                var path = new PathD(corners.Select(i =>
                {
                    plane.ClosestParameter(Vertices[i], out double s, out double t);
                    return new PointD(s, t);
                }));
                double area = Clipper.Area(path);
                if (System.Math.Abs(area) < 1e-9) continue;
                triangles.Add(area < 0 ? Clipper.ReversePath(path) : path);
            }
            if (triangles.Count == 0) return null;
            var outlines = new List<Polyline>();
            foreach (var path in Clipper.Union(triangles, FillRule.NonZero))
            {
                var pl = new Polyline(path.Select(p => plane.PointAt(p.x, p.y)));
                pl.Add(pl[0]);
                outlines.Add(pl);
            }
            return outlines.ToArray();
        }
    }
}
