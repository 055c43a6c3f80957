using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

// In order to load the result of this wizard, you will also need to
// add the output bin/ folder of this project to the list of loaded
// folder in Grasshopper.
// You can use the _GrasshopperDeveloperSettings Rhino command for that.
namespace Swordfish.Appendages
{
    /// <summary>
    /// Builds a symmetric SFNaca from one of four fixed half-profiles of eight points each, chord 0
    /// to 1.
    /// </summary>
    public class Ghc_NacaFromLibrary : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Ghc_NacaFromLibrary()
          : base("SF_NacaFromLibrary", "SF_NacaLib",
              "Select NACA profile from library (from 0 to 3). The output is a SFNaca profile and a curve from x = 0 to 1.",
              "Swordfish", "Appendages")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("index", "i", "Set NACA profile (0010 = 0; 63A-010 = 1; 64-010  = 2; 65-010  = 3)", GH_ParamAccess.item,0);


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
           
            pManager.AddGenericParameter("SFNaca", "SFNaca", "SFNaca profile", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "C", "Profile curve from 0 to 1", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence Lic = new SFLicence();
            Lic.GetExpDate();
            var LicMessage = Lic.GetErrorMessage();
            // Checking licence
            if (Lic.CheckLicence() == false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, LicMessage);
                return;
            }
            Message = Lic.GetVersion();


            int index = 0;
            DA.GetData(0,ref index);

            List<Point3d> points = new List<Point3d>();
            // Each table lists the upper half from leading edge to trailing edge; the repeated x=0
            // gives a vertical first leg so the control-point curve leaves the nose straight up
            // and the edge stays rounded.
            if(index == 0)
            {
                double[] xlist = new double[] { 0, 0, 0.173, 0.382, 0.589, 0.796, 0.933, 1 };
                double[] ylist = new double[] { 0, 0.0235, 0.0508, 0.0508, 0.04, 0.0235, 0.0089, 0 };
                for(int i = 0; i < xlist.Length; i++)
                {
                    points.Add(new Point3d(xlist[i], ylist[i], 0));
                }
            }
            else if (index == 1)
            {
                // Indices 1 and 2 use identical tables, so they yield the same profile.
                double[] xlist = new double[] { 0, 0, 0.1553, 0.357, 0.5829, 0.7893, 0.9305, 1 };
                double[] ylist = new double[] { 0, 0.0185, 0.044, 0.0532, 0.043, 0.0211, 0.0071, 0 };
                for (int i = 0; i < xlist.Length; i++)
                {
                    points.Add(new Point3d(xlist[i], ylist[i], 0));
                }
            }
            else if (index == 2)
            {
                double[] xlist = new double[] { 0, 0, 0.1553, 0.357, 0.5829, 0.7893, 0.9305, 1 };
                double[] ylist = new double[] { 0, 0.0185, 0.044, 0.0532, 0.043, 0.0211, 0.0071, 0 };
                for (int i = 0; i < xlist.Length; i++)
                {
                    points.Add(new Point3d(xlist[i], ylist[i], 0));
                }
            }
            else if (index == 3)
            {
                double[] xlist = new double[] { 0, 0, 0.1504, 0.3636, 0.5703, 0.7907, 0.9306, 1 };
                double[] ylist = new double[] { 0, 0.0161, 0.0403, 0.0529, 0.0466, 0.0201, 0.0032, 0 };
                for (int i = 0; i < xlist.Length; i++)
                {
                    points.Add(new Point3d(xlist[i], ylist[i], 0));
                }
            }
            else
            {
                // Any index outside 0..3 stops here with no outputs set.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unknown index");
                return;
            }


            // The table points are control points, not points on the section; the curve passes
            // only through the end points.
            Curve pRight = Curve.CreateControlPointCurve(points);
            Curve pLeft = pRight.DuplicateCurve();
            // Mirroring in the world ZX plane flips Y, giving the lower half as a copy of the
            // upper one.
            pLeft.Transform(Transform.Mirror(Plane.WorldZX));
            SFNaca naca = new SFNaca();
            naca.pRight = pRight;
            naca.pLeft = pLeft;
            // Both halves end at (1,0,0), so this closing line has zero length for all four
            // tables.
            Line line = new Line(pLeft.PointAtEnd, pRight.PointAtEnd);

            // JoinCurves is expected to return one closed outline here; an empty result would
            // throw on [0].
            Curve crv = Curve.JoinCurves(new List<Curve> { pLeft, pRight, line.ToNurbsCurve() }, 0.001)[0];
            DA.SetData(0, naca);
            DA.SetData(1, crv);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.NacaLibrary24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0FFE8C06-282B-4AF4-8FE2-CA46CE36D97D"); }
        }
    }
}
