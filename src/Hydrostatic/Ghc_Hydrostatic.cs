/*
 * Computes a hull's hydrostatic properties in a Grasshopper component and returns the updated
 * hull, its SAC geometry and a text report. SolveInstance first checks the licence, then
 * duplicates the incoming hull so every computation runs on the copy. It then reads density,
 * temporary VCG, mode and the SAC flag, and rejects mode 1, or mode 2 when the hull has no hydro
 * sections. Shape-dependent properties are computed only when the hull does not already hold them,
 * while secondary properties are always recomputed. The report converts stored lengths, areas and
 * volumes to metres by dividing by 1000, 1E6 and 1E9.
 */
using System.Collections.Generic;
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Eto.Forms;

namespace Swordfish.Hydrostatic
{
    /// <summary>
    /// Grasshopper component shown in the Swordfish tab, Hydrostatic panel; its ComponentGuid
    /// identifies it in saved definitions, so that value must stay fixed.
    /// </summary>
    public class Ghc_Hydrostatic : GH_Component
    {
        public Ghc_Hydrostatic()
          : base("SF_Hydrostatic", "SF_Hydrostatic",
              "Compute hydrostatic properties of a SFhull object",
              "Swordfish", "Hydrostatic")
        {

        }
        /// <summary>
        /// Input order sets the indexes 0 to 4 that SolveInstance reads with GetData, so reordering
        /// these lines shifts every read.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull object", GH_ParamAccess.item);
            pManager.AddNumberParameter("Water Density", "d", "Water density in kg/m^3", GH_ParamAccess.item, 1025);
            pManager.AddNumberParameter("tVCG", "tVCG", "Temporary Vertical Center of Gravity in meters. It is needed to express RMat1deg.", GH_ParamAccess.item, -0.1);
            // The parameter default is 2, so the local mode value of 0 in SolveInstance is
            // overwritten whenever the input is left unconnected.
            pManager.AddIntegerParameter("Set mode", "Mode", "Set operation type: 0 = Brep, 1 = Mesh, 2 = HydroSections. Mode 0 is more precise but could be slow if you are working with complex geometries. In that case, mode 2 is faster; you can choose your section density with the SF_AddHydroSections component.", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("Run SAC", "SAC", "Set True to run SAC analysis", GH_ParamAccess.item, false);
        }
        /// <summary>
        /// Output indexes 0 to 2 must match the SetData and SetDataList calls at the end of
        /// SolveInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull object", GH_ParamAccess.item);
            pManager.AddGenericParameter("SAC geometries", "SAC", "Resulting SAC geometries. This output works with SAC input True.", GH_ParamAccess.item);
            pManager.AddTextParameter("report", "report", "Read a detailed report of the component", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The licence is checked before any input is read; on failure the error message is
            // shown and no output is set.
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
            List<string> report = new List<string>();

            /* --- READING INPUTS --- */
            SFHull h = new SFHull();
            DA.GetData(0, ref h);
            // FoR and CG are assigned from the source hull right after duplication, so the copy
            // carries the same frame and centre of gravity.
            SFHull hN = h.DuplicateSFHull(true);
            hN.FoR = h.FoR;
            hN.CG = h.CG;
            double waterDensity = 1025;
            DA.GetData(1, ref waterDensity);
            // The temporary VCG is written straight into the copy's field through ref; with
            // nothing connected it receives the input default of -0.1.
            DA.GetData(2, ref hN.VCG);
            int mode = 0;
            DA.GetData(3, ref mode);
            bool runSAC = false;
            DA.GetData(4, ref runSAC);

            /* Solving conditions */

            if (mode == 1)
            {
                // Mode 1 stops here with a warning, before any property is computed.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mode = 1 is under development. Please use mode = 0 from a Brep routine or mode = 2 for a Hydro Sections routine.");
                return;
            }

            // MODE 2 REQUIRERS A PACK OF HYDROSECTIONS
            if (mode == 2 && hN.HydroSections.Count == 0)
            {
                // Mode 2 integrates over the hull's hydro sections, so a hull with an empty
                // HydroSections list is rejected.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You can not run this component with mode = 2 with any Hydrostatic section. Use the SF_AddHydroSections component to add a sections pack to your SFHull object. Operation aborted");
                return;
            }

            // IsPrimaryHP marks a hull whose shape-dependent properties are already computed, so
            // they are not redone. The secondary pass runs in both branches so that the current
            // density and SAC flag always take effect.
            if (!hN.IsPrimaryHP)
            {
                // Primary properties must be computed before secondary ones, which derive from
                // them.
                hN.ComputeHydroProp(mode, waterDensity); // This method is for all the properties dependendt from shape
                hN.ComputeSecondaryHydroProp(runSAC, waterDensity); // This method is for all the properties dependendt from the propertis above (as cp)
            }
            else if (hN.IsPrimaryHP)
            {
                hN.ComputeSecondaryHydroProp(runSAC, waterDensity); // This method is for all the properties dependendt from the propertis above (as cp)
            }





            /* --- REPORT --- */

            report.Add("Name = " + hN.Name.ToString());
            // Volume is divided by 1E9 for cubic metres, for example 2,500,000,000 becomes 2.5
            // m^3.
            report.Add("Vol = " + Math.Round((hN.Vol / 1E9), 3).ToString() + " m^3");
            report.Add("Displacement = " + Math.Round(hN.Displ, 0).ToString() + " kg");
            report.Add("LOA = " + Math.Round(hN.LOA / 1000, 3).ToString() + " m");
            report.Add("BOA = " + Math.Round(hN.BOA / 1000, 3).ToString() + " m");
            report.Add("LOAonBOA = " + Math.Round(hN.LOAonBOA, 3).ToString());
            report.Add("LWL = " + Math.Round(hN.LWL / 1000, 3).ToString() + " m");
            report.Add("BWL = " + Math.Round(hN.BWL / 1000, 3).ToString() + " m");
            report.Add("T = " + Math.Round(hN.T / 1000, 3).ToString() + " m");
            // Areas are divided by 1E6 for square metres, for example 3,200,000 becomes 3.2 m^2.
            report.Add("WSA = " + Math.Round(hN.WSA / 1E6, 3).ToString() + " m^2");
            report.Add("WPA = " + Math.Round(hN.WPA / 1E6, 3).ToString() + " m^2");
            // Cp, Cp_aft, Cp_fwd, Am and Cm are nullable and their lines are skipped when null, so
            // the report length can vary between runs.
            if (hN.Cp != null) report.Add("Cp = " + Math.Round(hN.Cp.Value, 3).ToString());
            if (hN.Cp_aft != null) report.Add("Cp_aft = " + Math.Round(hN.Cp_aft.Value, 3).ToString());
            if (hN.Cp_fwd != null) report.Add("Cp_fwd = " + Math.Round(hN.Cp_fwd.Value, 3).ToString());
            report.Add("Cb = " + Math.Round(hN.Cb, 3).ToString());
            if (hN.Am != null) report.Add("Am = " + Math.Round(hN.Am.Value / 1E6, 3).ToString() + " m^2");
            if (hN.Cm != null) report.Add("Cm = " + Math.Round(hN.Cm.Value, 3).ToString());
            report.Add("Cwp = " + Math.Round(hN.Cwp, 3).ToString());
            report.Add("LCB = " + Math.Round(hN.LCB / 1000, 3).ToString() + " m");
            report.Add("LCF = " + Math.Round(hN.LCF / 1000, 3).ToString() + " m");
            report.Add("LCB_perc = " + Math.Round(hN.LCB_perc, 3).ToString() + " %");
            report.Add("LCF_perc = " + Math.Round(hN.LCF_perc, 3).ToString() + " %");
            report.Add("LCB_LCF_perc = " + Math.Round(hN.LCB_LCF_perc, 3).ToString() + " %");
            report.Add("VCB = " + Math.Round(hN.VCB / 1000, 3).ToString() + " m");
            report.Add("BM_t = " + Math.Round(hN.BM_t / 1000, 3).ToString() + " m");
            report.Add("BM_l = " + Math.Round(hN.BM_l / 1000, 3).ToString() + " m");
            report.Add("PA = " + Math.Round(hN.PA / 1E6, 3).ToString() + " m^2");
            report.Add("LCP = " + Math.Round(hN.LCP / 1000, 3).ToString() + " m");
            report.Add("VCP = " + Math.Round(hN.VCP / 1000, 3).ToString() + " m");
            report.Add("TPc = " + Math.Round(hN.TPc, 3).ToString() + " t/cm");
            report.Add("LWLonV13 = " + Math.Round(hN.LWLonV13, 3).ToString());
            report.Add("LWLonBWL = " + Math.Round(hN.LWLonBWL, 3).ToString());
            report.Add("LWLonT = " + Math.Round(hN.LWLonT, 3).ToString());
            report.Add("BWLonT = " + Math.Round(hN.BWLonT, 3).ToString());
            report.Add("BWLonBOA = " + Math.Round(hN.BWLonBOA, 3).ToString());

            // Trim and heel are reported as stored, in degrees, without unit conversion.
            report.Add("Trim = " + Math.Round(hN.Trim, 3).ToString() + "°");
            report.Add("Heel = " + Math.Round(hN.Heel, 3).ToString() + "°");
            report.Add("Zshift = " + Math.Round(hN.ZShift / 1000, 3).ToString() + " m");
            // RM is divided by 1000 before being reported in kg*m, while RMat1deg is reported
            // unchanged.
            report.Add("RM = " + Math.Round((hN.RM / 1000), 3).ToString() + " kg*m");
            report.Add("RMat1deg = " + Math.Round(hN.RMat1deg, 3).ToString() + " kg*m");

            report.Add("GZ = " + Math.Round(hN.GZ / 1000, 3).ToString() + " m");
            report.Add("FF = " + Math.Round(hN.FF / 1000, 3).ToString() + " m");
            report.Add("FA = " + Math.Round(hN.FA / 1000, 3).ToString() + " m");
            report.Add("FM = " + Math.Round(hN.FM / 1000, 3).ToString() + " m");



            /* --- OUTPUTS --- */
            DA.SetData(0, hN);
            // SAC geometry is sent out whatever the SAC flag was.
            DA.SetDataList(1, hN.SACgeom);
            DA.SetDataList(2, report);



        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Hydro24x24;

        public override Guid ComponentGuid => new Guid("DD9DDA84-B513-4F89-9BAE-1B1ECEC1DF2C");
    }
}
