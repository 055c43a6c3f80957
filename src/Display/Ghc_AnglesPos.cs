/*
 * Annotates a half hull with three angles at a section chosen by a number, drawing into a viewport
 * conduit and producing no outputs. After a license check, SolveInstance cuts the Brep with the
 * world XY plane to get the waterline. It places a plane normal to X at a fraction along the
 * waterline's bounding-box diagonal and cuts the hull there again. At the single crossing of the
 * two cuts it draws the section's flare against -Y in red and the waterline tangent against X in
 * yellow. The lowest Brep edge gives a keel tangent against X, drawn in blue at the section's
 * lower end. Unlike Ghc_AnglesCrv, the cut curves themselves are not drawn.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Swordfish.Display
{

    public class Ghc_AnglesPos : GH_Component
    {

        /// <summary>
        /// Copy of Hidden kept so the conduit's Enabled state can be set from it in ExpirePreview
        /// and SolveInstance.
        /// </summary>
        private bool isHidden;
        /// <summary>
        /// Created once with the component and cleared at the start of every solve, so it only ever
        /// shows the latest result.
        /// </summary>
        private CustomDisplay mydisplay = new CustomDisplay(false);

        public Ghc_AnglesPos() : base("SF Angles Position", "SF_AnglesPos", "Analyze the angles at a specific position.", "Swordfish", "Display")
        {

        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Toggling the preview switches the conduit without recomputing the angles.
        /// </summary>
        public override void ExpirePreview(bool redraw)
        {
            base.ExpirePreview(redraw);
            isHidden = Hidden;
            mydisplay.Enabled = !isHidden;
        }

        /// <summary>
        /// Disposing the conduit here stops its geometry from staying in the viewports after the
        /// component is deleted.
        /// </summary>
        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            mydisplay.Clear();
            mydisplay.Dispose();
            RhinoApp.Wait();
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("HH", "Half Hull", "Half Hull as a Brep", GH_ParamAccess.item);
            // The fraction runs from the bounding box's Max corner (0) to its Min corner (1).
            pManager.AddNumberParameter("P", "Position", "Position from 0 to 1 where to analize the hull.", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            mydisplay.Enabled = !isHidden;
            // An early return after this point leaves the conduit with whatever was added before
            // it.
            mydisplay.Clear();

            SFLicence SFSL = new();
            SFSL.GetExpDate();
            string TempMessage = SFSL.GetErrorMessage();
            // The error text is fetched before the check and reported only on failure, with
            // nothing drawn.
            if (SFSL.CheckLicence() is false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TempMessage);
                return;
            }
            else
            {
                Message = SFSL.GetVersion();
            }



            // Retrieve input
            Brep? brep = null;
            DA.GetData(0, ref brep);
            // 0.5 is the starting value, replaced when GetData reads one.
            double pos = 0.5;
            DA.GetData(1, ref pos);

            isHidden = Hidden;

            // The active document's absolute tolerance drives every intersection that follows.
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            var curvelist = new List<Curve>();

            Line vline, hline;
            hline = new Line();
            vline = new Line();
            Plane textplane = new Plane();
            Text3d text = new Text3d("0", Plane.WorldXY, 100);
            Vector3d tvec = new Vector3d();
            Arc tarc = new Arc();
            Plane plane = new Plane();

            Curve? DWL = null;
            // Intersect the brep at world xy plane
            Rhino.Geometry.Intersect.Intersection.BrepPlane(brep, Plane.WorldXY, tol, out var curve, out var points);
            // No curve at Z = 0, or a waterline in several pieces, ends the solve with an error.
            if (curve.Length != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This component can run with a single dwl curve.");
                return;
            }
            else
            {
                DWL = curve[0].DuplicateCurve();
            }



            var dwlbbox =DWL.GetBoundingBox(true);
            var diag = new Line(dwlbbox.Max, dwlbbox.Min);


            // The diagonal runs from Max to Min, so for a waterline spanning X 0 to 10, pos 0.25
            // puts the cut at X 7.5. The plane's normal is -X, so only the X of that point sets
            // the section.
            plane = new Plane(diag.PointAtLength(diag.Length * pos), -Vector3d.YAxis, Vector3d.ZAxis);

            Curve? SEC = null;



            // For a 12-unit waterline, rays are 1.2 long, arcs have radius 0.9 and labels are 0.12
            // high.
            double measure = dwlbbox.Diagonal.X / 10;
            double fm = dwlbbox.Diagonal.X / 100;


            Rhino.Geometry.Intersect.Intersection.BrepPlane(brep, plane, tol, out curve, out points);
            if (curve.Length != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This component can run with a single section curve.");
                return;
            }
            else
            {
                SEC = curve[0].DuplicateCurve();
            }

            // ParameterA belongs to the waterline and ParameterB to the section, and PointA
            // anchors the red and yellow angles.
            CurveIntersections intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(DWL, SEC, tol, tol);
            if (intersections.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This component can run with a single intersection section-curve.");
                return;
            }
            IntersectionEvent ev = intersections[0];


            // The flare angle against -Y is taken on the tangent flipped upward, the one drawn.
            Vector3d checkdir = SEC.TangentAt(ev.ParameterB);
            if (checkdir.Z < 0)
                checkdir.Reverse();
            // VectorAngle gives 0 to π radians, so the label reads 0 to 180 degrees; it is
            // converted back to radians only for the arc.
            double hanglef = Vector3d.VectorAngle(checkdir, -Vector3d.YAxis);
            hanglef = hanglef * 180 / Math.PI;
            vline = new Line(ev.PointA, -Vector3d.YAxis * measure);
            hline = new Line(ev.PointA, checkdir * measure);
            // The arc starts along the plane's X axis (-Y) and sweeps toward +Z, ending on the
            // upward tangent.
            tarc = new Arc(plane, ev.PointA, measure * 0.75, hanglef * Math.PI / 180);
            mydisplay.AddLine(vline, Color.Red);
            mydisplay.AddLine(hline, Color.Red);
            mydisplay.AddArc(tarc, Color.Red);
            // The label is placed at the tip of the -Y ray, shifted four text heights along -Y and
            // half a height up.
            textplane = new Plane(vline.To, Vector3d.YAxis, Vector3d.ZAxis);
            tvec = new Vector3d(0, fm * -4, fm * 0.5);
            textplane.Transform(Transform.Translation(tvec));
            text = new Text3d(Math.Round(hanglef, 2).ToString(), textplane, fm);
            mydisplay.AddText(text, Color.Red);


            Vector3d checkang = DWL.TangentAt(ev.ParameterA);
            double vanglef = Vector3d.VectorAngle(checkang, Vector3d.XAxis);
            vanglef = vanglef * 180 / Math.PI;
            // For a tangent with positive Y, both the ray and the arc's start are reversed, so the
            // drawing stays on the -Y side while the angle value stays the same.
            if (checkang.Y > 0)
            {
                plane = new Plane(ev.PointA, -Vector3d.XAxis, -Vector3d.YAxis);
                vline = new Line(ev.PointA, -Vector3d.XAxis * measure);
                hline = new Line(ev.PointA, -checkang * measure);
                tarc = new Arc(plane, ev.PointA, measure * 0.75, vanglef * Math.PI / 180);
                // Only this branch offsets the yellow label, along -X and slightly along +Y.
                tvec = new Vector3d(fm * -4, fm * 0.5, 0);
            }
            else
            {
                plane = new Plane(ev.PointA, Vector3d.XAxis, -Vector3d.YAxis);
                vline = new Line(ev.PointA, Vector3d.XAxis * measure);
                hline = new Line(ev.PointA, checkang * measure);
                tarc = new Arc(plane, ev.PointA, measure * 0.75, vanglef * Math.PI / 180);
                tvec = new Vector3d(0, 0, 0);
            }
            mydisplay.AddLine(vline, Color.Yellow);
            mydisplay.AddLine(hline, Color.Yellow);
            mydisplay.AddArc(tarc, Color.Yellow);
            textplane = new Plane(hline.To, Vector3d.XAxis, Vector3d.YAxis);
            textplane.Transform(Transform.Translation(tvec));
            text = new Text3d(Math.Round(vanglef, 2).ToString(), textplane, fm);
            mydisplay.AddText(text, Color.Yellow);

            var edges = brep.Edges;
            Curve? KEEL = null;
            Point3d KEELPOINT = Point3d.Unset;
            // The edge with the lowest mid-length point in Z becomes the keel; ties keep the first
            // one found.
            foreach (var e in edges)
            {
                var tedge = e.DuplicateCurve();
                if (KEEL == null)
                {
                    KEEL = tedge;
                    KEELPOINT = tedge.PointAtLength(tedge.GetLength() / 2);
                }
                else
                {
                    var tpoint = tedge.PointAtLength(tedge.GetLength() / 2);
                    if (tpoint.Z < KEELPOINT.Z)
                    {
                        KEEL = tedge;
                        KEELPOINT = tpoint;
                    }
                }
            }

            // Reversing when the start is lower makes the end point the section's lower end.
            if (SEC.PointAtStart.Z < SEC.PointAtEnd.Z)
                SEC.Reverse();

            // The keel tangent is read where the keel comes closest to the section's lower end.
            KEEL.ClosestPoint(SEC.PointAtEnd, out var KEELPARAM);
            var bakvec = KEEL.TangentAt(KEELPARAM);

            // The warning fires when the keel tangent has a Y component above 0.01 either way.
            if (Math.Abs(bakvec.Y) > 0.01)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Attenzione chiglia non perfettamente lungo il piano XZ");
            }

            double bakang = Vector3d.VectorAngle(bakvec, Vector3d.XAxis);
            bakang = bakang * 180 / Math.PI;
            // An upward keel tangent is drawn reversed from -X, so in both branches the blue ray
            // and arc point downward with the same angle value.
            if (bakvec.Z > 0)
            {
                plane = new Plane(SEC.PointAtEnd, -Vector3d.XAxis, -Vector3d.ZAxis);
                vline = new Line(SEC.PointAtEnd, -Vector3d.XAxis * measure);
                hline = new Line(SEC.PointAtEnd, -bakvec * measure);
                tarc = new Arc(plane, SEC.PointAtEnd, measure * 0.75, bakang * Math.PI / 180);
                tvec = new Vector3d(fm * -4, 0, fm * 0.5);
            }
            else
            {
                plane = new Plane(SEC.PointAtEnd, Vector3d.XAxis, -Vector3d.ZAxis);
                vline = new Line(SEC.PointAtEnd, Vector3d.XAxis * measure);
                hline = new Line(SEC.PointAtEnd, bakvec * measure);
                tarc = new Arc(plane, SEC.PointAtEnd, measure * 0.75, bakang * Math.PI / 180);
                tvec = new Vector3d(0, 0, 0);
            }

            mydisplay.AddLine(vline, Color.Blue);
            mydisplay.AddLine(hline, Color.Blue);
            mydisplay.AddArc(tarc, Color.Blue);
            // The blue label lies parallel to XZ at the ray tip and is shifted only in the upward
            // branch.
            textplane = new Plane(hline.To, Vector3d.XAxis, Vector3d.ZAxis);
            textplane.Transform(Transform.Translation(tvec));
            text = new Text3d(Math.Round(bakang, 2).ToString(), textplane, fm);
            mydisplay.AddText(text, Color.Blue);


        }

        protected override Bitmap Icon => Properties.Resources.Angles_24;

        public override Guid ComponentGuid => new Guid("1053C1A2-F90D-44F2-B859-E5B6EA037998");
    }
}
