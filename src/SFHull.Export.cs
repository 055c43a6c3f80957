/*
 * Flattens a hull's stability results into a semicolon-separated table, once as raw values and
 * once as formatted text. ExportCSVData walks entries 0 to 180 of Stability and makes sure each
 * present hull has its secondary hydrostatic properties. It then pulls one value per requested
 * property name. Each property becomes one row: outData holds the raw objects and outCsv the same
 * cells as text, with a header row of indices on top. Absent hulls and unknown names still add an
 * empty cell, so every row keeps one cell per index and columns stay aligned.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Display;


namespace Swordfish
{
    public partial class SFHull
    {
        /// <summary>
        /// Builds both outputs in one pass over the indices, property by property, so outData[j]
        /// and outCsv[j + 1] always describe propList[j]. dp, the unit strings and comma are only
        /// handed on to ParseNumber. waterdensity is used only when a hull still needs its
        /// secondary properties computed. With an empty propList the result is a header row alone
        /// and an empty outData. Duplicate names are not merged: each occurrence gets its own row.
        /// </summary>
        public void ExportCSVData(List<string> propList, double waterdensity, bool validOnly, 
            string lenUnit, string areaUnit, string volUnit, string angleUnit, string momUnit, string weiUnit, int dp, bool comma,
            out List<List<object>> outData, out List<string> outCsv)
        {
            // Raw values per property, one inner list per name in propList, in the same order.
            var out_data_list = new List<List<object>>();
            // Formatted rows; index 0 is reserved for the header.
            var out_csv_list = new List<string>();
            var hull_list = new List<SFHull>();
            // The header text starts with ';', so the first column, which holds property names in
            // the rows below, has an empty header. Each index 0 to 180 is then appended followed
            // by ';', giving ';0;1;2;...;180;'.
            string prestr = ";";
            for (int i = 0; i <= 180; i++)
            {
                prestr = prestr + i + ";";
            }


            // The header is row 0, which is why every later write to a property row uses j + 1.
            out_csv_list.Add(prestr);
            // Each data row starts as the bare property name. Cells are appended as ';' plus text,
            // so the name becomes the first field.
            for (int j = 0; j < propList.Count; j++)
            {
                // Inner lists are typed object so one row can hold numbers, nulls and the
                // IsInBalance value side by side.
                out_data_list.Add(new List<object>());
                out_csv_list.Add(propList[j]);
            }


            // Stability is read by index, so it must hold entries 0 through 180. The loop visits
            // them in order, and each iteration adds exactly one cell to every row.
            for (int i = 0; i <= 180; i++)
            {
                var hull = Stability[i];
                hull_list.Add(hull);
                // A missing hull still produces a cell, null in outData and an empty field in the
                // text, so later columns do not shift. Example with Vol, entries 0 and 2 present
                // as a and c, entry 1 null: the row reads 'Vol;a;;c'.
                if (hull == null)
                {
                    for (int j = 0; j < propList.Count; j++)
                    {
                        out_data_list[j].Add(null);
                        out_csv_list[j + 1] = out_csv_list[j + 1] + ";";
                    }
                    continue;
                }
                // Secondary properties are computed here only when the hull's IsSecondaryHP flag
                // is false. A hull already flagged is left as it is, so the waterdensity passed to
                // this call does not reach it.
                if (!hull.IsSecondaryHP)
                { hull.ComputeSecondaryHydroProp(false, waterdensity); }

                // The switch matches the property name exactly and case-sensitively. For a matched
                // name the raw value goes to outData and the formatted text to the CSV row.
                for (int j = 0; j < propList.Count; j++)
                {
                    string str;
                    switch (propList[j])
                    {
                        // Every numeric case follows the same pattern: store the raw value, format
                        // it through ParseNumber with a kind tag ('volume', 'weight', 'length',
                        // 'area', 'ratio', 't/cm', 'angle' or 'momentum'), then append it. The tag
                        // is the only per-case difference in the call, so a new property needs its
                        // matching tag.
                        case "Vol":
                            out_data_list[j].Add(hull.Vol);
                            str = ParseNumber(hull.Vol, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "volume", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // Displ is passed to ParseNumber with the 'weight' tag even though it sits
                        // next to Vol, which uses 'volume'.
                        case "Displ":
                            out_data_list[j].Add(hull.Displ);
                            str = ParseNumber(hull.Displ, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "weight", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "LOA":
                            out_data_list[j].Add(hull.LOA);
                            str = ParseNumber(hull.LOA, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "BOA":
                            out_data_list[j].Add(hull.BOA);
                            str = ParseNumber(hull.BOA, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // Dimensionless quotients such as LOAonBOA go in with the 'ratio' tag.
                        case "LOAonBOA":
                            out_data_list[j].Add(hull.LOAonBOA);
                            str = ParseNumber(hull.LOAonBOA, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "LWL":
                            out_data_list[j].Add(hull.LWL);
                            str = ParseNumber(hull.LWL, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "BWL":
                            out_data_list[j].Add(hull.BWL);
                            str = ParseNumber(hull.BWL, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "T":
                            out_data_list[j].Add(hull.T);
                            str = ParseNumber(hull.T, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // WSA and WPA are 'area' cases; PA further down is the only other one.
                        case "WSA":
                            out_data_list[j].Add(hull.WSA);
                            str = ParseNumber(hull.WSA, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "area", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "WPA":
                            out_data_list[j].Add(hull.WPA);
                            str = ParseNumber(hull.WPA, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "area", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // The coefficients from Cp through Cwp are all tagged 'ratio'.
                        case "Cp":
                            out_data_list[j].Add(hull.Cp);
                            str = ParseNumber(hull.Cp, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "Cp_aft":
                            out_data_list[j].Add(hull.Cp_aft);
                            str = ParseNumber(hull.Cp_aft, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "Cp_fwd":
                            out_data_list[j].Add(hull.Cp_fwd);
                            str = ParseNumber(hull.Cp_fwd, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "Cb":
                            out_data_list[j].Add(hull.Cb);
                            str = ParseNumber(hull.Cb, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "Cm":
                            out_data_list[j].Add(hull.Cm);
                            str = ParseNumber(hull.Cm, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "Cwp":
                            out_data_list[j].Add(hull.Cwp);
                            str = ParseNumber(hull.Cwp, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "LCB":
                            out_data_list[j].Add(hull.LCB);
                            str = ParseNumber(hull.LCB, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // LCB and LCF use the 'length' tag, unlike their _perc forms below.
                        case "LCF":
                            out_data_list[j].Add(hull.LCF);
                            str = ParseNumber(hull.LCF, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // The _perc values are passed with the 'ratio' tag too; no separate
                        // percent kind exists in this switch.
                        case "LCB_perc":
                            out_data_list[j].Add(hull.LCB_perc);
                            str = ParseNumber(hull.LCB_perc, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "LCF_perc":
                            out_data_list[j].Add(hull.LCF_perc);
                            str = ParseNumber(hull.LCF_perc, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "LCB_LCF_perc":
                            out_data_list[j].Add(hull.LCB_LCF_perc);
                            str = ParseNumber(hull.LCB_LCF_perc, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;

                        // TCB and VCB, like the BM_t and BM_l cases after them, use the 'length'
                        // tag.
                        case "TCB":
                            out_data_list[j].Add(hull.TCB);
                            str = ParseNumber(hull.TCB, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "VCB":
                            out_data_list[j].Add(hull.VCB);
                            str = ParseNumber(hull.VCB, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "BM_t":
                            out_data_list[j].Add(hull.BM_t);
                            str = ParseNumber(hull.BM_t, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "BM_l":
                            out_data_list[j].Add(hull.BM_l);
                            str = ParseNumber(hull.BM_l, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // PA is tagged 'area', while LCP and VCP after it are lengths.
                        case "PA":
                            out_data_list[j].Add(hull.PA);
                            str = ParseNumber(hull.PA, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "area", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "LCP":
                            out_data_list[j].Add(hull.LCP);
                            str = ParseNumber(hull.LCP, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "VCP":
                            out_data_list[j].Add(hull.VCP);
                            str = ParseNumber(hull.VCP, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // TPc carries its own 't/cm' tag, the only tag here written as a unit
                        // rather than as a quantity kind.
                        case "TPc":
                            out_data_list[j].Add(hull.TPc);
                            str = ParseNumber(hull.TPc, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "t/cm", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // The proportions from LWLonV13 to BWLonBOA are all 'ratio' cases.
                        case "LWLonV13":
                            out_data_list[j].Add(hull.LWLonV13);
                            str = ParseNumber(hull.LWLonV13, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "LWLonBWL":
                            out_data_list[j].Add(hull.LWLonBWL);
                            str = ParseNumber(hull.LWLonBWL, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "LWLonT":
                            out_data_list[j].Add(hull.LWLonT);
                            str = ParseNumber(hull.LWLonT, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "BWLonT":
                            out_data_list[j].Add(hull.BWLonT);
                            str = ParseNumber(hull.BWLonT, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "BWLonBOA":
                            out_data_list[j].Add(hull.BWLonBOA);
                            str = ParseNumber(hull.BWLonBOA, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "ratio", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // Trim and Heel are the only cases tagged 'angle'.
                        case "Trim":
                            out_data_list[j].Add(hull.Trim);
                            str = ParseNumber(hull.Trim, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "angle", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "Heel":
                            out_data_list[j].Add(hull.Heel);
                            str = ParseNumber(hull.Heel, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "angle", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // ZShift is formatted like LOA and the other 'length' cases.
                        case "ZShift":
                            out_data_list[j].Add(hull.ZShift);
                            str = ParseNumber(hull.ZShift, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // RM and RMat1deg are the only 'momentum' cases.
                        case "RM":
                            out_data_list[j].Add(hull.RM);
                            str = ParseNumber(hull.RM, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "momentum", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "RMat1deg":
                            out_data_list[j].Add(hull.RMat1deg);
                            str = ParseNumber(hull.RMat1deg, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "momentum", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // GZ, FF, FA and FM close the numeric cases, all tagged 'length'.
                        case "GZ":
                            out_data_list[j].Add(hull.GZ);
                            str = ParseNumber(hull.GZ, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "FF":
                            out_data_list[j].Add(hull.FF);
                            str = ParseNumber(hull.FF, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "FA":
                            out_data_list[j].Add(hull.FA);
                            str = ParseNumber(hull.FA, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        case "FM":
                            out_data_list[j].Add(hull.FM);
                            str = ParseNumber(hull.FM, dp, lenUnit, areaUnit, volUnit, angleUnit, momUnit, weiUnit, "length", comma);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // IsInBalance bypasses ParseNumber and is written with ToString, so dp,
                        // the units and the comma flag do not affect it.
                        case "IsInBalance":
                            out_data_list[j].Add(hull.IsInBalance);
                            str = hull.IsInBalance.ToString();
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";" + str;
                            break;
                        // An unrecognised name keeps the row aligned with a null value and an
                        // empty field instead of failing, so a misspelt entry in propList shows up
                        // as an empty row.
                        default:
                            out_data_list[j].Add(null);
                            out_csv_list[j + 1] = out_csv_list[j + 1] + ";";
                            break;
                    }

                }
            }


            // The out parameters are assigned only here, after all indices are processed. An
            // exception inside the loop therefore gives the caller no partial result.
            outData = out_data_list;
            outCsv = out_csv_list;
        }
    }
}
