// Stand-in for the host (RhinoCommon): what is flat goes to Clipper2. Triangles seen along a plane's
// normal are united into outlines (silhouettes, mesh outlines) or into planar regions (Brep union).
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace Rhino.Geometry
{
    internal static class Flat
    {
        const int Digits = 4;

        /// <summary>The union of the triangles projected on the plane, in the plane's coordinates.</summary>
        internal static PolyTreeD Union(IEnumerable<Point3d[]> triangles, Plane plane)
        {
            var paths = new PathsD();
            foreach (var t in triangles)
            {
                var path = new PathD(t.Select(p => { plane.ClosestParameter(p, out double u, out double v); return new PointD(u, v); }));
                double area = Clipper.Area(path);
                if (Math.Abs(area) < 1e-9) continue;
                if (area < 0) path.Reverse();
                paths.Add(path);
            }
            var tree = new PolyTreeD();
            var clipper = new ClipperD(Digits);
            clipper.AddSubject(paths);
            clipper.Execute(ClipType.Union, FillRule.NonZero, tree);
            return tree;
        }

        static IEnumerable<PolyPathD> Nodes(PolyPathD node) => node.Cast<PolyPathD>().SelectMany(c => new[] { c }.Concat(Nodes(c)));

        static List<Point3d> Loop(PathD path, Plane plane)
        {
            var loop = path.Select(p => plane.PointAt(p.x, p.y)).ToList();
            loop.Add(loop[0]);
            return loop;
        }

        /// <summary>Every outline, outer ones and holes, as closed loops in the plane.</summary>
        internal static List<List<Point3d>> Outlines(PolyTreeD tree, Plane plane) => Nodes(tree).Select(n => Loop(n.Polygon, plane)).ToList();

        /// <summary>A triangle mesh in the plane for each outer outline with its holes.</summary>
        internal static List<Mesh> Regions(PolyTreeD tree, Plane plane)
        {
            var regions = new List<Mesh>();
            foreach (var outer in Nodes(tree).Where(n => !n.IsHole))
            {
                var paths = new PathsD { outer.Polygon };
                paths.AddRange(outer.Cast<PolyPathD>().Select(h => h.Polygon));
                if (Clipper.Triangulate(paths, Digits, out var triangles) != TriangulateResult.success) continue;
                var m = new Mesh();
                foreach (var t in triangles.Where(t => t.Count == 3))
                {
                    foreach (var p in t) m.Vertices.Add(plane.PointAt(p.x, p.y));
                    m.Faces.AddFace(m.Vertices.Count - 3, m.Vertices.Count - 2, m.Vertices.Count - 1);
                }
                regions.Add(m);
            }
            return regions;
        }
    }

    public enum SilhouetteType { Boundary = 16 }

    public partial class Silhouette
    {
        public Curve Curve { get; private set; }
        public SilhouetteType SilhouetteType { get; private set; }

        /// <summary>
        /// The outline of the object seen along the direction: closed curves in the plane through the
        /// centre of its bounding box, normal to the direction.
        /// </summary>
        public static Silhouette[] Compute(GeometryBase geometry, SilhouetteType silhouetteType, Vector3d parallelCameraDirection, double tolerance, double angleToleranceRadians)
        {
            var faces = geometry is Brep b ? b.FaceMeshes : geometry is Mesh m ? new List<Mesh> { m } : new List<Mesh>();
            var plane = new Plane(geometry.GetBoundingBox(true).Center, parallelCameraDirection);
            return Flat.Outlines(Flat.Union(faces.SelectMany(Soup.Triangles), plane), plane)
                .Select(l => new Silhouette { Curve = new PolylineCurve(l), SilhouetteType = silhouetteType }).ToArray();
        }
    }
}
