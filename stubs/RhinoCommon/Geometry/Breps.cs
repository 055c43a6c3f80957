// Stand-in for the host (RhinoCommon): Breps as faces of triangles. Solid test, edges and vertices,
// area and volume, capped holes, Boolean difference by a convex solid (a box), union of coplanar
// planar Breps (Clipper2), a box or a surface made into a Brep.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>Triangles of one or more meshes, coincident vertices merged within a tolerance, each triangle with the face it came from.</summary>
    internal sealed class Soup
    {
        internal readonly List<Point3d> V = new List<Point3d>();
        internal readonly List<int[]> T = new List<int[]>();
        internal readonly List<int> Face = new List<int>();
        readonly Dictionary<(long, long, long), List<int>> cells = new Dictionary<(long, long, long), List<int>>();
        readonly double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

        internal Soup() { }

        internal Soup(IEnumerable<Mesh> faces)
        {
            int f = 0;
            foreach (var m in faces)
            {
                foreach (var t in Triangles(m)) Add(t, f);
                f++;
            }
        }

        /// <summary>The mesh's triangles; a quad gives two.</summary>
        internal static IEnumerable<Point3d[]> Triangles(Mesh m)
        {
            foreach (var f in m.Faces)
            {
                yield return new Point3d[] { m.Vertices[f.A], m.Vertices[f.B], m.Vertices[f.C] };
                if (f.IsQuad) yield return new Point3d[] { m.Vertices[f.A], m.Vertices[f.C], m.Vertices[f.D] };
            }
        }

        internal void Add(IList<Point3d> t, int face)
        {
            int i = Index(t[0]), j = Index(t[1]), k = Index(t[2]);
            if (i == j || j == k || k == i) return;
            T.Add(new[] { i, j, k });
            Face.Add(face);
        }

        int Index(Point3d p)
        {
            long x = (long)Math.Floor(p.X / tol), y = (long)Math.Floor(p.Y / tol), z = (long)Math.Floor(p.Z / tol);
            if (cells.TryGetValue((x, y, z), out var own))
                foreach (int i in own)
                    if (V[i].DistanceTo(p) <= tol) return i;
            for (long dx = -1; dx <= 1; dx++)
                for (long dy = -1; dy <= 1; dy++)
                    for (long dz = -1; dz <= 1; dz++)
                        if (cells.TryGetValue((x + dx, y + dy, z + dz), out var near))
                            foreach (int i in near)
                                if (V[i].DistanceTo(p) <= tol) return i;
            if (!cells.TryGetValue((x, y, z), out var list)) cells[(x, y, z)] = list = new List<int>();
            list.Add(V.Count);
            V.Add(p);
            return V.Count - 1;
        }

        static (int, int) Key(int a, int b) => (Math.Min(a, b), Math.Max(a, b));

        /// <summary>For each edge (its two vertices, lower first), the triangles that use it.</summary>
        internal Dictionary<(int, int), List<int>> Edges()
        {
            var edges = new Dictionary<(int, int), List<int>>();
            for (int i = 0; i < T.Count; i++)
                for (int e = 0; e < 3; e++)
                {
                    var k = Key(T[i][e], T[i][(e + 1) % 3]);
                    if (!edges.TryGetValue(k, out var users)) edges[k] = users = new List<int>();
                    users.Add(i);
                }
            return edges;
        }

        /// <summary>Closed: every triangle edge is shared by exactly two triangles.</summary>
        internal bool IsSolid => T.Count > 0 && Edges().Values.All(u => u.Count == 2);

        internal Point3d[] Points(int t) => new[] { V[T[t][0]], V[T[t][1]], V[T[t][2]] };

        internal double Area => Enumerable.Range(0, T.Count).Sum(i => { var p = Points(i); return Vector3d.CrossProduct(p[1] - p[0], p[2] - p[0]).Length / 2; });

        /// <summary>Winds the triangles alike across shared edges, each connected part so that its volume is positive.</summary>
        internal Soup Orient()
        {
            var edges = Edges();
            var done = new bool[T.Count];
            for (int s = 0; s < T.Count; s++)
            {
                if (done[s]) continue;
                var part = new List<int> { s };
                done[s] = true;
                for (int q = 0; q < part.Count; q++)
                {
                    var t = T[part[q]];
                    for (int e = 0; e < 3; e++)
                    {
                        int a = t[e], b = t[(e + 1) % 3];
                        var users = edges[Key(a, b)];
                        if (users.Count != 2) continue;
                        int n = users[0] == part[q] ? users[1] : users[0];
                        if (done[n]) continue;
                        // A neighbour wound alike runs the shared edge the same way, from a to b.
                        var u = T[n];
                        if ((u[0] == a && u[1] == b) || (u[1] == a && u[2] == b) || (u[2] == a && u[0] == b)) Array.Reverse(u);
                        done[n] = true;
                        part.Add(n);
                    }
                }
                if (Moments(part).Volume < 0) foreach (int i in part) Array.Reverse(T[i]);
            }
            return this;
        }

        /// <summary>Volume and its centroid by the divergence theorem (tetrahedra to the origin).</summary>
        internal (double Volume, Point3d Centroid) Moments(IEnumerable<int> tris = null)
        {
            double vol = 0;
            var c = new Vector3d();
            foreach (int i in tris ?? Enumerable.Range(0, T.Count))
            {
                var p = Points(i);
                double v = (Vector3d)p[0] * Vector3d.CrossProduct((Vector3d)p[1], (Vector3d)p[2]) / 6;
                vol += v;
                c += ((Vector3d)p[0] + (Vector3d)p[1] + (Vector3d)p[2]) * (v / 4);
            }
            return (vol, vol == 0 ? Point3d.Origin : (Point3d)(c / vol));
        }

        /// <summary>
        /// Chains segments into paths of vertices. A path goes on through a vertex where just two segments
        /// meet, of the same group, and where it turns by less than 30 degrees if the points are given; a
        /// closed path repeats its first vertex.
        /// </summary>
        internal static List<(List<int> Vertices, string Group)> Chain(List<(int A, int B, string Group)> segs, IList<Point3d> kinksOf = null)
        {
            var at = new Dictionary<int, List<int>>();
            for (int s = 0; s < segs.Count; s++)
                foreach (int v in new[] { segs[s].A, segs[s].B })
                {
                    if (!at.TryGetValue(v, out var l)) at[v] = l = new List<int>();
                    l.Add(s);
                }
            var used = new bool[segs.Count];
            var chains = new List<(List<int>, string)>();
            for (int s = 0; s < segs.Count; s++)
            {
                if (used[s]) continue;
                used[s] = true;
                var chain = new List<int> { segs[s].A, segs[s].B };
                for (int dir = 0; dir < 2 && chain[0] != chain[chain.Count - 1]; dir++)
                {
                    int last = s;
                    while (chain[0] != chain[chain.Count - 1] && at[chain[chain.Count - 1]].Count == 2)
                    {
                        int v = chain[chain.Count - 1];
                        int n = at[v][0] == last ? at[v][1] : at[v][0];
                        int w = segs[n].A == v ? segs[n].B : segs[n].A;
                        if (used[n] || segs[n].Group != segs[s].Group) break;
                        if (kinksOf != null && Vector3d.VectorAngle(kinksOf[v] - kinksOf[chain[chain.Count - 2]], kinksOf[w] - kinksOf[v]) > Math.PI / 6) break;
                        used[n] = true;
                        chain.Add(w);
                        last = n;
                    }
                    chain.Reverse();
                }
                chains.Add((chain, segs[s].Group));
            }
            return chains;
        }

        /// <summary>The faces' boundaries: triangle edges used once within their face, a shared one once, with the faces that hold it.</summary>
        internal List<(int A, int B, List<int> Faces)> FaceBoundaries()
        {
            var count = new Dictionary<(int, int, int), int>();
            for (int i = 0; i < T.Count; i++)
                for (int e = 0; e < 3; e++)
                {
                    var (a, b) = Key(T[i][e], T[i][(e + 1) % 3]);
                    count.TryGetValue((Face[i], a, b), out int n);
                    count[(Face[i], a, b)] = n + 1;
                }
            var faces = new Dictionary<(int, int), List<int>>();
            foreach (var kv in count.Where(kv => kv.Value == 1))
            {
                var k = (kv.Key.Item2, kv.Key.Item3);
                if (!faces.TryGetValue(k, out var l)) faces[k] = l = new List<int>();
                l.Add(kv.Key.Item1);
            }
            return faces.Select(kv => (kv.Key.Item1, kv.Key.Item2, kv.Value)).ToList();
        }

        /// <summary>Edges chained into polylines (naked: those on one face only); a chain keeps to one set of faces and ends at a corner.</summary>
        internal List<List<Point3d>> EdgeChains(bool nakedOnly)
        {
            var segs = FaceBoundaries().Where(s => !nakedOnly || s.Faces.Count == 1)
                .Select(s => (s.A, s.B, string.Join(",", s.Faces.OrderBy(f => f)))).ToList();
            return Chain(segs, V).Select(c => c.Vertices.Select(v => V[v]).ToList()).ToList();
        }

        /// <summary>Closed loops of the naked edges: the holes.</summary>
        internal List<List<Point3d>> Holes()
        {
            var segs = Edges().Where(kv => kv.Value.Count == 1).Select(kv => (kv.Key.Item1, kv.Key.Item2, "")).ToList();
            return Chain(segs).Select(c => c.Vertices).Where(c => c.Count > 3 && c[0] == c[c.Count - 1]).Select(c => c.Select(v => V[v]).ToList()).ToList();
        }

        /// <summary>A Brep with a face for each face index of the triangles, and the extra faces given.</summary>
        internal Brep ToBrep(IEnumerable<Mesh> extraFaces = null)
        {
            var brep = new Brep();
            foreach (var g in Enumerable.Range(0, T.Count).GroupBy(i => Face[i]).OrderBy(g => g.Key))
            {
                var m = new Mesh();
                var local = new Dictionary<int, int>();
                int At(int v) => local.TryGetValue(v, out int i) ? i : local[v] = m.Vertices.Add(V[v]);
                foreach (int i in g) m.Faces.AddFace(At(T[i][0]), At(T[i][1]), At(T[i][2]));
                brep.FaceMeshes.Add(m);
            }
            if (extraFaces != null) brep.FaceMeshes.AddRange(extraFaces.Where(m => m.Faces.Count > 0));
            return brep;
        }
    }

    public partial class BrepEdge : Curve
    {
        internal BrepEdge(IEnumerable<Point3d> points) { Shape.AddRange(points); }
    }

    public partial class BrepVertex
    {
        public Point3d Location { get; internal set; }
    }

    public partial class Brep
    {
        internal Soup Welded() => new Soup(FaceMeshes);

        public bool IsSolid => Welded().IsSolid;

        /// <summary>The faces' boundaries chained into curves, a shared edge counted once.</summary>
        public BrepEdgeList Edges
        {
            get
            {
                var list = new BrepEdgeList();
                list.AddRange(Welded().EdgeChains(false).Select(c => new BrepEdge(c)));
                return list;
            }
        }

        /// <summary>The ends of the edges.</summary>
        public BrepVertexList Vertices
        {
            get
            {
                var list = new BrepVertexList();
                foreach (var c in Welded().EdgeChains(false))
                    foreach (var p in new[] { c[0], c[c.Count - 1] })
                        if (!list.Any(v => v.Location.DistanceTo(p) <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)) list.Add(new BrepVertex { Location = p });
                return list;
            }
        }

        public Brep DuplicateBrep() => (Brep)Duplicate();

        public Curve[] DuplicateEdgeCurves() => DuplicateEdgeCurves(false);

        public Curve[] DuplicateEdgeCurves(bool nakedOnly) => Welded().EdgeChains(nakedOnly).Select(c => (Curve)new PolylineCurve(c)).ToArray();

        public double GetArea() => Welded().Area;

        /// <summary>The enclosed volume (meant for a closed Brep, as in Rhino).</summary>
        public double GetVolume() => Welded().Orient().Moments().Volume;

        /// <summary>Caps each closed loop of naked edges that is planar within the tolerance; null when none is.</summary>
        public Brep CapPlanarHoles(double tolerance)
        {
            var w = Welded();
            var caps = w.Holes().Where(h => IsPlanar(h, tolerance)).Select(Tessellate.Loop).ToList();
            return caps.Count == 0 ? null : w.ToBrep(caps);
        }

        static bool IsPlanar(List<Point3d> loop, double tolerance)
        {
            var n = Tessellate.LoopNormal(loop);
            if (!n.Unitize()) return false;
            var plane = new Plane(loop[0], n);
            return loop.All(p => Math.Abs(plane.DistanceTo(p)) <= tolerance);
        }

        public static Brep[] CreateBooleanDifference(Brep firstBrep, Brep secondBrep, double tolerance) => CreateBooleanDifference(firstBrep, secondBrep, tolerance, true);

        /// <summary>
        /// The solid less a convex solid (such as a box): its triangles clipped by the cutter's face planes,
        /// and the holes this leaves capped. Null when either is open or the cutter is not convex.
        /// </summary>
        public static Brep[] CreateBooleanDifference(Brep firstBrep, Brep secondBrep, double tolerance, bool manifoldOnly)
        {
            if (firstBrep == null || secondBrep == null) throw new ArgumentNullException(firstBrep == null ? nameof(firstBrep) : nameof(secondBrep));
            var solid = firstBrep.Welded();
            var planes = ConvexPlanes(secondBrep.Welded(), tolerance);
            if (!solid.IsSolid || planes == null) return null;
            var kept = new Soup();
            var sides = planes.Select(p => (Func<Point3d, double>)p.DistanceTo).ToList();
            for (int i = 0; i < solid.T.Count; i++)
            {
                int face = solid.Face[i];
                ClipBySides(solid.Points(i).ToList(), sides, outside => { foreach (var t in Soup.Triangles(Tessellate.Loop(outside))) kept.Add(t, face); });
            }
            if (kept.T.Count == 0) return new Brep[0];
            return new[] { kept.ToBrep(kept.Holes().Select(Tessellate.Loop)) };
        }

        /// <summary>The planes of a closed convex solid's faces, their normals outward; null when it is open or not convex.</summary>
        static List<Plane> ConvexPlanes(Soup cutter, double tolerance)
        {
            if (!cutter.IsSolid) return null;
            var center = new Point3d(cutter.V.Average(v => v.X), cutter.V.Average(v => v.Y), cutter.V.Average(v => v.Z));
            var planes = new List<Plane>();
            for (int i = 0; i < cutter.T.Count; i++)
            {
                var p = cutter.Points(i);
                var n = Vector3d.CrossProduct(p[1] - p[0], p[2] - p[0]);
                if (!n.Unitize()) continue;
                if ((center - p[0]) * n > 0) n = -n;
                if (planes.Any(q => q.ZAxis * n > 1 - 1e-9 && Math.Abs(q.DistanceTo(p[0])) <= tolerance)) continue;
                var plane = new Plane(p[0], n);
                if (cutter.V.Any(v => plane.DistanceTo(v) > tolerance)) return null;
                planes.Add(plane);
            }
            return planes;
        }

        /// <summary>The union of planar Breps lying in one plane (Clipper2): a Brep for each outer outline with its holes. Null when they are not coplanar.</summary>
        public static Brep[] CreateBooleanUnion(IEnumerable<Brep> breps, double tolerance)
        {
            var tris = breps.Where(b => b != null).SelectMany(b => b.FaceMeshes.SelectMany(Soup.Triangles)).ToList();
            var first = tris.FirstOrDefault(t => !Vector3d.CrossProduct(t[1] - t[0], t[2] - t[0]).IsTiny(1e-9));
            if (first == null) return null;
            var plane = new Plane(first[0], Vector3d.CrossProduct(first[1] - first[0], first[2] - first[0]));
            if (tris.Any(t => t.Any(p => Math.Abs(plane.DistanceTo(p)) > tolerance))) return null;
            return Flat.Regions(Flat.Union(tris, plane), plane).Select(face => new Brep { FaceMeshes = { face } }).ToArray();
        }
    }

    public partial struct Transform
    {
        public Transform(Transform xform) { this = xform; }
    }

    public partial struct BoundingBox
    {
        /// <summary>The box as a closed Brep of six faces, each wound outward; null for an invalid box.</summary>
        public Brep ToBrep()
        {
            if (!IsValid) return null;
            var c = GetCorners();
            var brep = new Brep();
            foreach (var f in new[] { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } })
            {
                var m = new Mesh();
                foreach (int i in f) m.Vertices.Add(c[i]);
                m.Faces.AddFace(0, 1, 2);
                m.Faces.AddFace(0, 2, 3);
                brep.FaceMeshes.Add(m);
            }
            return brep;
        }
    }

    public abstract partial class Surface
    {
        /// <summary>One face: the grid of samples triangulated.</summary>
        public Brep ToBrep()
        {
            int nu = Samples.GetLength(0), nv = Samples.GetLength(1);
            var m = new Mesh();
            for (int i = 0; i < nu; i++)
                for (int j = 0; j < nv; j++)
                    m.Vertices.Add(Samples[i, j]);
            for (int i = 0; i + 1 < nu; i++)
                for (int j = 0; j + 1 < nv; j++)
                {
                    int a = i * nv + j, b = (i + 1) * nv + j;
                    m.Faces.AddFace(a, b, b + 1);
                    m.Faces.AddFace(a, b + 1, a + 1);
                }
            return new Brep { FaceMeshes = { m } };
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public partial class BrepEdgeList : List<BrepEdge> { }

    public partial class BrepVertexList : List<BrepVertex> { }
}
