using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Swordfish.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Swordfish.Util
{
    /// <summary>
    /// Unpacks the 181 per-degree stability results of an SFHull into a data tree, with one branch
    /// per requested property, and into semicolon-separated CSV text, with one row per property and
    /// one column per heel degree.
    /// </summary>
    public class Ghc_PrintStabilityResult : GH_Component
    {
        public Ghc_PrintStabilityResult()
          : base("SF_Print Stability Results", "SF_StabResult",
              "Get the stability results from a SF_Stability component",
              "Swordfish", "Util")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull object.", GH_ParamAccess.item);
            pManager.AddTextParameter("Properties", "P", "List of properties to extract", GH_ParamAccess.list);
            pManager.AddNumberParameter("Waterdensity", "W", "Water density", GH_ParamAccess.item, 1025);
            pManager.AddGenericParameter("Units", "U", "Unit setting for printing the results. You can customize the units from the SF_UnitsSettings component. Default values: length = m; area = m2, volume = m3, angle = deg; momentum = kg*m) ", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Decimal", "D", "Decimal digits for approximation.", GH_ParamAccess.item, 3);
            pManager.AddBooleanParameter("Comma", "C", "If true, a comma will be used as decimal separator. If false, the dot will be mantained.", GH_ParamAccess.item, true);

            // Properties falls back to the default list below when nothing is supplied. Units
            // falls back to a fresh SF_GHUnitSettings, whose field values come from that class.
            pManager[1].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull list from 0 to 180 degrees.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Data", "Data", "Data as a tree structure.", GH_ParamAccess.tree);
            pManager.AddTextParameter("C", "Csv", "Csv data list.", GH_ParamAccess.list);
        }

        /// <summary>
        /// Converts a raw hull value into the unit chosen in us, rounds it, and formats it. Lengths
        /// are divided as if stored in mm, areas in mm2 and volumes in mm3. Any type not listed
        /// here, such as "ratio" or "t/cm", or any unit string not matched, skips conversion and is
        /// only rounded.
        /// </summary>
        private string ParseNumber(double value, int decPlace, SF_GHUnitSettings us, string type, bool comma)
        {
            if (type == "length")
            {
                if (us.length == "m")
                    value /= 1000;
                else if (us.length == "cm")
                    value /= 10;
                else if (us.length == "mm")
                    value /= 1;
            }
            else if (type == "area")
            {
                // A cm2 value here is divided by 100, the same factor as mm2 to cm2. "mm2" leaves
                // the value unchanged.
                if (us.area == "m2")
                    value /= 1000000;
                else if (us.area == "cm2")
                    value /= 100;
                else if (us.area == "mm2")
                    value /= 1;
            }
            else if (type == "volume")
            {
                if (us.volume == "m3")
                    value /= 1000000000;
                else if (us.volume == "cm3")
                    value /= 1000;
                else if (us.volume == "mm3")
                    value /= 1;
            }
            else if (type == "angle")
            {
                // The rad branch converts from degrees, so angle values are taken to be stored in
                // degrees.
                if (us.angle == "rad")
                    value = value * Math.PI / 180;
                else if (us.area == "deg")
                    value /= 1;
            }
            else if (type == "momentum")
            {
                // Momentum is taken as stored in kg*m. "ton*m" divides by 1000.
                if (us.momentum == "kg*m")
                    value /= 1;
                else if (us.momentum == "ton*m")
                    value /= 1000;
            }
            else if (type == "weight")
            {
                // Weight is taken as stored in kg (Displ). "t" divides by 1000.
                if (us.weight == "t")
                    value /= 1000;
                else if (us.weight == "kg")
                    value /= 1;

            }
            // Rounding happens after unit conversion, so the decimal count applies to the printed
            // unit. For example, 1234567 with length "m" and 3 decimals gives 1234.567 / 1000 =
            // 1.234567, which rounds to 1.235.
            value = Math.Round(value, decPlace);
            // The invariant culture writes a dot, which the comma setting then replaces, whatever
            // the machine's culture.
            string snum = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (comma)
                snum = snum.Replace('.', ',');

            return snum;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence licence = new SFLicence();
            licence.GetExpDate();
            string errMessage = licence.GetErrorMessage();
            // When the licence check fails, no outputs are set at all.
            if (!licence.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, errMessage);
                return;
            }
            Message = licence.GetVersion();

            SFHull inHull = new SFHull();
            DA.GetData(0, ref inHull);
            List<string> properties = new List<string>();
            List<string> defaultProperties = new List<string> { "GZ", "LWL", "BWL", "WSA", "LCB", "BM_t", "RM", "Trim" };
            // GetDataList returns false when the input is empty or missing, and in that case the
            // eight default properties are used.
            if (!DA.GetDataList(1, properties))
            {
                properties = defaultProperties;
            }
            double density = 1025;
            DA.GetData(2, ref density);
            SF_GHUnitSettings us = new SF_GHUnitSettings();
            DA.GetData(3, ref us);
            int ndec = 3;
            DA.GetData(4, ref ndec);
            bool comma = false;
            DA.GetData(5, ref comma);

            DataTree<object> dataTree = new DataTree<object>();
            List<string> csvList = new List<string>();
            List<SFHull> sFHulls = new List<SFHull>();

            // Header row: an empty first cell, then one column per degree from 0 to 180, with a
            // trailing separator.
            string header = ";";
            for (int i = 0; i < 181; i++)
            {
                header += (i.ToString() + ";");
            }

            csvList.Add(header);
            GH_Path path = new GH_Path();
            // Row j+1 of csvList belongs to properties[j]. The index offset of 1 skips the header
            // row, and all later appends rely on this order. Duplicate property names get separate
            // rows and separate branches.
            for (int i = 0; i < properties.Count; i++)
            {
                path = new GH_Path(i);
                csvList.Add(properties[i]);
            }

            // Stability must hold at least 181 entries, indexed by heel degree, or the loop
            // throws.
            for (int i = 0; i < 181; i++)
            {
                SFHull h = inHull.Stability[i];
                sFHulls.Add(h);
                // A missing result still fills one slot per property, NaN in the tree and an empty
                // CSV cell, so that every branch and row stays aligned to the degree columns.
                if (h == null)
                {
                    for (int prp = 0; prp < properties.Count; prp++)
                    {
                        path = new GH_Path(prp);
                        dataTree.Add(Double.NaN, path);
                        csvList[prp + 1] += ";";
                    }
                    continue;
                }
                // Secondary properties are computed on each result before they are read. The water
                // density affects the values derived from it.
                h.ComputeSecondaryHydroProp(false, density);

                for (int j = 0; j < properties.Count; j++)
                {
                    string prp = properties[j];
                    Grasshopper.Kernel.Data.GH_Path pth = new GH_Path(j);

                    switch (prp)
                    {
                        case "Vol":
                            dataTree.Add(h.Vol, pth);
                            string v1 = ParseNumber(h.Vol, ndec, us, "volume", comma);
                            csvList[j + 1] += ";" + v1;
                            break;
                        case "Displ":
                            dataTree.Add(h.Displ, pth);
                            string v2 = ParseNumber(h.Displ, ndec, us, "weight", comma);
                            csvList[j + 1] += ";" + v2;
                            break;
                        case "LOA":
                            dataTree.Add(h.LOA, pth);
                            string v3 = ParseNumber(h.LOA, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v3;
                            break;
                        case "BOA":
                            dataTree.Add(h.BOA, pth);
                            string v4 = ParseNumber(h.BOA, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v4;
                            break;
                        case "LOAonBOA":
                            dataTree.Add(h.LOAonBOA, pth);
                            string v5 = ParseNumber(h.LOAonBOA, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v5;
                            break;
                        case "LWL":
                            dataTree.Add(h.LWL, pth);
                            string v6 = ParseNumber(h.LWL, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v6;
                            break;
                        case "BWL":
                            dataTree.Add(h.BWL, pth);
                            string v7 = ParseNumber(h.BWL, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v7;
                            break;
                        case "T":
                            dataTree.Add(h.T, pth);
                            string v8 = ParseNumber(h.T, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v8;
                            break;
                        case "WSA":
                            dataTree.Add(h.WSA, pth);
                            string v9 = ParseNumber(h.WSA, ndec, us, "area", comma);
                            csvList[j + 1] += ";" + v9;
                            break;
                        case "WPA":
                            dataTree.Add(h.WPA, pth);
                            string v10 = ParseNumber(h.WPA, ndec, us, "area", comma);
                            csvList[j + 1] += ";" + v10;
                            break;
                        case "Cp":
                            dataTree.Add(h.Cp, pth);
                            // These coefficients are cast explicitly to double for ParseNumber,
                            // while the tree receives the original value.
                            string v11 = ParseNumber((double)h.Cp, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v11;
                            break;
                        case "Cp_aft":
                            dataTree.Add(h.Cp_aft, pth);
                            string v12 = ParseNumber((double)h.Cp_aft, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v12;
                            break;
                        case "Cp_fwd":
                            dataTree.Add(h.Cp_fwd, pth);
                            string v13 = ParseNumber((double)h.Cp_fwd, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v13;
                            break;
                        case "Cb":
                            dataTree.Add(h.Cb, pth);
                            string v14 = ParseNumber(h.Cb, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v14;
                            break;
                        case "Cm":
                            dataTree.Add(h.Cm, pth);
                            string v15 = ParseNumber((double)h.Cm, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v15;
                            break;
                        case "Cwp":
                            dataTree.Add(h.Cwp, pth);
                            string v16 = ParseNumber(h.Cwp, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v16;
                            break;
                        case "LCB":
                            dataTree.Add(h.LCB, pth);
                            string v17 = ParseNumber(h.LCB, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v17;
                            break;
                        case "LCF":
                            dataTree.Add(h.LCF, pth);
                            string v18 = ParseNumber(h.LCF, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v18;
                            break;
                        case "LCB_perc":
                            dataTree.Add(h.LCB_perc, pth);
                            string v19 = ParseNumber(h.LCB_perc, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v19;
                            break;
                        case "LCF_perc":
                            dataTree.Add(h.LCF_perc, pth);
                            string v20 = ParseNumber(h.LCF_perc, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v20;
                            break;
                        case "LCB_LCF_perc":
                            dataTree.Add(h.LCB_LCF_perc, pth);
                            string v21 = ParseNumber(h.LCB_LCF_perc, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v21;
                            break;
                        case "TCB":
                            dataTree.Add(h.TCB, pth);
                            string v22 = ParseNumber(h.TCB, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v22;
                            break;
                        case "VCB":
                            dataTree.Add(h.VCB, pth);
                            string v23 = ParseNumber(h.VCB, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v23;
                            break;
                        case "BM_t":
                            dataTree.Add(h.BM_t, pth);
                            string v24 = ParseNumber(h.BM_t, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v24;
                            break;
                        case "BM_l":
                            dataTree.Add(h.BM_l, pth);
                            string v25 = ParseNumber(h.BM_l, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v25;
                            break;
                        case "PA":
                            dataTree.Add(h.PA, pth);
                            string v26 = ParseNumber(h.PA, ndec, us, "area", comma);
                            csvList[j + 1] += ";" + v26;
                            break;
                        case "LCP":
                            dataTree.Add(h.LCP, pth);
                            string v27 = ParseNumber(h.LCP, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v27;
                            break;
                        case "VCP":
                            dataTree.Add(h.VCP, pth);
                            string v28 = ParseNumber(h.VCP, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v28;
                            break;
                        case "TPc":
                            dataTree.Add(h.TPc, pth);
                            // No conversion branch in ParseNumber matches "t/cm", so this value is
                            // only rounded.
                            string v29 = ParseNumber(h.TPc, ndec, us, "t/cm", comma);
                            csvList[j + 1] += ";" + v29;
                            break;
                        case "LWLonV13":
                            dataTree.Add(h.LWLonV13, pth);
                            string v30 = ParseNumber(h.LWLonV13, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v30;
                            break;
                        case "LWLonBWL":
                            dataTree.Add(h.LWLonBWL, pth);
                            string v31 = ParseNumber(h.LWLonBWL, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v31;
                            break;
                        case "LWLonT":
                            dataTree.Add(h.LWLonT, pth);
                            string v32 = ParseNumber(h.LWLonT, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v32;
                            break;
                        case "BWLonT":
                            dataTree.Add(h.BWLonT, pth);
                            string v33 = ParseNumber(h.BWLonT, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v33;
                            break;
                        case "BWLonBOA":
                            dataTree.Add(h.BWLonBOA, pth);
                            string v34 = ParseNumber(h.BWLonBOA, ndec, us, "ratio", comma);
                            csvList[j + 1] += ";" + v34;
                            break;
                        case "Trim":
                            dataTree.Add(h.Trim, pth);
                            string v35 = ParseNumber(h.Trim, ndec, us, "angle", comma);
                            csvList[j + 1] += ";" + v35;
                            break;
                        case "Heel":
                            dataTree.Add(h.Heel, pth);
                            string v36 = ParseNumber(h.Heel, ndec, us, "angle", comma);
                            csvList[j + 1] += ";" + v36;
                            break;
                        case "ZShift":
                            dataTree.Add(h.ZShift, pth);
                            string v37 = ParseNumber(h.ZShift, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v37;
                            break;
                        case "RM":
                            dataTree.Add(h.RM, pth);
                            string v38 = ParseNumber(h.RM, ndec, us, "momentum", comma);
                            csvList[j + 1] += ";" + v38;
                            break;
                        case "RMat1deg":
                            dataTree.Add(h.RMat1deg, pth);
                            string v39 = ParseNumber(h.RMat1deg, ndec, us, "momentum", comma);
                            csvList[j + 1] += ";" + v39;
                            break;
                        case "GZ":
                            dataTree.Add(h.GZ, pth);
                            string v40 = ParseNumber(h.GZ, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v40;
                            break;
                        case "FF":
                            dataTree.Add(h.FF, pth);
                            string v41 = ParseNumber(h.FF, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v41;
                            break;
                        case "FA":
                            dataTree.Add(h.FA, pth);
                            string v42 = ParseNumber(h.FA, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v42;
                            break;
                        case "FM":
                            dataTree.Add(h.FM, pth);
                            string v43 = ParseNumber(h.FM, ndec, us, "length", comma);
                            csvList[j + 1] += ";" + v43;
                            break;
                        // The boolean value bypasses ParseNumber, so its output is not rounded and
                        // does not use the comma setting.
                        case "IsInBalance":
                            dataTree.Add(h.IsInBalance, pth);
                            string v44 = h.IsInBalance.ToString();
                            csvList[j + 1] += ";" + v44;
                            break;
                        // An unrecognised property name yields a null tree item and an empty CSV
                        // cell, which keeps the columns aligned.
                        default:
                            dataTree.Add(null, pth);
                            csvList[j + 1] += ";";
                            break;
                    }
                }
            }

            // Hulls are output in the order of their degree index, including any null entries.
            DA.SetDataList(0, sFHulls);
            DA.SetDataTree(1, dataTree);
            DA.SetDataList(2, csvList);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Swordfish.Properties.Resources.ReportStability_24; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("9DC3C061-5EF5-4DE7-B0C3-2D12B09BAC63"); }
        }
    }
}
