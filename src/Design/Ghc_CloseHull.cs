/*
 * Closes an open half hull by mirroring it across the world ZX plane, bridges the two halves with
 * lofts, and wraps a watertight result in an SFHull. SolveInstance checks the licence and reads
 * the brep and optional name. It rejects a brep that is already solid or that straddles the ZX
 * plane. Each open edge not on that plane is lofted to the same-index edge of the mirror, and the
 * lofts, the half and the mirror are joined; only a single solid join yields an SFHull.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Swordfish.Design
{
    public class Ghc_CloseHull : GH_Component
    {

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public Ghc_CloseHull()
          : base("SF_CloseHull", "SF_CloseHull", "Close your half hull mirroring on the XZ plane.", "Swordfish", "3D Design")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Half Hull", "HH", "Half hull to mirror on the XZ Plane", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name to assign to your SFHull. In case of empty parameter the name assigned will be \"Swordfish SFHull\".", GH_ParamAccess.item, "");
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Closed Brep", "B", "Closed Brep", GH_ParamAccess.list);
            pManager.AddGenericParameter("SFHull", "SFHull", "Closed Brep converted into a SFHull objeect", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            SFLicence license = new SFLicence();
            license.GetExpDate();
            string license_msg = license.GetErrorMessage();
            // The error text is read before the check and shown only when the check fails; on
            // success the component caption shows the licence version instead.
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

            // An already solid brep is passed through to output 0 unchanged, and the SFHull output
            // stays empty.
            if (brep.IsSolid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Your Brep is already closed.");
                DA.SetData(0, brep);
                return;
            }

            // check brep position
            BoundingBox bbox = brep.GetBoundingBox(true);
            Point3d[] corners = bbox.GetCorners();
            // check_Y counts bounding-box corners lying more than 0.05 across the ZX plane from
            // the side that holds the box centre; the method goes on only when the count is zero
            // or equals all eight corners.
            int check_Y = 0;

            if (bbox.Center.Y == 0)
            {
                // A centre exactly on the plane sets the count to one, which fails the test below,
                // so a hull centred on ZX is rejected.
                check_Y = 1;
            }
            else if (bbox.Center.Y < 0)
            {
                foreach (Point3d point in corners)
                {
                    if (point.Y > 0.05)
                    {
                        check_Y++;
                    }
                }
            }
            else if (bbox.Center.Y > 0)
            {
                foreach (Point3d point in corners)
                {
                    if (point.Y < -0.05)
                    {
                        check_Y++;
                    }
                }
            }

            // Example: a half spanning Y -3 to 0.02 has centre Y -1.49 and no corner above 0.05,
            // so the count is 0 and it passes; if it spans up to Y 0.5, four corners count and the
            // method stops.
            if (check_Y != 0 && check_Y != corners.Length)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Your Brep seems positioned across the XZ plane. Operation aborted.");
                return;
            }


            // making the mirrored brep
            Brep mirror = brep.DuplicateBrep();
            // Mirroring in WorldZX flips the sign of Y, so a half at negative Y gets its
            // counterpart at positive Y.
            Transform m = Transform.Mirror(Plane.WorldZX);
            mirror.Transform(m);

            // making the loft surface between the 2 breps created on the edges...
            List<Brep> all_breps = new List<Brep>();
            Curve[] edges_H = brep.DuplicateEdgeCurves(true);
            Curve[] edges_M = mirror.DuplicateEdgeCurves(true);

            // ... checking which edges are in the Plane zx 
            List<int> edgesZX = new List<int>();
            for (int i = 0; i < edges_H.Length; i++)
            {
                // Edges within 0.2 of the ZX plane lie where the half and its mirror already meet,
                // so they are left out of the lofts.
                if (edges_H[i].IsInPlane(Plane.WorldZX, 0.2))
                {
                    edgesZX.Add(i);
                }
            }

            for (int i = 0; i < edges_H.Length; i++)
            {
                // ... excluding edges in the Plane zx
                if (!edgesZX.Contains(i))
                {
                    // Each remaining edge is paired with the edge at the same index in the
                    // mirrored copy; a loft that does not give exactly one brep is dropped without
                    // a message.
                    List<Curve> profiles = new List<Curve>() { edges_H[i], edges_M[i] };
                    Brep[] loft_brp = Brep.CreateFromLoft(profiles, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
                    if (loft_brp.Length == 1)
                    {
                        all_breps.Add(loft_brp[0]);
                    }
                }
            }

            all_breps.Add(brep);
            all_breps.Add(mirror);

            // ... making the closed brep
            Brep[] C_brep = Brep.JoinBreps(all_breps, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            if (C_brep == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Something went wrong. The breps could not be joined.");
                return;
            }
            List<Brep> outC_brep = new List<Brep>();
            foreach (Brep newBrep in C_brep)
            {
                outC_brep.Add(newBrep);
            }

            // Only one joined solid produces an SFHull; it keeps the original half as HalfHull and
            // is tagged Source 0, while the brep and mesh converters use 1 and 2.
            if (C_brep.Length == 1 && outC_brep[0].IsSolid)
            {
                DA.SetDataList(0, outC_brep);
                SFHull myhull = new SFHull(outC_brep[0]);
                myhull.HalfHull = brep;
                myhull.Source = 0;

                if (name != "")
                {
                    myhull.Name = name;
                }
                else
                {
                    myhull.Name = "Swordfish SFHull";
                }
                DA.SetData(1, myhull);
                return;
            }
            else if (C_brep.Length > 1)
            {
                // Several pieces or a single open brep are still sent to output 0 so they can be
                // inspected, but no SFHull is produced.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Something went wrong. Resulting multiple geometries.");
                DA.SetDataList(0, outC_brep);
                return;
            }
            else if (C_brep.Length == 1 && !C_brep[0].IsSolid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Something went wrong. Resulting brep is open.");
                DA.SetDataList(0, outC_brep);
                return;

            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.CloseHull_icon;
            }
        }
        
        public override Guid ComponentGuid
        {
            get { return new Guid("17F5640C-2174-4719-9257-0D60D969FC46"); }
        }
    }
}
