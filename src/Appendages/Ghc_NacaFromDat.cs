using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// Builds an SFNaca from the lines of a coordinate .dat file, one "x y" pair per line, using
    /// the same split as SF_NacaFromCrv.
    /// </summary>
    public class Ghc_NacaFromDat : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Ghc_NacaFromDat()
          : base("SF_NacaFromDat", "SF_NacaDat",
              "Import coordinates as lines of a dat file.\r\nSource recommended: \r\nhttps://m-selig.ae.illinois.edu/ads/coord_database.html",
              "Swordfish", "Appendages")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Txt", "T", "File .dat lines as a list. The lines must contain points coordinates.", GH_ParamAccess.list);


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("SFNaca", "SFNaca", "Resulting SFNaca object", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "C", "Resulting curve", GH_ParamAccess.item);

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

            List<string> Data = new List<string>();
            DA.GetDataList(0, Data);
            List<Point3d> points = new List<Point3d>();
            for(int i = 0; i < Data.Count; i++)
            {
                // 99999 marks "not yet read"; a real coordinate equal to 99999 would be read as
                // unset.
                double x = 99999;
                double y = 99999;
           
                string linea = Data[i].Trim();
                // Splitting on single spaces leaves empty pieces where columns are padded with
                // several spaces; those are skipped below.
                string[] parts = linea.Split(' ');
                foreach(string part in parts)
                {
                    if(part != "" && part !=" ")
                    {
                        if (x == 99999)
                        {
                            // A line that starts with text, such as the airfoil's name heading the
                            // file, holds no coordinates.
                            if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out double first))
                                break;
                            x = first;
                        }
                        else if(y == 99999)
                        {
                            y = Convert.ToDouble(part, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // Only the first two numbers on a line are used; any further value
                            // raises this warning, once per extra value.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Error parsing data.");
                        }
                    }
                }
                // Only a line with both coordinates adds a point; a blank or header line adds none.
                if (y != 99999)
                    points.Add(new Point3d(x,y,0));
            }
            // Degree 3 interpolation passes through every parsed point; the curve is closed only
            // when the first and last points coincide, as in a round-trip file from trailing edge
            // to trailing edge.
            Curve curve = Curve.CreateInterpolatedCurve(points,3);

            Point3d pStart = new Point3d(0, 0, 0);
            Point3d pEnd = new Point3d(1, 0, 0);
            double tStart;
            curve.ClosestPoint(pStart, out tStart);
            double tEnd;
            curve.ClosestPoint(pEnd, out tEnd);
            double error = pStart.DistanceTo(curve.PointAt(tStart));
            double error2 = pEnd.DistanceTo(curve.PointAt(tEnd));

            // A gap over 0.01 only warns; files scaled to a chord other than 1 will trigger this.
            if (error > 0.01)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The curve seems not passing through Point 0,0,0 . You may have unexpected result");
            }

            if (error2 > 0.01)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The curve seems not passing through Point 1,0,0 . You may have unexpected result");
            }

            // Looking for curve splitters
            List<double> splitParams = new List<double>();
            splitParams.Add(tStart);
            splitParams.Add(tEnd);
            Curve pRight = null;
            Curve pLeft = null;
            Curve[] crvs = curve.Split(splitParams) ?? new Curve[0];
            SFNaca naca = new SFNaca();
            foreach (var crv in crvs)
            {
                if (crv.PointAtStart.X > crv.PointAtEnd.X)
                    crv.Reverse();
            }
            if(crvs.Length ==2)
            {
                pRight = crvs[0];
                pLeft = crvs[1];
                if (pRight.PointAtNormalizedLength(0.5).Y < pLeft.PointAtNormalizedLength(0.5).Y)
                {
                    pRight = crvs[1];
                    pLeft = crvs[0];
                }
                   
                naca = new SFNaca(pRight, pLeft);


            }
            else
            {
                // On failure an empty SFNaca is still output together with the interpolated curve.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error splitting the curve. Try to import the Naca profile importing it manually with the SF_CreateNacaProfile");

            }



       


                DA.SetData(0, naca);
            DA.SetData(1, curve);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.NacaTxt24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("EE363BFE-4748-4C6D-BED9-030AB5ACD240"); }
        }
    }
}
