/*
 * Grasshopper component that looks up one named property on an SFHull input and outputs the name,
 * its description, its frame of reference and its value. Each solve checks the licence first and
 * stops with an error if the check fails.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Swordfish.Util
{
    public class Ghc_GetProperty : GH_Component
    {
        public Ghc_GetProperty()
          : base("SF_GetProperty", "SF_GetProp",
              "Get property of a SFHull and a description of it",
              "Swordfish", "Util")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull to inspect", GH_ParamAccess.item);
            // The names listed in this description are help text only; the lookup itself is done
            // by SFHull.GetProperty with whatever string arrives.
            pManager.AddTextParameter("Name", "N", "Name of the parameter to retrieve. Find a full list on plugin-downloads.example/sfhull/ \n\n Name\n Vol\n LOA\n BOA\n WPA\n BM_l\n BM_t\n IsInBalance\n WSA\n LCB\n LCF\n VCB\n LWL\n BWL\n T\n Displ\n LCB_perc\n LCF_perc\n LCB_LCF_perc\n PA\n LCP\n VCP\n Waterdensity\n Am\n AmX\n Cp\n Cp_aft\n Cp_fwd\n VolumeAft\n VolumeFwd\n Cb\n Cm\n Cwp\n LWLonV13\n TPc\n FF\n FA\n FM\n LOAonBOA\n LWLonBWL\n BWLonT\n BWLonBOA\n LWLonT\n FFonFA\n RMat1deg\n VCG\n Trim\n Heel\n ZShift\n GZ\n RM\n Weight", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of the parameter", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "Description of the parameter", GH_ParamAccess.item);
            pManager.AddTextParameter("Frame of Reference", "FoR", "Frame of Reference where the parameter is calculated", GH_ParamAccess.item);
            pManager.AddGenericParameter("Value", "V", "Value retrieved", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence sfl = new SFLicence();

            var exp = sfl.GetExpDate();
            var errorMsg = sfl.GetErrorMessage();

            // On a failed licence check the component returns before reading any input, so all
            // outputs stay empty for this solve.
            if (!sfl.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, errorMsg);
                return;
            }

            Message = sfl.GetVersion();

            // A new SFHull is created first so the variable is not null before GetData fills it
            // from input 0.
            var sfHull = new SFHull();
            DA.GetData(0, ref sfHull);

            var prop = "";
            DA.GetData(1, ref prop);

            object value;
            string desc;
            string frame;
            string ut;
            // GetProperty also returns a unit string in ut, which no output exposes.
            sfHull.GetProperty(prop, out value, out desc, out frame, out ut);

            // The first output echoes the requested name as typed.
            DA.SetData(0, prop);
            DA.SetData(1, desc);
            DA.SetData(2, frame);
            DA.SetData(3, value);


        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.GetProperty;

        public override Guid ComponentGuid => new Guid("D83BEC8A-1F40-4825-98AE-B73390C66F9B");
    }
}
