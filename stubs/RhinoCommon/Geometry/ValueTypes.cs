// Stand-in for the host (RhinoCommon): the geometry value types, with real math.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino
{
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;
        public const double ZeroTolerance = 1.0e-12;
        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
    }
}

namespace Rhino.Geometry
{
    public partial struct Point3d : IEquatable<Point3d>
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Vector3d v) : this(v.X, v.Y, v.Z) { }
        public Point3d(Point3f p) : this(p.X, p.Y, p.Z) { }
        public Point3d(Point3d p) : this(p.X, p.Y, p.Z) { }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
        public double this[int i] { get => i == 0 ? X : i == 1 ? Y : Z; set { if (i == 0) X = value; else if (i == 1) Y = value; else Z = value; } }
        public double DistanceTo(Point3d p) => (this - p).Length;
        public double DistanceToSquared(Point3d p) => (this - p).SquareLength;
        public void Transform(Transform xf) { this = xf * this; }
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator +(Point3d p, Point3d q) => new Point3d(p.X + q.X, p.Y + q.Y, p.Z + q.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d p, Point3d q) => new Vector3d(p.X - q.X, p.Y - q.Y, p.Z - q.Z);
        public static Point3d operator -(Point3d p) => new Point3d(-p.X, -p.Y, -p.Z);
        public static Point3d operator *(Point3d p, double s) => new Point3d(p.X * s, p.Y * s, p.Z * s);
        public static Point3d operator *(double s, Point3d p) => p * s;
        public static Point3d operator /(Point3d p, double s) => new Point3d(p.X / s, p.Y / s, p.Z / s);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public static implicit operator Point3d(Point3f p) => new Point3d(p);
        public static explicit operator Point3d(Vector3d v) => new Point3d(v);
        public static explicit operator Vector3d(Point3d p) => new Vector3d(p.X, p.Y, p.Z);
        public bool Equals(Point3d o) => this == o;
        public override bool Equals(object obj) => obj is Point3d p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 7) ^ (Z.GetHashCode() * 13);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);

        /// <summary>Sorts the points along their longest extent and drops those closer than the tolerance.</summary>
        public static Point3d[] SortAndCullPointList(IEnumerable<Point3d> points, double minimumDistance)
        {
            var list = points.ToList();
            if (list.Count == 0) return new Point3d[0];
            var bb = new BoundingBox(list);
            var d = bb.Diagonal;
            int axis = Math.Abs(d.X) >= Math.Abs(d.Y) ? (Math.Abs(d.X) >= Math.Abs(d.Z) ? 0 : 2) : (Math.Abs(d.Y) >= Math.Abs(d.Z) ? 1 : 2);
            list.Sort((a, b) => a[axis].CompareTo(b[axis]));
            var result = new List<Point3d>();
            foreach (var p in list)
                if (result.All(q => q.DistanceTo(p) > minimumDistance)) result.Add(p);
            return result.ToArray();
        }
    }

    public partial struct Point3f
    {
        public float X, Y, Z;
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static explicit operator Point3f(Point3d p) => new Point3f((float)p.X, (float)p.Y, (float)p.Z);
        public double DistanceTo(Point3f p) => ((Point3d)this).DistanceTo(p);
        public override string ToString() => ((Point3d)this).ToString();
    }

    public partial struct Vector3d : IEquatable<Vector3d>
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Point3d p) : this(p.X, p.Y, p.Z) { }
        public Vector3d(Vector3d v) : this(v.X, v.Y, v.Z) { }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public double Length => Math.Sqrt(SquareLength);
        public double SquareLength => X * X + Y * Y + Z * Z;
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
        public bool IsZero => X == 0 && Y == 0 && Z == 0;
        public bool IsTiny(double tolerance = RhinoMath.ZeroTolerance) => Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;
        public double this[int i] { get => i == 0 ? X : i == 1 ? Y : Z; set { if (i == 0) X = value; else if (i == 1) Y = value; else Z = value; } }
        public bool Unitize()
        {
            double l = Length;
            if (l <= RhinoMath.ZeroTolerance) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        public void Reverse() { X = -X; Y = -Y; Z = -Z; }
        public void Transform(Transform xf) { this = xf * this; }
        public bool Rotate(double angle, Vector3d axis)
        {
            this = Geometry.Transform.Rotation(angle, axis, Point3d.Origin) * this;
            return true;
        }
        public int IsParallelTo(Vector3d other) => IsParallelTo(other, RhinoMath.ToRadians(1));
        public int IsParallelTo(Vector3d other, double angleTolerance)
        {
            double c = this * other / (Length * other.Length);
            if (c >= Math.Cos(angleTolerance)) return 1;
            if (c <= -Math.Cos(angleTolerance)) return -1;
            return 0;
        }
        public bool PerpendicularTo(Vector3d v)
        {
            this = Math.Abs(v.X) + Math.Abs(v.Y) <= RhinoMath.ZeroTolerance ? new Vector3d(v.Z == 0 ? 0 : 1, 0, 0) : new Vector3d(-v.Y, v.X, 0);
            return !IsZero;
        }
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double Multiply(Vector3d a, Vector3d b) => a * b;
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            double l = a.Length * b.Length;
            if (l <= RhinoMath.ZeroTolerance) return RhinoMath.UnsetValue;
            return Math.Acos(Math.Max(-1, Math.Min(1, a * b / l)));
        }
        /// <summary>Angle from a to b measured in the plane, counter-clockwise about its normal, in [0, 2 pi).</summary>
        public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
        {
            double ax = a * plane.XAxis, ay = a * plane.YAxis, bx = b * plane.XAxis, by = b * plane.YAxis;
            double angle = Math.Atan2(by, bx) - Math.Atan2(ay, ax);
            if (angle < 0) angle += 2 * Math.PI;
            return angle;
        }
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double s) => new Vector3d(a.X * s, a.Y * s, a.Z * s);
        public static Vector3d operator *(double s, Vector3d a) => a * s;
        public static Vector3d operator /(Vector3d a, double s) => new Vector3d(a.X / s, a.Y / s, a.Z / s);
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public static Point3d operator +(Vector3d v, Point3d p) => p + v;
        public bool Equals(Vector3d o) => this == o;
        public override bool Equals(object obj) => obj is Vector3d v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 7) ^ (Z.GetHashCode() * 13);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    public partial struct Interval
    {
        public double T0, T1;
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        public double Length => T1 - T0;
        public bool IsValid => RhinoMath.IsValidDouble(T0) && RhinoMath.IsValidDouble(T1);
        public double this[int i] { get => i == 0 ? T0 : T1; set { if (i == 0) T0 = value; else T1 = value; } }
        public override string ToString() => $"{T0},{T1}";
    }

    public partial struct Plane
    {
        public Point3d Origin;
        public Vector3d XAxis, YAxis, ZAxis;

        public Plane(Point3d origin, Vector3d normal)
        {
            Origin = origin;
            ZAxis = normal; ZAxis.Unitize();
            XAxis = new Vector3d(); XAxis.PerpendicularTo(ZAxis); XAxis.Unitize();
            YAxis = Vector3d.CrossProduct(ZAxis, XAxis); YAxis.Unitize();
        }

        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Origin = origin;
            XAxis = xDirection; XAxis.Unitize();
            ZAxis = Vector3d.CrossProduct(xDirection, yDirection); ZAxis.Unitize();
            YAxis = Vector3d.CrossProduct(ZAxis, XAxis); YAxis.Unitize();
        }

        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }
        public Plane(Plane other) { this = other; }

        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
        public static Plane WorldYZ => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.YAxis, YAxis = Vector3d.ZAxis, ZAxis = Vector3d.XAxis };
        public static Plane WorldZX => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.ZAxis, YAxis = Vector3d.XAxis, ZAxis = Vector3d.YAxis };
        public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };

        public Vector3d Normal => ZAxis;
        public double OriginX { get => Origin.X; set => Origin.X = value; }
        public double OriginY { get => Origin.Y; set => Origin.Y = value; }
        public double OriginZ { get => Origin.Z; set => Origin.Z = value; }
        /// <summary>
        /// This stub checks only that the origin is valid and the Z axis is valid and nonzero.
        /// RhinoCommon's Plane.IsValid also requires the three axes to be unit length and mutually
        /// perpendicular. So a plane assembled by hand here can pass with skewed or unscaled axes.
        /// </summary>
        public bool IsValid => Origin.IsValid && ZAxis.IsValid && !ZAxis.IsZero;
        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
        public Point3d PointAt(double u, double v, double w) => Origin + XAxis * u + YAxis * v + ZAxis * w;
        /// <summary>Signed distance of the point above the plane.</summary>
        public double DistanceTo(Point3d p) => (p - Origin) * ZAxis;
        public Point3d ClosestPoint(Point3d p) => p - ZAxis * DistanceTo(p);
        public bool ClosestParameter(Point3d p, out double s, out double t)
        {
            var v = p - Origin;
            s = v * XAxis; t = v * YAxis;
            return true;
        }
        public void Flip() { var x = XAxis; XAxis = YAxis; YAxis = x; ZAxis = -ZAxis; }
        public bool Transform(Transform xf)
        {
            var o = xf * Origin;
            var x = xf * (Origin + XAxis) - o;
            var y = xf * (Origin + YAxis) - o;
            this = new Plane(o, x, y);
            return true;
        }
        public bool Translate(Vector3d delta) { Origin += delta; return true; }
        public bool Rotate(double angle, Vector3d axis) => Transform(Geometry.Transform.Rotation(angle, axis, Origin));
        public bool Rotate(double angle, Vector3d axis, Point3d center) => Transform(Geometry.Transform.Rotation(angle, axis, center));
        public override string ToString() => $"O({Origin}) Z({ZAxis})";
    }

    public partial struct Transform
    {
        public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;

        public Transform(double diagonal) : this()
        {
            M00 = M11 = M22 = M33 = diagonal;
        }

        public static Transform Identity => new Transform(1);

        public double this[int r, int c]
        {
            get
            {
                switch (r * 4 + c)
                {
                    case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
                    case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
                    case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
                    case 12: return M30; case 13: return M31; case 14: return M32; default: return M33;
                }
            }
            set
            {
                switch (r * 4 + c)
                {
                    case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
                    case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
                    case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
                    case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; default: M33 = value; break;
                }
            }
        }

        /// <summary>
        /// This stub always returns true, whatever the sixteen entries hold, so a matrix with NaN,
        /// infinite or unset values still reports valid. RhinoCommon's Transform.IsValid returns
        /// false when any entry is not a valid number.
        /// </summary>
        public bool IsValid => true;

        public static Transform Translation(Vector3d motion) => Translation(motion.X, motion.Y, motion.Z);
        public static Transform Translation(double dx, double dy, double dz)
        {
            var t = Identity;
            t.M03 = dx; t.M13 = dy; t.M23 = dz;
            return t;
        }

        public static Transform Scale(Point3d anchor, double factor) => Scale(new Plane(anchor, Vector3d.XAxis, Vector3d.YAxis), factor, factor, factor);

        public static Transform Scale(Plane plane, double x, double y, double z)
        {
            // To the plane's frame, scale along its axes, and back.
            var toWorld = Basis(plane);
            var s = Identity;
            s.M00 = x; s.M11 = y; s.M22 = z;
            return Translation((Vector3d)plane.Origin) * toWorld * s * toWorld.Transpose() * Translation(-(Vector3d)plane.Origin);
        }

        /// <summary>The rotation part that maps the world axes to the plane's axes.</summary>
        static Transform Basis(Plane plane)
        {
            var t = Identity;
            t.M00 = plane.XAxis.X; t.M01 = plane.YAxis.X; t.M02 = plane.ZAxis.X;
            t.M10 = plane.XAxis.Y; t.M11 = plane.YAxis.Y; t.M12 = plane.ZAxis.Y;
            t.M20 = plane.XAxis.Z; t.M21 = plane.YAxis.Z; t.M22 = plane.ZAxis.Z;
            return t;
        }

        public Transform Transpose()
        {
            var t = new Transform();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    t[r, c] = this[c, r];
            return t;
        }

        public static Transform Rotation(double angle, Point3d center) => Rotation(angle, Vector3d.ZAxis, center);

        public static Transform Rotation(double angle, Vector3d axis, Point3d center)
        {
            var a = axis; a.Unitize();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            // A quarter or half turn is exact, as in Rhino: in doubles sin(pi) is 1.2e-16, not 0.
            if (Math.Abs(c) < 1e-15) { c = 0; s = Math.Sign(s); }
            if (Math.Abs(s) < 1e-15) { s = 0; c = Math.Sign(c); }
            double t = 1 - c;
            var r = Identity;
            r.M00 = t * a.X * a.X + c; r.M01 = t * a.X * a.Y - s * a.Z; r.M02 = t * a.X * a.Z + s * a.Y;
            r.M10 = t * a.X * a.Y + s * a.Z; r.M11 = t * a.Y * a.Y + c; r.M12 = t * a.Y * a.Z - s * a.X;
            r.M20 = t * a.X * a.Z - s * a.Y; r.M21 = t * a.Y * a.Z + s * a.X; r.M22 = t * a.Z * a.Z + c;
            return Translation((Vector3d)center) * r * Translation(-(Vector3d)center);
        }

        public static Transform Rotation(double sinAngle, double cosAngle, Vector3d axis, Point3d center) => Rotation(Math.Atan2(sinAngle, cosAngle), axis, center);

        public static Transform Rotation(Vector3d startDirection, Vector3d endDirection, Point3d center)
        {
            var axis = Vector3d.CrossProduct(startDirection, endDirection);
            double angle = Vector3d.VectorAngle(startDirection, endDirection);
            if (axis.IsTiny(1e-12))
            {
                if (startDirection * endDirection > 0) return Identity;
                axis.PerpendicularTo(startDirection);
            }
            return Rotation(angle, axis, center);
        }

        public static Transform PlaneToPlane(Plane plane0, Plane plane1)
        {
            var from = Basis(plane0);
            var to = Basis(plane1);
            return Translation((Vector3d)plane1.Origin) * to * from.Transpose() * Translation(-(Vector3d)plane0.Origin);
        }

        public static Transform Mirror(Plane mirrorPlane) => Mirror(mirrorPlane.Origin, mirrorPlane.ZAxis);

        public static Transform Mirror(Point3d pointOnMirrorPlane, Vector3d normalToMirrorPlane)
        {
            var n = normalToMirrorPlane; n.Unitize();
            var m = Identity;
            m.M00 = 1 - 2 * n.X * n.X; m.M01 = -2 * n.X * n.Y; m.M02 = -2 * n.X * n.Z;
            m.M10 = -2 * n.Y * n.X; m.M11 = 1 - 2 * n.Y * n.Y; m.M12 = -2 * n.Y * n.Z;
            m.M20 = -2 * n.Z * n.X; m.M21 = -2 * n.Z * n.Y; m.M22 = 1 - 2 * n.Z * n.Z;
            var o = (Vector3d)pointOnMirrorPlane;
            return Translation(o) * m * Translation(-o);
        }

        /// <summary>Projects onto the plane along its normal.</summary>
        public static Transform PlanarProjection(Plane plane) => ProjectAlong(plane, plane.ZAxis);

        /// <summary>Projects onto the plane along the given direction.</summary>
        public static Transform ProjectAlong(Plane plane, Vector3d direction)
        {
            var n = plane.ZAxis;
            double dn = direction * n;
            var t = Identity;
            // p' = p - d * ((p - o) . n) / (d . n)
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    t[r, c] -= direction[r] * n[c] / dn;
            double on = (Vector3d)plane.Origin * n;
            for (int r = 0; r < 3; r++) t[r, 3] = direction[r] * on / dn;
            return t;
        }

        public static Transform Multiply(Transform a, Transform b) => a * b;

        public static Transform operator *(Transform a, Transform b)
        {
            var t = new Transform();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[r, k] * b[k, c];
                    t[r, c] = s;
                }
            return t;
        }

        public static Point3d operator *(Transform t, Point3d p)
        {
            double w = t.M30 * p.X + t.M31 * p.Y + t.M32 * p.Z + t.M33;
            if (w == 0) w = 1;
            return new Point3d((t.M00 * p.X + t.M01 * p.Y + t.M02 * p.Z + t.M03) / w,
                               (t.M10 * p.X + t.M11 * p.Y + t.M12 * p.Z + t.M13) / w,
                               (t.M20 * p.X + t.M21 * p.Y + t.M22 * p.Z + t.M23) / w);
        }

        public static Vector3d operator *(Transform t, Vector3d v) =>
            new Vector3d(t.M00 * v.X + t.M01 * v.Y + t.M02 * v.Z, t.M10 * v.X + t.M11 * v.Y + t.M12 * v.Z, t.M20 * v.X + t.M21 * v.Y + t.M22 * v.Z);
    }

    public partial struct BoundingBox
    {
        public Point3d Min, Max;

        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(double minX, double minY, double minZ, double maxX, double maxY, double maxZ) : this(new Point3d(minX, minY, minZ), new Point3d(maxX, maxY, maxZ)) { }

        public BoundingBox(IEnumerable<Point3d> points)
        {
            this = Empty;
            foreach (var p in points) Union(p);
        }

        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
        public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);
        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => (Min + Max) / 2;
        public Vector3d Diagonal => Max - Min;
        public double Area => IsValid ? 2 * (Diagonal.X * Diagonal.Y + Diagonal.Y * Diagonal.Z + Diagonal.Z * Diagonal.X) : 0;
        public double Volume => IsValid ? Diagonal.X * Diagonal.Y * Diagonal.Z : 0;

        public void Union(Point3d p)
        {
            if (!p.IsValid) return;
            if (!IsValid) { Min = Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }

        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            Union(other.Min);
            Union(other.Max);
        }

        public static BoundingBox Union(BoundingBox a, BoundingBox b) { a.Union(b); return a; }

        public bool Contains(Point3d p) => Contains(p, false);
        public bool Contains(Point3d p, bool strict) => strict
            ? p.X > Min.X && p.X < Max.X && p.Y > Min.Y && p.Y < Max.Y && p.Z > Min.Z && p.Z < Max.Z
            : p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;

        public Point3d[] GetCorners() => new[]
        {
            new Point3d(Min.X, Min.Y, Min.Z), new Point3d(Max.X, Min.Y, Min.Z), new Point3d(Max.X, Max.Y, Min.Z), new Point3d(Min.X, Max.Y, Min.Z),
            new Point3d(Min.X, Min.Y, Max.Z), new Point3d(Max.X, Min.Y, Max.Z), new Point3d(Max.X, Max.Y, Max.Z), new Point3d(Min.X, Max.Y, Max.Z),
        };

        public bool Transform(Transform xf)
        {
            if (!IsValid) return false;
            this = new BoundingBox(GetCorners().Select(c => xf * c));
            return true;
        }

        public Point3d ClosestPoint(Point3d p) => new Point3d(Math.Max(Min.X, Math.Min(Max.X, p.X)), Math.Max(Min.Y, Math.Min(Max.Y, p.Y)), Math.Max(Min.Z, Math.Min(Max.Z, p.Z)));
        public override string ToString() => $"{Min} - {Max}";
    }

    public partial struct Line
    {
        public Point3d From, To;
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d start, Vector3d span) { From = start; To = start + span; }
        public Line(Point3d start, Vector3d direction, double length) { var d = direction; d.Unitize(); From = start; To = start + d * length; }
        public Line(double x0, double y0, double z0, double x1, double y1, double z1) : this(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)) { }
        public double Length => From.DistanceTo(To);
        public Vector3d Direction => To - From;
        public Vector3d UnitTangent { get { var d = Direction; d.Unitize(); return d; } }
        public bool IsValid => From.IsValid && To.IsValid && From != To;
        public Point3d PointAt(double t) => From + (To - From) * t;
        public Point3d PointAtLength(double length) => From + UnitTangent * length;
        public double ClosestParameter(Point3d p)
        {
            var d = Direction;
            double l2 = d.SquareLength;
            return l2 == 0 ? 0 : (p - From) * d / l2;
        }
        public Point3d ClosestPoint(Point3d p, bool limitToFiniteSegment)
        {
            double t = ClosestParameter(p);
            if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
            return PointAt(t);
        }
        public double DistanceTo(Point3d p, bool limitToFiniteSegment) => ClosestPoint(p, limitToFiniteSegment).DistanceTo(p);
        public bool Extend(double startLength, double endLength)
        {
            var u = UnitTangent;
            From -= u * startLength;
            To += u * endLength;
            return true;
        }
        public void Flip() { var t = From; From = To; To = t; }
        public bool Transform(Transform xf) { From = xf * From; To = xf * To; return true; }
        public BoundingBox BoundingBox => new BoundingBox(new[] { From, To });
    }
}
