/*
 * Grasshopper component that checks the licence, reads a hull and a display code, and outputs the
 * design waterline curves the hull returns for that display mode. The integer code is turned into
 * a side name in SolveInstance and passed straight to the hull, so the hull decides what Full,
 * Starboard and Port produce.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Swordfish.DesignGrid
{
    public class Ghc_Dwl : GH_Component
    {
        public Ghc_Dwl() : base("SF_DWL", "SF_DWL",
            "Use this component to get the DWL without computing all the hydrostatic properties.",
           "Swordfish", "Design Grid")

        {
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull to inspect", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Display", "D", "Show how to display dwl (Full = 0, Right = 1, Left = 2)", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Design Waterline", "DWL", "Design Waterline", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The licence is queried before any input is read; on failure the error text is shown
            // on the component and nothing is output.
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
            // Without a hull there is nothing to query, so the solve stops and the output stays
            // empty.
            if (!DA.GetData(0, ref hull)) return;
            int dsp = 1;
            DA.GetData(1, ref dsp);
            string display = "Right";
            // Maps the input code to the name the hull expects: 0 gives Full, 1 Starboard, 2 Port,
            // and any other value, for example 5 or -1, also falls back to Starboard.
            switch (dsp)
            {
                case 0:
                    display = "Full";
                    break;
                case 1:
                    display = "Starboard";
                    break;
                case 2:
                    display = "Port";
                    break;
                default:
                    display = "Starboard";
                    break;
            }
            List<Curve> dwl = hull.GetDesignDWL(display);
            DA.SetDataList(0, dwl);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.DWL2; }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{5EE2DDF6-5181-4602-BDC0-501907BAAD63}"); }
        }
    }
}
