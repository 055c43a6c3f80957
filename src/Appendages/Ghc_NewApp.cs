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
    /// Turns a closed Brep into an SFApp and reports its hydrostatic values, computed at the given
    /// water density.
    /// </summary>
    public class Ghc_NewApp : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Ghc_NewApp()
          : base("SF_NewSFApp from ClosedBrep", "SF_NewSFApp",
              "Create a new SFApp Appendage object from a closed Brep. This component will compute automatically hydrostatic calculations for the appendage.",
              "Swordfish", "Appendages")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Closed Brep to convert in a SFApp object", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name to assign to your SFApp. In case of empty parameter the name assigned will be \"Swordfish SFApp\".", GH_ParamAccess.item, "");
            pManager.AddCurveParameter("Edges", "E", "Edges curves coming out from the SF_Appendage Creator components.", GH_ParamAccess.list);
            pManager.AddNumberParameter("Water Density", "d", "Water density in kg/m^3", GH_ParamAccess.item, 1025);
            pManager[1].Optional = true;
            pManager[2].Optional = true;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("SFApp", "SFApp", "SFApp converted object.", GH_ParamAccess.item);
            pManager.AddTextParameter("report", "report", "Read a detailed report of the component", GH_ParamAccess.list);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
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



            // An unconnected Brep input leaves this empty Brep, which is not solid and so fails
            // the check below.
            Brep brep = new Brep();
            DA.GetData(0, ref brep);
            string name = "";

            DA.GetData(1, ref name);
            SFApp app = new SFApp();
            List<Curve> edges = new List <Curve>();
            // Edges is optional; GetDataList returns false when nothing is connected, and the
            // default edges of the SFApp are then kept.
            bool checkedge = DA.GetDataList(2, edges);


            double water_density = 0;
            DA.GetData(3, ref water_density);

            // Only a closed solid gets an SFApp; an open Brep stops with an error and no outputs.
            if (brep.IsSolid == true)
            {
                app = new SFApp(brep);
                // The default name also applies when the optional name is left at its empty
                // default.
                if (name != "") { app.Name = name; } else { app.Name = "Swordfish SFApp"; }
                if(checkedge == true) { app.Edges = edges; }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The brep is open. Cannot convert Brep into a SFApp object");
                return;
            }
            app.ComputeHydroProp(water_density);
            List<string> Report = new List<string>();
            Report.Add("Name = " + app.Name.ToString());

            string IsSubmerged = "";
            // IsImmersed values other than 0, 1 or 2 leave the label empty.
            if (app.IsImmersed == 0) { IsSubmerged = "Fully out of water"; }
            if (app.IsImmersed == 1) { IsSubmerged = "Partially immersed"; }
            if (app.IsImmersed == 2) { IsSubmerged = "Fully immersed"; }
            Report.Add("IsSubmerged = " + IsSubmerged);

            // Vol is divided by 1e9, WSA and PA by 1e6 and T by 1000, which converts mm-based
            // values to metres, e.g. a Vol of 2,500,000,000 reads as 2.5 m^3.
            Report.Add("Vol = " + Math.Round(app.Vol / 1000000000, 3).ToString() + " m^3");
            // Displ is printed unscaled and rounded to whole kilograms.
            Report.Add("Displacement = " + Math.Round(app.Displ, 0).ToString() + " kg");

       

            Report.Add("T = " + Math.Round(app.T / 1000, 3).ToString() + " m");

            Report.Add("WSA = " + Math.Round(app.WSA / 1000000, 3).ToString() + " m^2");
            Report.Add("PA = " + Math.Round(app.PA / 1000000, 3).ToString() + " m^2");




            DA.SetData(0, app);
            DA.SetDataList(1, Report);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.New_SFApp;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("3C369031-CC92-4813-BB8A-9A2501F33282"); }
        }
    }
}
