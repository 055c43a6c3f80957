// Stand-in for the host (RhinoCommon): meshes of triangles. Append, duplicate, solid test, a Brep's
// faces as meshes, and outlines seen along a plane's normal (Clipper2).
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class MeshingParameters
    {
        /// <summary>Faces here are already triangles: every setting gives them as they are.</summary>
        public static MeshingParameters QualityRenderMesh => new MeshingParameters();
    }

    public partial class Mesh
    {
        public void Append(Mesh other)
        {
            int n = Vertices.Count;
            Vertices.AddRange(other.Vertices);
            foreach (var f in other.Faces) Faces.Add(new MeshFace(f.A + n, f.B + n, f.C + n, f.D + n));
        }

        public Mesh DuplicateMesh() => (Mesh)Duplicate();

        /// <summary>Closed: every triangle edge (coincident vertices merged) is shared by exactly two triangles.</summary>
        public bool IsSolid => new Soup(new[] { this }).IsSolid;

        /// <summary>One mesh for each face of the Brep.</summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters) => brep.FaceMeshes.Select(m => m.DuplicateMesh()).ToArray();

        /// <summary>The outlines of the mesh seen along the plane's normal, lying in the plane; null when it has no area there.</summary>
        public Polyline[] GetOutlines(Plane plane)
        {
            var loops = Flat.Outlines(Flat.Union(Soup.Triangles(this), plane), plane);
            return loops.Count == 0 ? null : loops.Select(l => new Polyline(l)).ToArray();
        }
    }
}
