/*
 * Draws the aft perpendicular, midship and forward perpendicular markers of a half hull as
 * viewport-only lines and text, with no outputs. Cutting the hull with the world XY plane gives
 * the waterline, whose bounding box flattened to y = 0 yields a line along X from the aft end to
 * the forward end. Short vertical and transverse ticks with labels go at both ends and at midship,
 * where the vertical tick starts on the keel. Hiding the component toggles the display, and
 * removing it clears and disposes it.
 */
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

using System;
using Grasshopper.Kernel;
using Rhino.Display;

namespace Swordfish.Display
{
    public class Ghc_ApMsFp : GH_Component
    {
 
        /// <summary>
        /// Holds every line and label drawn; it is cleared at the start of each solve so only the
        /// latest result stays on screen.
        /// </summary>
        private CustomDisplay mydisplay = new CustomDisplay(notSelectedGet: false);
        private bool isHidden;
        public Ghc_ApMsFp()
          : base("SF ApMsFp", "SF_ApMsFp",
              @"Use this component to display Ap, Ms and Fp of the hull.",
              "Swordfish", "Display")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Copies the component's Hidden flag into the display whenever the preview expires, so
        /// hiding stops drawing without a new solve.
        /// </summary>
        public override void ExpirePreview(bool redraw)
        {
            base.ExpirePreview(redraw);
            isHidden = Hidden;
            mydisplay.Enabled = !isHidden;
        }
        /// <summary>
        /// Clears and disposes the display when the component leaves the document, so its geometry
        /// no longer draws.
        /// </summary>
        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            mydisplay.Clear();
            mydisplay.Dispose();
            Rhino.RhinoApp.Wait();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("HH","Half Hull","Half Hull as a Brep", GH_ParamAccess.item);
            pManager.AddColourParameter("C", "Color", "Color of objects rapresentation.", GH_ParamAccess.item, System.Drawing.Color.White);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager){
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            mydisplay.Enabled = !isHidden;
            mydisplay.Clear();            

            SFLicence lic = new SFLicence();
            lic.GetExpDate();
            string errmsg = lic.GetErrorMessage();
            if (!lic.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, errmsg);
                return;
            }
            Message = lic.GetVersion();

            Brep hh = null;
            DA.GetData(0, ref hh);
            System.Drawing.Color c = new System.Drawing.Color();
            DA.GetData(1, ref c);

            double tol = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            // The cut at Z = 0 is taken as the design waterline; if it yields no curve, the solve
            // stops with a warning.
            Intersection.BrepPlane(hh, Plane.WorldXY, tol, out Curve[] dwl, out Point3d[] pts);
            if (dwl.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Problem getting dwl");
                return;
            }
            // The box of all waterline pieces spans the full waterline length even when the cut
            // yields several curves.
            BoundingBox bbox = dwl[0].GetBoundingBox(true);
            if (dwl.Length > 1)
            {
                for (int i = 1; i < dwl.Length; i++)
                {
                    bbox.Union(dwl[i].GetBoundingBox(true));
                }
            }
            // Projecting onto the ZX plane drops Y, leaving a line from the lowest X corner (AP)
            // to the highest X corner (FP); its length L sets every tick length to L/5.
            Line MAINLINE = new Line(bbox.Min, bbox.Max);
            MAINLINE.Transform(Transform.PlanarProjection(Plane.WorldZX));
            Line z1 = new Line(MAINLINE.From, Vector3d.ZAxis, MAINLINE.Length/5);
            Line y1 = new Line(MAINLINE.From, Vector3d.YAxis, MAINLINE.Length / 5);
            Line z2 = new Line(MAINLINE.To, Vector3d.ZAxis, MAINLINE.Length/5);
            Line y2 = new Line(MAINLINE.To, Vector3d.YAxis, MAINLINE.Length / 5);
            Plane msPlane = new Plane(MAINLINE.PointAtLength(MAINLINE.Length / 2), Vector3d.XAxis);
            BrepEdgeList edges = hh.Edges;
            Curve baseline = null;
            Point3d baselineMid = Point3d.Unset;
            // The edge whose midpoint is lowest in Z is taken as the keel line.
            foreach (var rawcurve in edges)
            {
                Curve c1 = rawcurve.DuplicateCurve();
                if (baseline is null)
                {
                    baseline = c1;
                    baselineMid = c1.PointAtLength(c1.GetLength() / 2);
                }
                else
                {
                    Point3d testpt = c1.PointAtLength(c1.GetLength() / 2);
                    if (testpt.Z < baselineMid.Z)
                    { baseline = c1; baselineMid = testpt; }
                }
            }
            var keelCrossings = Intersection.CurvePlane(baseline, msPlane, tol);
            Point3d MS = new Point3d();
            // Only a single crossing of the keel with the midship plane is used; with none or
            // several, MS falls back to the middle of the waterline line.
            if (keelCrossings.Count == 1)
            {
                MS = keelCrossings[0].PointA;
            }
            else
            {
                MS = MAINLINE.PointAtLength(MAINLINE.Length / 2);
            }
            // A length of L/5 − MS.Z brings the top to Z = L/5, level with the end ticks. For
            // example, with L = 50 and the keel at Z = −3, the tick is 13 long and ends at Z = 10.
            Line mm = new Line(MS, Vector3d.ZAxis, (MAINLINE.Length / 5) - MS.Z);
            Line ym = new Line(MAINLINE.PointAtLength(MAINLINE.Length / 2), Vector3d.YAxis, MAINLINE.Length / 5);

