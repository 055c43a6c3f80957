// Stand-in for the host (RhinoCommon): a NurbsCurve keeps its control points and degree (clamped
// uniform knots unless an interpolation set them) and samples its B-spline into its polyline.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class NurbsCurve
    {
        /// <summary>Segments of the polyline that a B-spline of degree 2 or more is sampled into.</summary>
        internal const int Samples = 256;

        int degree;
        /// <summary>The full knot vector, Points.Count + degree + 1 values from 0 to 1.</summary>
        double[] knots;
        /// <summary>Parameters also sampled: those of the points an interpolation passes through.</summary>
        double[] through = new double[0];

        public List<Point3d> Points { get; private set; }
        public override int Degree => degree;

        internal NurbsCurve(int degree, IEnumerable<Point3d> points, double[] knots = null)
        {
            this.degree = degree;
            Points = points.ToList();
            this.knots = knots ?? BSpline.Knots(Points.Count, degree);
            Sample();
        }

        /// <summary>Fills the polyline: the control points for degree 1, else the B-spline at even steps of its parameter.</summary>
        internal void Sample()
        {
            Shape = degree == 1 ? new List<Point3d>(Points)
                : Enumerable.Range(0, Samples + 1).Select(i => (double)i / Samples).Union(through).OrderBy(u => u).Select(Evaluate).ToList();
        }

        int Span(double u)
        {
            int n = Points.Count - 1;
            if (u >= knots[n + 1]) return n;
            int span = degree;
            while (u >= knots[span + 1]) span++;
            return span;
        }

        /// <summary>The degree + 1 basis functions that are not zero at u in the span (Cox-de Boor).</summary>
        double[] Basis(int span, double u)
        {
            var n = new double[degree + 1];
            var left = new double[degree + 1];
            var right = new double[degree + 1];
            n[0] = 1;
            for (int j = 1; j <= degree; j++)
            {
                left[j] = u - knots[span + 1 - j];
                right[j] = knots[span + j] - u;
                double saved = 0;
                for (int r = 0; r < j; r++)
                {
                    double temp = n[r] / (right[r + 1] + left[j - r]);
                    n[r] = saved + right[r + 1] * temp;
                    saved = left[j - r] * temp;
                }
                n[j] = saved;
            }
            return n;
        }

        Point3d Evaluate(double u)
        {
            if (u <= 0) return Points[0];
            if (u >= 1) return Points[Points.Count - 1];
            int span = Span(u);
            var b = Basis(span, u);
            var p = new Point3d();
            for (int j = 0; j <= degree; j++) p += Points[span - degree + j] * b[j];
            return p;
        }

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Points.Count; i++) Points[i] = xform * Points[i];
            return base.Transform(xform);
        }

        public override GeometryBase Duplicate()
        {
            var c = (NurbsCurve)base.Duplicate();
            c.Points = new List<Point3d>(Points);
            c.knots = (double[])knots.Clone();
            c.through = (double[])through.Clone();
            return c;
        }

        public override bool Reverse()
        {
            Points.Reverse();
            knots = knots.Reverse().Select(k => 1 - k).ToArray();
            through = through.Select(u => 1 - u).ToArray();
            return base.Reverse();
        }

        public override NurbsCurve ToNurbsCurve() => (NurbsCurve)Duplicate();

        /// <summary>
        /// The B-spline of the degree through the points (consecutive repeats dropped): parameters spaced
        /// by the knot style, knots averaged from them, control points solved for.
        /// </summary>
        internal static NurbsCurve Interpolate(IEnumerable<Point3d> points, int degree, CurveKnotStyle style)
        {
            var q = Tessellate.OpenLoop(points).ToList();
            var all = points.ToList();
            if (all.Count > 1 && all[0].DistanceTo(all[all.Count - 1]) <= 1e-9 && q.Count > 1) q.Add(q[0]);
            int n = q.Count - 1;
            if (n < 1 || degree < 1) return null;
            int p = Math.Min(degree, n);
            var t = new double[n + 1];
            for (int k = 1; k <= n; k++)
            {
                double d = q[k].DistanceTo(q[k - 1]);
                t[k] = t[k - 1] + (style == CurveKnotStyle.Chord ? d : style == CurveKnotStyle.ChordSquareRoot ? Math.Sqrt(d) : 1);
            }
            for (int k = 1; k <= n; k++) t[k] /= t[n];
            var knots = new double[n + p + 2];
            for (int i = n + 1; i < knots.Length; i++) knots[i] = 1;
            for (int j = 1; j <= n - p; j++) knots[j + p] = t.Skip(j).Take(p).Average();
            var curve = new NurbsCurve(p, q, knots);
            // Rows: the basis functions at each parameter; the unknowns: the control points.
            var a = new double[n + 1][];
            for (int k = 0; k <= n; k++)
            {
                a[k] = new double[n + 1];
                int span = curve.Span(t[k]);
                var b = curve.Basis(span, t[k]);
                for (int j = 0; j <= p; j++) a[k][span - p + j] = b[j];
            }
            curve.Points = BSpline.Solve(a, q.ToArray()).ToList();
            curve.through = t;
            curve.Sample();
            return curve;
        }
    }
}
