// Stand-in for the host (RhinoCommon): surfaces. A surface is a grid of sampled points over the domain
// [0, 1] x [0, 1]; a NURBS surface also keeps its control points and samples its clamped uniform
// B-spline; a network surface interpolates its curves (Gordon's blend of the two curve families).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public abstract partial class Surface
    {
        /// <summary>The point at (u, v), bilinear between the samples.</summary>
        internal Point3d SampleAt(double u, double v)
        {
            int nu = Samples.GetLength(0), nv = Samples.GetLength(1);
            Cell(u, nu, out int i, out double a);
            Cell(v, nv, out int j, out double b);
            int i1 = Math.Min(i + 1, nu - 1), j1 = Math.Min(j + 1, nv - 1);
            return Samples[i, j] * ((1 - a) * (1 - b)) + Samples[i1, j] * (a * (1 - b)) + Samples[i, j1] * ((1 - a) * b) + Samples[i1, j1] * (a * b);
        }

        static void Cell(double t, int n, out int i, out double f)
        {
            double x = Math.Max(0, Math.Min(1, t)) * (n - 1);
            i = Math.Max(0, Math.Min((int)x, n - 2));
            f = x - i;
        }

        /// <summary>The parameters of the point of the sampled grid's triangles nearest to the test point.</summary>
        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            int nu = Samples.GetLength(0), nv = Samples.GetLength(1);
            double best = double.MaxValue;
            u = v = 0;
            for (int i = 0; i + 1 < nu; i++)
                for (int j = 0; j + 1 < nv; j++)
                    for (int k = 0; k < 2; k++)
                    {
                        // The cell's triangles (i,j)(i+1,j)(i+1,j+1) and (i,j)(i+1,j+1)(i,j+1).
                        var b = k == 0 ? Samples[i + 1, j] : Samples[i + 1, j + 1];
                        var c = k == 0 ? Samples[i + 1, j + 1] : Samples[i, j + 1];
                        if (!Triangles.ClosestPoint(testPoint, Samples[i, j], b, c, out Point3d q, out double s, out double t)) continue;
                        double d = q.DistanceTo(testPoint);
                        if (d >= best) continue;
                        best = d;
                        u = (i + (k == 0 ? s + t : s)) / (nu - 1);
                        v = (j + (k == 0 ? t : s + t)) / (nv - 1);
                    }
            return best < double.MaxValue;
        }

        /// <summary>Direction 0: the curve along u at v = constantParameter; 1: along v at u = constantParameter.</summary>
        public Curve IsoCurve(int direction, double constantParameter)
        {
            int n = Samples.GetLength(direction == 0 ? 0 : 1);
            return new PolylineCurve(Enumerable.Range(0, n).Select(k => direction == 0
                ? SampleAt((double)k / (n - 1), constantParameter) : SampleAt(constantParameter, (double)k / (n - 1))));
        }

        /// <summary>A NURBS surface: a copy of this one, or degree 1 through the samples.</summary>
        public NurbsSurface ToNurbsSurface() => this is NurbsSurface n ? (NurbsSurface)n.Duplicate() : NurbsSurface.FromControlPoints((Point3d[,])Samples.Clone(), 1, 1);

        /// <summary>A clamped uniform B-spline surface that interpolates this one at its control points' Greville parameters.</summary>
        public NurbsSurface Rebuild(int uDegree, int vDegree, int uPointCount, int vPointCount)
        {
            if (uPointCount < 2 || vPointCount < 2) return null;
            int du = Math.Max(1, Math.Min(uDegree, uPointCount - 1)), dv = Math.Max(1, Math.Min(vDegree, vPointCount - 1));
            double[] gu = BSpline.Greville(uPointCount, du), gv = BSpline.Greville(vPointCount, dv);
            var q = new Point3d[uPointCount, vPointCount];
            for (int i = 0; i < uPointCount; i++)
                for (int j = 0; j < vPointCount; j++)
                    q[i, j] = SampleAt(gu[i], gv[j]);
            var nu = gu.Select(g => BSpline.Basis(uPointCount, du, g)).ToArray();
            var nv = gv.Select(g => BSpline.Basis(vPointCount, dv, g)).ToArray();
            for (int j = 0; j < vPointCount; j++)
            {
                var col = BSpline.Solve(nu, Enumerable.Range(0, uPointCount).Select(i => q[i, j]).ToArray());
                for (int i = 0; i < uPointCount; i++) q[i, j] = col[i];
            }
            for (int i = 0; i < uPointCount; i++)
            {
                var row = BSpline.Solve(nv, Enumerable.Range(0, vPointCount).Select(j => q[i, j]).ToArray());
                for (int j = 0; j < vPointCount; j++) q[i, j] = row[j];
            }
            return NurbsSurface.FromControlPoints(q, du, dv);
        }

        /// <summary>The profile's polyline (along u) swept along the direction (along v).</summary>
        public static Surface CreateExtrusion(Curve profile, Vector3d direction)
        {
            if (profile == null || profile.Shape.Count < 2 || direction.IsTiny()) return null;
            var grid = new Point3d[profile.Shape.Count, 2];
            for (int i = 0; i < profile.Shape.Count; i++)
            {
                grid[i, 0] = profile.Shape[i];
                grid[i, 1] = profile.Shape[i] + direction;
            }
            return NurbsSurface.FromControlPoints(grid, 1, 1);
        }
    }

    public partial class NurbsSurface
    {
        /// <summary>Samples taken per span of control points when the degree is above 1.</summary>
        const int PerSpan = 8;
        internal Point3d[,] ControlPoints = new Point3d[0, 0];
        internal int DegreeU = 1, DegreeV = 1;

        public NurbsSurfacePointList Points => new NurbsSurfacePointList(this);

        internal static NurbsSurface FromControlPoints(Point3d[,] points, int uDegree, int vDegree)
        {
            int nu = points.GetLength(0), nv = points.GetLength(1);
            var s = new NurbsSurface { ControlPoints = points, DegreeU = Math.Max(1, Math.Min(uDegree, nu - 1)), DegreeV = Math.Max(1, Math.Min(vDegree, nv - 1)) };
            int su = s.DegreeU == 1 ? nu : (nu - 1) * PerSpan + 1, sv = s.DegreeV == 1 ? nv : (nv - 1) * PerSpan + 1;
            var bu = Enumerable.Range(0, su).Select(k => BSpline.Basis(nu, s.DegreeU, (double)k / (su - 1))).ToArray();
            var bv = Enumerable.Range(0, sv).Select(k => BSpline.Basis(nv, s.DegreeV, (double)k / (sv - 1))).ToArray();
            s.Samples = new Point3d[su, sv];
            for (int a = 0; a < su; a++)
                for (int b = 0; b < sv; b++)
                {
                    var p = new Point3d();
                    for (int i = 0; i < nu; i++)
                    {
                        if (bu[a][i] == 0) continue;
                        for (int j = 0; j < nv; j++)
                            if (bv[b][j] != 0) p += points[i, j] * (bu[a][i] * bv[b][j]);
                    }
                    s.Samples[a, b] = p;
                }
            return s;
        }

        /// <summary>The points given u by u (all v of the first u, then the next), as a uCount x vCount grid.</summary>
        public static NurbsSurface CreateFromPoints(IEnumerable<Point3d> points, int uCount, int vCount, int uDegree, int vDegree)
        {
            var list = points.ToList();
            if (uCount < 2 || vCount < 2 || list.Count != uCount * vCount) return null;
            var grid = new Point3d[uCount, vCount];
            for (int i = 0; i < uCount; i++)
                for (int j = 0; j < vCount; j++)
                    grid[i, j] = list[i * vCount + j];
            return FromControlPoints(grid, uDegree, vDegree);
        }

        /// <summary>
        /// A surface through the curves: each of the first set runs along u, each of the second along v.
        /// Error 1: too few curves; 2: a curve of one set does not meet a curve of the other.
        /// </summary>
        public static NurbsSurface CreateNetworkSurface(IEnumerable<Curve> uCurves, int uContinuityStart, int uContinuityEnd, IEnumerable<Curve> vCurves,
            int vContinuityStart, int vContinuityEnd, double edgeTolerance, double interiorTolerance, double angleTolerance, out int error)
        {
            var grid = Network.Gordon(uCurves.Select(c => c.Shape).ToList(), vCurves.Select(c => c.Shape).ToList(), edgeTolerance, out error);
            return grid == null ? null : FromControlPoints(grid, 1, 1);
        }

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < ControlPoints.GetLength(0); i++)
                for (int j = 0; j < ControlPoints.GetLength(1); j++)
                    ControlPoints[i, j] = xform * ControlPoints[i, j];
            return base.Transform(xform);
        }

        public override GeometryBase Duplicate()
        {
            var s = (NurbsSurface)base.Duplicate();
            s.ControlPoints = (Point3d[,])ControlPoints.Clone();
            return s;
        }
    }

    public partial class RevSurface : Surface
    {
        const int Steps = 48;

        /// <summary>The curve's polyline (along u) turned a full turn about the axis (along v).</summary>
        public static RevSurface Create(Curve revoluteCurve, Line axisOfRevolution)
        {
            if (revoluteCurve.Shape.Count < 2 || !axisOfRevolution.IsValid) return null;
            var pts = new Network.Poly(revoluteCurve.Shape).Thinned(64).P;
            var s = new RevSurface { Samples = new Point3d[pts.Count, Steps + 1] };
            for (int j = 0; j <= Steps; j++)
            {
                var turn = Geometry.Transform.Rotation(2 * Math.PI * (j % Steps) / Steps, axisOfRevolution.Direction, axisOfRevolution.From);
                for (int i = 0; i < pts.Count; i++) s.Samples[i, j] = turn * pts[i];
            }
            return s;
        }
    }

    public partial class Brep
    {
        /// <summary>
        /// The surface of revolution as a Brep. Its ends close where the curve ends on the axis; a capped end
        /// off the axis is outside the stand-in, which then gives null.
        /// </summary>
        public static Brep CreateFromRevSurface(RevSurface surface, bool capStart, bool capEnd)
        {
            if (surface == null) return null;
            int last = surface.Samples.GetLength(0) - 1;
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            bool Open(int row) => new BoundingBox(Enumerable.Range(0, surface.Samples.GetLength(1)).Select(j => surface.Samples[row, j])).Diagonal.Length > tol;
            if (capStart && Open(0) || capEnd && Open(last)) return null;
            return surface.ToBrep();
        }
    }

    public partial class AreaMassProperties
    {
        /// <summary>The area and centroid of the surface's sampled triangles.</summary>
        public static AreaMassProperties Compute(Surface surface)
        {
            double area = 0;
            var first = new Vector3d();
            foreach (var m in surface.ToBrep().FaceMeshes)
                foreach (var f in m.Faces)
                {
                    Point3d a = m.Vertices[f.A], b = m.Vertices[f.B], c = m.Vertices[f.C];
                    double t = Vector3d.CrossProduct(b - a, c - a).Length / 2;
                    area += t;
                    first += ((Vector3d)a + (Vector3d)b + (Vector3d)c) * (t / 3);
                }
            return area <= RhinoMath.ZeroTolerance ? null : new AreaMassProperties { Area = area, Centroid = (Point3d)(first / area) };
        }
    }

    /// <summary>Clamped uniform B-spline knots and bases, and the small linear solve that interpolation needs.</summary>
    internal static class BSpline
    {
        /// <summary>The clamped uniform knots of n control points of degree p, from 0 to 1.</summary>
        internal static double[] Knots(int n, int p)
        {
            var k = new double[n + p + 1];
            for (int i = 0; i < k.Length; i++) k[i] = Math.Min(1, Math.Max(0, (double)(i - p) / (n - p)));
            return k;
        }

        /// <summary>The n basis functions of degree p at t in [0, 1] (Cox-de Boor).</summary>
        internal static double[] Basis(int n, int p, double t)
        {
            var k = Knots(n, p);
            var b = new double[n + p];
            for (int i = 0; i < b.Length; i++) b[i] = k[i] <= t && t < k[i + 1] ? 1 : 0;
            if (t >= 1) b[n - 1] = 1;
            for (int d = 1; d <= p; d++)
                for (int i = 0; i + d < n + p; i++)
                {
                    double l = k[i + d] - k[i], r = k[i + d + 1] - k[i + 1];
                    b[i] = (l > 0 ? (t - k[i]) / l * b[i] : 0) + (r > 0 ? (k[i + d + 1] - t) / r * b[i + 1] : 0);
                }
            return b.Take(n).ToArray();
        }

        /// <summary>The parameters where the control points have the most influence.</summary>
        internal static double[] Greville(int n, int p)
        {
            var k = Knots(n, p);
            return Enumerable.Range(0, n).Select(i => Enumerable.Range(i + 1, p).Sum(j => k[j]) / p).ToArray();
        }

        /// <summary>Solves rows[i] . x = rhs[i] (Gauss with partial pivoting), for points.</summary>
        internal static Point3d[] Solve(double[][] rows, Point3d[] rhs)
        {
            int n = rhs.Length;
            var a = rows.Select(r => (double[])r.Clone()).ToArray();
            var x = (Point3d[])rhs.Clone();
            for (int c = 0; c < n; c++)
            {
                int p = c;
                for (int r = c + 1; r < n; r++) if (Math.Abs(a[r][c]) > Math.Abs(a[p][c])) p = r;
                (a[c], a[p]) = (a[p], a[c]);
                (x[c], x[p]) = (x[p], x[c]);
                for (int r = 0; r < n; r++)
                {
                    if (r == c || a[r][c] == 0) continue;
                    double f = a[r][c] / a[c][c];
                    for (int k = c; k < n; k++) a[r][k] -= f * a[c][k];
                    x[r] += x[c] * -f;
                }
            }
            for (int r = 0; r < n; r++) x[r] = x[r] / a[r][r];
            return x;
        }
    }

    /// <summary>Closest points on triangles, for the surfaces' and the cutters' nearest points.</summary>
    internal static class Triangles
    {
        /// <summary>The point of triangle abc nearest to p, as a + s (b - a) + t (c - a); false for a degenerate triangle.</summary>
        internal static bool ClosestPoint(Point3d p, Point3d a, Point3d b, Point3d c, out Point3d q, out double s, out double t)
        {
            Vector3d ab = b - a, ac = c - a, ap = p - a, bp = p - b, cp = p - c;
            s = t = 0;
            q = a;
            if (Vector3d.CrossProduct(ab, ac).Length <= 1e-9 * (ab.SquareLength + ac.SquareLength)) return false;
            double d1 = ab * ap, d2 = ac * ap, d3 = ab * bp, d4 = ac * bp, d5 = ab * cp, d6 = ac * cp;
            double va = d3 * d6 - d5 * d4, vb = d5 * d2 - d1 * d6, vc = d1 * d4 - d3 * d2;
            if (d1 <= 0 && d2 <= 0) { }
            else if (d3 >= 0 && d4 <= d3) s = 1;
            else if (d6 >= 0 && d5 <= d6) t = 1;
            else if (vc <= 0 && d1 >= 0 && d3 <= 0) s = d1 / (d1 - d3);
            else if (vb <= 0 && d2 >= 0 && d6 <= 0) t = d2 / (d2 - d6);
            else if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) { t = (d4 - d3) / (d4 - d3 + d5 - d6); s = 1 - t; }
            else { s = vb / (va + vb + vc); t = vc / (va + vb + vc); }
            q = a + ab * s + ac * t;
            return true;
        }
    }

    /// <summary>The network surface: Gordon's blend S = sum A_i L_i(v) + sum B_j M_j(u) - sum P_ij L_i(v) M_j(u).</summary>
    internal static class Network
    {
        const int Grid = 41;

        /// <summary>A polyline with its length fractions: the curve's parameter as the stand-in sets it.</summary>
        internal class Poly
        {
            internal List<Point3d> P;
            internal double[] F;
            internal Poly(IEnumerable<Point3d> points)
            {
                P = points.ToList();
                F = new double[P.Count];
                for (int i = 1; i < P.Count; i++) F[i] = F[i - 1] + P[i].DistanceTo(P[i - 1]);
                double l = F[F.Length - 1];
                for (int i = 0; i < F.Length; i++) F[i] = l > 0 ? F[i] / l : 0;
            }
            internal bool Closed => P.Count > 2 && P[0].DistanceTo(P[P.Count - 1]) <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            internal Point3d At(double t)
            {
                if (P.Count == 1) return P[0];
                int i = 0;
                while (i < P.Count - 2 && F[i + 1] < t) i++;
                double h = F[i + 1] - F[i], f = h > 0 ? Math.Max(0, Math.Min(1, (t - F[i]) / h)) : 0;
                return P[i] + (P[i + 1] - P[i]) * f;
            }
            internal Poly Reversed() => new Poly(Enumerable.Reverse(P));
            /// <summary>At most n + 1 points, evenly by length: finely sampled curves are thinned for speed.</summary>
            internal Poly Thinned(int n) => P.Count <= n + 1 ? this : new Poly(Enumerable.Range(0, n + 1).Select(k => At((double)k / n)));
            /// <summary>A closed polyline started at parameter t.</summary>
            internal Poly Seam(double t)
            {
                int i = 0;
                while (i < P.Count - 2 && F[i + 1] <= t) i++;
                var s = At(t);
                return new Poly(new[] { s }.Concat(P.Skip(i + 1).Take(P.Count - 2 - i)).Concat(P.Take(i + 1)).Concat(new[] { s }));
            }
        }

        /// <summary>The distance between two polylines at their nearest points, and the points' parameters.</summary>
        static double Meet(Poly a, Poly b, out double s, out double t)
        {
            double best = double.MaxValue;
            s = t = 0;
            for (int i = 0; i + 1 < a.P.Count; i++)
                for (int j = 0; j + 1 < b.P.Count; j++)
                {
                    Curve.SegmentParameters(a.P[i], a.P[i + 1], b.P[j], b.P[j + 1], out double x, out double y);
                    double d = (a.P[i] + (a.P[i + 1] - a.P[i]) * x).DistanceTo(b.P[j] + (b.P[j + 1] - b.P[j]) * y);
                    if (d >= best) continue;
                    best = d;
                    s = a.F[i] + (a.F[i + 1] - a.F[i]) * x;
                    t = b.F[j] + (b.F[j + 1] - b.F[j]) * y;
                }
            return best;
        }

        /// <summary>
        /// Orders the other set along the first curve of this set, starts closed curves of this set at their
        /// crossing with the other set's first curve and turns each curve of this set to run in that order.
        /// p[k][l] is the parameter on curve k of this set where it meets curve l of the other.
        /// </summary>
        static int[] Arrange(List<Poly> set, List<List<double>> p)
        {
            bool closed = set.All(c => c.Closed);
            for (int k = 0; k < set.Count; k++)
                if (closed)
                {
                    double t0 = p[k][0];
                    set[k] = set[k].Seam(t0);
                    p[k] = p[k].Select(t => ((t - t0) % 1 + 1) % 1).ToList();
                }
            var order = Enumerable.Range(0, p[0].Count).OrderBy(l => p[0][l]).ToArray();
            for (int k = 0; k < set.Count && order.Length > 1; k++)
            {
                int first = closed ? order[1] : order[0];
                if (p[k][first] <= p[k][order[order.Length - 1]]) continue;
                set[k] = set[k].Reversed();
                p[k] = p[k].Select(t => closed ? (1 - t) % 1 : 1 - t).ToList();
            }
            return order;
        }

        /// <summary>Interpolating weights at x for values given at ascending knots (cubic Hermite, chordal tangents).</summary>
        static double[] Weights(List<double> k, double x, bool periodic)
        {
            int n = k.Count;
            var w = new double[n];
            if (n == 1) { w[0] = 1; return w; }
            x = Math.Max(k[0], Math.Min(k[n - 1], x));
            int s = 0;
            while (s < n - 2 && x > k[s + 1]) s++;
            double h = k[s + 1] - k[s];
            if (h <= 0) { w[s] = 1; return w; }
            double t = (x - k[s]) / h, t2 = t * t, t3 = t2 * t;
            w[s] += 2 * t3 - 3 * t2 + 1;
            w[s + 1] += 3 * t2 - 2 * t3;
            Tangent(k, s, (t3 - 2 * t2 + t) * h, w, periodic);
            Tangent(k, s + 1, (t3 - t2) * h, w, periodic);
            return w;
        }

        static void Tangent(List<double> k, int q, double f, double[] w, bool periodic)
        {
            int n = k.Count, prev = Math.Max(q - 1, 0), next = Math.Min(q + 1, n - 1);
            double kp = k[prev], kn = k[next], period = k[n - 1] - k[0];
            if (periodic && q == 0) { prev = n - 2; kp = k[n - 2] - period; }
            if (periodic && q == n - 1) { next = 1; kn = k[1] + period; }
            if (kn - kp <= 0) return;
            w[next] += f / (kn - kp);
            w[prev] -= f / (kn - kp);
        }

        /// <summary>Piecewise linear map of the surface parameter to the curve's own, through the crossings.</summary>
        static double Map(List<double> knots, List<double> own, double x)
        {
            int i = 0;
            while (i + 2 < knots.Count && x > knots[i + 1]) i++;
            double h = knots[i + 1] - knots[i];
            return h > 0 ? own[i] + (own[i + 1] - own[i]) * (x - knots[i]) / h : own[i];
        }

        /// <summary>
        /// The surface spans the curves between the outermost curves of the other set (a curve's ends past
        /// them are left out); across closed curves it goes all round.
        /// </summary>
        internal static Point3d[,] Gordon(List<List<Point3d>> uCurves, List<List<Point3d>> vCurves, double tolerance, out int error)
        {
            error = 1;
            var a = uCurves.Where(c => c.Count > 1).Select(c => new Poly(c).Thinned(128)).ToList();
            var b = vCurves.Where(c => c.Count > 1).Select(c => new Poly(c).Thinned(128)).ToList();
            if (a.Count < 2 || b.Count < 2) return null;
            error = 2;
            double gap = Math.Max(tolerance, 1e-3 * new BoundingBox(a.Concat(b).SelectMany(c => c.P)).Diagonal.Length);
            var pa = a.Select(c => new List<double>()).ToList();
            var pb = b.Select(c => new List<double>()).ToList();
            foreach (var (ai, i) in a.Select((c, i) => (c, i)))
                foreach (var (bj, j) in b.Select((c, j) => (c, j)))
                {
                    if (Meet(ai, bj, out double s, out double t) > gap) return null;
                    pa[i].Add(s);
                    pb[j].Add(t);
                }
            bool uPeriodic = a.All(c => c.Closed), vPeriodic = b.All(c => c.Closed);
            var bOrder = Arrange(a, pa);
            var aOrder = Arrange(b, pb);
            a = aOrder.Select(i => a[i]).ToList();
            b = bOrder.Select(j => b[j]).ToList();
            pa = aOrder.Select(i => bOrder.Select(j => pa[i][j]).ToList()).ToList();
            pb = bOrder.Select(j => aOrder.Select(i => pb[j][i]).ToList()).ToList();
            var P = a.Select((ai, i) => b.Select((bj, j) => (ai.At(pa[i][j]) + bj.At(pb[j][i])) / 2).ToList()).ToList();
            if (vPeriodic)
            {
                a.Add(a[0]); P.Add(P[0].ToList()); pa.Add(pa[0].ToList());
                foreach (var r in pb) r.Add(1);
            }
            if (uPeriodic)
            {
                b.Add(b[0]); pb.Add(pb[0].ToList());
                foreach (var r in pa) r.Add(1);
                foreach (var r in P) r.Add(r[0]);
            }
            var U = Enumerable.Range(0, b.Count).Select(j => pa.Average(r => r[j])).ToList();
            var V = Enumerable.Range(0, a.Count).Select(i => pb.Average(r => r[i])).ToList();
            if (U[U.Count - 1] <= U[0] || V[V.Count - 1] <= V[0]) return null;
            U = U.Select(u => (u - U[0]) / (U[U.Count - 1] - U[0])).ToList();
            V = V.Select(v => (v - V[0]) / (V[V.Count - 1] - V[0])).ToList();
            var grid = new Point3d[Grid, Grid];
            var au = a.Select((c, i) => Enumerable.Range(0, Grid).Select(k => c.At(Map(U, pa[i], (double)k / (Grid - 1)))).ToArray()).ToArray();
            var bv = b.Select((c, j) => Enumerable.Range(0, Grid).Select(k => c.At(Map(V, pb[j], (double)k / (Grid - 1)))).ToArray()).ToArray();
            for (int x = 0; x < Grid; x++)
            {
                var M = Weights(U, (double)x / (Grid - 1), uPeriodic);
                for (int y = 0; y < Grid; y++)
                {
                    var L = Weights(V, (double)y / (Grid - 1), vPeriodic);
                    var s = new Point3d();
                    for (int i = 0; i < a.Count; i++) s += au[i][x] * L[i];
                    for (int j = 0; j < b.Count; j++) s += bv[j][y] * M[j];
                    for (int i = 0; i < a.Count; i++)
                        for (int j = 0; j < b.Count; j++) s -= (Vector3d)(P[i][j] * (L[i] * M[j]));
                    grid[x, y] = s;
                }
            }
            error = 0;
            return grid;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    /// <summary>The control points of a NURBS surface.</summary>
    public class NurbsSurfacePointList
    {
        readonly NurbsSurface owner;
        internal NurbsSurfacePointList(NurbsSurface owner) { this.owner = owner; }
        public int CountU => owner.ControlPoints.GetLength(0);
        public int CountV => owner.ControlPoints.GetLength(1);
        public bool GetPoint(int u, int v, out Point3d point)
        {
            point = owner.ControlPoints[u, v];
            return true;
        }
    }
}
