// Stand-in for the host (RhinoCommon): a curve projected onto a Brep or a mesh along a direction.
// Each segment of the curve's polyline swept along the direction is a planar strip: the plane of the
// strip cuts the triangles, the cut is kept within the strip, and the pieces are joined.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Curve
    {
        public static Curve[] ProjectToBrep(Curve curve, Brep brep, Vector3d direction, double tolerance) =>
            brep == null ? new Curve[0] : Project(curve, brep.FaceMeshes, direction, tolerance);

        public static Curve[] ProjectToMesh(Curve curve, Mesh mesh, Vector3d direction, double tolerance) =>
            mesh == null ? new Curve[0] : Project(curve, new[] { mesh }, direction, tolerance);

        static Curve[] Project(Curve curve, IEnumerable<Mesh> faces, Vector3d direction, double tolerance)
        {
            var pieces = new List<Curve>();
            if (curve == null || !direction.Unitize()) return new Curve[0];
            for (int i = 0; i + 1 < curve.Shape.Count; i++)
            {
                Point3d a = curve.Shape[i], b = curve.Shape[i + 1];
                // The segment's reach across the direction: a point of the strip is at u = 0 to 1 along it.
                var across = (b - a) - direction * ((b - a) * direction);
                if (across.SquareLength < 1e-18) continue;
                var plane = new Plane(a, Vector3d.CrossProduct(across, direction));
                foreach (var cut in Section.Cut(faces, plane))
                    pieces.AddRange(Within(cut, p => (p - a) * across / across.SquareLength).Select(c => new PolylineCurve(c)));
            }
            return JoinCurves(pieces, tolerance);
        }

        /// <summary>The runs of the polyline where 0 &lt;= u &lt;= 1.</summary>
        static List<List<Point3d>> Within(List<Point3d> points, Func<Point3d, double> u)
        {
            var runs = new List<List<Point3d>>();
            List<Point3d> run = null;
            for (int k = 0; k + 1 < points.Count; k++)
            {
                Point3d p = points[k], q = points[k + 1];
                double up = u(p), uq = u(q);
                double lo = Math.Max(0, Math.Min(up, uq)), hi = Math.Min(1, Math.Max(up, uq));
                if (lo > hi || (lo == hi && up != uq)) { run = null; continue; }
                Point3d At(double w) => up == uq ? p : p + (q - p) * ((w - up) / (uq - up));
                Point3d s = At(up < uq ? lo : hi), e = up == uq ? q : At(up < uq ? hi : lo);
                if (run == null || run[run.Count - 1].DistanceTo(s) > 1e-9) runs.Add(run = new List<Point3d> { s });
                run.Add(e);
            }
            return runs;
        }
    }
}
