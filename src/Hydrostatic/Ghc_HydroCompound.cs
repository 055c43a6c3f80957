/*
 * Grasshopper component that combines the hydrostatics of one SFHull with any number of SFApp
 * objects into totals and a combined centre of buoyancy. Each body's volume, draught, wetted area,
 * CB, CF, BM_t, PA and WPA go into parallel lists, with the hull at index 0, so an index names the
 * same body in every list. Sums give the total volume, wetted area and PA. Volume-weighted and
 * waterplane-weighted averages give CB and CF, and the draught is the largest single draught. A
 * righting moment at one degree of heel is built from these values and the hull's VCG, and every
 * result is written to a text report.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Swordfish.Hydrostatic
{
    /// <summary>
    /// Combines one hull's hydrostatics with those of appended bodies.
    /// </summary>
    public class Ghc_HydroCompound : GH_Component
    {
        public Ghc_HydroCompound()
          : base("SF_HydroCompound", "SF_HydroComp",
              "Use this component to match and compound hydrostatics values from different SFObject. \nYou can plug only one single SFHull and multiple SFApp objects.",
              "Swordfish", "Hydrostatic")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull to compute. Only one single SFHull is allowed.", GH_ParamAccess.item);
            // Optional: with no SFApp input, the totals equal the hull's own values.
            pManager.AddGenericParameter("SFApp", "SFApp", "SFApp objects as a list", GH_ParamAccess.list);
            pManager.AddNumberParameter("Waterdensity", "W", "Water density", GH_ParamAccess.item, 1025);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("CB", "CB", "Resulting Center of Buoyancy", GH_ParamAccess.item);
            pManager.AddTextParameter("report", "report", "Read a detailed report of the component", GH_ParamAccess.list);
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

            List<SFApp> col = new();
            DA.GetDataList(1, col);

            double Waterdensity = 1025;
            DA.GetData(2, ref Waterdensity);

            double totVol;
            List<double> areaVol=new(), areaVolP=new(), areaWP=new();
            double draught = double.MinValue;
            double _kg;
            List<double> tList = new(), tbLst = new(), wsaList = new();
            Point3d newCF = new Point3d();
            Point3d newCB = new Point3d();
            List<Point3d> lcb1= new();
            List<Point3d> lcf1= new();
            List<string> report= new();
            double totWSA;
            double RMat1 = double.NaN;
            double totPA;

            //check if input SFHull are correctly computed
            if (!hull.IsSecondaryHP || !hull.IsPrimaryHP)
            {                
                // The component stops unless both primary and secondary hydrostatics are already
                // on the hull, since its CB, CF, BM_t, PA and WPA are read directly below.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Compute Hydrostatic of the SFHull before compounding.");
                return;
            }

            // Index 0 is always the hull; the loop below appends the apps in input order.
            areaVol.Add(hull.Vol);
            tList.Add(hull.T);
            wsaList.Add(hull.WSA);
            lcb1.Add(hull.CB);
            lcf1.Add(hull.CF);
            tbLst.Add(hull.BM_t);
            areaVolP.Add(hull.PA);
            areaWP.Add(hull.WPA);

            foreach (var item in col)
            {
                areaVol.Add(item.Vol); 
                tList.Add(item.T);
                wsaList.Add(item.WSA);
                lcb1.Add(item.CoB);
                // An app's CoB takes the place the hull's CB has at index 0.
                lcf1.Add(item.CF);
                tbLst.Add(item.BM_t);
                areaVolP.Add(item.PA);
                areaWP.Add(item.WPA);
            }
            
            //Recalc hull displacement
            totVol = 0.0;

            foreach (var item in areaVol) totVol += item;
            
            // Displacement mass is volume divided by 10^9, times density. For example, a total
            // volume of 3e9 at 1025 gives 3075.
            _kg = (totVol / 1000000000) * Waterdensity;
            // Ascending sort puts the deepest draught last, so the combined draught is the
            // maximum, not a sum.
            tList.Sort();
            draught = tList[tList.Count-1];

            totWSA = 0.0;
            foreach (var item in wsaList) totWSA += item;
            
            newCB = new Point3d(0, 0, 0);
            // Both lists are filled together, so their counts match. Each CB coordinate is
            // weighted by its body's volume. For example, volumes 2 and 1 at X = 10 and X = 40
            // give X = (20 + 40) / 3 = 20.
            if (lcb1.Count == areaVol.Count) 
            {
                for (int i = 0; i < lcb1.Count; i++)
                {
                    newCB.X += lcb1[i].X * areaVol[i];
                    newCB.Y += lcb1[i].Y * areaVol[i];
                    newCB.Z += lcb1[i].Z * areaVol[i];
                }
                newCB.X /= totVol;
                newCB.Y /= totVol;
                newCB.Z /= totVol;
            }

            totPA = 0.0;
            foreach (var item in areaVolP) totPA += item;

            //Waterplane Area
            double totWPA = areaWP.Sum();

            // newCF is the waterplane-area-weighted centre of flotation, built from each body's CF
            // and WPA.
            newCF = new Point3d(0, 0, 0);
            if (lcf1.Count == areaWP.Count)
            {
                for (int i = 0; i < lcf1.Count; i++)
                {
                    newCF.X += lcf1[i].X * areaWP[i];
                    newCF.Y += lcf1[i].Y * areaWP[i];
                    newCF.Z += lcf1[i].Z * areaWP[i];
                }
                newCF.X /= totWPA;
                newCF.Y /= totWPA;
                newCF.Z /= totWPA;
            }

            //RMAT1Deg
            double tb1;
            // tb2[i] = BM_t[i] × Vol[i] for body i; tbLst and areaVol share indices.
            List<double> tb2 = new();

            for (int i = 0; i < tbLst.Count; i++)
            {
                tb2.Add(tbLst[i] * areaVol[i]);
            }

            tb1 = 0.0;
            for (int i1 = 0; i1 < tb2.Count; i1++)
            {
                // A body with an unset CF adds nothing, not even its tb2 term.
                if (lcf1[i1] == Point3d.Unset) continue;
                var pos = lcf1[i1];

                // Plane.WorldZX moved to the combined centre of flotation. d is each body's
                // sideways offset from it, giving the parallel-axis term WPA·d².
                Plane F = new Plane(Plane.WorldZX);
              
                F.Translate(new Vector3d(newCF));
                // DistanceTo is signed, so a body on either side of newCF gives the same d².
                var d = F.DistanceTo(lcf1[i1]);
              
                // For example, WPA 4 and d = 3 add 36 on top of the body's tb2 term.
                tb1 += tb2[i1] + (areaWP[i1] * (d * d));
            }

            // tb1 / totVol plus newCB.Z, divided by 1000, minus hull.VCG gives a lever height,
            // which is multiplied by sin(1°) and _kg. For example, 1500 and 500 give 2.0; minus a
            // VCG of 1.2 this is 0.8, and 0.8 × 0.017452 × 2050 ≈ 28.6.
            RMat1 = (((tb1 / totVol) + newCB.Z) / 1000 - hull.VCG) * Math.Sin((Rhino.RhinoMath.ToRadians(1))) * _kg;

            //Report
            report.Add("Vol = " + Math.Round((totVol / 1000000000), 3).ToString() + " m^3");
            // Figures are rounded for display. Lengths are divided by 1000, areas by 10^6 and the
            // volume by 10^9, and the displacement is rounded to whole units.
            report.Add("Displacement = " + Math.Round((_kg), 0).ToString() + " kg");
            report.Add("T = " + Math.Round((draught / 1000), 3).ToString() + " m");
            report.Add("LCB = " + Math.Round((newCB.X / 1000), 3).ToString() + " m");
            report.Add("VCB = " + Math.Round((newCB.Z / 1000), 3).ToString() + " m");
            report.Add("WSA = " + Math.Round((totWSA / 1000000), 3).ToString() + " m^2");
            report.Add("PA = " + Math.Round((totPA / 1000000), 3).ToString() + " m^2");
            report.Add("RMat1deg = " + Math.Round((RMat1), 3).ToString() + " kg*m");

            // The CB output is the combined volume-weighted point in model units, not the scaled
            // values shown in the report.
            DA.SetData(0, newCB);
            DA.SetDataList(1, report);
        }
        

        protected override System.Drawing.Bitmap Icon => Swordfish.Properties.Resources.HydroCompound24x24;
        public override Guid ComponentGuid => new Guid("7FC632B8-AF9A-4375-B875-57F26AC2C0D3");
    }
}
