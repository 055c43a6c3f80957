/*
 * Builds a load case object from an optional centre of gravity point and weight, for use by the
 * balance and stability components. Each value is copied into the new SFLoadCase only when its
 * input actually supplied data; otherwise that field keeps whatever the constructor set. The
 * stability component treats an Unset CG or a NaN weight as missing and falls back to values
 * derived from the hull.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Swordfish.Hydrostatic
{
    public class Ghc_SetLoadCase : GH_Component
    {
        public Ghc_SetLoadCase()
          : base("SF_SetLoadCase", "SF_SetLoad",
              "Use this component to set the CG and target Weight of the hull, useful for Balance and Stabiliy analysis.",
              "Swordfish", "Hydrostatic")
        {
        }

        public override GH_Exposure Exposure
        {
            // Secondary exposure places the component in the panel's second group.
            get { return GH_Exposure.secondary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("CG", "CG", "Center of Gravity", GH_ParamAccess.item);
            pManager.AddNumberParameter("Weight", "W", "Set the weight in kg", GH_ParamAccess.item);
            // Both inputs are optional, so the component still produces a load case with neither
            // connected.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("SFLoadCase", "SFLoad", "SFLoadCase object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence licence = new SFLicence();
            licence.GetExpDate();
            string errMess = licence.GetErrorMessage();
            bool licenOK = licence.CheckLicence();
            if (!licenOK)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, errMess);
                return;
            }
            Message = licence.GetVersion();

            SFLoadCase f = new SFLoadCase();
            Point3d pt_CG = Point3d.Unset; // CG input
            // GetData returns false when no data arrives, so the local Unset and NaN starting
            // values are never written into the load case.
            bool hasCG = DA.GetData(0, ref pt_CG);
            double W = double.NaN; // W input
            bool hasW = DA.GetData(1, ref W);

            if (hasCG) f.CG = pt_CG;
            if (hasW) f.Weight = W;


            // The object is output even when it has neither CG nor weight set.
            DA.SetData(0, f);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Weight;

        public override Guid ComponentGuid => new Guid("7B6E1499-B7BF-4521-A34C-0ABA459E296E");
    }
}
