// Stand-in for the host (RhinoCommon): lines, polylines, arcs and rectangles made into curves.
using System;
using System.Linq;

namespace Rhino.Geometry
{
    public partial struct Line
    {
        public NurbsCurve ToNurbsCurve() => new NurbsCurve(1, new[] { From, To });
    }

    public partial class Polyline
    {
        public NurbsCurve ToNurbsCurve() => Count < 2 ? null : new NurbsCurve(1, this);
    }

    /// <summary>An arc: a circle of the radius about the plane's origin, from its X axis through the angle.</summary>
    public partial struct Arc
    {
        public Plane Plane;
        public double Radius;
        public double Angle;

        public Arc(Plane plane, double radius, double angleRadians) { Plane = plane; Radius = radius; Angle = angleRadians; }

        public Arc(Plane plane, Point3d center, double radius, double angleRadians) : this(plane, radius, angleRadians) { Plane.Origin = center; }

        /// <summary>The arc that leaves the start point along the tangent and ends at the end point.</summary>
        public Arc(Point3d startPoint, Vector3d tangentAtStart, Point3d endPoint)
        {
            var t = tangentAtStart;
            t.Unitize();
            var d = endPoint - startPoint;
            var toCenter = Vector3d.CrossProduct(Vector3d.CrossProduct(t, d), t);
            toCenter.Unitize();
            Radius = d * d / (2 * (d * toCenter));
            var center = startPoint + toCenter * Radius;
            Plane = new Plane(center, startPoint - center, t);
            Plane.ClosestParameter(endPoint, out double x, out double y);
            Angle = Math.Atan2(y, x);
            if (Angle <= 0) Angle += 2 * Math.PI;
        }

        bool IsValid => Radius > 0 && Angle > 0 && Plane.IsValid;
        Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));

        /// <summary>The arc sampled every quarter degree (at least 8 segments), as a degree-1 NurbsCurve.</summary>
        public NurbsCurve ToNurbsCurve()
        {
            if (!IsValid) return null;
            var arc = this;
            int n = Math.Max(8, (int)Math.Ceiling(Angle / RhinoMath.ToRadians(0.25)));
            return new NurbsCurve(1, Enumerable.Range(0, n + 1).Select(i => arc.PointAt(arc.Angle * i / n)));
        }
    }

    /// <summary>A rectangle on a plane, between two corners given in the plane's coordinates.</summary>
    public partial struct Rectangle3d
    {
        public Plane Plane;
        public Interval X, Y;

        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
        {
            Plane = plane;
            plane.ClosestParameter(cornerA, out double x0, out double y0);
            plane.ClosestParameter(cornerB, out double x1, out double y1);
            X = new Interval(x0, x1);
            Y = new Interval(y0, y1);
        }

        Point3d Corner(int index) => Plane.PointAt(index == 0 || index == 3 ? X.T0 : X.T1, index < 2 ? Y.T0 : Y.T1);

        public bool Transform(Transform xform)
        {
            Point3d a = xform * Corner(0), b = xform * Corner(1), d = xform * Corner(3);
            Plane = new Plane(a, b - a, d - a);
            X = new Interval(0, a.DistanceTo(b));
            Y = new Interval(0, a.DistanceTo(d));
            return true;
        }

        public NurbsCurve ToNurbsCurve()
        {
            var r = this;
            return new NurbsCurve(1, new[] { 0, 1, 2, 3, 0 }.Select(r.Corner));
        }
    }
}
