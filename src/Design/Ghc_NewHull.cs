/*
 * Wraps a closed brep in a new SFHull after checking its placement. SolveInstance checks the
 * licence and reads the brep and optional name. It rejects a brep whose bounding-box centre has X
 * of zero or more and warns when the centre lies more than 0.2 off the ZX plane. It outputs an
 * SFHull only when the brep is solid.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace Swordfish.Design
{
    public class Ghc_NewHull : GH_Component
    {

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public Ghc_NewHull()
          : base("SF_NewSFHull from ClosedBrep", "SF_NewSFHull", "Create a new SFHull object from a closed Brep", "Swordfish", "3D Design")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Closed Brep to convert in a SFHull object", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name to assign to your SFHull. In case of empty parameter the name assigned will be \"Swordfish SFHull\".", GH_ParamAccess.item, "");
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("SFHull", "SFHull", "SFHull converted object.", GH_ParamAccess.item);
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

            Brep brep = new Brep();
            DA.GetData(0, ref brep);
            string name = "";
            DA.GetData(1, ref name);

            // sanity check
            BoundingBox bbox = new BoundingBox();
            bbox = brep.GetBoundingBox(true);
            // With the bow at x = 0 and the hull running toward negative X, the box centre is
            // below zero, so a centre at X >= 0 is taken as wrong placement and stops the method;
            // e.g. a hull from X -10 to 0 has centre -5 and passes.
            if (bbox.Center.X >= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Your hull seems not to be correctly positioned. " +
                    "\nAll the Swordfish components work with half starboard, bow at x=0, x-ve aft, DWL on z=0.");
                return;
            }
            // An off-centre Y only warns and the SFHull is still built; e.g. a centre at Y 0.3
            // warns, while 0.15 does not.
            if (Math.Abs(bbox.Center.Y) > 0.2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Your hull seems not to be centered on the XZ plane. " +
                    "\nAll the Swordfish components work with half starboard, bow at x=0, x-ve aft, DWL on z=0.");
            }

            SFHull myHull = new SFHull();
            // Source 1 marks a hull built from a brep, against 0 from the hull closer and 2 from a
            // mesh.
            myHull.Source = 1;

            if (brep.IsSolid)
            {
                // Unlike the hull closer, no HalfHull is set here; only the closed brep is
                // carried.
                myHull.Hull = brep;

                if (name != "")
                {
                    myHull.Name = name;
                }
                else
                {
                    myHull.Name = "Swordfish SFHull";
                }
            }
            else
            {
                // An open brep gives no SFHull at all, while the mesh converter only warns.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The brep is open. Cannot convert Brep into a SFHull object");
                return;
            }
            DA.SetData(0, myHull);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SFHull_build;
            }
        }


        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("D0B82C83-4BFD-40F5-8DEE-F59F294086BC"); }
        }
    }
}
