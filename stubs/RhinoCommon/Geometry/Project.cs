// Stand-in for the host (RhinoCommon): a curve projected onto a Brep or a mesh along a direction.
// Each segment of the curve's polyline swept along the direction is a planar strip; the strip cuts
// the triangles, and the pieces are chained into polylines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Curve
    {
        public static Curve[] ProjectToBrep(Curve curve, Brep brep, Vector3d direction, double tolerance) =>
            curve == null || brep == null ? new Curve[0] : Project(curve, brep.FaceMeshes, direction, tolerance);

        public static Curve[] ProjectToMesh(Curve curve, Mesh mesh, Vector3d direction, double tolerance) =>
            curve == null || mesh == null ? new Curve[0] : Project(curve, new[] { mesh }, direction, tolerance);

        static Curve[] Project(Curve curve, IEnumerable<Mesh> meshes, Vector3d direction, double tolerance)
        {
            var pieces = new List<Point3d[]>();
            if (!direction.Unitize()) return new Curve[0];
            for (int i = 0; i + 1 < curve.Shape.Count; i++)
            {
                Point3d a = curve.Shape[i], b = curve.Shape[i + 1];
                var across = (b - a) - direction * ((b - a) * direction);
                if (across.SquareLength < 1e-18) continue;
                var normal = Vector3d.CrossProduct(across, direction);
                normal.Unitize();
                foreach (var mesh in meshes)
                    foreach (var f in mesh.Faces)
                    {
                        var piece = CutTriangle(new Point3d[] { mesh.Vertices[f.A], mesh.Vertices[f.B], mesh.Vertices[f.C] }, a, normal, across);
                        if (piece != null) pieces.Add(piece);
                    }
            }
            return Chain(pieces, Math.Max(tolerance, 1e-9)).Select(c => (Curve)new PolylineCurve(c)).ToArray();
        }

        /// <summary>The segment where the triangle crosses the plane (origin, normal), kept within the strip 0 &lt;= u &lt;= 1 along across.</summary>
        static Point3d[] CutTriangle(Point3d[] t, Point3d origin, Vector3d normal, Vector3d across)
        {
            var d = t.Select(p => (p - origin) * normal).ToArray();
            var hits = new List<Point3d>();
            for (int k = 0; k < 3; k++)
            {
                double d0 = d[k], d1 = d[(k + 1) % 3];
                if (d0 == 0) hits.Add(t[k]);
                if (d0 * d1 < 0) hits.Add(t[k] + (t[(k + 1) % 3] - t[k]) * (d0 / (d0 - d1)));
            }
            if (hits.Count != 2 || hits[0].DistanceTo(hits[1]) < 1e-12) return null;
            double s = across.SquareLength;
            double u0 = (hits[0] - origin) * across / s, u1 = (hits[1] - origin) * across / s;
            double lo = Math.Max(0, Math.Min(u0, u1)), hi = Math.Min(1, Math.Max(u0, u1));
            if (hi - lo <= 1e-12) return null;
            Point3d At(double u) => hits[0] + (hits[1] - hits[0]) * ((u - u0) / (u1 - u0));
            return new[] { At(lo), At(hi) };
        }

        /// <summary>Joins segments that meet within tolerance into polylines.</summary>
        internal static List<List<Point3d>> Chain(List<Point3d[]> segments, double tolerance)
        {
            var open = new List<Point3d[]>();
            foreach (var s in segments)
                if (!open.Any(o => o[0].DistanceTo(s[0]) <= tolerance && o[1].DistanceTo(s[1]) <= tolerance || o[0].DistanceTo(s[1]) <= tolerance && o[1].DistanceTo(s[0]) <= tolerance))
                    open.Add(s);
            var chains = new List<List<Point3d>>();
            while (open.Count > 0)
            {
                var chain = new List<Point3d>(open[0]);
                open.RemoveAt(0);
                for (bool grown = true; grown;)
                {
                    grown = false;
                    for (int k = 0; k < open.Count; k++)
                    {
                        var s = open[k];
                        if (chain[chain.Count - 1].DistanceTo(s[0]) <= tolerance) chain.Add(s[1]);
                        else if (chain[chain.Count - 1].DistanceTo(s[1]) <= tolerance) chain.Add(s[0]);
                        else if (chain[0].DistanceTo(s[1]) <= tolerance) chain.Insert(0, s[0]);
                        else if (chain[0].DistanceTo(s[0]) <= tolerance) chain.Insert(0, s[1]);
                        else continue;
                        open.RemoveAt(k);
                        grown = true;
                        break;
                    }
                }
                chains.Add(chain);
            }
            return chains;
        }
    }
}
