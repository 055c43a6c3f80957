/*
 * Builds a three-view lines plan of a hull. Hull edges, mesh silhouettes, sections, buttocks,
 * waterlines, DWL and axis lines are projected onto the world XY, ZX and YZ planes and sorted into
 * tree branches by kind. The views are then rotated and moved so the side, stern and top views lie
 * side by side on flat sheets in the XY plane. Branch numbers 0 to 6 mean the same kind in every
 * view and match the layer names used when baking. When Bake is true, the laid-out curves are also
 * added to the active Rhino document under a new parent layer.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Rhino;
using Rhino.DocObjects;
using System.Linq;
using Grasshopper;

namespace Swordfish.DesignGrid
{
    public class Ghc_Linesplan : GH_Component
    {
        public Ghc_Linesplan() : base("SF_Linesplan", "SF_Linesplan",
            "Get the linesplan of the hull.",
            "Swordfish", "Design Grid")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull to analyze", GH_ParamAccess.item);
            pManager.AddCurveParameter("Sections", "S", "Section curves as a list. Curves should be ordered from bow to stern and just half starboard to avoid unexpected results. Make sure to build them in the correct orientation using the outcome from the SF_Sections component.", GH_ParamAccess.list);
            pManager.AddCurveParameter("Buttocks", "B", "Buttocks curves as a list. Curves should be ordered starting from the centerline and moving to the half starboard to avoid unexpected results. Make sure to build them in the correct orientation using the outcome from the SF_Buttocks component.", GH_ParamAccess.list);
            pManager.AddCurveParameter("Waterlines", "W", "Waterlines curves as a list. Curves should be ordered starting from the waterline and just for the half starboard of the hull to avoid unexpected results. Make sure to build them in the correct orientation using the outcome from the SF_Waterlines component.", GH_ParamAccess.list);
            pManager.AddCurveParameter("DWL", "DWL", "DWL curves as a list. Make sure to build the correct DWL using the outcome from the SF_DWL component.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Display Sections", "D", "Display sections in stern view: ( Stb = 0, Splitted = 1, Splitted mirrored = 2, Port = 3)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Bake", "Bake", "Use a button to bake the curves in different layers on Rhino.", GH_ParamAccess.item, false);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Sheets", "Sh", "Layout rectangles and center lines", GH_ParamAccess.list);
            pManager.AddCurveParameter("Stern View", "StV", "Curves of the stern view as a tree (Srf edges = 0, Sections = 1, Buttocks = 2, Waterlines = 3, DWL = 4, Silhouette = 5, Others = 6)", GH_ParamAccess.list);
            pManager.AddCurveParameter("Side View", "SiV", "Curves of the side view as a tree (Srf edges = 0, Sections = 1, Buttocks = 2, Waterlines = 3, DWL = 4, Silhouette = 5, Others = 6)", GH_ParamAccess.list);
            pManager.AddCurveParameter("Top View", "TV", "Curves of the top view as a tree (Srf edges = 0, Sections = 1, Buttocks = 2, Waterlines = 3, DWL = 4, Silhouette = 5, Others = 6)", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence lic = new SFLicence();
            lic.GetExpDate();
            string validationMessage = lic.GetErrorMessage();
            if (!lic.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage);
                return;
            }
            Message = lic.GetVersion();
            SFHull hull = new SFHull();
            DA.GetData(0, ref hull);

            List<Curve> sections = new List<Curve>();
            DA.GetDataList(1, sections);

            List<Curve> buttocks = new List<Curve>();
            DA.GetDataList(2, buttocks);

            List<Curve> waterlines = new List<Curve>();
            DA.GetDataList(3, waterlines);

            List<Curve> DWL = new List<Curve>();
            DA.GetDataList(4, DWL);

            int displaySections = 0;
            DA.GetData(5, ref displaySections);

            bool bake = false;
            DA.GetData(6, ref bake);

            // fp holds the top view (XY plane), sp the side view (ZX plane), op the stern view (YZ
            // plane), and sh the sheet rectangles.
            DataTree<Curve> fp = new DataTree<Curve>();
            DataTree<Curve> sp = new DataTree<Curve>();
            DataTree<Curve> op = new DataTree<Curve>();
            DataTree<Curve> sh = new DataTree<Curve>();
            // Creating paths 0 to 6 up front fixes branch order and count, so later loops can
            // index branches by kind and treat the last branch, 6, as the support lines.
            for(int k=0; k<7; k++)
            {
                fp.EnsurePath(k);
                sp.EnsurePath(k);
                op.EnsurePath(k);
                fp.EnsurePath(k);
            }


            // Path 0 receives every hull edge flattened into each of the three view planes.
            foreach (Curve hullborder in hull.Hull.Edges.ToList())
            {
                fp.Add(Curve.ProjectToPlane(hullborder, Plane.WorldXY), new GH_Path(0));
                sp.Add(Curve.ProjectToPlane(hullborder, Plane.WorldZX), new GH_Path(0));
                op.Add(Curve.ProjectToPlane(hullborder, Plane.WorldYZ), new GH_Path(0));
            }

            // display hull outlines
            Mesh hullMesh = new Mesh();
            MeshingParameters mp = new MeshingParameters();
            mp = MeshingParameters.QualityRenderMesh;
            // The brep is meshed and joined into one mesh so GetOutlines can return the hull
            // silhouette seen along each plane normal. These outlines go to path 5, and a null
            // result for a plane simply adds nothing.
            foreach (Mesh m in Mesh.CreateFromBrep(hull.Hull, mp))
            {
                hullMesh.Append(m);
            }
            Polyline[] l1 = hullMesh.GetOutlines(Plane.WorldXY);
            Polyline[] l2 = hullMesh.GetOutlines(Plane.WorldZX);
            Polyline[] l3 = hullMesh.GetOutlines(Plane.WorldYZ);
            if (l1 != null)
            {
                foreach (Polyline plin in l1)
                {
                    fp.Add(plin.ToNurbsCurve(), new GH_Path(5));
                }
            }
            if (l2 != null)
            {
                foreach (Polyline plin in l2)
                {
                    sp.Add(plin.ToNurbsCurve(), new GH_Path(5));
                }
            }
            if (l3 != null)
            {
                foreach (Polyline plin in l3)
                {
                    op.Add(plin.ToNurbsCurve(), new GH_Path(5));
                }
            }
            // display DWL
            foreach (Curve dwl in DWL)
            {
                fp.Add(Curve.ProjectToPlane(dwl, Plane.WorldXY), new GH_Path(4));
                sp.Add(Curve.ProjectToPlane(dwl, Plane.WorldZX), new GH_Path(4));
                op.Add(Curve.ProjectToPlane(dwl, Plane.WorldYZ), new GH_Path(4));
            }
            // display buttocks
            foreach (Curve buttock in buttocks)
            {
                fp.Add(Curve.ProjectToPlane(buttock, Plane.WorldXY), new GH_Path(2));
                sp.Add(Curve.ProjectToPlane(buttock, Plane.WorldZX), new GH_Path(2));
                op.Add(Curve.ProjectToPlane(buttock, Plane.WorldYZ), new GH_Path(2));
                // mirroed halves
                buttock.Transform(Transform.Mirror(new Plane(hull.FoR.Origin, hull.FoR.YAxis)));
                op.Add(Curve.ProjectToPlane(buttock, Plane.WorldYZ), new GH_Path(2));
            }
            // display waterlines
            foreach (Curve wl in waterlines)
            {
                fp.Add(Curve.ProjectToPlane(wl, Plane.WorldXY), new GH_Path(3));
                sp.Add(Curve.ProjectToPlane(wl, Plane.WorldZX), new GH_Path(3));
                op.Add(Curve.ProjectToPlane(wl, Plane.WorldYZ), new GH_Path(3));
                // mirroed halves
                wl.Transform(Transform.Mirror(new Plane(hull.FoR.Origin, hull.FoR.YAxis)));
                op.Add(Curve.ProjectToPlane(wl, Plane.WorldYZ), new GH_Path(3));
            }
            // display sections
            for (int i=0; i < sections.Count; i++)
            {
                fp.Add(Curve.ProjectToPlane(sections[i], Plane.WorldXY), new GH_Path(1));
                sp.Add(Curve.ProjectToPlane(sections[i], Plane.WorldZX), new GH_Path(1));
                // Display mode 1 mirrors only the sections past the middle of the list. With 6
                // sections, Count/2 is 3, so indices 4 and 5 flip and index 3 stays.
                if (displaySections == 1 || displaySections == 2)
                {
                    if (i > sections.Count / 2)
                    {
                        sections[i].Transform(Transform.Mirror(hull.FoR.Origin, hull.FoR.YAxis));
                    }

                }
                // Mode 2 mirrors again, so in the 6-section example indices 0 to 3 end up mirrored
                // and 4 and 5 are back in place. Mode 3 mirrors all of them and mode 0 none. The
                // top and side projections were taken before this step, so only the stern view
                // shows the mirroring.
                if (displaySections == 2 || displaySections == 3)
                {
                    sections[i].Transform(Transform.Mirror(hull.FoR.Origin, hull.FoR.YAxis));
                }

                op.Add(Curve.ProjectToPlane(sections[i], Plane.WorldYZ), new GH_Path(1));
            }

            // sheets layout
            // bounding boxes
            BoundingBox hullBB = hull.Hull.GetBoundingBox(true);
            // The margin around every sheet is a sixth of the hull length along X. A 12 m hull
            // gives a border of 2 m, and order shifts curves by that border from the sheet corner.
            double border = (hullBB.Max.X - hullBB.Min.X) / 6;
            Vector3d order = new Vector3d(border, border, 0);
            // axis lines
            Line l = new Line(hullBB.Min, hullBB.Max);
            Curve l1Top = l.ToNurbsCurve();
            l1Top = Curve.ProjectToPlane(l1Top, Plane.WorldXY);
            l1Top = Curve.ProjectToPlane(l1Top, Plane.WorldZX);
            // extending the line a little bit further
            l1Top.Transform(Transform.Scale(l1Top.PointAt(l1Top.Domain.Max / 2), (l1Top.GetLength() + border / 1.3) / l1Top.GetLength()));
            Curve l1Front = l.ToNurbsCurve();
            l1Front = Curve.ProjectToPlane(l1Front, Plane.WorldYZ);
            l1Front = Curve.ProjectToPlane(l1Front, Plane.WorldZX);
            l1Front.Transform(Transform.Scale(l1Front.PointAt(l1Front.Domain.Max / 2), (l1Front.GetLength() + border / 1.3) / l1Front.GetLength()));
            Curve l1Side = l.ToNurbsCurve();
            l1Side = Curve.ProjectToPlane(l1Side, Plane.WorldXY);
            l1Side = Curve.ProjectToPlane(l1Side, Plane.WorldYZ);
            l1Side.Transform(Transform.Scale(l1Side.PointAt(l1Side.Domain.Max / 2), (l1Side.GetLength() + border / 1.3) / l1Side.GetLength()));
            // The side view gets its own copy because each tree is transformed separately later,
            // and a curve shared by two trees would receive both sets of transforms.
            Curve l2Top = l1Top.DuplicateCurve();
            fp.Add(l1Top, new GH_Path(6));
            sp.Add(l2Top, new GH_Path(6));
            op.Add(l1Front, new GH_Path(6));
            op.Add(l1Side, new GH_Path(6));
            // rectangles and center lines
            Transform flipToFront = Transform.Rotation(Vector3d.YAxis, Vector3d.ZAxis * -1, Point3d.Origin);
            for (int i = 0; i < sp.BranchCount; i++)
            {
                foreach (Curve crv in sp.Branch(i))
                {
                    crv.Transform(flipToFront);
                }
            }
            BoundingBox sideBB = new BoundingBox();
            // The side bounding box unions every curve except those in the last branch, the
            // extended support lines, so the sheet fits the drawing itself. The first curve of
            // branch 0 seeds the box.
            for (int i = 0; i < sp.BranchCount - 1; i++)
            {
                for (int j = 0; j < sp.Branch(i).Count; j++)
                {
                    if (j == 0 && i == 0)
                    {
                        sideBB = sp.Branch(i)[j].GetBoundingBox(true);
                    }
                    else
                    {
                        sideBB.Union(sp.Branch(i)[j].GetBoundingBox(true));
                    }
                }
            }
            // The sheet rectangle starts at the origin and is the drawing size plus a border on
            // each side. orderRc moves the drawing's lower-left corner to (border, border) inside
            // it.
            Rectangle3d rc = new Rectangle3d(Plane.WorldXY, Point3d.Origin, new Point3d((sideBB.Max.X - sideBB.Min.X) + border * 2, (sideBB.Max.Y - sideBB.Min.Y) + border * 2, 0));
            sh.Add(rc.ToNurbsCurve());
            Transform orderRc = Transform.Translation(new Vector3d(sideBB.Min) * -1 + order);
            for (int i = 0; i < sp.BranchCount; i++)
            {
                foreach (Curve crv in sp.Branch(i))
                {
                    crv.Transform(orderRc);
                }
            }
            // For the stern view, X is first turned to Y (and Y to -X) about the Z axis, then
            // flipToFront turns Z into Y. A point (0, y, z) thus ends at (-y, z, 0), with beam
            // along X and height along Y.
            Transform flipRight = Transform.Rotation(Vector3d.XAxis, Vector3d.YAxis, Point3d.Origin);
            for (int i = 0; i < op.BranchCount; i++)
            {
                foreach (Curve crv in op.Branch(i))
                {
                    crv.Transform(flipRight);
                    crv.Transform(flipToFront);
                }
            }
            // Same bounding-box rule as the side view, again leaving out the support lines.
            BoundingBox sternBB = new BoundingBox();
            for (int i = 0; i < op.BranchCount - 1; i++)
            {
                for (int j = 0; j < op.Branch(i).Count; j++)
                {
                    if (j == 0 && i == 0)
                    {
                        sternBB = op.Branch(i)[j].GetBoundingBox(true);
                    }
                    else
                    {
                        sternBB.Union(op.Branch(i)[j].GetBoundingBox(true));
                    }
                }
            }
            Rectangle3d rc1 = new Rectangle3d(Plane.WorldXY, Point3d.Origin, new Point3d((sternBB.Max.X - sternBB.Min.X) + border * 2, (sternBB.Max.Y - sternBB.Min.Y) + border * 2, 0));
            // The stern sheet is shifted right by the hull length plus two borders, the width of a
            // sheet built on hullBB. Its curves get the same shift on top of the (border, border)
            // offset.
            rc1.Transform(Transform.Translation(new Vector3d((hullBB.Max.X - hullBB.Min.X) + border * 2, 0, 0)));
            sh.Add(rc1.ToNurbsCurve());
            Transform orderRc1 = Transform.Translation(new Vector3d(sternBB.Min) * -1 + order + new Vector3d((hullBB.Max.X - hullBB.Min.X) + border * 2, 0, 0));
            for (int i = 0; i < op.BranchCount; i++)
            {
                foreach (Curve crv in op.Branch(i))
                {
                    crv.Transform(orderRc1);
                }
            }
            // The top sheet is sized from the hull bounding box rather than from its curves and
            // sits above the side sheet. Its curves move so the hull's lower-left corner lands one
            // border in from the sheet's left and bottom edges.
            Rectangle3d rc2 = new Rectangle3d(Plane.WorldXY, Point3d.Origin, new Point3d((hullBB.Max.X - hullBB.Min.X) + border * 2, (hullBB.Max.Y - hullBB.Min.Y) + border * 2, 0));
            rc2.Transform(Transform.Translation(new Vector3d(0, sideBB.Max.Y - sideBB.Min.Y + border * 2, 0)));
            sh.Add(rc2.ToNurbsCurve());
            Transform orderRc2 = Transform.Translation(new Vector3d(hullBB.Min.X, hullBB.Min.Y, 0) * -1 + new Vector3d(border, sideBB.Max.Y - sideBB.Min.Y + border * 3, 0));
            for (int i = 0; i < fp.BranchCount; i++)
            {
                foreach (Curve crv in fp.Branch(i))
                {
                    crv.Transform(orderRc2);
                }
            }
            // Outputs are set before baking, so the component delivers the same curves whether or
            // not Bake is pressed.
            DA.SetDataTree(0, sh);
            DA.SetDataTree(1, op);
            DA.SetDataTree(2, sp);
            DA.SetDataTree(3, fp);

            if (!bake)
            {
                return;
            }
            // The parent layer name joins the hull name with the bake timestamp. Its index is then
            // looked up by that name to get the Id the child layers hang from.
            Layer parent = new Layer();
            parent.Default();
            parent.Color = System.Drawing.Color.Black;
            parent.Name = hull.Name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            RhinoDoc.ActiveDoc.Layers.Add(parent);
            int parentIndex = RhinoDoc.ActiveDoc.Layers.FindByFullPath(parent.Name, -1);
            Guid parentId = RhinoDoc.ActiveDoc.Layers[parentIndex].Id;
            string[] names = { "Edges", "Sections", "Buttocks", "Waterlines", "DWL", "Silhouettes", "Support lines" };
            System.Drawing.Color[] colors = { System.Drawing.Color.Blue,
                                              System.Drawing.Color.Red,
                                              System.Drawing.Color.Green,
                                              System.Drawing.Color.Lime,
                                              System.Drawing.Color.Yellow,
                                              System.Drawing.Color.White,
                                              System.Drawing.Color.Cyan};
            // Child layer i takes names[i] and colors[i], and i matches tree path i, so Edges hold
            // branch 0 and Support lines branch 6.
            for (int i = 0; i < names.Length; i++)
            {
                Layer child = new Layer();
                child.Default();
                child.Color = colors[i];
                child.Name = names[i];
                child.ParentLayerId = parentId;
                RhinoDoc.ActiveDoc.Layers.Add(child);
            }
            // editing later cuz group need to be in the right order for faster displaying
            for (int i = 0; i < names.Length; i++)
            {
                // Each child is made current by its full path parent::child before its curves from
                // the three views are added, so the new objects land on that layer.
                RhinoDoc.ActiveDoc.Layers.SetCurrentLayerIndex(RhinoDoc.ActiveDoc.Layers.FindByFullPath(parent.Name + "::" + names[i], -1), true);
                foreach (Curve crv in fp.Branch(i))
                {
                    RhinoDoc.ActiveDoc.Objects.Add(crv);
                }
                foreach (Curve crv in sp.Branch(i))
                {
                    RhinoDoc.ActiveDoc.Objects.Add(crv);
                }
                foreach (Curve crv in op.Branch(i))
                {
                    RhinoDoc.ActiveDoc.Objects.Add(crv);
                }
            }
            // The current layer is set back to the parent, where the sheet rectangles are placed.
            RhinoDoc.ActiveDoc.Layers.SetCurrentLayerIndex(RhinoDoc.ActiveDoc.Layers.FindByFullPath(parent.Name, -1), true);
            foreach (Curve crv in sh.Branch(0))
            {
                RhinoDoc.ActiveDoc.Objects.Add(crv);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Linesplan24x24; }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{7FA78AA0-F7D2-49A9-800C-9C1AA9D10005}"); }
        }
    }
}
