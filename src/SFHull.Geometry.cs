/*
 * Turns the hull's stored geometry into a three-view lines plan baked into the active Rhino
 * document, closes an open half-hull Brep by mirroring it across the world XZ plane, measures and
 * moves the hull's geometry, and formats numbers for output. CreateLinesplan reads Hull, HullMesh,
 * DWL, Buttocks, Waterlines, Sections and FoR, calls GetBoundingBox to size its drawing frames,
 * and writes layers and curves into RhinoDoc.ActiveDoc. Source selects what GetBoundingBox and the
 * plan read: 0 and 1 a Brep, 2 a mesh, 3 HydroSections. TransformGeo moves every stored piece with
 * one transform so they stay aligned, while CloseHull and ParseNumber touch no hull state.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace Swordfish
{
    // class that handles hull geo, boundingbox, cloning, transformation
    public partial class SFHull
    {
        /// <summary>
        /// Builds three flattened views of the hull grouped by curve kind, lays them side by side
        /// in the XY plane inside supporting frames, and bakes them under a new parent layer called
        /// name. bakeColors must hold at least seven entries in the order edges, sections,
        /// buttocks, waterlines, DWL, silhouettes, support lines, and that index is also the layer
        /// index used when baking. A null entry skips building that group, but its sub-layer is
        /// still created with a default colour.
        /// </summary>
        public void CreateLinesplan(List<Color?> bakeColors, string name)
        {
            var edges_color = bakeColors[0];
            var sections_color = bakeColors[1];
            var buttocks_color = bakeColors[2];
            var waterlines_color = bakeColors[3];
            var dwl_color = bakeColors[4];
            var silhouettes_color = bakeColors[5];
            var supporting_color = bakeColors[6];

            // The three lists of lists share the group index: bakeLists receives the WorldXY
            // projections (plan), bakeListsTop the WorldZX projections (front) and bakeListsSides
            // the WorldYZ projections (side).
            var bakeLists = new List<List<Curve>>();
            var bakeListsTop = new List<List<Curve>>();
            var bakeListsSides = new List<List<Curve>>();
            var supportingCurves = new List<Curve>();

            for (int i = 0; i < 7; i++)
            {
                bakeLists.Add(new List<Curve>()); // top
                bakeListsTop.Add(new List<Curve>()); // front
                bakeListsSides.Add(new List<Curve>()); // side

                bakeLists.Add(new List<Curve>());
            }

            // ------- edges group

            if (Source == 0 || Source == 1) // edges only for breps
            {
                if (edges_color.HasValue)
                {
                    // Edges exist only for the Brep sources, so sources 2 and 3 give no edge
                    // curves; each edge is flattened onto each of the three world planes.
                    var brepEdges = new List<Curve>(Hull.Edges);
                    foreach (var itEd in brepEdges)
                    {
                        bakeLists[0].Add(Curve.ProjectToPlane(itEd, Plane.WorldXY)); // top
                        bakeListsTop[0].Add(Curve.ProjectToPlane(itEd, Plane.WorldZX)); // front
                        bakeListsSides[0].Add(Curve.ProjectToPlane(itEd, Plane.WorldYZ)); // side
                    }
                }
            }

            // ------- silhouette group

            if (silhouettes_color.HasValue)
            {
                // For Brep sources the render-quality meshes returned for the Brep are appended
                // into one mesh; Source 2 uses HullMesh as it is, and any other source leaves the
                // mesh empty.
                Mesh meshpreview = new Mesh(); // define preview mesh with naked edges
                if (Source == 0 || Source == 1)
                {
                    MeshingParameters mp = new MeshingParameters(); // create mp
                    mp = MeshingParameters.QualityRenderMesh;
                    Mesh[] tMMP = Rhino.Geometry.Mesh.CreateFromBrep(Hull, mp); // create mesh mp
                    foreach (Mesh tM in tMMP) // foreach tria meshes in pM (ugly but works)
                        meshpreview.Append(tM);
                }
                else if (Source == 2) // from full mesh, fullmesh not mirrored, single surfaces for each half hull, halfmesh is null
                {
                    meshpreview = HullMesh;
                }

                // GetOutlines gives the mesh outline seen along each plane's normal, that is the
                // silhouette in plan, front and side; a null result is skipped below.
                Polyline[] toplines = meshpreview.GetOutlines(Plane.WorldXY);
                Polyline[] frontlines = meshpreview.GetOutlines(Plane.WorldZX);
                Polyline[] sidelines = meshpreview.GetOutlines(Plane.WorldYZ);

                if (toplines != null)
                    foreach (var pol in toplines)
                        bakeLists[5].Add(pol.ToNurbsCurve());

                if (frontlines != null)
                    foreach (var pol in frontlines)
                        bakeListsTop[5].Add(pol.ToNurbsCurve());

                if (sidelines != null)
                    foreach (var pol in sidelines)
                        bakeListsSides[5].Add(pol.ToNurbsCurve());
            }

            // ------- dwl group

            if (dwl_color.HasValue)
            {
                foreach (var itDWL in DWL)
                {
                    bakeLists[4].Add(Curve.ProjectToPlane(itDWL, Plane.WorldXY)); // top
                    bakeListsTop[4].Add(Curve.ProjectToPlane(itDWL, Plane.WorldZX)); // front
                    bakeListsSides[4].Add(Curve.ProjectToPlane(itDWL, Plane.WorldYZ)); // side
                }
            }

            // ------- buttocks group + sections group

            if (buttocks_color.HasValue)
            {
                foreach (var itBut in Buttocks)
                {
                    bakeLists[2].Add(Curve.ProjectToPlane(itBut, Plane.WorldXY)); // top
                    bakeListsTop[2].Add(Curve.ProjectToPlane(itBut, Plane.WorldZX)); // front
                    bakeListsSides[2].Add(Curve.ProjectToPlane(itBut, Plane.WorldYZ)); // side
                    // A copy of each buttock is mirrored across the FoR plane normal to its Y axis,
                    // so the hull's own curves stay as they are; the mirrored copy is projected only
                    // into the side view.
                    var mirBut = itBut.DuplicateCurve();
                    mirBut.Transform(Transform.Mirror(new Plane(FoR.Origin, FoR.YAxis)));
                    bakeListsSides[2].Add(Curve.ProjectToPlane(mirBut, Plane.WorldYZ));
                }
            }
            if (waterlines_color.HasValue)
            {
                foreach (var itWL in Waterlines)
                {
                    bakeLists[3].Add(Curve.ProjectToPlane(itWL, Plane.WorldXY)); // top
                    bakeListsTop[3].Add(Curve.ProjectToPlane(itWL, Plane.WorldZX)); // front
                    bakeListsSides[3].Add(Curve.ProjectToPlane(itWL, Plane.WorldYZ)); // side
                    // Same mirrored copy as for buttocks: the hull's Waterlines stay as they are.
                    var mirWL = itWL.DuplicateCurve();
                    mirWL.Transform(Transform.Mirror(new Plane(FoR.Origin, FoR.YAxis)));
                    bakeListsSides[3].Add(Curve.ProjectToPlane(mirWL, Plane.WorldYZ));
                }
            }
            if (sections_color.HasValue)
            {
                for (int i = 0; i < Sections.Count; i++)
                {
                    bakeLists[1].Add(Curve.ProjectToPlane(Sections[i], Plane.WorldXY)); // top
                    bakeListsTop[1].Add(Curve.ProjectToPlane(Sections[i], Plane.WorldZX)); // front
                    bakeListsSides[1].Add(Curve.ProjectToPlane(Sections[i], Plane.WorldYZ)); // side
                }
            }

            // ------- supporting lines group

            var bbox = GetBoundingBox();
            // For Source 0 the box is made symmetric about Y = 0 by setting Max.Y to -Min.Y, e.g.
            // Min.Y = -2 gives Max.Y = 2, so the frames cover both sides of the centreplane.
            if (Source == 0) bbox = new BoundingBox(bbox.Min, new Point3d(bbox.Max.X, -bbox.Min.Y, bbox.Max.Z));
            // grid is a sixth of the hull's X length and serves as margin and spacing between
            // views; a hull 12 long gives grid 2 and a move of (2, 2, 0), which keeps each view
            // one grid inside its frame.
            double grid = (bbox.Max.X - bbox.Min.X) / 6;
            Vector3d move = new Vector3d(grid, grid, 0);

            if (supporting_color.HasValue)
            {
                // The bbox diagonal is flattened by two successive projections into an axis line:
                // XY then ZX leaves it on the X axis, YZ then ZX on the Z axis, XY then YZ on the
                // Y axis. Each is scaled about the point at half its domain maximum by (L +
                // grid/1.3)/L; L = 12 and grid = 2 give a factor of about 1.128.
                var AAL = new Line(bbox.Min, bbox.Max);
                var AAL_nurbs = AAL.ToNurbsCurve();
                Curve AAL_mid_top = Curve.ProjectToPlane(AAL_nurbs, Plane.WorldXY);
                AAL_mid_top = Curve.ProjectToPlane(AAL_mid_top, Plane.WorldZX);
                AAL_mid_top.Transform(Transform.Scale(AAL_mid_top.PointAt(AAL_mid_top.Domain.Max / 2), (AAL_mid_top.GetLength() + grid / 1.3) / AAL_mid_top.GetLength()));
                Curve AAL_mid_front = AAL.ToNurbsCurve();
                AAL_mid_front = Curve.ProjectToPlane(AAL_mid_front, Plane.WorldYZ);
                AAL_mid_front = Curve.ProjectToPlane(AAL_mid_front, Plane.WorldZX);
                AAL_mid_front.Transform(Transform.Scale(AAL_mid_front.PointAt(AAL_mid_front.Domain.Max / 2), (AAL_mid_front.GetLength() + grid / 1.3) / AAL_mid_front.GetLength()));
                Curve AAL_mid_side = AAL.ToNurbsCurve();
                AAL_mid_side = Curve.ProjectToPlane(AAL_mid_side, Plane.WorldXY);
                AAL_mid_side = Curve.ProjectToPlane(AAL_mid_side, Plane.WorldYZ);
                AAL_mid_side.Transform(Transform.Scale(AAL_mid_side.PointAt(AAL_mid_side.Domain.Max / 2), (AAL_mid_side.GetLength() + grid / 1.3) / AAL_mid_side.GetLength()));

                Curve AAL_mid_top2 = AAL_mid_top.DuplicateCurve();

                // The X-axis line serves both plan and front, while the side view gets the Z and Y
                // lines, which the rotations below turn into its vertical and horizontal axes.
                bakeLists[6].Add(AAL_mid_top);
                bakeListsTop[6].Add(AAL_mid_top2);
                bakeListsSides[6].Add(AAL_mid_front);
                bakeListsSides[6].Add(AAL_mid_side);
            }

            // top from X to Y, front from X to Z, side from Y to Z
            Transform rotXY_Z = Transform.Rotation(Vector3d.YAxis, Vector3d.ZAxis * -1, Point3d.Origin); // rotate -90 to align world XY on world XZ
            // transform lists as need to elevate Z
            for (int i = 0; i < bakeListsTop.Count; i++)
            {
                // rotXY_Z turns Y into -Z about the X axis, mapping (x, y, z) to (x, z, -y), so a
                // front curve on WorldZX at (x, 0, z) lands on WorldXY at (x, z, 0) with height
                // along Y.
                foreach (var j in bakeListsTop[i])
                {
                    if (j != null) j.Transform(rotXY_Z);
                }
            }

            // make boundin box
            BoundingBox union = BoundingBox.Empty;
            // Count-1 leaves out index 6, the support lines, so the frame is sized by the hull
            // curves alone; null curves and invalid boxes are skipped, and the first valid box
            // seeds the union.
            for (int k = 0; k < bakeListsTop.Count-1; k++)
            {
                List<Curve> iter = bakeListsTop[k];
                if (iter != null)
                {
                    foreach (var c in iter)
                    {
                        if (c != null)
                        {
                            BoundingBox bbTop = c.GetBoundingBox(true);
                            if (bbTop.IsValid)
                            {
                                union = union.IsValid ? BoundingBox.Union(union, bbTop) : bbTop;
                            }
                        }
                    }
                }
            }

            // draw bbox rhomb as supporting
            Rectangle3d bboxRect_Top = new Rectangle3d(Plane.WorldXY, Point3d.Origin, new Point3d(union.Max.X - union.Min.X + grid * 2, union.Max.Y - union.Min.Y + grid * 2, 0));
            // The front view's frame runs from the origin to its curves' width and height plus two
            // grids, one grid of margin on each side.
            supportingCurves.Add(bboxRect_Top.ToNurbsCurve());

            // transform so there's empty space since front-left quadrants
            Transform moveTop = Transform.Translation((new Vector3d(union.Min) * -1) + move); // move bigger quadrant towards up-right
            // Translating by -union.Min + move puts the front view's lower-left corner at (grid,
            // grid), one grid inside the frame at the origin.
            for (int k = 0; k < bakeListsTop.Count; k++)
            {
                foreach (var j in bakeListsTop[k])
                {
                    if (j != null) j.Transform(moveTop);
                }
            }

            // now transform front/side for other siluettes
            Transform r90XtoY = Transform.Rotation(Vector3d.XAxis, Vector3d.YAxis, Point3d.Origin); // rotate +90 WorldXZ comes from WorldXY on X
            // A side curve on WorldYZ at (0, y, z) is turned +90° about Z to (-y, 0, z), then by
            // rotXY_Z to (-y, z, 0), so the side view lies in XY with the hull's Y reversed along
            // X and height along Y. The order matters: applying rotXY_Z first would leave the
            // curve upright in the XZ plane.
            for (int i = 0; i < bakeListsSides.Count; i++)
            {
                foreach (var j in bakeListsSides[i])
                {
                    if (j != null)
                    { 
                        j.Transform(r90XtoY);
                        j.Transform(rotXY_Z);
                    }
                }
            }

            ///// now we have a front from WorldYZ, scale up
            BoundingBox unionSides = BoundingBox.Empty;
            // The side view's union is also taken without the support lines at index 6.
            for (int k = 0; k < bakeListsSides.Count-1; k++)
            {
                List<Curve> iter = bakeListsSides[k];
                if (iter != null)
                {
                    foreach (var c in iter)
                    {
                        if (c != null)
                        {
                            BoundingBox bbTop = c.GetBoundingBox(true);
                            if (bbTop.IsValid)
                            {
                                unionSides = unionSides.IsValid ? BoundingBox.Union(unionSides, bbTop) : bbTop;
                            }
                        }
                    }
                }
            }

            // draw bbox rhomb as supporting
            Rectangle3d bboxRect_Front = new Rectangle3d(Plane.WorldXY, Point3d.Origin, new Point3d(unionSides.Max.X - unionSides.Min.X + grid * 2, unionSides.Max.Y - unionSides.Min.Y + grid * 2, 0));
            // The side view's frame is shifted right by the hull length plus two grids, which
            // matches the front frame's width when the front curves span the hull's X length, so
            // the two frames sit next to each other.
            bboxRect_Front.Transform(Transform.Translation(new Vector3d(bbox.Max.X - bbox.Min.X + grid * 2, 0, 0)));
            supportingCurves.Add(bboxRect_Front.ToNurbsCurve());

            // moveFront puts the side view's lower-left corner one grid inside that shifted frame,
            // as moveTop does for the front view.
            Transform moveFront = Transform.Translation((new Vector3d(unionSides.Min) * -1) + move + new Vector3d(bbox.Max.X-bbox.Min.X + grid * 2,0,0)); // move bigger quadrant towards up-right
            for (int k = 0; k < bakeListsSides.Count; k++)
            {
                foreach (var j in bakeListsSides[k])
                {
                    if (j != null) j.Transform(moveFront);
                }
            }

            // The plan's frame is sized from the hull bbox rather than from its curves, and it is
            // stacked above the front frame by the front view's height plus two grids.
            Rectangle3d bboxRect_Side = new Rectangle3d(Plane.WorldXY, Point3d.Origin, new Point3d(bbox.Max.X - bbox.Min.X + grid * 2, bbox.Max.Y - bbox.Min.Y + grid * 2, 0));
            bboxRect_Side.Transform(Transform.Translation(new Vector3d(0, union.Max.Y - union.Min.Y + grid * 2, 0)));
            supportingCurves.Add(bboxRect_Side.ToNurbsCurve());

            // moveSide places the bbox's X/Y minimum at (grid, frontHeight + 3·grid), one grid
            // inside the plan frame, so the plan is positioned by the hull box, not by its curves'
            // own union.
            Transform moveSide = Transform.Translation(new Vector3d(bbox.Min.X, bbox.Min.Y, 0) * -1 + new Vector3d(grid, union.Max.Y - union.Min.Y + grid * 3, 0)); // move bigger quadrant towards up-right
            for (int k = 0; k < bakeLists.Count; k++)
            {
                foreach (var j in bakeLists[k])
                {
                    if (j != null) j.Transform(moveSide);
                }
            }

            // bake layer
            var nLay = new Layer();
            // The parent layer is added and then looked up by its path to get its Id, which every
            // sub-layer below takes as ParentLayerId.
            nLay.Default();
            nLay.Color = Color.Black; // top lay
            nLay.Name = name;
            RhinoDoc.ActiveDoc.Layers.Add(nLay);
            var index = RhinoDoc.ActiveDoc.Layers.FindByFullPath(nLay.Name, -1);
            Guid parentId = RhinoDoc.ActiveDoc.Layers[index].Id;

            string[] nLayers = new string[] { "Edges", "Sections", "Buttocks", "Waterlines", "DWL", "Silhouettes", "Support lines" };
            // These are defaults for each group, replaced below by any non-null colour from
            // bakeColors; their order matches nLayers and the group index.
            var nLayers_Color = new Color[] { Color.Blue, Color.Red, Color.Green, Color.Lime, Color.Yellow, Color.White, Color.Cyan };

            // save given colors
            if (edges_color != null)
                nLayers_Color[0] = (Color)edges_color;
            if (sections_color != null)
                nLayers_Color[1] = (Color)sections_color;
            if (buttocks_color != null)
                nLayers_Color[2] = (Color)buttocks_color;
            if (waterlines_color != null)
                nLayers_Color[3] = (Color)waterlines_color;
            if (dwl_color != null)
                nLayers_Color[4] = (Color)dwl_color;
            if (silhouettes_color != null)
                nLayers_Color[5] = (Color)silhouettes_color;
            if (supporting_color != null)
                nLayers_Color[6] = (Color)supporting_color;

            // inner layers
            for (int i = 0; i < nLayers.Length; i++)
            {
                var iner = new Layer();
                iner.Default();
                iner.Color = nLayers_Color[i];
                iner.Name = nLayers[i];
                iner.ParentLayerId = parentId;
                RhinoDoc.ActiveDoc.Layers.Add(iner);
            }

            // add geo to layers
            for (int i = 0; i < nLayers.Length; i++)
            {
                // Objects.Add without attributes puts a curve on the current layer, so each
                // group's sub-layer, found by the path name::group, is made current before its
                // curves from all three views are added.
                RhinoDoc.ActiveDoc.Layers.SetCurrentLayerIndex(RhinoDoc.ActiveDoc.Layers.FindByFullPath(nLay.Name + "::" + nLayers[i], -1), true);

                foreach (var itCurve in bakeLists[i]) // top
                {
                    if (itCurve != null)
                        RhinoDoc.ActiveDoc.Objects.Add(itCurve);
                }
                foreach (var itCurve in bakeListsTop[i]) // front
                {
                    if (itCurve != null)
                        RhinoDoc.ActiveDoc.Objects.Add(itCurve);
                }
                foreach (var itCurve in bakeListsSides[i]) // side
                {
                    if (itCurve != null)
                        RhinoDoc.ActiveDoc.Objects.Add(itCurve);
                }
            }

            // The frames are baked on the parent layer itself, which stays the current layer
            // afterwards.
            RhinoDoc.ActiveDoc.Layers.SetCurrentLayerIndex(RhinoDoc.ActiveDoc.Layers.FindByFullPath(nLay.Name, -1), true);
            foreach (var itCurve in supportingCurves)
            {
                if (itCurve != null)
                    RhinoDoc.ActiveDoc.Objects.Add(itCurve);
            }
        }

        // method that closes a non closed brep (simmetry, one half hull): the half is mirrored on the XZ plane,
        // the open edges are lofted to their mirrored copies and everything is joined.
        public void CloseHull(Brep hh, out List<Brep> outBreps, out string outType, out string outMsg)
        {

            // On every early return outBreps stays an empty list, and outType is "Warning" or
            // "Error" with a message; on success outType and outMsg are empty strings.
            outBreps = new List<Brep>();
            if (hh.IsSolid)
            {
                outType = "Warning";
                outMsg = "*** SWORDFISH Closing hull message: Your Brep is already closed. Operation aborted.";
                return;
            }

            // The eight bbox corners decide the side. With the centre at negative Y, corners above
            // Y = 0.05 are counted, and the reverse with the centre at positive Y. A centre
            // exactly on Y = 0 sets coords to 1, which the check below rejects. For example, Y
            // from -0.02 to 3 counts no corner because -0.02 lies inside the 0.05 band, so it
            // passes, while Y from -1 to 3 counts four corners and aborts.
            var bb = hh.GetBoundingBox(true);
            var pts = bb.GetCorners();

            var coords = 0;
            if (bb.Center.Y == 0)
            {
                coords = 1;
            }
            else if (bb.Center.Y < 0)
            {
                foreach (var pt in pts)
                {
                    if (pt.Y > 0.05)
                        coords += 1;
                }
            }
            else if (bb.Center.Y > 0)
            {
                foreach (var pt in pts)
                {
                    if (pt.Y < -0.05)
                        coords += 1;
                }
            }

            // if the numner of cornr points is not ZERO or LENGTH, aka the hull is across the XZ, do nothing
            if (coords != 0 && coords != pts.Length)
            {
                outType = "Error";
                outMsg = "*** SWORDFISH Closing hull message: Your Brep seems positioned across the XZ plane. Operation aborted.";
                return;
            }

            var hha = hh.DuplicateBrep();
            var hhb = hh.DuplicateBrep();
            // Both halves are duplicates, so hh itself is not changed, and hhb becomes its mirror
            // across WorldZX, which is why the hull may not straddle that plane.
            var xform = Transform.Mirror(Plane.WorldZX);
            hhb.Transform(xform);

            var breptojoin = new List<Brep>();

            // Edges of hha and hhb are paired by index, since hhb is a transformed duplicate with
            // the same edge order. Edges lying in WorldZX within model tolerance form the
            // centreplane seam, which both halves already share, so they get no loft.
            var edgesA = hha.DuplicateEdgeCurves(true);
            var edgesB = hhb.DuplicateEdgeCurves(true);
            var edgesBordsIndex = new List<int>();
            for (var i = 0; i < edgesA.Length; i++)
            {
                if (edgesA[i].IsInPlane(Plane.WorldZX, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                    edgesBordsIndex.Add(i);
            }

            for (var i = 0; i < edgesA.Length; i++)
            {
                if (!(edgesBordsIndex.Contains(i)))
                {
                    // Every other edge is lofted to its mirrored copy, which gives the surfaces
                    // spanning across the centreplane; a loft that does not yield exactly one Brep
                    // is dropped.
                    var loft = Brep.CreateFromLoft(new List<Curve>() { edgesA[i], edgesB[i] }, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
                    if (loft.Length == 1)
                        breptojoin.Add(loft[0]);
                }
            }

            breptojoin.Add(hha);
            breptojoin.Add(hhb);

            // All pieces are joined at model tolerance, and the result may hold several Breps
            // where pieces do not meet; every one of them is returned.
            var joined = Brep.JoinBreps(breptojoin, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            if (joined == null)
            {
                outType = "Error";
                outMsg = "*** SWORDFISH Closing hull message: The pieces of your Brep could not be joined. Operation aborted.";
                return;
            }
            var brepsJ = new List<Brep>();
            foreach (var j in joined)
            {
                brepsJ.Add(j);
            }

            outBreps = brepsJ;
            outType = "";
            outMsg = "";
            return;
        }

        // bbox
        public BoundingBox GetBoundingBox()
        {
            BoundingBox bbox = BoundingBox.Empty;

            // The box comes from the geometry that matches Source; for source 4, or when that
            // geometry is null, it stays Empty (invalid). Source 0 and 1 read Hull, the Brep that
            // balance and stability move; a half hull given alone (the design grid's) reads HalfHull.
            if ((Source == 0 || Source == 1) && Hull != null)
                bbox = Hull.GetBoundingBox(true);
            else if (Source == 0 && HalfHull != null)
                bbox = HalfHull.GetBoundingBox(true);
            else if (Source == 2 && HullMesh != null)
                bbox = HullMesh.GetBoundingBox(true);
            else if (Source == 3)
            {
                // For Source 3 the box is the union of each valid HydroSections curve box. The
                // first valid box is taken as it is because bbox starts Empty, and a null or empty
                // HydroSections returns Empty.
                if (HydroSections == null || HydroSections.Count == 0)
                    return BoundingBox.Empty;
                foreach (var c in HydroSections)
                {
                    if (c == null) continue;
                    var b = c.GetBoundingBox(true);
                    if (b.IsValid)
                    {
                        if (!bbox.IsValid)
                            bbox = b;
                        else
                            bbox.Union(b);
                    }
                }
            }

            return bbox;
        }

        // method that transforms all inside geo
        public void TransformGeo(Transform t, bool tSec)
        {
            // Each piece is transformed in place with the same t, so the hull, CG, CB and the
            // frame FoR stay in register. HydroSections move only when tSec is true, which lets a
            // caller leave the sections where they are.
            if (Hull != null)
                Hull.Transform(t);
            if (HalfHull != null)
                HalfHull.Transform(t);
            if (HullMesh != null)
                HullMesh.Transform(t);
            if (tSec)
                foreach (var i in HydroSections)
                    i.Transform(t);
            CG.Transform(t);
            CB.Transform(t);
            FoR.Transform(t);
        }

        //------------------------
        //------------------------
        // PRIVATE SFHULL METHODS
        //------------------------
        //------------------------

        // RETURNS PARSED NUMBER WITH UNITS
        private string ParseNumber(double? value, int decPlace, string lenUnit, string areaUnit, string volUnit, string angleUnit, string momUnit, string weiUnit, string type, bool comma)
        {
            // Input is taken as millimetres, mm², mm³, degrees, kg*m and kg, which is why those
            // units divide or multiply by 1; an unknown unit or type leaves the value unchanged
            // before it is rounded to decPlace digits.
            if (value == null)
                return null;

            if (type == "length")
            {
                // Example: 1234.5678 as a length in "m" with decPlace 3 gives 1.2345678, which is
                // rounded to 1.235 and returned as "1.235", or as "1,235" when comma is true.
                if (lenUnit == "m")
                    value = value / 1000;
                else if (lenUnit == "cm")
                    value = value / 10;
                else if (lenUnit == "mm")
                    value = value / 1;
            }
            else if (type == "area")
            {
                if (areaUnit == "m2")
                    value = value / 1000000;
                else if (areaUnit == "cm2")
                    value = value / 100;
                else if (areaUnit == "mm2")
                    value = value / 1;
            }
            else if (type == "volume")
            {
                if (volUnit == "m3")
                    value = value / 1000000000;
                else if (volUnit == "cm3")
                    value = value / 1000;
                else if (volUnit == "mm3")
                    value = value / 1;
            }
            else if (type == "angle")
            {
                // Degrees become radians here, so 180 becomes π.
                if (angleUnit == "rad")
                    value = value * System.Math.PI / 180;
                else if (angleUnit == "deg")
                    value = value * 1;
            }
            else if (type == "momentum")
            {
                if (momUnit == "kg*m")
                    value = value / 1;
                else if (momUnit == "ton*m")
                    value = value / 1000;
            }
            else if (type == "weight")
            {
                if (weiUnit == "t")
                    value = value / 1000;
                else if (weiUnit == "q")
                    value = value / 100;
                else if (weiUnit == "kg")
                    value = value / 1;
            }

            if (value != null)
                value = System.Math.Round((double)value, decPlace);

            // ToString follows the current culture, so the decimal separator may already be a
            // comma before the replace below.
            var strValue = value.ToString();

            if (comma)
                strValue = strValue.Replace('.', ',');

            return strValue;
        }
    }
}
