/*
 * Runs a heeling stability analysis of a hull between a start and a target angle and outputs
 * per-angle frames, CGs, CBs and righting arms. SolveInstance checks the licence, reads the hull
 * and load case, and fills any missing CG or weight from the hull's own buoyancy. It then
 * validates the iteration count and angle range and does nothing further until run is true. The
 * work is done by RunStabilityRoutine, which receives the preview display owned by this component
 * and returns the resulting hull and report. The hull's Stability entries are then flattened into
 * parallel output lists.
 */
using System.Collections.Generic;
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Display;
using Swordfish.Properties;
using System.Drawing;

namespace Swordfish.Hydrostatic
{
    public class Stability : GH_Component
    {
        public Stability()
          : base("SF_Stability", "SF_Stability",
              "Study the stability of a hull from 0 to 180 degrees angle. The direction for the rotation is starboard.",
              "Swordfish", "Hydrostatic")
        {

        }

        /// <summary>
        /// One preview display per component instance is handed to every stability run and released
        /// only when the component is removed from the document.
        /// </summary>
        private CustomDisplay myPrev = new CustomDisplay(true);
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            // The preview is cleared before disposal, so nothing is drawn after the component is
            // removed.
            myPrev.Clear();
            myPrev.Dispose();
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull object", GH_ParamAccess.item);
            pManager.AddGenericParameter("SFLoadCase", "SFLoad", "SFLoadCase object containing initial CG and weight", GH_ParamAccess.item);
            pManager.AddNumberParameter("Waterdensity", "W", "Water density", GH_ParamAccess.item, 1025);
            pManager.AddNumberParameter("Volume Tolerance", "tol%Vol", "Set the volume tolerance in percentage of the displaced volume", GH_ParamAccess.item, 0.0001);
            pManager.AddNumberParameter("Distance Tolerance", "tol%LOA", "Set the distance tolerance in percentage of the LOA (Lenght Over All)", GH_ParamAccess.item, 0.0001);
            pManager.AddIntegerParameter("startAngle", "startAngle", "Angle of the first analysis degree", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("targetAngle", "targetAngle", "Target angle", GH_ParamAccess.item, 5);
            pManager.AddTextParameter("iMax", "iMax", "Max number of iterations. The current version allows a maximum of 1000 iterations.", GH_ParamAccess.item, "20");
            pManager.AddIntegerParameter("Set mode", "Mode", "Set operation type: 0 = Brep, 1 = Mesh, 2 = HydroSections. Mode 0 is more precise but could be slow if you are working with complex geometries. In that case, mode 2 is faster; you can choose your section density with the SF_AddHydroSections component.", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("run", "run", "Set boolean toggle to True to start the component", GH_ParamAccess.item, false);

            // The load case and target angle are optional; when the load case is missing, both CG
            // and weight fall back to hull-derived values.
            pManager[1].Optional = true;
            pManager[6].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("report", "report", "Read a detailed report of the component", GH_ParamAccess.list);
            pManager.AddGenericParameter("SFHull", "SFHull", "Resulting hulls objects as a list", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Frame of Reference", "FoR", "Resulting frame of reference as a list. It's equivalent to the old xy plane oriented with the respective hull", GH_ParamAccess.list);
            pManager.AddPointParameter("Center of Gravity", "CG", "Resulting Center of Gravity oriented as a list", GH_ParamAccess.list);
            pManager.AddPointParameter("Center of Buoyancy", "CB", "Resulting Center of Buoyancy oriented as a list", GH_ParamAccess.list);
            pManager.AddNumberParameter("Righting Arm", "GZ", "Resulting Righting Arm as a list", GH_ParamAccess.list);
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

            /* LET'S START THE COMPONENT */

            /* --- Read Inputs --- */
            int mode = 0;
            // Mode is read first because the CG and weight fallbacks below may need to compute
            // primary properties with it.
            DA.GetData(8, ref mode);

            /* Read inputs with NO default values */
            SFHull hin = new SFHull();
            DA.GetData(0, ref hin);
            double waterDensity = 1025;
            DA.GetData(2, ref waterDensity);

            SFLoadCase lc = new SFLoadCase();
            bool hasLoad = DA.GetData(1, ref lc);

            /* IF non, set default values (default 0) if there is no SFLoadCase object in 1 or if the object has not set CG or W */
            if (!hasLoad || lc.CG == Point3d.Unset)
            {
                // Primary properties are computed only when the hull lacks them; then the CG is
                // placed at the centre of buoyancy.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "CG not set. It will be set in the same position of CB");
                if (!hin.IsPrimaryHP) hin.ComputeHydroProp(mode, waterDensity);
                lc.CG = new Point3d(hin.CB);
            }
            // Equals is used because NaN == NaN is false while double.NaN.Equals(double.NaN) is
            // true, so a weight left as NaN is detected.
            if (!hasLoad || lc.Weight.Equals(double.NaN))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Weight not set.It will be set as Volume* Waterdensity / 10 ^ 9");
                if (!hin.IsPrimaryHP) hin.ComputeHydroProp(mode, waterDensity);
                // Weight comes from volume times density divided by 1E9, for example 3,000,000,000
                // times 1025 gives 3075.
                lc.Weight = hin.Vol * waterDensity / 1E9;
            }

            /* Other inputs with DEFAULT VALUES */
            double tolV = double.NaN;
            double tolDist = double.NaN;
            bool run = false;
            int targetAngle = 5;
            int startAngle = 0;
            string iMax_s = "";
            List<string> report = new List<string>();
            SFHull hOut = null;

            /* READ VALUES */
            DA.GetData(3, ref tolV); // Tollerance for volume (Default NAN)
            DA.GetData(4, ref tolDist);
            DA.GetData(5, ref startAngle);
            DA.GetData(6, ref targetAngle);
            DA.GetData(7, ref iMax_s);
            DA.GetData(9, ref run);
            int iMax = 100;
            bool unlock_max_it = false;
            // When the text is longer than 32 characters and begins with this fixed 32-character
            // prefix, only the remainder is parsed and unlock_max_it is set. Otherwise the whole
            // text is parsed.
            if (iMax_s.Length > 32 && iMax_s.Substring(0, 32) == "UNLOCK_KEY_PLACEHOLDER_000000000")
            {
                int.TryParse(iMax_s.Substring(32), out iMax);
                unlock_max_it = true;
            }
            else
            {
                // TryParse sets iMax to 0 on failure, so text such as "abc" or "" ends at the
                // error below.
                int.TryParse(iMax_s, out iMax);
            }
            if (iMax < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "iMax must be greater than 0");
                return;
            }
            // The cap applies whatever unlock_max_it holds, for example "5000" becomes 1000 with a
            // warning.
            if (iMax > 1000)
            {
                iMax = 1000;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "iMax can't be greater than 1000. New iMax value = 1000");
            }

