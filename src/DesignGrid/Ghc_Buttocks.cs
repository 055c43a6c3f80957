using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Swordfish.DesignGrid
{
    /// <summary>
    /// Summary of this class :
    /// 
    /// This component write geometrically all the buttocks of the Half hull input. Please notice that
    /// this component is made to work with HH direction along X axis.
    /// </summary>
    public class Ghc_Buttocks : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Ghc_Buttocks class.
        /// </summary>
        public Ghc_Buttocks() : base("SF_Buttocks", "SF_Buttocks", "Get the buttocks of the hull.", "Swordfish", "Design Grid")
        {
        }
        /// <summary>
        /// Listed in the secondary group of the "Design Grid" tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Half Hull", "HH", "Half hull to section as a Brep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Type", "T", "Choose how to split the hull (by number = 0, by distance = 1)", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Number", "N", "Set the number of equally spaced buttocks. This input works only with \"Type\" =0", GH_ParamAccess.item, 5);   
            pManager.AddNumberParameter("Distance", "D", "Set the distance between buttocks starting from the centerline. This input works only with \"Type\" = 1", GH_ParamAccess.item, 300);
            // The nickname "D" is also used by the Distance input; inputs are read by index, so
            // this does not affect reading.
            pManager.AddIntegerParameter("Display", "D", "Show how to display buttocks (Full = 0, Right = 1, Left = 2)", GH_ParamAccess.item, 1);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Buttocks", "B", "Buttocks", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence lic = new SFLicence();
            lic.GetExpDate();
            string message = lic.GetErrorMessage();
            if (!lic.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
                return;
            }
            Message = lic.GetVersion();

            Brep hh = new Brep();
            DA.GetData(0, ref hh);
            // The hull is built from the Brep input alone, with Source set to 0.
            SFHull _hull = new SFHull(null, hh) { Source = 0 };
            int Type = 0;
            DA.GetData(1, ref Type);
            int Num = 0;
            DA.GetData(2, ref Num);
            double Dis = 0;
            DA.GetData(3, ref Dis);
            int iSide = 1;
            DA.GetData(4, ref iSide);
            string Side = "Right";
            switch (iSide)
            {
                case 0:
                    Side = "Full";
                    break;
                case 1:
                    Side = "Starboard";
                    break;
                case 2:
                    Side = "Port";
                    break;
                // Any value other than 0, 1 or 2 falls back to "Right" without a warning.
                default:
                    Side = "Starboard";
                    break;
            }
            // Both Number and Distance must be positive, whatever the Type, so the unused one
            // still has to hold a valid value.
            if(Num <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, " The \"Number\" parameter must be greater than zero.");
                return;
            }
            if (Dis <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, " The \"Distance\" parameter must be greater than zero.");
                return;
            }
            if(Side != "Full" && Side != "Starboard" && Side != "Port")
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Side input not accepted. It will be set as 'Right' by default.");
                Side = "Starboard";
            }

            List<Curve> Buttocks = new List<Curve>();
            // Type 0 passes the count and Type 1 passes the spacing to the same call, with the
            // second argument telling which one is given.
            if (Type == 0)
                Buttocks = _hull.GetSBW("B", 0, Num, Side);
            else if(Type == 1)
                Buttocks = _hull.GetSBW("B", 1, Dis, Side);
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The \"Type\" input must be equal to 0 or 1");
                return;
            }
            
            DA.SetDataList(0, Buttocks);
        }
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Buttocks2;

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C59FC6D6-F494-4C67-B35C-3EC7AB428249");
    }
}
