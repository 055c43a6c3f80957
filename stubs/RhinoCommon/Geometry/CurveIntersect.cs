// Stand-in for the host (RhinoCommon): intersections of curves with planes and with curves, found on
// the curves' polylines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public partial class IntersectionEvent
    {
        public Point3d PointA { get; internal set; }
        public double ParameterA { get; internal set; }
        public double ParameterB { get; internal set; }
        internal bool IsOverlap;
        public bool IsPoint => !IsOverlap;
    }

    public partial class CurveIntersections : IEnumerable<IntersectionEvent>
    {
        readonly List<IntersectionEvent> events;
        internal CurveIntersections(IEnumerable<IntersectionEvent> events) { this.events = events.OrderBy(e => e.ParameterA).ToList(); }
        public int Count => events.Count;
        public IntersectionEvent this[int index] => events[index];
        public IEnumerator<IntersectionEvent> GetEnumerator() => events.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static partial class Intersection
    {
        /// <summary>
        /// Where the polyline crosses or touches the plane: a point for each crossing, and for each run of its
        /// points on the plane a point, or an overlap when the run is longer than the tolerance. Null when there is none.
        /// </summary>
        public static CurveIntersections CurvePlane(Curve curve, Plane plane, double tolerance)
        {
            var pts = curve.Shape;
            var c = curve.Cumulative();
            double length = c[c.Length - 1], on = 1e-9 * (1 + new BoundingBox(pts).Diagonal.Length);
            double T(double s) => length > 0 ? s / length : 0;
            var d = pts.Select(p => plane.DistanceTo(p)).ToList();
            var events = new List<IntersectionEvent>();
            for (int i = 0; i < pts.Count; i++)
            {
                if (Math.Abs(d[i]) <= on)
                {
                    int j = i;
                    while (j + 1 < pts.Count && Math.Abs(d[j + 1]) <= on) j++;
                    events.Add(new IntersectionEvent { PointA = pts[i], ParameterA = T(c[i]), IsOverlap = c[j] - c[i] > tolerance });
                    i = j;
                }
                else if (i + 1 < pts.Count && Math.Abs(d[i + 1]) > on && (d[i] > 0) != (d[i + 1] > 0))
                {
                    double f = d[i] / (d[i] - d[i + 1]);
                    var p = pts[i] + (pts[i + 1] - pts[i]) * f;
                    events.Add(new IntersectionEvent { PointA = p, ParameterA = T(c[i] + f * (c[i + 1] - c[i])) });
                }
            }
            // On a closed curve a run through the seam is found at both ends: keep it once.
            if (events.Count > 1 && curve.IsClosed && Math.Abs(d[0]) <= on) events.RemoveAt(events.Count - 1);
            return events.Count == 0 ? null : new CurveIntersections(events);
        }

        /// <summary>Points where the polylines come within the tolerance of each other, one for each place.</summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var a = curveA.Shape;
            var b = curveB.Shape;
            var ca = curveA.Cumulative();
            var cb = curveB.Cumulative();
            var events = new List<IntersectionEvent>();
            for (int i = 0; i + 1 < a.Count; i++)
                for (int j = 0; j + 1 < b.Count; j++)
                {
                    Curve.SegmentClosest(a[i], a[i + 1], b[j], b[j + 1], out var pa, out var pb);
                    if (pa.DistanceTo(pb) > tolerance || events.Any(e => e.PointA.DistanceTo(pa) <= tolerance)) continue;
                    double sa = ca[i] + pa.DistanceTo(a[i]), sb = cb[j] + pb.DistanceTo(b[j]);
                    events.Add(new IntersectionEvent
                    {
                        PointA = pa,
                        ParameterA = ca[ca.Length - 1] > 0 ? sa / ca[ca.Length - 1] : 0,
                        ParameterB = cb[cb.Length - 1] > 0 ? sb / cb[cb.Length - 1] : 0,
                    });
                }
            return new CurveIntersections(events);
        }

        /// <summary>The parameter on the line where it crosses the plane; false when they are parallel.</summary>
        public static bool LinePlane(Line line, Plane plane, out double lineParameter)
        {
            double d0 = plane.DistanceTo(line.From), d1 = plane.DistanceTo(line.To);
            lineParameter = d0 == d1 ? RhinoMath.UnsetValue : d0 / (d0 - d1);
            return d0 != d1;
        }
    }
}
