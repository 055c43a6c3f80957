using System;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

namespace Swordfish.Design
{
    /// <summary>
    /// Summary of this class :
    /// 
    /// This component is a tool to cut directly a specific shape, a vertical edge on the 
    /// centerline at x = 0 on XZ Layout, to make space to the rudder tube. It works both with
    /// a vertical or circular stern shape.
    /// </summary>
    public class Ghc_SternCut : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Ghc_SternCut class.
        /// </summary>
        public Ghc_SternCut() : base("SF Stern Cut", "SF_SternCut", "Use this component to cut any Brep with a stern shape.", "Swordfish", "3D Design")
        {
        }
        /// <summary>
        /// Shown in the tertiary group of the "3D Design" tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("HH", "Half Hull", "Brep of any shape to cut.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("T", "Type", "Type of cut (0 = Flat, 1 = Cylinder)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("R", "Radius", "Radius in meters of the cutting cylinder. This tool works only with the Type input = 1.", GH_ParamAccess.item, 12000);
            pManager.AddNumberParameter("A", "Angle", "Angle in degrees of the cutting shape.", GH_ParamAccess.item, 15);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Cutted Brep", GH_ParamAccess.item);
            pManager.AddBrepParameter("Cut", "C", "Cutting Brep", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence lic = new SFLicence();
            lic.GetExpDate();
            string message = lic.GetErrorMessage();
            if (!lic.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
                return;
            }
            Message = lic.GetVersion();

            Brep HH = null;
            DA.GetData(0, ref HH);
            int Type = 1;
            DA.GetData(1, ref Type);
            double R = 12000;
            DA.GetData(2, ref R);
            double A = 15;                      //in degrees
            DA.GetData(3, ref A);
            // Type is validated after all inputs are read, but before any geometry is built, so no
            // partial output is produced.
            if(Type != 0 && Type != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Type input must be equal to 0 or 1.");
                return;
            }

            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            
            BrepVertexList vertices = HH.Vertices;
            BoundingBox bbox = HH.GetBoundingBox(true);
            double diaY = bbox.Max.Y - bbox.Min.Y;
            // Checked only for the cylinder cut; a radius under 1.05 times the hull's Y extent
            // gives an arc that may not cross the whole hull.
            if (R < diaY * 1.05 && Type == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Your radius seems too small, try to work with a radius greater than " + Math.Round(diaY * 1.05, 2).ToString());
            }
            bbox.GetCorners();
            Point3d V1 = bbox.Min;
            V1.Y = 0;
            Point3d trueVert = Point3d.Unset;
            double temp = -1;
            // Finds the hull vertex nearest the bounding box minimum projected onto Y = 0; that
            // vertex is the pivot for the cut angle.
            foreach (BrepVertex vert in vertices)
            {
                if (temp < 0)
                {
                    trueVert = vert.Location;
                    temp = vert.Location.DistanceTo(V1);
                }
                else if (temp > vert.Location.DistanceTo(V1))
                {
                    trueVert = vert.Location;
                    temp = vert.Location.DistanceTo(V1);
                }
            }
            Surface cutter = null;
            // The rotation about Y through the pivot vertex tilts both kinds of cutter by A
            // degrees.
            Transform angleBleed = Transform.Rotation(A * Math.PI / 180, Vector3d.YAxis, trueVert);

            if (Type == 0)
            {
                Line line = new Line(bbox.Min, V1);
                NurbsCurve crv = line.ToNurbsCurve();
                Vector3d extVector = Vector3d.ZAxis;
                cutter = Surface.CreateExtrusion(crv, extVector * (bbox.Max.Z - bbox.Min.Z));
                AreaMassProperties amp = AreaMassProperties.Compute(cutter);
                // Scaled by 3 about the centroid so the flat cutter stays larger than the hull
                // after rotation.
                cutter.Transform(Transform.Scale(amp.Centroid, 3));
                cutter.Transform(angleBleed);
            }

            if (Type == 1)
            {
                Point3d cpCutter = new Point3d(trueVert);
                // Three times the hull length is used both to drop the arc centre and as half the
                // extrusion height, so the cylinder passes fully through the hull.
                double offSet = (bbox.Max.X - bbox.Min.X) * 3;
                cpCutter.Z -= offSet;
                // The centre is shifted by R in X so the arc passes through the pivot vertex.
                cpCutter.X += R;
                Plane pl = new Plane(cpCutter, Vector3d.YAxis, Vector3d.XAxis * -1);
                Arc arc = new Arc(pl, R, Math.PI);
                cutter = Surface.CreateExtrusion(arc.ToNurbsCurve(), Vector3d.ZAxis * offSet * 2);
                cutter.Transform(angleBleed);
            }

            Brep[] split = HH.Split(cutter.ToBrep(), tol, out bool _toleranceCheck);
            if(_toleranceCheck)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tolerance check was raised.");
            }

            Brep hullHalf = new Brep();
            double volume = 0;
            if (split.Length != 0)
            {
                foreach (Brep b in split)
                {
                    // The piece with the largest bounding box volume is kept as the hull; if the
                    // split gives no pieces an empty Brep is output.
                    if (b.GetBoundingBox(true).Volume > volume)
                    {
                        hullHalf = b;
                        volume = b.GetBoundingBox(true).Volume;
                    }
                }
            }

            //cut the brep that'll be cut out
            Brep bbr = bbox.ToBrep();
            // The box is enlarged 10x in X, 2x in Y and 1.1x in Z about its centre, so the cutter
            // is trimmed mainly to the hull's height.
            bbr.Transform(Transform.Scale(new Plane(bbox.Center, Vector3d.ZAxis), 10, 2, 1.1));

            Brep[] tempSplit = cutter.ToBrep().Split(bbr, tol, out bool _tCheck);
            if (_tCheck)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tolerance check was raised for cutting brep.");
            }
            else
            {
                foreach (Brep ttBrep in tempSplit)
                {
                    BoundingBox bb = ttBrep.GetBoundingBox(true);
                    // Takes the first piece centred within the hull's Z range and no taller than
                    // 1.2 times the hull; if none qualifies, the cutter output stays empty.
                    if(bb.Center.Z < bbox.Max.Z && bb.Center.Z > bbox.Min.Z && bb.Diagonal.Z <= bbox.Diagonal.Z * 1.2)
                    {
                        DA.SetData(1, ttBrep);
                        break;
                    }
                }
            }
            DA.SetData(0, hullHalf);
        }
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SternCut_24;

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B3EFE6B2-118D-44C8-8722-796939D7079D");
    }
}
