/*
 * Converts the stability results stored on one hull object into a data tree and a
 * semicolon-separated CSV text list. SolveInstance first passes the licence check, then reads the
 * hull, the property names, the density, the unit settings, the decimal count and the comma flag.
 * It then walks the hull's Stability entries at indices 0 to 180. Each non-null entry has its
 * secondary properties computed, and one value per requested property is added to both outputs.
 * ParseNumber turns every number except IsInBalance into CSV text, using the unit settings object
 * that Ghc_Units builds.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Swordfish.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Swordfish.Util
{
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
            // The object must carry a Stability collection with at least 181 entries, because
            // SolveInstance indexes it from 0 to 180.
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull object.", GH_ParamAccess.item);
            // The names are matched exactly and case-sensitively against the switch in
            // SolveInstance. When nothing is connected, a default list of eight properties is
            // used.
            pManager.AddTextParameter("Properties", "P", "List of properties to extract", GH_ParamAccess.list);
            // The density is handed to ComputeSecondaryHydroProp for every non-null hull entry.
            pManager.AddNumberParameter("Waterdensity", "W", "Water density", GH_ParamAccess.item, 1025);
            pManager.AddGenericParameter("Units", "U", "Unit setting for printing the results. You can customize the units from the SF_UnitsSettings component. Default values: length = m; area = m2, volume = m3, angle = deg; momentum = kg*m) ", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Decimal", "D", "Decimal digits for approximation.", GH_ParamAccess.item, 3);
            // This only swaps the dot for a comma in the CSV text. The values in the data tree
            // stay doubles.
            pManager.AddBooleanParameter("Comma", "C", "If true, a comma will be used as decimal separator. If false, the dot will be mantained.", GH_ParamAccess.item, true);

            // The Properties and Units inputs may be left empty. SolveInstance then falls back to
            // its default property list or to a new settings object.
            pManager[1].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The entries are output in index order and include null entries unchanged.
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull list from 0 to 180 degrees.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Data", "Data", "Data as a tree structure.", GH_ParamAccess.tree);
            pManager.AddTextParameter("C", "Csv", "Csv data list.", GH_ParamAccess.list);
        }

        /// <summary>
        /// Scales a value by the unit chosen for its quantity type, rounds it, and formats it as
        /// text. If the type or the unit string matches no branch, the value is only rounded.
        /// </summary>
        private string ParseNumber(double value, int decPlace, SF_GHUnitSettings us, string type, bool comma)
        {
            // Lengths are divided down from millimetres, since the "mm" branch leaves them as they
            // are. For example, 12500 with "m" gives 12.5.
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
                // For example, 3000000 with "m2" gives 3.
                if (us.area == "m2")
                    value /= 1000000;
                else if (us.area == "cm2")
                    value /= 100;
                else if (us.area == "mm2")
                    value /= 1;
            }
            else if (type == "volume")
            {
                // For example, 2500000000 with "m3" gives 2.5.
                if (us.volume == "m3")
                    value /= 1000000000;
                else if (us.volume == "cm3")
                    value /= 1000;
                else if (us.volume == "mm3")
                    value /= 1;
            }
            else if (type == "angle")
            {
                // Angles arrive in degrees. For example, 90 with "rad" and 3 decimals gives 1.571.
                if (us.angle == "rad")
                    value = value * Math.PI / 180;
                else if (us.area == "deg")
                    value /= 1;
            }
            else if (type == "momentum")
            {
                // For example, 4500 with "ton*m" gives 4.5.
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
            // Math.Round(double, int) throws unless decPlace is between 0 and 15, so the Decimal
            // input must stay in that range. Midpoints round to the even digit.
            value = Math.Round(value, decPlace);
            // The invariant culture writes a dot, which the comma setting then replaces, whatever
            // the machine's culture.
            string snum = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Because the CSV cells are separated by semicolons, a comma decimal separator does
            // not split a cell.
            if (comma)
                snum = snum.Replace('.', ',');

            return snum;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If the licence check fails, the component reports the error and returns before
            // setting any output.
            SFLicence licence = new SFLicence();
            licence.GetExpDate();
            string errMessage = licence.GetErrorMessage();
            if (!licence.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, errMessage);
                return;
            }
            // The component label under the node shows the licence version.
            Message = licence.GetVersion();

            // If no hull is connected, the new empty object is used instead.
            SFHull inHull = new SFHull();
            DA.GetData(0, ref inHull);
            List<string> properties = new List<string>();
            List<string> defaultProperties = new List<string> { "GZ", "LWL", "BWL", "WSA", "LCB", "BM_t", "RM", "Trim" };
            // GetDataList returns false when the optional input has no data, and the eight default
            // names are used in that case.
            if (!DA.GetDataList(1, properties))
            {
                properties = defaultProperties;
            }
            double density = 1025;
            // The locals only hold a value if GetData does not supply one. Each input except
            // Properties and Units has its own registered default.
            DA.GetData(2, ref density);
            SF_GHUnitSettings us = new SF_GHUnitSettings();
            // If Units is empty, the newly constructed settings object is used, so the units are
            // whatever that object holds by default.
            DA.GetData(3, ref us);
            int ndec = 3;
            DA.GetData(4, ref ndec);
            bool comma = false;
            DA.GetData(5, ref comma);

            // Branch {j} of the tree holds property j, with one item per Stability index in order.
            DataTree<object> dataTree = new DataTree<object>();
            List<string> csvList = new List<string>();
            List<SFHull> sFHulls = new List<SFHull>();

            // The header gives the column labels 0 to 180 after an empty first cell. For example,
            // it begins ";0;1;2;".
            string header = ";";
            for (int i = 0; i < 181; i++)
            {
                header += (i.ToString() + ";");
            }

            csvList.Add(header);
            GH_Path path = new GH_Path();
            // CSV row j+1 belongs to properties[j] and starts with its name. Every later cell is
            // then appended as ";value", which keeps the columns aligned with the header.
            for (int i = 0; i < properties.Count; i++)
            {
                path = new GH_Path(i);
                csvList.Add(properties[i]);
            }

            // Each index adds exactly one item to every branch and one cell to every row, so each
            // row ends up with 181 cells after its name.
            for (int i = 0; i < 181; i++)
            {
                SFHull h = inHull.Stability[i];
                sFHulls.Add(h);
                // A missing entry still fills its slot with NaN in the tree and an empty cell in
                // the CSV, so later indices do not shift.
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
                // The secondary properties must be computed at this density before the fields
                // below are read.
                h.ComputeSecondaryHydroProp(false, density);

                for (int j = 0; j < properties.Count; j++)
                {
                    string prp = properties[j];
                    Grasshopper.Kernel.Data.GH_Path pth = new GH_Path(j);

                    // A name that matches no case falls through to default. Duplicate names
                    // produce separate rows and branches with the same values.
                    switch (prp)
                    {
                        case "Vol":
                            dataTree.Add(h.Vol, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.Vol, ndec, us, "volume", comma);
                            break;
                        case "Displ":
                            dataTree.Add(h.Displ, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.Displ, ndec, us, "weight", comma);
                            break;
                        case "LOA":
                            dataTree.Add(h.LOA, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LOA, ndec, us, "length", comma);
                            break;
                        case "BOA":
                            dataTree.Add(h.BOA, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.BOA, ndec, us, "length", comma);
                            break;
                        case "LOAonBOA":
                            dataTree.Add(h.LOAonBOA, pth);
                            // "ratio" matches no branch in ParseNumber, so ratios, coefficients
                            // and percentages are only rounded.
                            csvList[j + 1] += ";" + ParseNumber(h.LOAonBOA, ndec, us, "ratio", comma);
                            break;
                        case "LWL":
                            dataTree.Add(h.LWL, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LWL, ndec, us, "length", comma);
                            break;
                        case "BWL":
                            dataTree.Add(h.BWL, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.BWL, ndec, us, "length", comma);
                            break;
                        case "T":
                            dataTree.Add(h.T, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.T, ndec, us, "length", comma);
                            break;
                        case "WSA":
                            dataTree.Add(h.WSA, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.WSA, ndec, us, "area", comma);
                            break;
                        case "WPA":
                            dataTree.Add(h.WPA, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.WPA, ndec, us, "area", comma);
                            break;
                        case "Cp":
                            dataTree.Add(h.Cp, pth);
                            // Cp, Cp_aft, Cp_fwd and Cm are cast to double before formatting.
                            csvList[j + 1] += ";" + ParseNumber((double)h.Cp, ndec, us, "ratio", comma);
                            break;
                        case "Cp_aft":
                            dataTree.Add(h.Cp_aft, pth);
                            csvList[j + 1] += ";" + ParseNumber((double)h.Cp_aft, ndec, us, "ratio", comma);
                            break;
                        case "Cp_fwd":
                            dataTree.Add(h.Cp_fwd, pth);
                            csvList[j + 1] += ";" + ParseNumber((double)h.Cp_fwd, ndec, us, "ratio", comma);
                            break;
                        case "Cb":
                            dataTree.Add(h.Cb, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.Cb, ndec, us, "ratio", comma);
                            break;
                        case "Cm":
                            dataTree.Add(h.Cm, pth);
                            csvList[j + 1] += ";" + ParseNumber((double)h.Cm, ndec, us, "ratio", comma);
                            break;
                        case "Cwp":
                            dataTree.Add(h.Cwp, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.Cwp, ndec, us, "ratio", comma);
                            break;
                        case "LCB":
                            dataTree.Add(h.LCB, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LCB, ndec, us, "length", comma);
                            break;
                        case "LCF":
                            dataTree.Add(h.LCF, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LCF, ndec, us, "length", comma);
                            break;
                        case "LCB_perc":
                            dataTree.Add(h.LCB_perc, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LCB_perc, ndec, us, "ratio", comma);
                            break;
                        case "LCF_perc":
                            dataTree.Add(h.LCF_perc, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LCF_perc, ndec, us, "ratio", comma);
                            break;
                        case "LCB_LCF_perc":
                            dataTree.Add(h.LCB_LCF_perc, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LCB_LCF_perc, ndec, us, "ratio", comma);
                            break;
                        case "TCB":
                            dataTree.Add(h.TCB, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.TCB, ndec, us, "length", comma);
                            break;
                        case "VCB":
                            dataTree.Add(h.VCB, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.VCB, ndec, us, "length", comma);
                            break;
                        case "BM_t":
                            dataTree.Add(h.BM_t, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.BM_t, ndec, us, "length", comma);
                            break;
                        case "BM_l":
                            dataTree.Add(h.BM_l, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.BM_l, ndec, us, "length", comma);
                            break;
                        case "PA":
                            dataTree.Add(h.PA, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.PA, ndec, us, "area", comma);
                            break;
                        case "LCP":
                            dataTree.Add(h.LCP, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LCP, ndec, us, "length", comma);
                            break;
                        case "VCP":
                            dataTree.Add(h.VCP, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.VCP, ndec, us, "length", comma);
                            break;
                        case "TPc":
                            dataTree.Add(h.TPc, pth);
                            // "t/cm" has no branch in ParseNumber, so TPc is only rounded.
                            csvList[j + 1] += ";" + ParseNumber(h.TPc, ndec, us, "t/cm", comma);
                            break;
                        case "LWLonV13":
                            dataTree.Add(h.LWLonV13, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LWLonV13, ndec, us, "ratio", comma);
                            break;
                        case "LWLonBWL":
                            dataTree.Add(h.LWLonBWL, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LWLonBWL, ndec, us, "ratio", comma);
                            break;
                        case "LWLonT":
                            dataTree.Add(h.LWLonT, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.LWLonT, ndec, us, "ratio", comma);
                            break;
                        case "BWLonT":
                            dataTree.Add(h.BWLonT, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.BWLonT, ndec, us, "ratio", comma);
                            break;
                        case "BWLonBOA":
                            dataTree.Add(h.BWLonBOA, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.BWLonBOA, ndec, us, "ratio", comma);
                            break;
                        case "Trim":
                            dataTree.Add(h.Trim, pth);
                            // Trim and Heel go through the angle branch, so "rad" converts them
                            // from degrees.
                            csvList[j + 1] += ";" + ParseNumber(h.Trim, ndec, us, "angle", comma);
                            break;
                        case "Heel":
                            dataTree.Add(h.Heel, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.Heel, ndec, us, "angle", comma);
                            break;
                        case "ZShift":
                            dataTree.Add(h.ZShift, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.ZShift, ndec, us, "length", comma);
                            break;
                        case "RM":
                            dataTree.Add(h.RM, pth);
                            // RM and RMat1deg use the momentum unit, so "ton*m" divides them by
                            // 1000.
                            csvList[j + 1] += ";" + ParseNumber(h.RM, ndec, us, "momentum", comma);
                            break;
                        case "RMat1deg":
                            dataTree.Add(h.RMat1deg, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.RMat1deg, ndec, us, "momentum", comma);
                            break;
                        case "GZ":
                            dataTree.Add(h.GZ, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.GZ, ndec, us, "length", comma);
                            break;
                        case "FF":
                            dataTree.Add(h.FF, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.FF, ndec, us, "length", comma);
                            break;
                        case "FA":
                            dataTree.Add(h.FA, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.FA, ndec, us, "length", comma);
                            break;
                        case "FM":
                            dataTree.Add(h.FM, pth);
                            csvList[j + 1] += ";" + ParseNumber(h.FM, ndec, us, "length", comma);
                            break;
                        case "IsInBalance":
                            dataTree.Add(h.IsInBalance, pth);
                            // The boolean skips ParseNumber and is written as "True" or "False",
                            // unaffected by rounding or the comma setting.
                            csvList[j + 1] += ";" + h.IsInBalance.ToString();
                            break;
                        default:
                            // An unknown name keeps its slot with a null tree item and an empty
                            // CSV cell.
                            dataTree.Add(null, pth);
                            csvList[j + 1] += ";";
                            break;
                    }
                }
            }

            // The CSV list holds the header followed by one row per requested property.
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
            // Grasshopper identifies the component by this GUID in saved definitions, so it must
            // not change.
            get { return new Guid("9DC3C061-5EF5-4DE7-B0C3-2D12B09BAC63"); }
        }
    }
}
