/*
 * Grasshopper component that wraps a half-hull brep in an SFHull and asks it for the sections,
 * buttocks and waterlines through one point, returning each set as its own list. The licence is
 * checked first, and the solve stops early if either input is missing.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Swordfish.DesignGrid
{
    public class Ghc_SaSP : GH_Component
    {
        public Ghc_SaSP() : base("SF_Section at Specific Point", "SF_SaSP",
            "Get the section, waterline and buttock at a specific point.",
           "Swordfish", "Design Grid")

        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Half Hull", "HH", "Half hull to section", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "P", "Point where to intersect.", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Sections", "S", "Sections", GH_ParamAccess.list);
            pManager.AddCurveParameter("Buttocks", "B", "Buttocks", GH_ParamAccess.list);
            pManager.AddCurveParameter("Waterlines", "W", "Waterlines", GH_ParamAccess.list);
            
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence lic = new SFLicence();
            // The version is shown on the component even when the licence check then fails and
            // stops the solve.
            Message = lic.GetVersion();
            string validationMessage = lic.GetErrorMessage();
            if (!lic.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage);
                return;
            }
            Brep HalfBrep = new Brep();
            if (!DA.GetData(0, ref HalfBrep)) return;
            // The hull is built from the brep alone, with null for the first constructor argument.
            SFHull hull = new SFHull(null, HalfBrep);
            Point3d pnt = new Point3d();
            if (!DA.GetData(1, ref pnt)) return;
            List<Curve> crvs = new List<Curve>();
            List<Curve> btks = new List<Curve>();
            List<Curve> wls = new List<Curve>();
            // One call fills all three lists through out parameters, replacing the empty lists
            // created above. They go to outputs 0, 1 and 2 in the same order.
            hull.GetSBWAtPoint(0, pnt, out crvs, out btks, out wls);
            DA.SetDataList(0, crvs);
            DA.SetDataList(1, btks);
            DA.SetDataList(2, wls);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.SaSP_2; }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{5480ABFC-07C0-46DE-8BF4-37348EF2C56C}"); }
        }
    }
}
