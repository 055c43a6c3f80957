/*
 * Wraps a mesh in a new SFHull, applying the same placement checks as the brep converter.
 * SolveInstance checks the licence and reads the mesh and optional name. It stops when the
 * bounding-box centre has X of zero or more and only warns when the centre is over 0.2 off the ZX
 * plane. The mesh is stored as HullMesh with Source 2 and is output even when open.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace Swordfish.Design
{
    public class Ghc_NewHullMesh : GH_Component
    {

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public Ghc_NewHullMesh()
          : base("SF_NewSFHull from Mesh", "SF_NewSFHullMesh", "Create a new SFHull object from Mesh", "Swordfish", "3D Design")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Closed Mesh to convert in a SFHull object", GH_ParamAccess.item);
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

            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);
            string name = "";
            DA.GetData(1, ref name);

            BoundingBox bbox = mesh.GetBoundingBox(true);
            // With the bow at x = 0 and the hull extending toward negative X, the centre must be
            // negative; a mesh from X -8 to 0 has centre -4 and passes.
            if (bbox.Center.X >= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Your hull seems not to be correctly positioned. " +
                    "\nAll the Swordfish components work with half starboard, bow at x=0, x-ve aft, DWL on z=0.");
                return;
            }
            if (Math.Abs(bbox.Center.Y) > 0.2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Your hull seems not to be centered on the XZ plane. " +
                    "\nAll the Swordfish components work with half starboard, bow at x=0, x-ve aft, DWL on z=0.");
            }

            SFHull myHull = new SFHull();
            myHull.Source = 2;

            // Only HullMesh is assigned here; no brep is set on the hull.
            myHull.HullMesh = mesh;

            // An empty name, which is also the default when the optional input is left
            // unconnected, becomes "Swordfish SFHull".
            if (name != "")
            {
                myHull.Name = name;
            }
            else
            {
                myHull.Name = "Swordfish SFHull";
            }
            // An open mesh is not rejected: the warning is raised and the SFHull is still output,
            // unlike the brep converter, which stops on an open brep.
            if (!mesh.IsSolid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The mesh is open. This may create issues.");
            }
            DA.SetData(0, myHull);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SFHull_build2;
            }
        }


        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("F6A98524-506C-4EC0-B9E8-835F0F2E5FE8"); }
        }
    }
}
