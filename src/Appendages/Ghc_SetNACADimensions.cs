using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Swordfish.Appendages
{
    /// <summary>
    /// Scales an SFNaca profile to a chord length and trailing-edge gap and outputs one resulting
    /// curve.
    /// </summary>
    public class Ghc_SetNACADimensions : GH_Component
    {
        public Ghc_SetNACADimensions()
          : base("SF_SetNACADimensions", "SF_NACADim",
              "Set NACA dimensions length and trailing gap.",
              "Swordfish", "Appendages")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFNaca", "SFNaca", "SFNaca object to dimension", GH_ParamAccess.item);
            // Defaults of 1000 and 3 match a model in millimetres: a 1 m chord with a 3 mm gap.
            pManager.AddNumberParameter("Length", "L", "Chord length", GH_ParamAccess.item,1000.0);
            pManager.AddNumberParameter("Gap", "G", "Trailing edge gap", GH_ParamAccess.item,3.0);


        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
           
            pManager.AddCurveParameter("Profile", "C", "Profile curve for appedages", GH_ParamAccess.item);

        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence Lic = new SFLicence();
            Lic.GetExpDate();
            var LicMessage = Lic.GetErrorMessage();
            // Checking licence
            if (Lic.CheckLicence() == false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, LicMessage);
                return;
            }
            Message = Lic.GetVersion();


            SFNaca naca = new SFNaca();
            // When the input is not an SFNaca, the empty SFNaca made above stays in use.
            DA.GetData(0, ref naca);

            double Length = double.NaN;
            double Gap = double.NaN;
            DA.GetData(1, ref Length);
            DA.GetData(2, ref Gap);

            Curve pProfile_final = null;
            Curve pRight_final = null;
            Curve pLeft_final = null;

            // GetDimensionedCurve returns three curves; only pProfile_final is passed to the single
            // output, and the right and left curves are not used.
            naca.GetDimensionedCurve(Length, Gap, out pProfile_final, out pRight_final, out pLeft_final);

        

            DA.SetData(0, pProfile_final);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Trailing_edge24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("46C9E9B2-273A-4A25-A8EF-01BAD1402114"); }
        }
    }
}
