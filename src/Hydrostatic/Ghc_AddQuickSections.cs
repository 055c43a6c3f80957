/*
 * Grasshopper component that builds hydrostatic sections on a copy of an SFHull from a named
 * quality level instead of an explicit spacing. After the licence check, the text low, medium or
 * high is mapped to 100, 200 or 400 and handed to CreateHydroSections in mode 1. Any other text
 * stops the component with an error before any sections are built. The copy and its HydroSections
 * list are returned.
 */
using Grasshopper.Kernel;
using Rhino;
using System;

namespace Swordfish.Hydrostatic
{
    public class Ghc_AddQuickSections : GH_Component
    {
        public Ghc_AddQuickSections()
          : base("SF_AddQuickSections", "SF_AddQuickSecs", "Add sections for hydrostatic components mode 2.", "Swordfish", "Hydrostatic")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull object", GH_ParamAccess.item);
            pManager.AddTextParameter("Quality", "Q", "Quality of sections. Write \"low\", \"medium\" or \"high\" for 100, 200 or 400 sections", GH_ParamAccess.item, "medium");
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

            if (!licence.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, errorMessage);

                return;
            }
            Message = licence.GetVersion();
            /////////

            SFHull hull = new();
            DA.GetData(0, ref hull);
            // Duplicate the hull so the input object keeps its original sections.
            SFHull _hull = hull.DuplicateSFHull(true);
            string Quality = "medium";
            DA.GetData(1, ref Quality);
            double Tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            double aTol = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;

            RhinoApp.WriteLine("Start creating sections. {0}", DateTime.Now.ToString("HH:mm:ss"));
            // Lets Rhino refresh the command line so the start message appears before the build.
            RhinoApp.Wait();

            double Value = 0;
            // Matching uses exact, case-sensitive string equality. "Low" or " medium" falls
            // through to the error branch and returns with no outputs set.
            if (Quality == "low")
            {
                Value = 100.0;
            }
            else if (Quality == "medium")
            {
                Value = 200.0;
            }
            else if (Quality =="high")
            {
                Value = 400.0;
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Type input is not valid");
                return;
            }
            // Mode 1 receives the quality number in the slot where SF_AddHydroSections passes a
            // spacing with mode 0.
            _hull.CreateHydroSections(1, Value, null, null, false);

            RhinoApp.WriteLine("End creating sections");
            DA.SetData(0, _hull);
            DA.SetDataList(1, _hull.HydroSections);
        }

        protected override System.Drawing.Bitmap Icon => Swordfish.Properties.Resources.HydroSectionsQuick24;
        public override Guid ComponentGuid => new Guid("4F6952BA-3076-4502-B055-444968493ED3");
    }
}