            // Equal angles are rejected too, for example a start and target of 10 and 10.
            if (targetAngle <= startAngle)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The targetAngle must be greater than the startAngle.");
                return;
            }

            // The run check comes after validation, so input errors are reported even while the
            // toggle is off.
            if (!run)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Set 'run' toggle to True");
                return;
            }



            // hOut and report are filled by the routine; hOut may come back null, which is handled
            // below.
            hin.RunStabilityRoutine(lc, waterDensity, startAngle, targetAngle, tolV, tolDist, iMax, mode, unlock_max_it, myPrev, out hOut, out report);


            /* GET CG, CB, FoR, GZ lists*/
            List<Plane> fors = new List<Plane>();
            List<Point3d> CBs = new List<Point3d>();
            List<Point3d> CGs = new List<Point3d>();
            List<double> GZs = new List<double>();
            // When hOut is null, all four lists stay empty and empty lists are output.
            if (hOut != null)
            {
                foreach (var item in hOut.Stability)
                {
                    // Null entries get Unset or NaN placeholders, so each index in the four lists
                    // matches the same Stability entry.
                    if (item != null)
                    {
                        fors.Add(item.FoR);

                        CGs.Add(item.CG);
                        CBs.Add(item.CB);
                        GZs.Add(item.GZ);
                    }
                    else
                    {
                        // Add empty items if any item did not converge.
                        fors.Add(Plane.Unset);
                        CGs.Add(Point3d.Unset);
                        CBs.Add(Point3d.Unset);
                        GZs.Add(double.NaN);
                    }
                }
            }




            /* --- OUTPUT --- */
            DA.SetData(1, hOut);
            DA.SetDataList(2, fors);
            DA.SetDataList(3, CGs);
            DA.SetDataList(4, CBs);
            DA.SetDataList(5, GZs);
            // The report is set last but goes to output 0, as registered.
            DA.SetDataList(0, report);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Stability_24x24;

        public override Guid ComponentGuid => new Guid("5DB0B182-D73C-464D-9A13-44223499CB76");
    }
}
