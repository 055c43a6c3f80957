// Stand-in for the host (RhinoCommon): curves on their polyline. A curve's domain is [0, 1] and a
// parameter is the fraction of the polyline's length; every member below works on that polyline.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public enum CurveKnotStyle { Uniform = 0, Chord = 1, ChordSquareRoot = 2 }
    public enum CurveEnd { Start = 1, End = 2 }
    public enum CurveExtensionStyle { Line = 0 }

    public partial class Curve
    {
        const double Eps = 1e-9;

        public Interval Domain => new Interval(0, 1);
        public virtual int Degree => 1;
        public Point3d PointAtStart => Shape[0];
        public Point3d PointAtEnd => Shape[Shape.Count - 1];
        public bool IsClosed => Shape.Count > 2 && Shape[0].DistanceTo(PointAtEnd) <= Eps * (1 + Size);

        double Size => new BoundingBox(Shape).Diagonal.Length;

        /// <summary>The length along the polyline at each of its points.</summary>
        internal double[] Cumulative()
        {
            var c = new double[Shape.Count];
            for (int i = 1; i < Shape.Count; i++) c[i] = c[i - 1] + Shape[i - 1].DistanceTo(Shape[i]);
            return c;
        }

        public double GetLength() => Cumulative().LastOrDefault();

        public Point3d PointAtLength(double length) => PointAtLength(Cumulative(), length);

        /// <summary>The point at the length along the polyline whose cumulative lengths are c.</summary>
        Point3d PointAtLength(double[] c, double length)
        {
            double s = Math.Max(0, Math.Min(c[c.Length - 1], length));
            int i = Array.BinarySearch(c, s);
            if (i >= 0) return Shape[i];
            i = ~i;
            double tiny = 1e-12 * (1 + c[c.Length - 1]);
            if (s - c[i - 1] <= tiny) return Shape[i - 1];
            if (c[i] - s <= tiny) return Shape[i];
            double f = (s - c[i - 1]) / (c[i] - c[i - 1]);
            return Shape[i - 1] + (Shape[i] - Shape[i - 1]) * f;
        }

        public Point3d PointAt(double t)
        {
            var c = Cumulative();
            return PointAtLength(c, t * c[c.Length - 1]);
        }
        public Point3d PointAtNormalizedLength(double length) => PointAt(length);

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            var c = Cumulative();
            double best = double.MaxValue, at = 0;
            for (int i = 0; i + 1 < Shape.Count; i++)
            {
                var seg = new Line(Shape[i], Shape[i + 1]);
                double f = Math.Max(0, Math.Min(1, seg.ClosestParameter(testPoint)));
                double d = seg.PointAt(f).DistanceTo(testPoint);
                if (d < best) { best = d; at = c[i] + f * (c[i + 1] - c[i]); }
            }
            double length = c[c.Length - 1];
            t = length > 0 ? at / length : 0;
            return true;
        }

        public bool ClosestPoints(Curve otherCurve, out Point3d pointOnThisCurve, out Point3d pointOnOtherCurve)
        {
            pointOnThisCurve = pointOnOtherCurve = Point3d.Unset;
            double best = double.MaxValue;
            for (int i = 0; i + 1 < Shape.Count; i++)
                for (int j = 0; j + 1 < otherCurve.Shape.Count; j++)
                {
                    SegmentClosest(Shape[i], Shape[i + 1], otherCurve.Shape[j], otherCurve.Shape[j + 1], out var a, out var b);
                    double d = a.DistanceTo(b);
                    if (d < best) { best = d; pointOnThisCurve = a; pointOnOtherCurve = b; }
                }
            return best < double.MaxValue;
        }

        /// <summary>The closest points of segments p0p1 and q0q1.</summary>
        internal static void SegmentClosest(Point3d p0, Point3d p1, Point3d q0, Point3d q1, out Point3d a, out Point3d b)
        {
            SegmentParameters(p0, p1, q0, q1, out double s, out double t);
            a = p0 + (p1 - p0) * s;
            b = q0 + (q1 - q0) * t;
        }

        /// <summary>Where the closest points of segments p0p1 and q0q1 lie on them, as fractions of each.</summary>
        internal static void SegmentParameters(Point3d p0, Point3d p1, Point3d q0, Point3d q1, out double s, out double t)
        {
            Vector3d d1 = p1 - p0, d2 = q1 - q0, r = p0 - q0;
            double aa = d1 * d1, ee = d2 * d2, f = d2 * r;
            s = t = 0;
            if (aa <= 1e-24 && ee <= 1e-24) return;
            if (aa <= 1e-24) { t = Clamp(f / ee); return; }
            double c = d1 * r;
            if (ee <= 1e-24) { s = Clamp(-c / aa); return; }
            double bb = d1 * d2, denom = aa * ee - bb * bb;
            s = denom > 1e-24 * aa * ee ? Clamp((bb * f - c * ee) / denom) : 0;
            t = (bb * s + f) / ee;
            if (t < 0) { t = 0; s = Clamp(-c / aa); }
            else if (t > 1) { t = 1; s = Clamp((bb - c) / aa); }
        }

        static double Clamp(double x) => Math.Max(0, Math.Min(1, x));

        /// <summary>The unit direction of the polyline at t (across a vertex, the mean of its two segments).</summary>
        public Vector3d TangentAt(double t)
        {
            double length = GetLength(), h = 1e-7 * length;
            var d = PointAtLength(t * length + h) - PointAtLength(t * length - h);
            d.Unitize();
            return d;
        }

        public bool PerpendicularFrameAt(double t, out Plane plane)
        {
            plane = new Plane(PointAt(t), TangentAt(t));
            return plane.IsValid;
        }

        public virtual bool Reverse()
        {
            Shape.Reverse();
            return true;
        }

        public Curve DuplicateCurve() => (Curve)Duplicate();

        /// <summary>A degree-1 NurbsCurve whose control points are the polyline's points.</summary>
        public virtual NurbsCurve ToNurbsCurve() => new NurbsCurve(1, Shape);

        /// <summary>The piece of the polyline from length a to length b (b beyond the length wraps round a closed curve).</summary>
        Curve Piece(double a, double b)
        {
            var c = Cumulative();
            double length = c[c.Length - 1];
            var pts = new List<Point3d> { PointAtLength(a) };
            for (int lap = 0; lap < 2; lap++)
                for (int i = lap; i < Shape.Count; i++)
                {
                    double s = c[i] + lap * length;
                    if (s > a + Eps && s < b - Eps) pts.Add(Shape[i]);
                }
            pts.Add(PointAtLength(b > length + Eps ? b - length : b));
            return new PolylineCurve(pts);
        }

        public Curve[] Split(double t) => Split(new[] { t });

        /// <summary>
        /// Pieces between the parameters: an open curve is split at those inside its domain; a closed one
        /// at each distinct point (its seam counts as one), the piece across the seam kept whole.
        /// </summary>
        public Curve[] Split(IEnumerable<double> t)
        {
            bool closed = IsClosed;
            var ts = new List<double>();
            foreach (double x in t.Where(RhinoMath.IsValidDouble).Select(x => closed && x >= 1 - Eps ? 0 : x).OrderBy(x => x))
                if ((closed ? x >= 0 : x > Eps && x < 1 - Eps) && x <= 1 && (ts.Count == 0 || x - ts[ts.Count - 1] > Eps)) ts.Add(x);
            if (ts.Count == 0) return null;
            double length = GetLength();
            if (!closed)
            {
                ts.Insert(0, 0);
                ts.Add(1);
            }
            else ts.Add(ts[0] + 1);
            var pieces = new List<Curve>();
            for (int i = 0; i + 1 < ts.Count; i++) pieces.Add(Piece(ts[i] * length, ts[i + 1] * length));
            return pieces.ToArray();
        }

        public bool IsPlanar() => IsPlanar(RhinoMath.ZeroTolerance);

        /// <summary>All points within the tolerance of the plane through the first point, the farthest from it and the farthest from that line.</summary>
        public bool IsPlanar(double tolerance)
        {
            if (Shape.Count < 4) return true;
            tolerance = Math.Max(tolerance, 1e-10 * (1 + Size));
            var p0 = Shape[0];
            var p1 = Shape.OrderByDescending(p => p.DistanceTo(p0)).First();
            var axis = new Line(p0, p1);
            var p2 = Shape.OrderByDescending(p => axis.DistanceTo(p, false)).First();
            if (axis.DistanceTo(p2, false) <= tolerance) return true;
            return IsInPlane(new Plane(p0, p1, p2), tolerance);
        }

        public bool IsInPlane(Plane testPlane) => IsInPlane(testPlane, RhinoMath.ZeroTolerance);

        public bool IsInPlane(Plane testPlane, double tolerance)
        {
            tolerance = Math.Max(tolerance, 1e-10 * (1 + Size));
            return Shape.All(p => Math.Abs(testPlane.DistanceTo(p)) <= tolerance);
        }

        /// <summary>The curve with a straight piece of the given length added along its end direction; null for a closed curve.</summary>
        public Curve Extend(CurveEnd side, double length, CurveExtensionStyle style)
        {
            if (IsClosed || length < 0) return null;
            var pts = new List<Point3d>(Shape);
            if (side == CurveEnd.End) pts.Add(PointAtEnd + TangentAt(1) * length);
            else pts.Insert(0, PointAtStart - TangentAt(0) * length);
            return new PolylineCurve(pts);
        }

        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1) return null;
            int last = IsClosed || !includeEnds ? segmentCount - 1 : segmentCount;
            return Enumerable.Range(0, last + 1).Where(k => includeEnds || k > 0).Select(k => (double)k / segmentCount).ToArray();
        }

        public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
        {
            var ts = DivideByCount(segmentCount, includeEnds);
            points = ts?.Select(PointAt).ToArray();
            return ts;
        }

        /// <summary>Parameters every segmentLength along the curve; a leftover shorter than it is dropped.</summary>
        public double[] DivideByLength(double segmentLength, bool includeEnds)
        {
            double length = GetLength();
            if (segmentLength <= 0 || length <= 0 || segmentLength > length + Eps) return null;
            var ts = new List<double>();
            for (int k = includeEnds ? 0 : 1; k * segmentLength <= length * (1 + Eps); k++)
                if (includeEnds || k * segmentLength < length * (1 - Eps)) ts.Add(Math.Min(1, k * segmentLength / length));
            return ts.ToArray();
        }

        /// <summary>A polyline's segments as lines; any other curve as one copy.</summary>
        public Curve[] DuplicateSegments()
        {
            if (Degree > 1) return new[] { DuplicateCurve() };
            var segs = new List<Curve>();
            for (int i = 0; i + 1 < Shape.Count; i++)
                if (Shape[i].DistanceTo(Shape[i + 1]) > Eps) segs.Add(new LineCurve(Shape[i], Shape[i + 1]));
            return segs.ToArray();
        }

        /// <summary>Moves the end point onto the start point when the gap is within the tolerance (any gap when it is 0).</summary>
        public bool MakeClosed(double tolerance)
        {
            if (IsClosed) return true;
            if (Shape.Count < 4 || (tolerance > 0 && PointAtStart.DistanceTo(PointAtEnd) > tolerance)) return false;
            return SetEndPoint(PointAtStart);
        }

        public bool SetEndPoint(Point3d point)
        {
            if (this is NurbsCurve n)
            {
                n.Points[n.Points.Count - 1] = point;
                n.Sample();
            }
            else Shape[Shape.Count - 1] = point;
            return true;
        }

        /// <summary>The polyline itself, its segments longer than maxEdgeLength divided.</summary>
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            var pts = new List<Point3d> { PointAtStart };
            for (int i = 1; i < Shape.Count; i++)
            {
                int n = maximumLength > 0 ? (int)Math.Ceiling(Shape[i - 1].DistanceTo(Shape[i]) / maximumLength) : 1;
                for (int k = 1; k <= n; k++) pts.Add(Shape[i - 1] + (Shape[i] - Shape[i - 1]) * ((double)k / Math.Max(1, n)));
            }
            return new PolylineCurve(pts);
        }

        public static Curve ProjectToPlane(Curve curve, Plane plane)
        {
            if (curve == null) return null;
            var c = curve.DuplicateCurve();
            c.Transform(Geometry.Transform.PlanarProjection(plane));
            return c;
        }

        public static Curve CreateControlPointCurve(IEnumerable<Point3d> points) => CreateControlPointCurve(points, 3);

        /// <summary>A clamped uniform B-spline on the points; its degree is at most one less than their number.</summary>
        public static Curve CreateControlPointCurve(IEnumerable<Point3d> points, int degree)
        {
            var pts = points.ToList();
            if (pts.Count < 2 || degree < 1) return null;
            return new NurbsCurve(Math.Min(degree, pts.Count - 1), pts);
        }

        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree) => CreateInterpolatedCurve(points, degree, CurveKnotStyle.Uniform);

        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree, CurveKnotStyle knots) => NurbsCurve.Interpolate(points, degree, knots);

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, 0);

        /// <summary>
        /// Chains the curves end to end, reversing where needed, where ends lie within the tolerance (the
        /// document's when it is 0); a chain that comes back to its start is closed. Zero-length curves are dropped.
        /// </summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            double tol = joinTolerance > 0 ? joinTolerance : RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var items = inputCurves.Where(c => c != null && c.Shape.Count > 1 && c.GetLength() > 0).ToList();
            var used = new bool[items.Count];
            var closed = items.Select(c => c.IsClosed).ToArray();
            var joined = new List<Curve>();
            for (int i = 0; i < items.Count; i++)
            {
                if (used[i]) continue;
                used[i] = true;
                var chain = new List<Point3d>(items[i].Shape);
                int count = 1;
                bool grew = !closed[i];
                while (grew)
                {
                    grew = false;
                    for (int side = 0; side < 2 && !grew; side++)
                    {
                        var end = side == 0 ? chain[chain.Count - 1] : chain[0];
                        int best = -1;
                        bool flip = false;
                        double bestD = tol;
                        for (int j = 0; j < items.Count; j++)
                        {
                            if (used[j] || closed[j]) continue;
                            double ds = end.DistanceTo(items[j].PointAtStart), de = end.DistanceTo(items[j].PointAtEnd);
                            if (Math.Min(ds, de) <= bestD) { bestD = Math.Min(ds, de); best = j; flip = (side == 0) == (de < ds); }
                        }
                        if (best < 0) continue;
                        used[best] = true;
                        count++;
                        var pts = new List<Point3d>(items[best].Shape);
                        if (flip) pts.Reverse();
                        if (side == 0) chain.AddRange(pts.Skip(1));
                        else chain.InsertRange(0, pts.Take(pts.Count - 1));
                        grew = true;
                    }
                    if (count > 1 && chain[0].DistanceTo(chain[chain.Count - 1]) <= tol)
                    {
                        chain[chain.Count - 1] = chain[0];
                        break;
                    }
                }
                joined.Add(count == 1 ? items[i].DuplicateCurve() : new PolylineCurve(chain));
            }
            return joined.ToArray();
        }
    }

    public partial class LineCurve
    {
        internal LineCurve(Point3d from, Point3d to) { Shape.Add(from); Shape.Add(to); }
    }
}
