using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

// In order to load the result of this wizard, you will also need to
// add the output bin/ folder of this project to the list of loaded
// folder in Grasshopper.
// You can use the _GrasshopperDeveloperSettings Rhino command for that.
namespace Swordfish.Appendages
{
    /// <summary>
    /// Builds an SFNaca from a closed curve whose chord runs from (0,0,0) to (1,0,0), splitting it
    /// there into two halves.
    /// </summary>
    public class Ghc_NacaFromCrv : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Ghc_NacaFromCrv()
          : base("SF_NacaFromCrv", "SF_NacaCrv",
              "Import a closed curve between x=0 and x=1 to get a SFNaca object.",
              "Swordfish", "Appendages")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Closed curve define between x=0 and x=1.",GH_ParamAccess.item);


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
           
            pManager.AddGenericParameter("SFNaca", "SFNaca", "Resulting SFNaca object", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence Lic = new SFLicence();
            Lic.GetExpDate();
            var  LicMessage = Lic.GetErrorMessage();
            // Checking licence
            if (Lic.CheckLicence() == false)
            {
               AddRuntimeMessage(GH_RuntimeMessageLevel.Error, LicMessage);
               return;
            }
            Message = Lic.GetVersion();


            Curve inputCrv = null;
            DA.GetData(0, ref inputCrv);
                        // Check if the curves passes for the right points (0,0 and 1,0)

            Point3d pStart = new Point3d(0, 0, 0);
            Point3d pEnd = new Point3d(1, 0, 0);
            double tStart;
            // The parameters nearest the two chord ends become the split points, so the split
            // still happens when the curve misses those points.
            inputCrv.ClosestPoint(pStart, out tStart);
            double tEnd;
            inputCrv.ClosestPoint(pEnd, out tEnd);
            double error = pStart.DistanceTo(inputCrv.PointAt(tStart));
            double error2 = pEnd.DistanceTo(inputCrv.PointAt(tEnd));

            // A gap over 0.01 only warns; the curve is still split at its nearest points, so a
            // shifted or scaled curve gives halves that do not end at x=0 and x=1.
            if(error > 0.01)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The curve seems not passing through Point 0,0,0 . You may have unexpected result");
            }

            if (error2 > 0.01)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The curve seems not passing through Point 1,0,0 . You may have unexpected result");
            }

            // Looking for curve splitters
            List<double> splitParams = new List<double>();
            splitParams.Add(tStart);
            splitParams.Add(tEnd);
            Curve pRight = null;
            Curve pLeft = null;
            // Split on a closed curve with two distinct parameters should give two pieces; if both
            // nearest points fall at the same parameter the count differs and the else branch
            // reports an error.
            Curve[] crvs = inputCrv.Split(splitParams) ?? new Curve[0];
            SFNaca naca = new SFNaca();
            foreach (var crv in crvs)
            {
                // Both halves are made to run from low x to high x, so each goes from the leading
                // edge toward the trailing edge whatever the curve's direction.
                if (crv.PointAtStart.X > crv.PointAtEnd.X)
                    crv.Reverse();
            }
            if (crvs.Length == 2)
            {
                pRight = crvs[0];
                pLeft = crvs[1];
                // The half whose midpoint lies lower in Y becomes pLeft; for a symmetric section
                // that is the side below the chord.
                if (pRight.PointAtNormalizedLength(0.5).Y < pLeft.PointAtNormalizedLength(0.5).Y)
                {
                    pRight = crvs[1];
                    pLeft = crvs[0];
                }

                naca = new SFNaca(pRight, pLeft);


            }
            else
            {
                // The error is reported but an empty SFNaca is still sent to the output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error splitting the curve. Try to import the Naca profile importing it manually with the SF_CreateNacaProfile");

            }




            DA.SetData(0, naca);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.newNaca24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A80C93A4-7F44-4B7F-A2FE-EBC2FC09F5CC"); }
        }
    }
}
