/*
 * Annotates a half hull with three angles at a cut placed by a section curve, drawing into a
 * viewport conduit and producing no outputs. After a license check, SolveInstance cuts the Brep
 * with the world XY plane to get the waterline, and with a plane normal to X through the section
 * curve's mid-length point. It then takes the single crossing of the two cuts. There it measures
 * the section tangent against -Y (red) and the waterline tangent against X (yellow). The lowest
 * Brep edge gives a keel tangent, measured against X at the section's lower end (blue). All lines,
 * arcs and labels share one CustomDisplay, which SolveInstance clears first and ExpirePreview
 * switches on or off from the component's Hidden flag.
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
    public class Ghc_AnglesCrv : GH_Component
    {

        /// <summary>
        /// Copy of Hidden, refreshed in ExpirePreview and SolveInstance, so the conduit's Enabled
        /// state follows the preview toggle between solves.
        /// </summary>
        private bool isHidden;
        /// <summary>
        /// One conduit for the component's lifetime: each solve clears and refills it rather than
        /// creating a new one.
        /// </summary>
        private CustomDisplay mydisplay = new CustomDisplay(false);

        public Ghc_AnglesCrv() : base("SF Angles Section ", "SF_AnglesCrv", "Analyze the angles at a specific section curve.", "Swordfish", "Display")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Runs when the preview is toggled, so hiding or showing the component turns the drawing
        /// off or on without a new solve.
        /// </summary>
        public override void ExpirePreview(bool redraw)
        {
            base.ExpirePreview(redraw);
            isHidden = Hidden;
            mydisplay.Enabled = !isHidden;
        }

        /// <summary>
        /// The conduit is cleared and disposed here so its geometry stops being drawn once the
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
            // Only the mid-length point of this curve is used, to place the cutting plane.
            pManager.AddCurveParameter("S", "Section", "Section curve where to analize angles.", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            mydisplay.Enabled = !isHidden;
            // Clearing first stops geometry from earlier solves from piling up; any later early
            // return leaves only what was added before it, such as the white waterline.
            mydisplay.Clear();

            SFLicence SFSL = new();
            SFSL.GetExpDate();
            string TempMessage = SFSL.GetErrorMessage();
            // The error text is read before the check and shown only when the check fails; nothing
            // is drawn in that case.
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
            Curve? sectioncurve = null;
            DA.GetData(1, ref sectioncurve);

            isHidden = Hidden;

            // Every intersection below uses the active document's absolute tolerance, so results
            // depend on that document's units and settings.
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
            // Both no curve (the hull never reaches Z = 0) and a waterline split into several
            // pieces stop the solve here.
            if (curve.Length != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This component can run with a single dwl curve.");
                return;
            }
            else
            {
                DWL = curve[0].DuplicateCurve();
                mydisplay.AddCurve(DWL, Color.White);

            }



            var dwlBox = DWL.GetBoundingBox(true);
            var diag = new Line(dwlBox.Max, dwlBox.Min);

            // The frame section should be planar
            if (!sectioncurve.IsPlanar(tol))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The curve seems to be not planar. The result will be calculate on the mid point of the section");
            }
            // With X axis -Y and Y axis Z, the plane's normal is -X, so the cut depends only on
            // the X coordinate of the mid-length point; the curve's own tilt or lack of planarity
            // does not rotate it.
            plane = new Plane(sectioncurve.PointAtLength(sectioncurve.GetLength() / 2), -Vector3d.YAxis, Vector3d.ZAxis);

            Curve? SEC = null;

            // Drawing sizes follow the waterline's X extent: for a 12-unit waterline, rays are 1.2
            // long, arcs have radius 0.9 and labels are 0.12 high.
            double measure = dwlBox.Diagonal.X / 10;
            double fm = dwlBox.Diagonal.X / 100;

            Rhino.Geometry.Intersect.Intersection.BrepPlane(brep, plane, tol, out curve, out points);
            if (curve.Length != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This component can run with a single section curve.");
                return;
            }
            else
            {
                SEC = curve[0].DuplicateCurve();
                mydisplay.AddCurve(SEC, Color.White);
            }

            // ParameterA of the event lies on the waterline and ParameterB on the section, and
            // PointA is where the red and yellow angles are drawn.
            CurveIntersections intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(DWL, SEC, tol, tol);
            if (intersections.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This component can run with a single intersection section-curve.");
                return;
            }
            IntersectionEvent ev = intersections[0];


            // Flare angle: the angle between the section tangent, flipped upward, and -Y, measured
            // at the waterline point.
            Vector3d checkdir = SEC.TangentAt(ev.ParameterB);
            if (checkdir.Z < 0)
                checkdir.Reverse();
            // VectorAngle returns radians from 0 to π, so the label reads 0 to 180 degrees; the
            // value goes back to radians only to size the arc.
            double hanglef = Vector3d.VectorAngle(checkdir, -Vector3d.YAxis);
            hanglef = hanglef * 180 / Math.PI;
            vline = new Line(ev.PointA, -Vector3d.YAxis * measure);
            hline = new Line(ev.PointA, checkdir * measure);
            // The arc starts on the plane's X axis (-Y) and sweeps toward +Z, so it spans from the
            // -Y ray to the upward tangent.
            tarc = new Arc(plane, ev.PointA, measure * 0.75, hanglef * Math.PI / 180);
            mydisplay.AddLine(vline, Color.Red);
            mydisplay.AddLine(hline, Color.Red);
            mydisplay.AddArc(tarc, Color.Red);
            // The label sits at the tip of the -Y ray, shifted four text heights further along -Y
            // and half a height up.
            textplane = new Plane(vline.To, Vector3d.YAxis, Vector3d.ZAxis);
            tvec = new Vector3d(0, fm * -4, fm * 0.5);
            textplane.Transform(Transform.Translation(tvec));
            text = new Text3d(Math.Round(hanglef, 2).ToString(), textplane, fm);
            mydisplay.AddText(text, Color.Red);


            Vector3d checkang = DWL.TangentAt(ev.ParameterA);
            double vanglef = Vector3d.VectorAngle(checkang, Vector3d.XAxis);
            vanglef = vanglef * 180 / Math.PI;
            // A tangent with positive Y is drawn reversed and the arc starts at -X instead of X,
            // so the yellow ray stays on the -Y side. The angle value is the same in both
            // branches, since reversing both vectors keeps the angle between them.
            if (checkang.Y > 0)
            {
                plane = new Plane(ev.PointA, -Vector3d.XAxis, -Vector3d.YAxis);
                vline = new Line(ev.PointA, -Vector3d.XAxis * measure);
                hline = new Line(ev.PointA, -checkang * measure);
                tarc = new Arc(plane, ev.PointA, measure * 0.75, vanglef * Math.PI / 180);
                // Only this branch moves the label, four text heights along -X and half a height
                // along +Y.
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
            // The keel is the edge whose mid-length point has the lowest Z; on a tie the earlier
            // edge is kept.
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

            // After this the section's end point is its lower end, where the keel angle is drawn.
            if (SEC.PointAtStart.Z < SEC.PointAtEnd.Z)
                SEC.Reverse();

            // The keel tangent is read at the keel point closest to that lower end.
            KEEL.ClosestPoint(SEC.PointAtEnd, out var KEELPARAM);
            var bakvec = KEEL.TangentAt(KEELPARAM);

            // A Y component above 0.01 either way triggers the warning.
            if (Math.Abs(bakvec.Y) > 0.01)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Attenzione chiglia non perfettamente lungo il piano XZ");
            }

            double bakang = Vector3d.VectorAngle(bakvec, Vector3d.XAxis);
            bakang = bakang * 180 / Math.PI;
            // Same mirroring as the waterline angle: an upward tangent is drawn reversed from -X,
            // so in both branches the blue ray and arc point downward.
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
            // The blue label lies in a plane parallel to XZ at the tip of the keel ray, moved only
            // in the upward-tangent branch.
            textplane = new Plane(hline.To, Vector3d.XAxis, Vector3d.ZAxis);
            textplane.Transform(Transform.Translation(tvec));
            text = new Text3d(Math.Round(bakang, 2).ToString(), textplane, fm);
            mydisplay.AddText(text, Color.Blue);


        }

        protected override Bitmap Icon => Properties.Resources.Sec_Angles_24;

        public override Guid ComponentGuid => new Guid("B676E26D-35C9-4D43-829A-368B950758F9");
    }
}
