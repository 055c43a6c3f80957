/*
 * Holds one hull's geometry as a Brep, a half Brep or a mesh, together with hydrostatic, stability
 * and freeboard results kept as public fields, and derives section data from that geometry.
 * CreateHydroSections cuts the Brep or the mesh, chosen by Source, with planes normal to world X
 * spread across the extent from GetBoundingBox. It appends every resulting curve to HydroSections
 * and sets step to the spacing it actually used. DuplicateSFHull deep-copies the geometry and
 * curves together with either the compartments or the main hydrostatic values, while Clone makes a
 * shallow copy that shares lists and geometry with the original. GetProperty reads a result field
 * by name along with a unit text, a frame note and a type tag, and SolveAreaNull estimates the
 * area and centroid of one section curve by summing strips.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;
using System.Collections.Generic;
using System.Drawing;
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry.Intersect;

namespace Swordfish
{
    public partial class SFHull
    {
        // · HULL PROPERTIES · //
        // NURBS geometry
        public Brep HalfHull;
        /// <summary>
        /// Contoured by CreateHydroSections when Source is 0 or 1. The constructors store the
        /// caller's reference rather than a duplicate.
        /// </summary>
        public Brep Hull;
        /// <summary>
        /// Contoured instead of Hull when Source is 2. DuplicateSFHull copies it only when it is
        /// not null.
        /// </summary>
        public Mesh HullMesh;
        // Hydsrotatic properties
        public double Vol = 0; // volume
        public double LOA = 0; // lenght overall
        public double BOA = 0; // beam overall
        public double WPA = 0; // waterplane area
        public double BM_l = 0; // longitudinal metacentric height
        public double BM_t = 0; // transversal metacentric height
        /// <summary>
        /// Starts false. GetProperty exposes it as "IsInBalance", and neither branch of
        /// DuplicateSFHull copies it.
        /// </summary>
        public bool IsInBalance;

        // new stuff
        public double WSA;
        /// <summary>
        /// Fields from here down to Weight start at 0 and are read by name through GetProperty. Of
        /// them, DuplicateSFHull copies only Name in both branches and Weight when withProperties
        /// is true.
        /// </summary>
        public double LCB;
        public double LCF;
        public double VCB;
        public double TCB;
        public string Name = "My Hull Name";
        public double T;
        public bool IsPrimaryHP = false;
        public bool IsSecondaryHP = false;
        public double LWL;
        public double BWL;
        public double Displ;
        public double LCB_perc;
        public double LCF_perc;
        public double LCB_LCF_perc;
        public double PA;
        public double LCP;
        public double VCP;
        /// <summary>
        /// Unlike the plain doubles, these nullable fields stay null until assigned. GetProperty
        /// hands the boxed value to Convert.ChangeType, and a null requested as a value type such
        /// as double makes that call throw.
        /// </summary>
        public double? Am;
        public double? AmX;
        public double? Cp;
        public double? Cp_aft;
        public double? Cp_fwd;
        public double? VolumeAft;
        public double? VolumeFwd;
        public double Cb;
        public double? Cm;
        public double Cwp;
        public double LWLonV13;
        public double TPc;
        public double FF;
        public double FA;
        public double FM;
        public double LOAonBOA;
        public double LWLonBWL;
        public double BWLonT;
        public double BWLonBOA;
        public double LWLonT;
        public double FFonFA;
        public double RMat1deg;
        public double VCG;
        public double Trim;
        public double Heel;
        public double ZShift;
        public double GZ;
        public double RM;
        public double Weight;
        /// <summary>
        /// Chooses what CreateHydroSections cuts: 0 or 1 uses Hull, 2 uses HullMesh, and any other
        /// value makes it print an error and return. Defaults to 0, and DuplicateSFHull copies it
        /// in both branches.
        /// </summary>
        public int Source { get; set; }
        // · HULL POINTS (Default World XY) · //
        public List<Curve> DWL = new List<Curve>(); // center pt of DWL, its geom in World XY
        public List<Brep> ImmersedBrep = new List<Brep>(); // brep geometry of immersed hull
        /// <summary>
        /// Point3d.Unset marks a point not yet computed. Point3d is a struct, so the assignments in
        /// DuplicateSFHull copy the value.
        /// </summary>
        public Point3d CB = Point3d.Unset; // center of immersed hull
        public Point3d CF = Point3d.Unset; // center of DWL geometry
        public Point3d CG = Point3d.Unset;  // center of gravity (preferable)
        /// <summary>
        /// Its ToString text is built into the frame note that GetProperty returns for several
        /// names, so that note reflects the plane at call time.
        /// </summary>
        public Plane FoR = Plane.WorldXY; // the proper plane for the orientation of the hull

        // · HULL CURVES GENERATED · //
        public List<Curve> HydroSections = new List<Curve>(); // closed curves at defined steps along HullDir, properly oriented. To be used for hydro computation
        /// <summary>
        /// NaN until CreateHydroSections runs. After that it holds the spacing actually used
        /// between cutting planes, or the whole X extent when only one plane was cut.
        /// </summary>
        public double step = double.NaN; // the space between sections
        // · POSITIONED, DRAWN & INTERSECTED · //
        // Draw Hull Form
        public List<Curve> Sections = new List<Curve>(); // to make washlines, buttocks
        public List<Curve> Buttocks = new List<Curve>();
        public List<Curve> Waterlines = new List<Curve>();
        public List<Curve> DesignDWL = new List<Curve>(); // intersect the design hull form at various waterplanes. To report UW Length and WP Area in the interactive sheet
        // Center of Projected Area
        public Point3d CPA = Point3d.Unset;
        public List<Curve> PAcurves = new List<Curve>(); // project it at waterline and compute dynamically. To be represented.
        // Freeboard
        public Point3d FFpt = Point3d.Unset;
        public Point3d FApt = Point3d.Unset;
        public Point3d FMpt = Point3d.Unset; // compute at A, M, F stations
        public List<Curve> SACgeom = new List<Curve>();
        /// <summary>
        /// 181 slots, indices 0 to 180, each null at construction. Clone shares this same array
        /// with its copy, while DuplicateSFHull leaves the copy with a fresh array of nulls.
        /// </summary>
        public SFHull[] Stability = new SFHull[180 + 1];
        /// <summary>
        /// Only DuplicateSFHull(false) copies these, duplicating each compartment's Brep and
        /// section curves and carrying over isDamaged.
        /// </summary>
        public List<Compartment> Compartments = new List<Compartment>();
        // original constructor
        public SFHull() { }

        // constructor with Brep input
        public SFHull(Brep hull)
        {
            // The Brep is kept as given. Source stays 0, so CreateHydroSections will contour this
            // Brep.
            Hull = hull;

        }
        public SFHull(Brep hull, Brep halfHull)
        {
            // Both references are kept without duplication, so the hull shares these Breps with
            // the caller.
            Hull = hull;
            HalfHull = halfHull;
        }



        // Method to clone the object
        public SFHull Clone()
        {
            // MemberwiseClone copies fields one level deep. Numbers and structs such as Point3d
            // and Plane are copied, but the Breps, the mesh, every List and the Stability array
            // are shared with the original, so clearing HydroSections on one clears it on both.
            // Use DuplicateSFHull when the geometry must be independent.
            return this.MemberwiseClone() as SFHull;
        }

        #region create hydro curves
        /// <summary>
        /// type 0 reads parameter as the spacing between planes, and type 1 reads it as the number
        /// of planes. When prev is given, it shows each curve in white while cutting and is cleared
        /// at the start and at the end; homeLabel, when given, receives a summary. Curves from
        /// every plane are appended to one flat list, so a single plane may add several curves or
        /// none, and HydroSections.Count need not equal the plane count.
        /// </summary>
        public void CreateHydroSections(int type, double parameter, CustomDisplay prev = null, Eto.Forms.Label homeLabel = null, bool toMesh = false)
        {
            if (prev != null)
            {
                prev.Clear();
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            // Earlier sections are discarded first, so an early return below leaves the list empty
            // rather than stale.
            this.HydroSections.Clear();
            int warning = 0;
            BoundingBox bb = GetBoundingBox();
            // Runs along X at the box's minimum Y and Z. Its length is the hull's X extent, which
            // turns a plane count into a spacing and covers the single-plane case.
            Line lnl = new Line(new Point3d(bb.Min.X, bb.Min.Y, bb.Min.Z), new Point3d(bb.Max.X, bb.Min.Y, bb.Min.Z));
            if (type == 0)
            {
                this.step = parameter;
            }
            else if (type == 1)
            {
                // Example: an X extent of 1000 with parameter 10 gives step 100.
                this.step = lnl.Length / parameter;
            }
            // The sampling line is inset by half a step at each end, so every plane sits in the
            // middle of its slab. In the example above it runs from Min.X + 50 to Max.X - 50, a
            // length of 900.
            Line crv = new Line(new Point3d(bb.Min.X + step / 2, bb.Min.Y, bb.Min.Z), new Point3d(bb.Max.X - step / 2, bb.Min.Y, bb.Min.Z));
            var rc = crv.ToNurbsCurve();
            int div = 0;
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even number,
            // so the spacing is adjusted to fit instead of the extent. Spacing 300 on a 1000
            // extent gives a 700 line, and 700 / 300 = 2.33 rounds to 2, giving 3 planes 350
            // apart. For type 1, parameter 10 gives div 9, which is 10 planes 100 apart on the 900
            // line.
            if (type == 0) { div = System.Convert.ToInt32(rc.GetLength() / step); }
            else if (type == 1) { div = System.Convert.ToInt32(parameter - 1); }
            // With ends included, this returns div + 1 parameters, one per section plane. When div
            // rounds to zero (one plane asked, or a spacing longer than the hull) the single plane
            // is at the middle.
            double[] ts = div == 0 ? new double[] { 0.5 } : rc.DivideByCount(div, true);
            // Spacing actually used after rounding. It replaces step once all planes are cut; a
            // single plane stands for the whole X extent.
            double newStep = ts.Length > 1 ? rc.PointAt(ts[0]).DistanceTo(rc.PointAt(ts[1])) : lnl.Length;

            RhinoApp.WriteLine("Starting sections for {0} intersection planes...", ts.Length.ToString());
            // The sampling line points along world X, and that direction becomes the normal of
            // every cutting plane.
            var dir = new Vector3d(crv.To - crv.From);

            for (int i = 0; i < ts.Length; i++)
            {

                Plane pln = new Plane(new Point3d(rc.PointAt(ts[i])), dir);
                Curve[] sectionCurves;

                // Source and Hull do not change inside the loop, so a rejected source or a null
                // Hull stops at the first plane. In that case step keeps the value derived from
                // parameter rather than newStep, and homeLabel is left untouched.
                if (Source == 0 || Source == 1)
                {
                    if (Hull != null)
                    {
                        // Returns the Brep's intersection curves with this plane; one plane can
                        // give several separate loops.
                        sectionCurves = Brep.CreateContourCurves(Hull, pln);
                    }

                    else
                    {


                        RhinoApp.WriteLine("*** SWORDFISH ERROR: from Create HydroSection Curves: Hull is null.");
                        return;
                    }
                }
                else if (Source == 2)
                {
                    // Mesh contours use the active document's absolute tolerance.
                    sectionCurves = Mesh.CreateContourCurves(HullMesh, pln, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                }
                else
                {
                    RhinoApp.WriteLine("*** SWORDFISH ERROR: from Create HydroSection Curves: SFHull source is already Sections.");
                    return;
                }


                foreach (Curve cv in sectionCurves)
                {
                    // Open curves are still kept, but they are counted so the closing message and
                    // the label can report them.
                    if (!cv.IsClosed) { warning = warning + 1; }
                    this.HydroSections.Add(cv);
                    if (prev != null) { prev.AddCurve(cv, System.Drawing.Color.White); }
                }
                if (prev != null)
                {
                    // Redrawing after each plane lets the preview grow while the cutting runs.
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }

                // Every 100 planes, after plane 0, it prints progress, and RhinoApp.Wait lets
                // Rhino process pending messages during long runs.
                if (i % 100 == 0 && i != 0)
                {
                    RhinoApp.WriteLine("Done {0} of {1} section planes", i, ts.Length.ToString()); RhinoApp.Wait();
                }

            }
            // From here on, step holds the spacing actually used, as worked out at the division
            // above, not the spacing requested.
            step = newStep;
            if (warning > 0) { RhinoApp.WriteLine($"*** SWORDFISH WARNING: from Create HydroSection Curves: There are {warning} open curves."); }
            // The label reports the total number of curves, not planes. It turns green when every
            // curve is closed and orange when some are open.
            if (homeLabel != null && warning == 0)
            {
                homeLabel.Text = $"✓ {HydroSections.Count} Sections";
                homeLabel.TextColor = Eto.Drawing.Colors.Green;
            }
            else if (homeLabel != null && warning > 0)
            {
                homeLabel.Text = $"✓ {HydroSections.Count} Sections. {warning} are open.";
                homeLabel.TextColor = System.Drawing.Color.Orange.ToEto();
            }
            if (prev != null)
            {
                // Clearing again removes the temporary white curves once cutting is done.
                prev.Clear();
                RhinoDoc.ActiveDoc.Views.Redraw();
            }


        }

        #endregion
        /// <summary>
        /// Both branches duplicate the Breps, the mesh and the HydroSections curves, so the copy
        /// can be edited without touching this hull, and both copy Source, Name, step and CG.
        /// withProperties false also deep-copies the compartments. true copies the listed
        /// hydrostatic values, FoR and Weight instead, and leaves Compartments empty. Every other
        /// field keeps its constructor default, so the nullable coefficients stay null and
        /// Stability is a new array of nulls.
        /// </summary>
        public SFHull DuplicateSFHull(bool withProperties)
        {
            SFHull duplicateResult = new SFHull();
            duplicateResult.Source = this.Source;
            if (!withProperties)
            {
                // Each geometry is duplicated only when present, so a hull that holds just a mesh
                // or just a Brep copies without error.
                if (HalfHull != null) { duplicateResult.HalfHull = this.HalfHull.DuplicateBrep(); }
                if (Hull != null) { duplicateResult.Hull = this.Hull.DuplicateBrep(); }
                if (HullMesh != null) { duplicateResult.HullMesh = this.HullMesh.DuplicateMesh(); }
                duplicateResult.Name = this.Name;
                List<Curve> newSect = new List<Curve>();
                foreach (var item in this.HydroSections) { newSect.Add(item.DuplicateCurve()); }
                duplicateResult.HydroSections = newSect;
                var comparts = new List<Compartment>();
                foreach (var c in this.Compartments)
                {
                    List<Curve> sectionCopies = new List<Curve>();
                    foreach (var s in c.Sections) { sectionCopies.Add(s.DuplicateCurve()); }
                    // Builds a new compartment from duplicates of its Brep and section curves plus
                    // its isDamaged flag. Members not set here take their defaults.
                    comparts.Add(new Compartment()
                    {
                        BrepGeo = c.BrepGeo.DuplicateBrep(),
                        isDamaged = c.isDamaged,
                        Sections = sectionCopies
                    });

                }
                duplicateResult.Compartments = comparts;
                duplicateResult.step = this.step;
                duplicateResult.CG = this.CG;
            }

            else
            {
                if (HalfHull != null) { duplicateResult.HalfHull = this.HalfHull.DuplicateBrep(); }
                if (Hull != null) { duplicateResult.Hull = this.Hull.DuplicateBrep(); }
                if (HullMesh != null) { duplicateResult.HullMesh = this.HullMesh.DuplicateMesh(); }
                List<Curve> newSect = new List<Curve>();
                foreach (var item in this.HydroSections) { newSect.Add(item.DuplicateCurve()); }
                duplicateResult.HydroSections = newSect;
                duplicateResult.step = this.step;
                duplicateResult.CG = this.CG;
                duplicateResult.Name = this.Name;
                duplicateResult.Vol = this.Vol;
                duplicateResult.LOA = this.LOA;
                duplicateResult.BOA = this.BOA;
                duplicateResult.WPA = this.WPA;
                duplicateResult.CB = this.CB;
                duplicateResult.CF = this.CF;
                duplicateResult.BM_l = this.BM_l;
                duplicateResult.BM_t = this.BM_t;
                duplicateResult.FoR = this.FoR;
                duplicateResult.Weight = this.Weight;
            }
            return duplicateResult;

        }
        /// <summary>
        /// Matches the field by exact, case-sensitive name and converts its boxed value to Type
        /// with Convert.ChangeType, so compatible types such as double or string work and
        /// incompatible ones throw. descr holds the unit in brackets and a label, FoRdescr holds
        /// the frame note, and datatype holds a category tag. An unknown name returns
        /// default(Type), empty texts and the tag "undefined". The type parameter is named Type, so
        /// typeof(Type) here refers to it and not to System.Type.
        /// </summary>
        public void GetProperty<Type>(string name, out Type prop, out string descr, out string FoRdescr, out string datatype)
        {
            // · HYDROSTATIC PROPERTIES
            if (name == "Name") { prop = (Type)Convert.ChangeType(Name, typeof(Type)); descr = "Hull's name"; FoRdescr = ""; datatype = "string"; }
            else if (name == "Vol") { prop = (Type)Convert.ChangeType(Vol, typeof(Type)); descr = "[mm3] Volume of submerged hull"; FoRdescr = "World XY"; datatype = "volume"; }
            else if (name == "LOA") { prop = (Type)Convert.ChangeType(LOA, typeof(Type)); descr = "[mm] Lenght Overall"; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "length"; }
            else if (name == "BOA") { prop = (Type)Convert.ChangeType(BOA, typeof(Type)); descr = "[mm] Beam Overall"; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "length"; }
            else if (name == "WPA") { prop = (Type)Convert.ChangeType(WPA, typeof(Type)); descr = "[mm2] Waterplane Area"; FoRdescr = "World XY"; datatype = "area"; }
            else if (name == "BM_l") { prop = (Type)Convert.ChangeType(BM_l, typeof(Type)); descr = "[mm] Longitudinal Metacentric Height"; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "BM_t") { prop = (Type)Convert.ChangeType(BM_t, typeof(Type)); descr = "[mm] Transversal Metacentric Height"; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "IsInBalance") { prop = (Type)Convert.ChangeType(IsInBalance, typeof(Type)); descr = "Retrieve the equilibrium condition of the hull."; FoRdescr = "World XY"; datatype = "bool"; }
            else if (name == "WSA") { prop = (Type)Convert.ChangeType(WSA, typeof(Type)); descr = "[mm2] Wetted Surface Area"; FoRdescr = "World XY"; datatype = "area"; }
            else if (name == "LCB") { prop = (Type)Convert.ChangeType(LCB, typeof(Type)); descr = "[mm] X coordinate of CB (+ve fwd)"; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "length"; }
            else if (name == "LCF") { prop = (Type)Convert.ChangeType(LCF, typeof(Type)); descr = "[mm] X coordinate of CF (+ve fwd)"; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "length"; }
            else if (name == "TPc") { prop = (Type)Convert.ChangeType(TPc, typeof(Type)); descr = "[t/cm] tonne per centimeter"; FoRdescr = ""; datatype = "t/cm"; }
            else if (name == "VCB") { prop = (Type)Convert.ChangeType(VCB, typeof(Type)); descr = "[mm] X coordinate of CB (+ve fwd)"; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "length"; }
            else if (name == "TCB") { prop = (Type)Convert.ChangeType(TCB, typeof(Type)); descr = "[mm] Y coordinate of CB (+ve fwd)"; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "length"; }
            else if (name == "LWL") { prop = (Type)Convert.ChangeType(LWL, typeof(Type)); descr = "[mm] Lenght Waterline"; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "BWL") { prop = (Type)Convert.ChangeType(BWL, typeof(Type)); descr = "[mm] Beam Waterline"; FoRdescr = ""; datatype = "length"; }
            else if (name == "T") { prop = (Type)Convert.ChangeType(T, typeof(Type)); descr = "[mm] Draft."; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "Displ") { prop = (Type)Convert.ChangeType(Displ, typeof(Type)); descr = "[kg] Displacement."; FoRdescr = ""; datatype = "mass"; }
            else if (name == "LCB_perc") { prop = (Type)Convert.ChangeType(LCB_perc, typeof(Type)); descr = "[] X coordinate of CB in percentage of LWL (+ve fwd)."; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "%"; }
            else if (name == "LCF_perc") { prop = (Type)Convert.ChangeType(LCF_perc, typeof(Type)); descr = "[] X coordinate of CF in percentage of LWL (+ve fwd)."; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "%"; }
            else if (name == "LCB_LCF_perc") { prop = (Type)Convert.ChangeType(LCB_LCF_perc, typeof(Type)); descr = "[] Delta between LCB and LCF in percentage of LWL."; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "%"; }
            else if (name == "PA") { prop = (Type)Convert.ChangeType(PA, typeof(Type)); descr = "[mm2] Projected Area."; FoRdescr = "World XY"; datatype = "area"; }
            else if (name == "LCP") { prop = (Type)Convert.ChangeType(LCP, typeof(Type)); descr = "[mm] X coordiante of Center of Projected Area (+ve fwd)."; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "VCP") { prop = (Type)Convert.ChangeType(VCP, typeof(Type)); descr = "[mm] Z coordinate of Center of Projected Area (+ve fwd)."; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "Am") { prop = (Type)Convert.ChangeType(Am, typeof(Type)); descr = "[mm2] Maximum area section of the wetted solid."; FoRdescr = "World XY"; datatype = "area"; }
            else if (name == "AmX") { prop = (Type)Convert.ChangeType(AmX, typeof(Type)); descr = "[mm] X position of the maximum area section plane."; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "Cp") { prop = (Type)Convert.ChangeType(Cp, typeof(Type)); descr = "[] Prismatic coefficient."; FoRdescr = "World XY"; datatype = "unitless"; }
            else if (name == "Cp_aft") { prop = (Type)Convert.ChangeType(Cp_aft, typeof(Type)); descr = "[] Prismatic coefficient - Afterward Am."; FoRdescr = "World XY"; datatype = "unitless"; }
            else if (name == "Cp_fwd") { prop = (Type)Convert.ChangeType(Cp_fwd, typeof(Type)); descr = "[] Prismatic coefficient - Forward Am."; FoRdescr = "World XY"; datatype = "unitless"; }
            else if (name == "Cb") { prop = (Type)Convert.ChangeType(Cb, typeof(Type)); descr = "[] Block Coefficient."; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "unitless"; }
            else if (name == "Cm") { prop = (Type)Convert.ChangeType(Cm, typeof(Type)); descr = "[] Amidship Coefficient."; FoRdescr = ""; datatype = "unitless"; }
            else if (name == "Cwp") { prop = (Type)Convert.ChangeType(Cwp, typeof(Type)); descr = "[] Waterplance Coefficient."; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "unitless"; }
            else if (name == "LWLonV13") { prop = (Type)Convert.ChangeType(LWLonV13, typeof(Type)); descr = "[] Slenderness Coefficient"; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "unitless"; }
            else if (name == "LWLonBWL") { prop = (Type)Convert.ChangeType(LWLonBWL, typeof(Type)); descr = "[] Lenght over Beam"; FoRdescr = "Proper FoR: " + this.FoR.ToString(); datatype = "unitless"; }
            else if (name == "LWLonT") { prop = (Type)Convert.ChangeType(LWLonT, typeof(Type)); descr = "[] Length over Draft"; FoRdescr = ""; datatype = "unitless"; }
            else if (name == "BWLonT") { prop = (Type)Convert.ChangeType(BWLonT, typeof(Type)); descr = "[] Beam Waterline over Draft"; FoRdescr = "World XY"; datatype = "unitless"; }
            else if (name == "BWLonBOA") { prop = (Type)Convert.ChangeType(BWLonBOA, typeof(Type)); descr = "[] Beam Waterline over Beam"; FoRdescr = ""; datatype = "unitless"; }
            else if (name == "Trim") { prop = (Type)Convert.ChangeType(Trim, typeof(Type)); descr = "[°] Trim due to Balance or Stability"; FoRdescr = "World XY"; datatype = "degrees"; }
            else if (name == "Heel") { prop = (Type)Convert.ChangeType(Heel, typeof(Type)); descr = "[°] Heel due to Balance or Stability"; FoRdescr = "World XY"; datatype = "degrees"; }
            else if (name == "ZShift") { prop = (Type)Convert.ChangeType(ZShift, typeof(Type)); descr = "[mm] Immersion due to Balance or Stability."; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "RMat1deg") { prop = (Type)Convert.ChangeType(RMat1deg, typeof(Type)); descr = "[kg*m] Righting Moment at 1 degree"; FoRdescr = "World XY"; datatype = "moment"; }
            else if (name == "GZ") { prop = (Type)Convert.ChangeType(GZ, typeof(Type)); descr = "[mm] Righting Arm"; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "FF") { prop = (Type)Convert.ChangeType(FF, typeof(Type)); descr = "[mm] Forward Freeboard"; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "FA") { prop = (Type)Convert.ChangeType(FA, typeof(Type)); descr = "[mm] Afterward Freeboard"; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "FM") { prop = (Type)Convert.ChangeType(FM, typeof(Type)); descr = "[mm] Midship Freeboard"; FoRdescr = "World XY"; datatype = "length"; }
            else if (name == "LOAonBOA") { prop = (Type)Convert.ChangeType(LOAonBOA, typeof(Type)); descr = "[] LOAonBOA"; FoRdescr = ""; datatype = "unitless"; }
            else if (name == "IsPrimaryHP") { prop = (Type)Convert.ChangeType(IsPrimaryHP, typeof(Type)); descr = "[] IsPrimaryHP"; FoRdescr = ""; datatype = "bool"; }
            else if (name == "IsSecondaryHP") { prop = (Type)Convert.ChangeType(IsSecondaryHP, typeof(Type)); descr = "[] IsSecondaryHP"; FoRdescr = ""; datatype = "bool"; }
            else if (name == "RM") { prop = (Type)Convert.ChangeType(RM, typeof(Type)); descr = "[kg*m] Righting Moment"; FoRdescr = "World XY"; datatype = "moment"; }
            else if (name == "Weight") { prop = (Type)Convert.ChangeType(Weight, typeof(Type)); descr = "[kg] Weight"; FoRdescr = ""; datatype = "mass"; }
            else { prop = default(Type); descr = ""; FoRdescr = ""; datatype = "undefined"; }
        }
        #region Inertia Properties

        // Helper method to calculate the area and centroid of a section at intervals
        public void SolveAreaNull(Curve sec, double dist, out double totArea, out Point3d center)
        {
            // Samples the curve with planes normal to world Y, placed at evenly spaced points on
            // the diagonal of its bounding box flattened to Z = 0. Each plane's crossings are
            // sorted and paired as entry and exit. Each pair adds its chord length times
            // stripWidth to totArea, and adds its midpoint weighted by that increment to center,
            // so that dividing by totArea at the end gives an area-weighted centroid.
            totArea = 0.0;
            center = new Point3d(0, 0, 0);
            var stripWidth = 0.0;
            // A curve shorter than 1 unit is skipped entirely, leaving an area of 0 and the origin
            // as center.
            if (sec.GetLength() >= 1)
            {
                var bb = sec.GetBoundingBox(true);
                var startPoint = bb.Min;
                var endPoint = bb.Max;
                startPoint.Z = 0; endPoint.Z = 0;
                var ln = new Line(startPoint, endPoint);
                // A flattened diagonal of 10 units or less adds no strips.
                if (ln.Length > 10)
                {
                    // Shortens the line by dist in total, half at each end, so the sample planes
                    // fall mid-strip. Example: length 500, dist 50 gives 450, divs 9, stripWidth 50
                    // and 10 sample planes.
                    ln.Transform(Transform.Scale(ln.PointAt(0.5), (ln.Length - dist) / ln.Length));

                    Point3d[] iPts;
                    var divs = Convert.ToInt32(ln.Length / dist);
                    // divs is 0 when the shortened line is under half of dist. It is raised to 2,
                    // so DivideByCount gets a valid count and yields three sample points.
                    if (divs == 0) { divs = 2; }
                    // The spacing between sample points along the diagonal, used as the width of
                    // the strip each chord stands for.
                    stripWidth = ln.Length / divs;
                    ln.ToNurbsCurve().DivideByCount(divs, true, out iPts);
                    foreach (var pt in iPts)
                    {
                        Plane pl = new Plane(pt, Vector3d.YAxis);
                        // Intersections are found with a fixed tolerance of 0.1, and only PointA
                        // of each event is used.
                        CurveIntersections intersections = Intersection.CurvePlane(sec, pl, 0.1);
                        if (intersections != null)
                        {
                            List<Point3d> crossings = new List<Point3d>();
                            foreach (IntersectionEvent ev in intersections)
                            {
                                crossings.Add(ev.PointA);
                            }
                            // Sorting puts the crossings in order along the plane, and culling
                            // drops points within model tolerance of each other, so a crossing
                            // reported twice does not upset the pairing.
                            var sortedCrossings = Point3d.SortAndCullPointList(crossings, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                            // Only an even count can be paired into inside intervals. A plane with
                            // an odd count, such as one touching the curve at a tangent point,
                            // adds nothing.
                            if (sortedCrossings.Length % 2 == 0)
                            {
                                for (int i = 0; i < sortedCrossings.Length; i++)
                                {
                                    if (i % 2 == 0)
                                    {
                                        var pt0 = sortedCrossings[i];
                                        var pt1 = sortedCrossings[i + 1];
                                        // Example: crossings 40 apart with stripWidth 50 add 2000
                                        // to totArea and add the chord midpoint times 2000 to the
                                        // running center sums.
                                        var increment = pt0.DistanceTo(pt1) * stripWidth;
                                        totArea = totArea + increment;
                                        Line ln2 = new Line(pt1, pt0);
                                        var cen = ln2.PointAt(0.5);
                                        center.X = center.X + cen.X * increment;
                                        center.Y = center.Y + cen.Y * increment;
                                        center.Z = center.Z + cen.Z * increment;
                                    }
                                }

                            }
                        }

                    }
                }
                // Dividing the weighted sums by the total area turns them into the centroid of all
                // the strips.
                center.X = center.X / totArea;
                center.Y = center.Y / totArea;
                center.Z = center.Z / totArea;
            }

        }

        #endregion
    }
}
