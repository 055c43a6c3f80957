/*
 * Grasshopper component that floats an SFHull to equilibrium for a load case. It gathers the hull,
 * an optional centre of gravity and weight, water density, two tolerances, an iteration limit and
 * a calculation mode, then calls RunBalanceRoutine. Nothing is computed until the run toggle is
 * true, so upstream changes alone do not start the routine. A missing CG or weight is filled from
 * the hull's own hydrostatics, computed on demand with the chosen mode. The report is always
 * output; the balanced hull, its frame of reference, CG and CB only when the routine returns a
 * hull.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Swordfish.Hydrostatic
{
    public class Ghc_Balance : GH_Component
    {
        public Ghc_Balance()
          : base("SF_Balance", "SF_Balance",
              "Balance the hull with a given Gravity point and Volume displacement.",
              "Swordfish", "Hydrostatic")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull object", GH_ParamAccess.item);
            pManager.AddGenericParameter("SFLoadCase", "SFLoad", "SFLoadCase object containing initial CG and weight", GH_ParamAccess.item);
            pManager.AddNumberParameter("Waterdensity", "W", "Water density", GH_ParamAccess.item, 1025);
            // Both tolerances are percentages and are passed unchanged to RunBalanceRoutine.
            pManager.AddNumberParameter("Volume Tolerance", "tol%Vol", "Set the volume tolerance in percentage of the displaced volume", GH_ParamAccess.item, 0.0001);
            pManager.AddNumberParameter("Distance Tolerance", "tol%LOA", "Set the distance tolerance in percentage of the Lenght Overall", GH_ParamAccess.item, 0.0001);
            // Taken as text rather than an integer, so that it can carry a prefix, parsed below,
            // as well as the number.
            pManager.AddTextParameter("iMax", "iMax", "Max number of iterations. The current version allows a maximum of 1000 iterations.", GH_ParamAccess.item, "20");
            // The same mode is used for the fallback hydrostatics when CG or weight is missing.
            pManager.AddIntegerParameter("Set mode", "Mode", "Set operation type: 0 = Brep, 1 = Mesh, 2 = HydroSections. Mode 0 is more precise but could be slow if you are working with complex geometries. In that case, mode 2 is faster; you can choose your section density with the SF_AddHydroSections component.", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("run", "run", "Set boolean toggle to True to start the component", GH_ParamAccess.item, false);
            // Only the load case is optional. When it is absent, GetData returns false and both
            // the CG and the weight are derived from the hull.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("report", "report", "Read a detailed report of the component.", GH_ParamAccess.list);
            pManager.AddGenericParameter("SFHull", "SFHull", "Resulting hull object.", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Frame of Reference", "FoR", "Resulting frame of reference. It's equivalent to the old xy plane oriented with the respective hull.", GH_ParamAccess.item);
            pManager.AddPointParameter("Center of Gravity", "CG", "Resulting Center of Gravity oriented.", GH_ParamAccess.item);
            pManager.AddPointParameter("Center of Buoyancy", "CB", "Resulting Center of Buoyancy oriented.", GH_ParamAccess.item);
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

            SFHull hull = new SFHull();
            DA.GetData(0, ref hull);
            SFLoadCase _loadcase = new();
            // valid records whether a load case arrived; otherwise the default SFLoadCase created
            // above is used.
            bool valid = DA.GetData(1, ref _loadcase);

            double Waterdensity = 1025.0;
            DA.GetData(2, ref Waterdensity);

            double tol = double.NaN;
            double ltol = double.NaN;
            DA.GetData(3, ref tol);
            DA.GetData(4, ref ltol);

            string sIMax = "";
            DA.GetData(5, ref sIMax);

            int mode = 0; //0 for Brep, 1 for Mesh and 2 for HydroSection
            DA.GetData(6, ref mode);

            bool run = false;
            DA.GetData(7, ref run);

            // Checked before the iteration text is parsed, so an idle component reads its inputs
            // but computes nothing.
            if (run == false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "\"Set \'run\' toggle to True");
                return;
            }

            int iMax = 20;
            bool isPremium = false;
            // Text longer than 32 characters that starts with the fixed 32-character prefix sets
            // isPremium. Only the characters after the prefix are parsed as the count.
            if (sIMax.Length > 32 && sIMax.Substring(0, 32) == "PREMIUM_KEY_PLACEHOLDER_00000000")
            {
                Int32.TryParse(sIMax.Substring(32), out iMax);
                isPremium = true;
            }
            else
            {
                // TryParse leaves iMax at 0 when the text is not a whole number, so "abc" or an
                // empty string ends at the iMax < 1 error.
                Int32.TryParse(sIMax, out iMax);
            }

            if (iMax < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "iMax must be greater than 0");
                return;
            }
            else if(iMax > 1000)
            {
                iMax = 1000;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "iMax can't be greater than 1000");
            }

            // The CG is filled in when there is no load case or its CG is Point3d.Unset, and it is
            // placed at the hull's CB.
            if (!valid || _loadcase.CG == Point3d.Unset)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "CG not set. It will be set in the same position of CB");

                // ComputeHydroProp runs only while IsPrimaryHP is false, using the selected mode
                // and density. It updates the input hull itself, which is not duplicated here.
                if (!hull.IsPrimaryHP)
                {
                    hull.ComputeHydroProp(mode, Waterdensity);
                }
                _loadcase.CG = new Point3d(hull.CB);
            }
            if (!valid || double.IsNaN(_loadcase.Weight))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Weight not set.It will be set as Volume* Waterdensity / 10 ^ 9");

                if (!hull.IsPrimaryHP)
                {
                    hull.ComputeHydroProp(mode, Waterdensity);
                }
                // Volume times density divided by 10^9. For example, Vol = 2 000 000 000 at
                // density 1025 gives a weight of 2050.
                _loadcase.Weight = hull.Vol * Waterdensity / 1000000000;
            }


            //Balance routine
            List<string> report = new();
            SFHull hullBalanced = null;
            // Results come back through out parameters. hullBalanced may stay null, a case handled
            // below.
            hull.RunBalanceRoutine(_loadcase, Waterdensity, tol, ltol, iMax, mode, isPremium, out hullBalanced, out report);

            //Data output

            DA.SetDataList(0, report);
            // Without a balanced hull only the report is set, so the other four outputs stay
            // empty.
            if (hullBalanced != null)
            {                
                DA.SetData(1, hullBalanced);
                DA.SetData(2, hullBalanced.FoR);
                DA.SetData(3, hullBalanced.CG);
                DA.SetData(4, hullBalanced.CB);
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Somethig went wrong during the balancing routine.");
            }
        }
        protected override System.Drawing.Bitmap Icon => Swordfish.Properties.Resources.Balance;
        public override Guid ComponentGuid => new Guid("C3AAC713-6F85-434D-A559-242974CA68F6");
    }
}
