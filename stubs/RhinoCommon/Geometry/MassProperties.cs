// Stand-in for the host (RhinoCommon): areas of closed planar curves from their polygons (shoelace in
// the curve's plane), volumes of closed Breps from their triangles (divergence theorem).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class AreaMassProperties
    {
        public double Area { get; private set; }
        public Point3d Centroid { get; private set; }
        /// <summary>About the centroid, on axes parallel to the world's: X = integral of (y² + z²) dA, Y = of (z² + x²), Z = of (x² + y²).</summary>
        public Vector3d CentroidCoordinatesMomentsOfInertia { get; private set; }

        /// <summary>The region a closed planar curve bounds; null when it is open or not planar.</summary>
        public static AreaMassProperties Compute(Curve closedPlanarCurve) => Compute(new[] { closedPlanarCurve });

        /// <summary>The regions the closed planar curves bound, together; null when one is open or not planar.</summary>
        public static AreaMassProperties Compute(IEnumerable<Curve> planarCurves)
        {
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            double area = 0;
            Vector3d first = new Vector3d(), second = new Vector3d();
            foreach (var c in planarCurves)
            {
                var pts = c?.Shape;
                if (pts == null || pts.Count < 3 || pts[0].DistanceTo(pts[pts.Count - 1]) > tol) return null;
                var loop = Tessellate.OpenLoop(pts);
                var n = Tessellate.LoopNormal(loop);
                if (!n.Unitize()) return null;
                var plane = new Plane(loop[0], n);
                if (loop.Any(p => Math.Abs(plane.DistanceTo(p)) > tol)) return null;
                // Signed triangles fanned from the first point: over a triangle with corners a, b, c the
                // integral of f² is A/12 (the sum of f_i² + the square of the sum of f_i).
                for (int i = 1; i + 1 < loop.Count; i++)
                {
                    Vector3d a = (Vector3d)loop[0], b = (Vector3d)loop[i], d = (Vector3d)loop[i + 1];
                    double t = Vector3d.CrossProduct(b - a, d - a) * n / 2;
                    var s = a + b + d;
                    area += t;
                    first += s * (t / 3);
                    for (int k = 0; k < 3; k++) second[k] += t / 12 * (a[k] * a[k] + b[k] * b[k] + d[k] * d[k] + s[k] * s[k]);
                }
            }
            if (Math.Abs(area) <= RhinoMath.ZeroTolerance) return null;
            var g = first / area;
            // Second moments about the centroid (parallel axis), x² y² z² each.
            var m = new Vector3d(second.X / area - g.X * g.X, second.Y / area - g.Y * g.Y, second.Z / area - g.Z * g.Z) * Math.Abs(area);
            return new AreaMassProperties
            {
                Area = Math.Abs(area),
                Centroid = (Point3d)g,
                CentroidCoordinatesMomentsOfInertia = new Vector3d(m.Y + m.Z, m.Z + m.X, m.X + m.Y),
            };
        }
    }

    public partial class VolumeMassProperties
    {
        public double Volume { get; private set; }
        public Point3d Centroid { get; private set; }

        /// <summary>The solid a closed Brep bounds (an open one gives what its triangles give); null when it has none.</summary>
        public static VolumeMassProperties Compute(Brep brep)
        {
            var w = brep.Welded();
            if (w.T.Count == 0) return null;
            var (volume, centroid) = w.Orient().Moments();
            return new VolumeMassProperties { Volume = volume, Centroid = centroid };
        }
    }
}
