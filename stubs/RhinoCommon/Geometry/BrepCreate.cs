// Stand-in for the host (RhinoCommon): Breps built from curves. Lofts and sweeps are grids of points
// between the sections' polylines, triangulated; planar faces are their loops triangulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public enum LoftType { Normal = 0 }

    public partial class Brep
    {
        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);

        /// <summary>A one-face Brep for each closed planar curve; null when there is none.</summary>
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            var breps = inputLoops.Where(c => c != null && c.IsClosed && c.IsPlanar(tolerance))
                .Select(c => new Brep { FaceMeshes = { Tessellate.Loop(c.Shape) } }).Where(b => b.FaceMeshes[0].Faces.Count > 0).ToArray();
            return breps.Length == 0 ? null : breps;
        }

        /// <summary>
        /// The surface through the sections in order (closed: back to the first): straight between two, a
        /// Catmull-Rom blend of the sections' points between more. Start and end points are not used.
        /// </summary>
        public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
        {
            var rows = Rows(curves.Where(c => c != null).ToList(), out bool closedRows);
            if (rows == null || rows.Count < 2) return new Brep[0];
            int n = rows.Count, spans = closed ? n : n - 1, steps = n > 2 ? 8 : 1;
            List<Point3d> Row(int k) => rows[closed ? (k + n) % n : Math.Max(0, Math.Min(n - 1, k))];
            var grid = new List<List<Point3d>>();
            for (int k = 0; k < spans; k++)
                for (int i = 0; i < steps; i++)
                {
                    double s = (double)i / steps;
                    List<Point3d> p0 = Row(k - 1), p1 = Row(k), p2 = Row(k + 1), p3 = Row(k + 2);
                    grid.Add(p1.Select((p, j) => i == 0 ? p : Blend(p0[j], p, p2[j], p3[j], s)).ToList());
                }
            grid.Add(closed ? rows[0] : rows[n - 1]);
            return new[] { new Brep { FaceMeshes = { Grid(grid, closedRows) } } };
        }

        static Point3d Blend(Point3d p0, Point3d p1, Point3d p2, Point3d p3, double s)
        {
            var v = (Vector3d)p1 * 2 + (p2 - p0) * s + ((Vector3d)p0 * 2 - (Vector3d)p1 * 5 + (Vector3d)p2 * 4 - (Vector3d)p3) * (s * s)
                + ((Vector3d)p1 * 3 - (Vector3d)p0 - (Vector3d)p2 * 3 + (Vector3d)p3) * (s * s * s);
            return (Point3d)(v * 0.5);
        }

        /// <summary>
        /// The shapes swept along two rails: each shape is held in the frame of its two rail points (from the
        /// first rail to the second, across it, and along the rails), and between two shapes their points and
        /// frames are blended while the rail points move along both rails.
        /// </summary>
        public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, bool closed, double tolerance)
        {
            var secs = shapes.Where(c => c != null).ToList();
            var rows = Rows(secs, out bool closedRows);
            if (rows == null || rail1 == null || rail2 == null) return new Brep[0];
            var a = secs.Select(s => RailParameter(rail1, s)).ToList();
            var b = secs.Select(s => RailParameter(rail2, s)).ToList();
            var along = rail1.TangentAt(a[0]) * (a[a.Count - 1] >= a[0] ? 1 : -1);
            var local = new List<List<Vector3d>>();
            var normals = new List<Vector3d>();
            for (int k = 0; k < rows.Count; k++)
            {
                var n = Normal(rows[k]);
                if (n * along < 0) n = -n;
                normals.Add(n);
                Frame(rail1.PointAt(a[k]), rail2.PointAt(b[k]), n, out var o, out var e, out var f, out var g, out double c);
                local.Add(rows[k].Select(p => new Vector3d((p - o) * e / c, (p - o) * f / c, (p - o) * g / c)).ToList());
            }
            if (secs.Count == 1)
            {
                // One shape is carried along the whole rails.
                rows.Add(rows[0]);
                local.Add(local[0]);
                normals.Add(normals[0]);
                a = new List<double> { 0, 1 };
                b = new List<double> { 0, 1 };
            }
            var railAt = rail1.Cumulative().Select(x => x / rail1.GetLength()).ToList();
            var grid = new List<List<Point3d>>();
            for (int k = 0; k + 1 < rows.Count; k++)
            {
                int between = railAt.Count(t => t > Math.Min(a[k], a[k + 1]) && t < Math.Max(a[k], a[k + 1]));
                int steps = Math.Max(1, Math.Min(32, between));
                grid.Add(secs.Count == 1 ? Place(rail1, rail2, a[k], b[k], normals[k], local[k]) : rows[k]);
                for (int i = 1; i < steps; i++)
                {
                    double s = (double)i / steps;
                    var mixed = local[k].Select((v, j) => v * (1 - s) + local[k + 1][j] * s).ToList();
                    grid.Add(Place(rail1, rail2, a[k] + (a[k + 1] - a[k]) * s, b[k] + (b[k + 1] - b[k]) * s, normals[k] * (1 - s) + normals[k + 1] * s, mixed));
                }
            }
            int last = rows.Count - 1;
            grid.Add(secs.Count == 1 ? Place(rail1, rail2, a[last], b[last], normals[last], local[last]) : rows[last]);
            return new[] { new Brep { FaceMeshes = { Grid(grid, closedRows) } } };
        }

        /// <summary>Points given in the frame of the rail points at u and v.</summary>
        static List<Point3d> Place(Curve rail1, Curve rail2, double u, double v, Vector3d normal, List<Vector3d> local)
        {
            Frame(rail1.PointAt(u), rail2.PointAt(v), normal, out var o, out var e, out var f, out var g, out double c);
            return local.Select(l => o + (e * l.X + f * l.Y + g * l.Z) * c).ToList();
        }

        /// <summary>From the first rail point: e to the second, g the normal made square to e, f across both; c the distance.</summary>
        static void Frame(Point3d p1, Point3d p2, Vector3d normal, out Point3d o, out Vector3d e, out Vector3d f, out Vector3d g, out double c)
        {
            o = p1;
            e = p2 - p1;
            c = e.Length;
            e.Unitize();
            g = normal - e * (normal * e);
            g.Unitize();
            f = Vector3d.CrossProduct(g, e);
        }

        /// <summary>The rail's parameter nearest to the shape.</summary>
        static double RailParameter(Curve rail, Curve shape)
        {
            double best = double.MaxValue, at = 0;
            foreach (var p in shape.Shape)
            {
                rail.ClosestPoint(p, out double t);
                double d = rail.PointAt(t).DistanceTo(p);
                if (d < best) { best = d; at = t; }
            }
            return at;
        }

        /// <summary>The normal of the points' plane: Newell's for a loop, else across the two longest spans.</summary>
        static Vector3d Normal(List<Point3d> pts)
        {
            var n = Tessellate.LoopNormal(pts);
            var p0 = pts[0];
            var p1 = pts.OrderByDescending(p => p.DistanceTo(p0)).First();
            if (n.Length <= 1e-9 * p0.DistanceToSquared(p1))
            {
                var axis = new Line(p0, p1);
                var p2 = pts.OrderByDescending(p => axis.DistanceTo(p, false)).First();
                n = Vector3d.CrossProduct(p1 - p0, p2 - p0);
            }
            n.Unitize();
            return n;
        }

        /// <summary>
        /// The sections' points as rows of one count: their own points when they have the same number, else each
        /// divided evenly by length into as many as the most. Closed sections drop their repeated last point.
        /// </summary>
        static List<List<Point3d>> Rows(List<Curve> sections, out bool closed)
        {
            closed = sections.Count > 0 && sections.All(c => c.IsClosed);
            if (sections.Count == 0 || sections.Any(c => c.Shape.Count < 2)) return null;
            int count = sections.Max(c => c.Shape.Count);
            var rows = sections.All(c => c.Shape.Count == count)
                ? sections.Select(c => new List<Point3d>(c.Shape)).ToList()
                : sections.Select(c => Enumerable.Range(0, count).Select(i => c.PointAt((double)i / (count - 1))).ToList()).ToList();
            if (closed) foreach (var r in rows) r.RemoveAt(r.Count - 1);
            return rows;
        }

        /// <summary>Two triangles for each cell between neighbouring rows, round the rows when they are closed; collapsed triangles left out.</summary>
        static Mesh Grid(List<List<Point3d>> rows, bool closedRows)
        {
            var m = new Mesh();
            int n = rows[0].Count;
            foreach (var r in rows) foreach (var p in r) m.Vertices.Add(p);
            void Add(int i, int j, int k)
            {
                Point3d p = m.Vertices[i], q = m.Vertices[j], r = m.Vertices[k];
                if (p.DistanceTo(q) > 1e-9 && q.DistanceTo(r) > 1e-9 && r.DistanceTo(p) > 1e-9) m.Faces.AddFace(i, j, k);
            }
            for (int r = 0; r + 1 < rows.Count; r++)
                for (int j = 0; j < (closedRows ? n : n - 1); j++)
                {
                    int a = r * n + j, b = r * n + (j + 1) % n, c = b + n, d = a + n;
                    Add(a, b, c);
                    Add(a, c, d);
                }
            return m;
        }

        /// <summary>The Breps gathered into one for each group that touches (a vertex within the tolerance of another's); null when none is given.</summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            var breps = brepsToJoin.Where(b => b != null).ToList();
            if (breps.Count == 0) return null;
            double tol = Math.Max(tolerance, 1e-9);
            var group = Enumerable.Range(0, breps.Count).ToArray();
            int Root(int i) => group[i] == i ? i : group[i] = Root(group[i]);
            var cells = new Dictionary<(long, long, long), List<(Point3d, int)>>();
            for (int k = 0; k < breps.Count; k++)
                foreach (var v in breps[k].FaceMeshes.SelectMany(m => m.Vertices))
                {
                    Point3d p = v;
                    long x = (long)Math.Floor(p.X / tol), y = (long)Math.Floor(p.Y / tol), z = (long)Math.Floor(p.Z / tol);
                    for (long dx = -1; dx <= 1; dx++)
                        for (long dy = -1; dy <= 1; dy++)
                            for (long dz = -1; dz <= 1; dz++)
                                if (cells.TryGetValue((x + dx, y + dy, z + dz), out var near))
                                    foreach (var (q, other) in near)
                                        if (Root(other) != Root(k) && q.DistanceTo(p) <= tol) group[Root(other)] = Root(k);
                    if (!cells.TryGetValue((x, y, z), out var list)) cells[(x, y, z)] = list = new List<(Point3d, int)>();
                    list.Add((p, k));
                }
            return Enumerable.Range(0, breps.Count).GroupBy(Root).Select(g =>
            {
                var joined = new Brep();
                foreach (int k in g) joined.FaceMeshes.AddRange(breps[k].FaceMeshes.Select(m => (Mesh)m.Duplicate()));
                return joined;
            }).ToArray();
        }
    }
}
