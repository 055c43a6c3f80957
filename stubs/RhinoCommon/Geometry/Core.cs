// Stand-in for the host (RhinoCommon): the geometry classes and how each holds its shape.
// A curve is an ordered polyline, a mesh one triangle mesh, a Brep a list of faces each a
// triangle mesh, a surface a grid of sampled points. Members live in the files beside this one.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public abstract partial class GeometryBase : IDisposable
    {
        /// <summary>
        /// Always true in this stub, while RhinoCommon's IsValid checks the geometry's data.
        /// </summary>
        public virtual bool IsValid => true;
        public abstract bool Transform(Transform xform);
        public abstract BoundingBox GetBoundingBox(bool accurate);
        public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));
        public bool Translate(double x, double y, double z) => Transform(Geometry.Transform.Translation(x, y, z));
        public bool Rotate(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter) => Transform(Geometry.Transform.Rotation(angleRadians, rotationAxis, rotationCenter));
        public bool Scale(double scaleFactor) => Transform(Geometry.Transform.Scale(Point3d.Origin, scaleFactor));
        /// <summary>
        /// A shallow memberwise copy; each subclass shown here then replaces its own lists or
        /// arrays, whereas RhinoCommon's Duplicate makes a fully independent copy.
        /// </summary>
        public virtual GeometryBase Duplicate() => (GeometryBase)MemberwiseClone();
        /// <summary>
        /// Does nothing in this stub; in RhinoCommon Dispose frees the unmanaged geometry behind
        /// the object.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>A curve: its shape is the ordered polyline Shape; its domain is [0, 1] by length.</summary>
    public partial class Curve : GeometryBase
    {
        internal List<Point3d> Shape = new List<Point3d>();

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Shape.Count; i++) Shape[i] = xform * Shape[i];
            return true;
        }

        /// <summary>
        /// The accurate argument is ignored: the box always comes from the polyline's points, while
        /// RhinoCommon computes a tighter box when it is true.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Shape);

        public override GeometryBase Duplicate()
        {
            var c = (Curve)MemberwiseClone();
            c.Shape = new List<Point3d>(Shape);
            return c;
        }
    }

    public partial class PolylineCurve : Curve
    {
        public PolylineCurve() { }
        public PolylineCurve(IEnumerable<Point3d> points) { Shape.AddRange(points); }
    }

    public partial class NurbsCurve : Curve { }
    public partial class LineCurve : Curve { }
    public partial class ArcCurve : Curve { }

    public partial class Polyline : List<Point3d>
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
    }

    /// <summary>One triangle mesh (quads are kept as two triangles' worth of A, B, C, D).</summary>
    public partial class Mesh : GeometryBase
    {
        public MeshVertexList Vertices { get; private set; } = new MeshVertexList();
        public MeshFaceList Faces { get; private set; } = new MeshFaceList();

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Vertices.Count; i++) Vertices[i] = (Point3f)(xform * (Point3d)Vertices[i]);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Vertices.Select(v => (Point3d)v));

        public override GeometryBase Duplicate()
        {
            var m = (Mesh)MemberwiseClone();
            m.Vertices = new MeshVertexList(); m.Vertices.AddRange(Vertices);
            m.Faces = new MeshFaceList(); m.Faces.AddRange(Faces);
            return m;
        }
    }

    public struct MeshFace
    {
        public int A, B, C, D;
        public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public bool IsQuad => C != D;
    }

    /// <summary>A Brep: a list of faces, each a triangle mesh.</summary>
    public partial class Brep : GeometryBase
    {
        internal List<Mesh> FaceMeshes = new List<Mesh>();

        public override bool Transform(Transform xform)
        {
            foreach (var m in FaceMeshes) m.Transform(xform);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var bb = BoundingBox.Empty;
            foreach (var m in FaceMeshes) bb.Union(m.GetBoundingBox(accurate));
            return bb;
        }

        public override GeometryBase Duplicate()
        {
            var b = (Brep)MemberwiseClone();
            b.FaceMeshes = FaceMeshes.Select(m => (Mesh)m.Duplicate()).ToList();
            return b;
        }
    }

    /// <summary>A surface: a grid of sampled points, Samples[u, v].</summary>
    public abstract partial class Surface : GeometryBase
    {
        internal Point3d[,] Samples = new Point3d[0, 0];

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Samples.GetLength(0); i++)
                for (int j = 0; j < Samples.GetLength(1); j++)
                    Samples[i, j] = xform * Samples[i, j];
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Samples.Cast<Point3d>());

        public override GeometryBase Duplicate()
        {
            var s = (Surface)MemberwiseClone();
            s.Samples = (Point3d[,])Samples.Clone();
            return s;
        }
    }

    public partial class NurbsSurface : Surface { }
}

namespace Rhino.Geometry.Collections
{
    public partial class MeshVertexList : List<Point3f>
    {
        public int Add(double x, double y, double z) { base.Add(new Point3f((float)x, (float)y, (float)z)); return Count - 1; }
        public int Add(Point3d p) => Add(p.X, p.Y, p.Z);
    }

    public partial class MeshFaceList : List<MeshFace>
    {
        public int AddFace(int a, int b, int c) { Add(new MeshFace(a, b, c)); return Count - 1; }
        public int AddFace(int a, int b, int c, int d) { Add(new MeshFace(a, b, c, d)); return Count - 1; }
    }
}