            Plane labelPlane = new Plane();
            Text3d label = new Text3d("0", Plane.WorldXY, 100);
            // Text height, and the gap between each tick tip and its label, are both 1/75 of the
            // box's X extent.
            double sizeratio = (bbox.Diagonal.X / 75);

            mydisplay.AddLine(z1, c);
            // Labels on vertical ticks stand in the XZ plane and labels on transverse ticks lie in
            // the XY plane, each shifted one text height beyond the tick end.
            labelPlane = new Plane(z1.To, Vector3d.XAxis, Vector3d.ZAxis);
            labelPlane.Translate(Vector3d.ZAxis * sizeratio);
            label = new Text3d("AP", labelPlane, sizeratio);
            mydisplay.AddText(label, c);
            mydisplay.AddLine(y1, c);
            labelPlane = new Plane(y1.To, Vector3d.XAxis, Vector3d.YAxis);
            labelPlane.Translate(Vector3d.YAxis * sizeratio);
            label = new Text3d("AP", labelPlane, sizeratio);
            mydisplay.AddText(label, c);
            mydisplay.AddLine(z2, c);
            labelPlane = new Plane(z2.To, Vector3d.XAxis, Vector3d.ZAxis);
            labelPlane.Translate(Vector3d.ZAxis * sizeratio);
            label = new Text3d("FP", labelPlane, sizeratio);
            mydisplay.AddText(label, c);
            mydisplay.AddLine(y2, c);
            labelPlane = new Plane(y2.To, Vector3d.XAxis, Vector3d.YAxis);
            labelPlane.Translate(Vector3d.YAxis * sizeratio);
            label = new Text3d("FP", labelPlane, sizeratio);
            mydisplay.AddText(label, c);
            mydisplay.AddLine(mm, c);
            labelPlane = new Plane(mm.To, Vector3d.XAxis, Vector3d.ZAxis);
            labelPlane.Translate(Vector3d.ZAxis * sizeratio);
            label = new Text3d("MS", labelPlane, sizeratio);
            mydisplay.AddText(label, c);
            mydisplay.AddLine(ym, c);
            labelPlane = new Plane(ym.To, Vector3d.XAxis, Vector3d.YAxis);
            labelPlane.Translate(Vector3d.YAxis * sizeratio);
            label = new Text3d("MS", labelPlane, sizeratio);
            mydisplay.AddText(label, c);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ApMsFp_24;
        public override Guid ComponentGuid => new Guid("35DA7007-306F-4484-8BA1-7D7328924AB5");
    }
}
