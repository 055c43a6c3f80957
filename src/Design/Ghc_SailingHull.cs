using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Swordfish.Design
{
    /// <summary>
    /// Summary of this class :
    /// 
    /// This component is a tool to create from zero, a sailing yacht hull, by setting some dimentional parameters
    /// that'll define bow shape, stern width and chines. The hull created is the directly solid, so a brep.
    /// </summary>
    public class Ghc_SailingHull : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Ghc_SailingHull class.
        /// </summary>
        public Ghc_SailingHull() : base("SF Sailing Yacht Hull", "SF_SailingHull", "Use this component to create a sailing yacht hull from zero.", "Swordfish", "3D Design")
        {
        }
        /// <summary>
        /// Listed in the secondary group of the "3D Design" tab; changing this only moves the icon,
        /// not behaviour.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input indices are positional: SolveInstance reads them by index 0 to 9, so
            // reordering these registrations silently swaps values.
            pManager.AddNumberParameter("LOA", "LOA", "Length Overall of the hull.", GH_ParamAccess.item, 38800);
            pManager.AddNumberParameter("BOA", "BOA", "Beam Overall of the hull.", GH_ParamAccess.item, 13700);
            pManager.AddNumberParameter("Bp", "BOA Position", "BOA Position from bow in % (0 = bow, 1= stern).", GH_ParamAccess.item, 0.6);
            pManager.AddNumberParameter("D", "Draft at BOA", "Maximum draft of the hull at BOA position.", GH_ParamAccess.item, 1500);
            pManager.AddNumberParameter("SWp", "Stern Width Percentace", "Stern width in % of BOA (0 = 0 mm, 1 = BOA).", GH_ParamAccess.item, 0.8);
            pManager.AddNumberParameter("BKH", "Bow Knuckle Height", "Bow Knuckle Height from waterplane (XY).", GH_ParamAccess.item,-200);
            pManager.AddNumberParameter("SH", "Stern Height", "Bow Height from waterplane (XY).", GH_ParamAccess.item, 300);
            pManager.AddNumberParameter("C", "Chine", "Strength of the edge along the hull from bow to stern. Values accepted: 0 to 1 (0 = Round, 1 = Sharp).", GH_ParamAccess.item, 0.3);
            pManager.AddNumberParameter("F", "Freeboard", "Freeboard Height in meters.", GH_ParamAccess.item, 2600);
            pManager.AddNumberParameter("Ba","Bow angle", "Bow angle in degrees. Positive and negative values are allowed. If Bow Angle is set on 0, the bow will be vertical.", GH_ParamAccess.item, 15);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("HH", "Half Hull", "Half hull resulting as single srf", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The licence check runs before any input is read, so an invalid licence leaves the
            // output empty with only the error message.
            SFLicence lic = new SFLicence();
            lic.GetExpDate();
            string message = lic.GetErrorMessage();
            if (!lic.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
                return;
            }
            Message = lic.GetVersion();

            double LOA = 0.0;
            DA.GetData(0, ref LOA);
            double BOA = 0.0;
            DA.GetData(1, ref BOA);
            double Bp = 0.6;
            DA.GetData(2, ref Bp);
            // Bp scales the bow translation of the upper curve by LOA, so values outside 0 to 1
            // would push the maximum beam beyond the hull ends.
            if(Bp < 0 || Bp > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Bp (BOA position) must be a value between 0 and 1");
                return;
            }
            double D = 1500;
            DA.GetData(3, ref D);
            double SWp = 0.8;
            DA.GetData(4, ref SWp);
            if (SWp < 0 || SWp > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "SWp (Stern Width Percentace) must be a value between 0 and 1");
                return;
            }
            double BKH = -200;
            DA.GetData(5, ref BKH);
            double SH = 300;
            DA.GetData(6, ref SH);
            double C = 0.3;
            DA.GetData(7, ref C);
            if (C < 0 || C > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "C (Chine) must be a value between 0 and 1");
                return;
            }
            // This default only matters if GetData fails; the registered default of 2600 normally
            // overwrites it.
            double F = 2000;
            DA.GetData(8, ref F);
            double Ba = 0;
            DA.GetData(9, ref Ba);

            #pragma warning disable

            //To Create from scratch the control points lists
            double bowShiftDivisor = 100;
            // Base section shapes in the YZ plane; every later step rescales them relative to
            // their first point, so that point must keep non-zero Y and Z or the scale factors
            // divide by zero.
            List<Point3d> lowerCP = new List<Point3d>();
            lowerCP.Add(new Point3d(0, -532.593969, 3777.991078));
            lowerCP.Add(new Point3d(0, -532.593969, 3147.123519));
            lowerCP.Add(new Point3d(0, -532.593969, 2087.266021));
            lowerCP.Add(new Point3d(0, -498.947699, 943.292848));
            lowerCP.Add(new Point3d(0, -255.819024, 0));
            lowerCP.Add(new Point3d(0, 0, 0));
            List<Point3d> upperCP = new List<Point3d>();
            upperCP.Add(new Point3d(0, -3833.014699, 3124.59949));
            upperCP.Add(new Point3d(0, -3828.79041, 2328.251423));
            upperCP.Add(new Point3d(0, -3410.016883, 1176.376788));
            upperCP.Add(new Point3d(0, -2614.31206, 519.249771));
            upperCP.Add(new Point3d(0, -1500.225826, -4.337012));
            upperCP.Add(new Point3d(0, 0, 0));

            //Stretch lower control points
            Point3d modelCorner = new Point3d(lowerCP[0]);
            for (int i = 0; i < lowerCP.Count; i++)
            {//scale dimentions to much design parameters
                // Y is scaled so the first point lands at BOA/25 and Z so it lands at the
                // freeboard F; e.g. BOA 13700 puts that point at Y = -548.
                lowerCP[i] = new Point3d(lowerCP[i].X, lowerCP[i].Y * (BOA / 25 / Math.Abs(modelCorner.Y)), lowerCP[i].Z * F / modelCorner.Z);
            }
            modelCorner = new Point3d(lowerCP[0]);
            for (int i = 0; i < lowerCP.Count; i++)
            {//scale it on bow knuckle height
                Point3d pt = new Point3d(lowerCP[i]);
                // Scales Z about the first point's height so the bottom end moves by -BKH; a BKH
                // equal to the first point's Z would collapse the curve to a flat line.
                pt.Transform(Transform.Scale(new Plane(modelCorner, Vector3d.ZAxis), 1, 1, (-BKH + modelCorner.Z) / modelCorner.Z));
                lowerCP[i] = pt;
            }
            Plane bowPlane = new Plane(Plane.WorldYZ);
            // Rotating the YZ plane about Y by Ba degrees gives the bow rake; with Ba = 0 the
            // projection below leaves the points unchanged and the bow is vertical.
            bowPlane.Transform(Transform.Rotation(Ba * Math.PI / 180, Vector3d.YAxis, bowPlane.Origin));
            for (int i = 0; i < lowerCP.Count; i++)
            {//flatten it based on bow angle
                Point3d pt = new Point3d(lowerCP[i]);
                // Projecting along X onto the tilted plane keeps Y and Z but shifts X with height,
                // which is what leans the bow profile.
                pt.Transform(Transform.ProjectAlong(bowPlane, Vector3d.XAxis));
                lowerCP[i] = pt;
            }
            for (int i = 0; i < lowerCP.Count; i++)
            {//move it on bow knuckle appropriate position
                Point3d pt = new Point3d(lowerCP[i]);
                // With bowShiftDivisor = 100 this moves the bow profile back by LOA/100, e.g. 388 for
                // LOA 38800.
                pt.Transform(Transform.Translation(new Vector3d(LOA * -1 / bowShiftDivisor, 0, 0)));
                lowerCP[i] = pt;
            }

            //Stretch upper control points
            modelCorner = new Point3d(upperCP[0]);
            for (int i = 0; i < upperCP.Count; i++)
            {//scale dimentions to much design parameters
                Point3d pt = new Point3d(upperCP[i]);
                // The first upper point ends at half of BOA times SWp in Y and at F in Z, so SWp
                // sets the stern half-width directly.
                pt.Transform(Transform.Scale(Plane.WorldXY, 1, BOA / 2 / -modelCorner.Y * SWp, F / modelCorner.Z));
                upperCP[i] = pt;
            }
            modelCorner = new Point3d(upperCP[0]);
            Plane sternPlane = new Plane(modelCorner, Vector3d.ZAxis);
            modelCorner.Y = 0;
            for (int i = 0; i < upperCP.Count; i++)
            {//Scale it on freeboard
                Point3d pt = new Point3d(upperCP[i]);
                // Ratio of the stern corner's height to its distance from depth -SH; it shrinks Z
                // about the stern corner so the keel end drops toward SH.
                pt.Transform(Transform.Scale(sternPlane, 1, 1, (modelCorner.DistanceTo(Point3d.Origin)) / modelCorner.DistanceTo(new Point3d(0, 0, -SH))));
                upperCP[i] = pt;
            }

            //Generate the "set of tubes"
            Curve LowerCurve = Curve.CreateControlPointCurve(lowerCP, 3);
            // Built before the upper control points are changed further, so this curve and the
            // stern edge curve below share the same starting shape.
            Curve UpperCurve = Curve.CreateControlPointCurve(upperCP, 3);

            //Bend the bow
            UpperCurve.Translate(new Vector3d(-Bp * LOA, 0, 0));
            BoundingBox upperBB = UpperCurve.GetBoundingBox(true);
            // After the move, the curve is rescaled so its Y extent equals half of BOA and the
            // widest point matches the beam.
            double upperScaleY = BOA / 2 / upperBB.Diagonal.Y;
            UpperCurve.Transform(Transform.Scale(Plane.WorldXY, 1, upperScaleY, 1));

            //Stretch upper control points based on knuckle height
            modelCorner = new Point3d(upperCP[0]);
            modelCorner.Y = 0;
            sternPlane = new Plane(modelCorner, Vector3d.ZAxis);
            Point3d sternPoint = new Point3d(upperCP[upperCP.Count - 1]);
            sternPoint.Y = 0;
            // The ratio of the distance from the stern corner down to -D to the distance to the
            // keel end stretches the curve in Z so the hull reaches draft D.
            double scaleSternKnuckle = (modelCorner.DistanceTo(new Point3d(modelCorner.X, modelCorner.Y, -D))) / modelCorner.DistanceTo(sternPoint);
            UpperCurve.Transform(Transform.Scale(sternPlane, 1, 1, scaleSternKnuckle));

            //Generate the curve for the stern edge
            Curve sternEndCurve = Curve.CreateControlPointCurve(upperCP, 3);
            // The stern edge is the unbent upper section moved back by the full LOA, so the hull
            // length is fixed by this shift.
            sternEndCurve.Translate(Vector3d.XAxis * LOA * -1);

            //Create the rest of the frame- interpolate from previous curves
            Curve EndCurve = Curve.CreateInterpolatedCurve(new List<Point3d>() { LowerCurve.PointAtEnd, UpperCurve.PointAtEnd, sternEndCurve.PointAtEnd }, 3, CurveKnotStyle.Chord);

            //Generate curves for the bow edge
            Arc lowBowArc = new Arc(UpperCurve.PointAtStart, Vector3d.XAxis * 0.5, lowerCP[0]);
            Arc upBowArc = new Arc(UpperCurve.PointAtStart, Vector3d.XAxis * -1, sternEndCurve.PointAtStart);

            //Join obtained arcs in one curve
            Curve[] joined = Curve.JoinCurves(new List<Curve>() { lowBowArc.ToNurbsCurve(), upBowArc.ToNurbsCurve() });
            // Both arcs start at the upper curve's start point; if they do not join into one curve
            // the bow edge is unusable and nothing is output.
            if (joined.Length != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Problem joining curves");
                return;
            }
            Curve bowCurve = joined[0];

            //Create NetWork Surface
            List<Curve> edges = new List<Curve>() { LowerCurve, UpperCurve, sternEndCurve };
            List<Curve> cross = new List<Curve> { bowCurve, EndCurve };
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            NurbsSurface _networkSurface = NurbsSurface.CreateNetworkSurface(edges, 2, 2, cross, 2, 2, tol, tol, tol, out int _errorCode);
            // A failed network surface stops here with its error code, before the rebuild below.
            if (_errorCode != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Problem creating network surface. Error code: " + _errorCode.ToString());
                return;
            }

            //rebuild surface points and order to simplyfing surface
            _networkSurface = _networkSurface.Rebuild(3, 3, 7, 7);

            //Bend straight Edges (90°)
            List<Point3d> ptSrf = new List<Point3d>();
            for (int uCP = 0; uCP < _networkSurface.Points.CountU; uCP++)
            { // Adding points as a "list of" logic
                for (int vCP = 0; vCP < _networkSurface.Points.CountV; vCP++)
                {
                    _networkSurface.Points.GetPoint(uCP, vCP, out Point3d point);
                    ptSrf.Add(point);
                }
            }
            //Change a simple list logic to a "list of list" logic
            DataTree<Point3d> ptTree = new DataTree<Point3d>();
            int brIndex = -1;
            for (int i = 0; i < ptSrf.Count; i++)
            {
                // Groups every 7 points into a branch, which matches the 7 V points per U row from
                // the rebuild.
                if (i % 7 == 0)
                {
                    brIndex += 1;
                }
                ptTree.Add(ptSrf[i], new Grasshopper.Kernel.Data.GH_Path(brIndex));
            }
            //Straighten up the list to have the number of branches in U and number of branches in V equal
            DataTree<Point3d> finalTree = new DataTree<Point3d>();
            foreach (List<Point3d> branch in ptTree.Branches)
            {
                for (int BranchPointIndex = 0; BranchPointIndex < branch.Count; BranchPointIndex++)
                {
                    // Regrouping by index inside each branch transposes the grid, so each new
                    // branch holds one V position across all U rows.
                    finalTree.Add(branch[BranchPointIndex], new Grasshopper.Kernel.Data.GH_Path(BranchPointIndex));
                }
            }
            //Expand out along XZ plane
            for (int i = 0; i < finalTree.BranchCount; i++)
            {
                List<Point3d> row = finalTree.Branch(i);
                //catching two POC of rows to move inward: 1 = upper row, 2 = lower row
                Point3d poc2 = row[2];

                //read the x value of poc, remapping of reading x value 0 - stern Edge Bottom X value) and create the bender factor
                double remappedX = Remap(poc2.X, sternEndCurve.PointAtStart.X, 0, C, 1);

                //Lower point bening
                Vector3d diff1 = row[1] - row[2];
                // Points 1 and 3 are pulled toward point 2 by the factor; smaller factors draw
                // them closer and give a sharper edge.
                row[1] = new Point3d(row[2] + (diff1 * remappedX));

                //upper point bening
                Vector3d diff3 = row[3] - row[2];
                row[3] = new Point3d(row[2] + (diff3 * remappedX));
            }
            // The flattened single branch must keep the transposed order, because CreateFromPoints
            // reads it as a 7 by 7 grid.
            finalTree.Flatten(null);

            //Create final surface and output data
            NurbsSurface FinalSurface = NurbsSurface.CreateFromPoints(finalTree.Branch(0), 7, 7, 3, 3);
            DA.SetData(0, FinalSurface);

            #pragma warning restore
        }
        private static double Remap(double v, double sourceMin, double sourceMax, double targetMin, double targetMax)
        {
            // Linear map from the source range to the target range; it divides by zero when
            // sourceMin equals sourceMax.
            return targetMin + ((v - sourceMin) * (targetMax - targetMin) / (sourceMax - sourceMin));
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SailingHull_24;

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5B23F0B9-3752-4DB7-B5F1-9635EC064A5F");
    }
}
