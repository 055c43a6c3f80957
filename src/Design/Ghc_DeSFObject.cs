/*
 * Splits an SFHull or SFApp back into its stored geometry and results, with one output per
 * property. SolveInstance checks the licence and identifies the input by its ToString text. It
 * then reads the same input again as the matching type and copies its fields to the outputs. Both
 * types fill outputs 0, 1, 2, 4, 5, 6, 7 and 8; outputs 3 and 9 to 13 are filled only for an
 * SFHull.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Swordfish.Design
{
    public class Ghc_DeSFObject : GH_Component
    {

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public Ghc_DeSFObject()
          : base("SF_Deconstruct", "SF_DeObj", "Get all the geometries related to a SFObject", "Swordfish", "3D Design")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("SFObject", "SFObject", "SFObject to deconstruct. You can insert SFHull or SFApp objects.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The order of registration fixes the indices used by SetData in SolveInstance, so
            // adding or moving a parameter shifts them.
            pManager.AddBrepParameter("Brep", "B", "Brep associated hull", GH_ParamAccess.item);
            pManager.AddCurveParameter("Design Waterline", "DWL", "Design Waterline", GH_ParamAccess.list);
            pManager.AddPointParameter("Center of Buoyancy", "CB", "Center of Buoyancy", GH_ParamAccess.item);
            pManager.AddPointParameter("Center of Gravity", "CG", "Center of Gravity", GH_ParamAccess.item);
            pManager.AddPointParameter("Center of Flotation", "CF", "Center of Flotation", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Frame of Reference", "FoR", "Frame of Reference", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Immersed Brep", "IB", "Immersed Brep", GH_ParamAccess.list);
            pManager.AddPointParameter("Center of Projected Area", "CPA", "Center of Projected Area", GH_ParamAccess.item);
            pManager.AddCurveParameter("Projected Area curves", "PAc", "Projected Area curves", GH_ParamAccess.list);
            pManager.AddPointParameter("Forward Freeboard", "FFpt", "Forward Freeboard point", GH_ParamAccess.item);
            pManager.AddPointParameter("Midship Freeboard", "FMpt", "Midship Freeboard", GH_ParamAccess.item);
            pManager.AddPointParameter("Aft Freeboard", "FApt", "Aft Freeboard", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh", "M", "Mesh associated hull", GH_ParamAccess.item);
            pManager.AddCurveParameter("Sections", "S", "Sections", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence license = new SFLicence();
            license.GetExpDate();
            string license_msg = license.GetErrorMessage();
            if (!license.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, license_msg);
                return;
            }
            else
            {
                Message = license.GetVersion();
            }

            object input = new object();
            // If no input arrives, check is false, sfObject stays empty and the final else reports
            // the type error.
            bool check = DA.GetData(0, ref input);
            string sfObject = "";
            if (check)
            {
                SFHull myHull = new SFHull();
                SFApp myApp = new SFApp();

                // The type is told from the object's string form, so this relies on ToString
                // returning exactly these names; anything else is rejected before any output is
                // set.
                if (input.ToString() == "Swordfish.SFHull")
                {
                    // scafo and appendice are only internal tags that choose the branch below.
                    sfObject = "scafo";
                }
                else if (input.ToString() == "Swordfish.SFApp")
                {
                    sfObject = "appendice";
                }
                else
                {
                    sfObject = "non riconosciuto";
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Object type not allowed. You can deconstruct SFHull or SFApp ojects");
                    return;
                }
            }


            if (sfObject == "scafo")
            {

                SFHull myHull = new SFHull();
                // GetData is called a second time with a typed target so the same input is read as
                // an SFHull.
                DA.GetData(0, ref myHull);

                DA.SetData(0, myHull.Hull);

                if (myHull.DWL.Count > 0)
                { DA.SetDataList(1, myHull.DWL); }

                // A point whose string form is "0,0,0" is treated as not computed and its output
                // is left empty, so a result lying exactly at the origin is not shown.
                if (myHull.CB.ToString() != "0,0,0")
                { DA.SetData(2, myHull.CB); }

                if (myHull.CG.ToString() != "0,0,0")
                { DA.SetData(3, myHull.CG); }

                if (myHull.CF.ToString() != "0,0,0")
                { DA.SetData(4, myHull.CF); }


                // The frame of reference is set with no check, unlike the points above.
                DA.SetData(5, myHull.FoR);


                if (myHull.ImmersedBrep.Count != 0)
                { DA.SetDataList(6, myHull.ImmersedBrep); }


                if (myHull.CPA.ToString() != "0,0,0")
                { DA.SetData(7, myHull.CPA); }

                if (myHull.PAcurves.Count != 0)
                { DA.SetDataList(8, myHull.PAcurves); }

                if (myHull.FFpt.ToString() != "0,0,0")
                { DA.SetData(9, myHull.FFpt); }

                if (myHull.FMpt.ToString() != "0,0,0")
                { DA.SetData(10, myHull.FMpt); }

                if (myHull.FApt.ToString() != "0,0,0")
                { DA.SetData(11, myHull.FApt); }


                // Mesh and hydrostatic sections are also set unconditionally, whatever they hold.
                DA.SetData(12, myHull.HullMesh);
                DA.SetDataList(13, myHull.HydroSections);
            }
            else if (sfObject == "appendice")
            {

                SFApp myApp = new SFApp();
                // For an SFApp the centre of buoyancy comes from CoB and the immersed part from
                // Operaviva; no centre of gravity or freeboard points are output.
                DA.GetData(0, ref myApp);

                DA.SetData(0, myApp.Appendage);

                if (myApp.Dwl.Count > 0)
                { DA.SetDataList(1, myApp.Dwl); }

                if (myApp.CoB.ToString() != "0,0,0")
                { DA.SetData(2, myApp.CoB); }

                if (myApp.CF.ToString() != "0,0,0")
                { DA.SetData(4, myApp.CF); }


                DA.SetData(5, myApp.FoR);


                if (myApp.Operaviva.Count != 0)
                { DA.SetDataList(6, myApp.Operaviva); }


                if (myApp.CPA.ToString() != "0,0,0")
                { DA.SetData(7, myApp.CPA); }

                // Projected-area curves are set even when the list is empty, unlike the SFHull
                // branch.
                DA.SetDataList(8, myApp.PAcurves);
            }
            else
            {
                // Reached when no input was read, since every unrecognised type has already
                // returned above.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Object type not allowed. You can deconstruct SFHull or SFApp ojects");
            }

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.DEHull;
            }
        }


        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("D60FD676-0797-414A-AADB-81C68C21BBE9"); }
        }
    }
}
