/*
 * Draws data carried by a list of SFHull objects in the viewport. It shows the CB and CG points
 * with opposite vertical arrows, CPA with its PAcurves, CF with its DWL curves, and the hull's
 * Brep edges. Each group appears only when its toggle is true and, for points, when the point is
 * set. All drawing goes to one display object that is refilled on each solve, follows the
 * component's hidden state, and is released when the component is removed.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Display;

namespace Swordfish.Display
{
    public class Ghc_HydroPreview : GH_Component
    {
        /// <summary>
        /// Shared by SolveInstance, which refills it, and by ExpirePreview and RemovedFromDocument,
        /// which toggle and release it.
        /// </summary>
        private CustomDisplay mydisplay = new CustomDisplay(notSelectedGet: false);
        private bool isHidden;
        public Ghc_HydroPreview()
          : base("SF_HydroPreview", "SF_HydroPreview",
              @"Use this component to visualize forces and data of a hull",
              "Swordfish", "Display")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override void ExpirePreview(bool redraw)
        {
            base.ExpirePreview(redraw);
            isHidden = Hidden;
            mydisplay.Enabled = !isHidden;
        }
        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            mydisplay.Clear();
            mydisplay.Dispose();
            Rhino.RhinoApp.Wait();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Inputs 1 to 6 are optional with defaults of true and 600, so connecting only a hull
            // list shows every group at the default size.
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull to display", GH_ParamAccess.list);
            pManager.AddBooleanParameter("show_B", "show_B", @"Set True to display the CB point",GH_ParamAccess.item,true);
            pManager.AddBooleanParameter("show_G", "show_G", "Set True to display the CG point", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("show_CF", "show_CF", "Set True to display DWL curves and CF point", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("show_CPA", "show_CPA", "Set True to display PAcurves and CPA point", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("show_Edge", "show_Edge", "Set True to display Brep edges", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Size", "S", "Size of text. Vector size is proportional to text size.", GH_ParamAccess.item, 600);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager){
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<SFHull> sFHulls = new List<SFHull>();
            DA.GetDataList(0, sFHulls);
            // Size is read by parameter name. It sets the text height, and arrows are seven times
            // that length, so the default of 600 gives 4200.
            double size = 600;
            DA.GetData("Size", ref size);
            bool show_B = false;
            DA.GetData(1, ref show_B);
            bool show_G = false;
            DA.GetData(2, ref show_G);
            bool show_CF = false;
            DA.GetData(3, ref show_CF);
            bool show_CPA = false;
            DA.GetData(4, ref show_CPA);
            bool show_Edge = false;
            DA.GetData(5, ref show_Edge);

            // Clearing before drawing keeps earlier solutions from piling up in the viewport.
            mydisplay.Clear();
            mydisplay.Enabled = !isHidden;

            

            for (int i = 0; i < sFHulls.Count; i++)
            {
                var hull = sFHulls[i];
                // Null entries in the hull list are skipped.
                if (hull != null)
                {
                    // A point is drawn only if it is not Unset and its text form is not "0,0,0",
                    // so a hull whose CB sits at the origin shows no B marker.
                    if ((hull.CB.ToString() != "0,0,0") & (hull.CB != Point3d.Unset) & show_B)
                    {
                        // A plane with normal (1, -1, 0) turns the label to face a diagonal
                        // direction in plan.
                        Plane plane = new Plane(hull.CB, new Vector3d(1, -1, 0));
                        Text3d label = new Text3d(" B", plane, size);
                        mydisplay.AddText(label, System.Drawing.Color.Blue);
                        // CB's arrow points up and CG's arrow points down with the same length, so
                        // the two read as opposing vertical forces.
                        mydisplay.AddVector(hull.CB, Vector3d.ZAxis * size * 7, System.Drawing.Color.Blue);
                        mydisplay.AddPoint(hull.CB, System.Drawing.Color.Blue);
                    }
                    if ((hull.CG.ToString() != "0,0,0") & (hull.CG != Point3d.Unset) & show_G)
                    {
                        Plane plane2 = new Plane(hull.CG, new Vector3d(1, -1, 0));
                        Text3d label2 = new Text3d(" G", plane2, size);
                        mydisplay.AddText(label2, System.Drawing.Color.Green);
                        mydisplay.AddVector(hull.CG, -Vector3d.ZAxis * size * 7, System.Drawing.Color.Green);
                        mydisplay.AddPoint(hull.CG, System.Drawing.Color.Green);
                    }
                    if ((hull.CPA.ToString() != "0,0,0") & (hull.CPA != Point3d.Unset) & show_CPA)
                    {
                        // CPA's label stands upright in the XZ plane, while CF's label below lies
                        // flat in the XY plane.
                        Plane plane3 = new Plane(hull.CPA, Vector3d.XAxis, Vector3d.ZAxis);
                        Text3d label3 = new Text3d("\nCPA", plane3, size);
                        mydisplay.AddText(label3, System.Drawing.Color.Red);
                        mydisplay.AddPoint(hull.CPA, System.Drawing.Color.Red);
                        foreach (var tempcurve in hull.PAcurves)
                        {
                            mydisplay.AddCurve(tempcurve, System.Drawing.Color.Red,1);
                        }
                    }
                    if ((hull.CF.ToString() != "0,0,0") & (hull.CF != Point3d.Unset) & show_CF)
                    {
                        Plane plane3 = new Plane(hull.CF, Vector3d.XAxis, Vector3d.YAxis);
                        Text3d label3 = new Text3d(" CF", plane3, size);
                        mydisplay.AddText(label3, System.Drawing.Color.Yellow);
                        mydisplay.AddPoint(hull.CF, System.Drawing.Color.Yellow);
                        foreach(var tempcurve in hull.DWL)
                        {
                            mydisplay.AddCurve(tempcurve, System.Drawing.Color.Yellow,1);
                        }
                    }
                    // Edge drawing is independent of the point checks, so edges appear even when
                    // all of the hull's points are unset.
                    if (show_Edge) 
                    { 
                        foreach(var c in hull.Hull.DuplicateEdgeCurves(false))
                        {
                            mydisplay.AddCurve(c, System.Drawing.Color.White,1);
                        }
                    }
                }
            }            
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Hydro_PREVIEW;
        public override Guid ComponentGuid => new Guid("78CC74CB-DA68-4B9F-9D5D-E7B377364D67");
    }

}
