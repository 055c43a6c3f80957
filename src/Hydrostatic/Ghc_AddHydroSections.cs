/*
 * Grasshopper component that copies an incoming SFHull, builds its hydrostatic sections at a
 * user-given spacing, and can replace each curved section with a polyline approximation. After the
 * licence check, the hull is duplicated. CreateHydroSections then fills the copy's HydroSections
 * list. When polylines are requested, that list is rewritten in place. Both the copy and its
 * section list are output, so later components see the same curves as the Sections output.
 */
using Grasshopper.Kernel;
using Rhino;
using System;
using System.Collections.Generic;

namespace Swordfish.Hydrostatic
{
    public class Ghc_AddHydroSections : GH_Component
    {
        public Ghc_AddHydroSections()
          : base("SF_AddHydroSections", "SF_AddHydroSecs", "Add sections for hydrostatic components mode 2.", "Swordfish", "Hydrostatic")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull object", GH_ParamAccess.item);
            // The spacing is handed to CreateHydroSections as its second argument, with mode 0.
            pManager.AddNumberParameter("Distance", "D", "Distance between sections.", GH_ParamAccess.item, 100);
            pManager.AddBooleanParameter("Polylines", "P", "Make polylines", GH_ParamAccess.item, true);
            // These four values only feed Curve.ToPolyline for non-linear segments, so they have
            // no effect when Polylines is false.
            pManager.AddNumberParameter("tolerance", "t", "Maximum deviation from line midpoints to the curve.", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("angleTolerance", "aT", "The angle tolerance in radians.", GH_ParamAccess.item, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
            pManager.AddNumberParameter("maxEdge", "L", "Max edge length for polyline segments.", GH_ParamAccess.item, 500);
            pManager.AddNumberParameter("minEdge", "l", "Min edge length for polyline segments.", GH_ParamAccess.item, 5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull object", GH_ParamAccess.item);
            pManager.AddCurveParameter("Sections", "S", "Hydrostatic sections", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            /////////LICENCE CHECK
            SFLicence licence = new();
            licence.GetExpDate();

            string errorMessage = licence.GetErrorMessage();

            // An invalid licence stops the component with the licence error before any input is
            // read.
            if (!licence.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, errorMessage);

                return;
            }
            Message = licence.GetVersion();
            /////////

            SFHull hull = new();
            DA.GetData(0, ref hull);
            // Work on a copy so that the hull held by the upstream component is not altered by the
            // section rebuild below.
            SFHull _hull = hull.DuplicateSFHull(true);

            double distance = double.NaN;
            bool enPoly = true;
            double tol = double.NaN;
            double atol = double.NaN;
            double maxEdge = double.NaN;
            double minEdge = double.NaN;

            DA.GetData(1, ref distance);
            DA.GetData(2, ref enPoly);
            DA.GetData(3, ref tol);
            DA.GetData(4, ref atol);
            DA.GetData(5, ref maxEdge);
            DA.GetData(6, ref minEdge);

            // Zero means "use the document setting": a tolerance of 0 becomes
            // ModelAbsoluteTolerance and an angle of 0 becomes ModelAngleToleranceRadians. Any
            // other value, including a negative one, is used as given.
            if (tol == 0) tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;            
            if (atol == 0) atol = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;

            
            RhinoApp.WriteLine("Start creating sections. {0}", DateTime.Now.ToString("HH:mm:ss"));
            // Lets Rhino process pending messages so the start line shows before the section
            // build, which may take a while.
            RhinoApp.Wait();

            // Mode 0 with the distance fills _hull.HydroSections, which the rest of the method
            // reads and may rewrite.
            _hull.CreateHydroSections(0, distance, null, null, false);


            RhinoApp.WriteLine("End creating sections. {0}", DateTime.Now.ToString("HH:mm:ss"));

            List<Rhino.Geometry.Curve> crvs = new();

            if (enPoly)
            {
                foreach (var c in _hull.HydroSections)
                {
                    // Each section is split into segments so that straight parts are kept exactly
                    // and only the curved ones are approximated.
                    Rhino.Geometry.Curve[] segs = c.DuplicateSegments();

                    //Check if all segments are lines
                    List<Rhino.Geometry.Curve> polylines = new List<Rhino.Geometry.Curve>();
                    foreach (Rhino.Geometry.Curve seg in segs)
                    {
                        // Degree 1 means the segment is already straight. Any other segment is
                        // replaced by a polyline within tol and atol, with edge lengths between
                        // minEdge and maxEdge.
                        if (seg.Degree == 1)
                        {
                            polylines.Add(seg);
                        }
                        else
                        {
                            Rhino.Geometry.PolylineCurve tmp = seg.ToPolyline(tol, atol, minEdge, maxEdge);
                            polylines.Add(tmp);
                        }
                    }

                    // If the pieces rejoin into exactly one curve, it replaces the section. If
                    // joining leaves zero or several curves, the original section c is kept, so a
                    // section is never split or dropped. For example, three segments that rejoin
                    // into one closed curve give joinCrvs.Length == 1.
                    Rhino.Geometry.Curve[] joinCrvs = Rhino.Geometry.Curve.JoinCurves(polylines);

                    if (joinCrvs.Length == 1)
                    {
                        crvs.Add(joinCrvs[0]);
                    }
                    else
                    {
                        crvs.Add(c);
                    }
                }

                // The list is cleared and refilled rather than replaced. crvs holds one entry per
                // original section, in the same order.
                _hull.HydroSections.Clear();
                foreach (var item in crvs)
                {
                    _hull.HydroSections.Add(item);
                }

            }

            DA.SetData(0, _hull);
            // Outputs the copy's list directly. With Polylines false, it is the unmodified result
            // of CreateHydroSections.
            DA.SetDataList(1, _hull.HydroSections);
        }

        protected override System.Drawing.Bitmap Icon => Swordfish.Properties.Resources.HydroSections;
        public override Guid ComponentGuid => new Guid("5862F826-CE1D-42CE-8074-514B23212985");
    }
}
