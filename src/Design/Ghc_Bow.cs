/*
 * Builds a bow surface that closes the forward end of a half-hull surface against a stem line
 * lying in the XZ plane. The hull's control points are ranked by their distance to the edge whose
 * midpoint has the greatest X. The nearest row gives the hull-side edge, and the next row gives
 * the tangent direction there. Each edge point is carried along that tangent to a stem line tilted
 * by the input angle, and two intermediate points set by tHH and tXZ shape the blend. The four
 * points in each row become a degree 3 NURBS surface whose last row collapses onto the lower end
 * of the side edge.
 */
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Linq;
using Eto.Forms;

namespace Swordfish.Design
{
    public class Ghc_Bow : GH_Component
    {
        /// <summary>
        /// Pairs a hull control point with its distance to the side edge, which is used for
        /// ranking. It also holds a curve parameter, used first on the side edge and later on a
        /// section curve to order points from top to bottom.
        /// </summary>
        public class GuidePoint
        {
            public Point3d pt = Point3d.Unset;
            public double dist;
            public double t;
        }

        public Ghc_Bow()
          : base("SF_Bow", "SF_Bow",
              "Use this component to create the bow from a single surface hull.",
              "Swordfish", "3D Design")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// The two tangency inputs are percentages: SolveInstance maps 0 to 10% and 100 to 90% of
        /// the relevant span, so neither intermediate point lands on an end of its segment.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("HH", "Half Hull", "Half hull as a single untrimmed surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("tXZ","Tangency XZ", "Tangency distance coefficient of the bow from the XZ plane. Integers allowed from 0 to 100.", GH_ParamAccess.item, 25);
            pManager.AddIntegerParameter("tHH", "Tangency Half Hull", "Tangency distance coefficient of the bow on the hull side. Integers allowed from 0 to 100.", GH_ParamAccess.item, 50);
            pManager.AddNumberParameter("A","Angle", "Inclination angle of the bow in degrees.", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("B","Bow","Bow as a surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// Steps run strictly in order: licence check, range check, side-edge search, split of the
        /// control points into two rows, section curve, stem points, tangency points, surface. Each
        /// warning ends the solve without output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The licence is checked before any geometry; if it fails, its error message is shown
            // as a warning and nothing is computed.
            SFLicence lic = new SFLicence();
            lic.GetExpDate();
            string errmsg = lic.GetErrorMessage();
            if (!lic.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, errmsg);
                return;
            }
            Message = lic.GetVersion();

            // Data input
            Surface hullSrf = null;
            DA.GetData(0,ref hullSrf);
            int tXZ = 50; //Tangency part 1 value
            DA.GetData(1,ref tXZ);
            int tHH = 50; //Tangency part 2 value
            DA.GetData(2,ref tHH);
            double angle = 0;
            DA.GetData(3,ref angle);
            // Out-of-range tangency values stop the solve instead of being clamped.
            if (tXZ<0||tXZ>100)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "tXZ and tHH myust be from 0 to 100");
                return;
            }
            if (tHH <0||tHH>100)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "tXZ and tHH myust be from 0 to 100");
                return;
            }

            var bbox = hullSrf.GetBoundingBox(true);
            double boxheight = bbox.Max.Z - bbox.Min.Z;
            // This vertical line through the world origin, from three box heights below to far
            // above, is the stem axis that every tangent plane is intersected with.
            var topline = new Line(new Point3d(0, 0, -boxheight * 3), new Point3d(0, 0, boxheight * 99999));
            //In order to avoid most problems with weird shaped bows, the height of the topline must be
            //high enough to intersect faces with positive slope.
            topline.Transform(Transform.Rotation(angle * Math.PI / 180, Vector3d.YAxis, Rhino.Geometry.Point3d.Origin));
            // The parameters of the point nearest the box centre pick iso curves through the
            // middle of the surface. The longer of the two decides which control-point count
            // becomes HHHeader, the number of rows of the bow along the hull edge.
            hullSrf.ClosestPoint(bbox.Center, out double u, out double v);
            Curve isoV = hullSrf.IsoCurve(0, v);
            Curve isoU = hullSrf.IsoCurve(1, u);
            NurbsSurface hh = hullSrf.ToNurbsSurface();
            int HHHeader;
            if (isoV.GetLength() > isoU.GetLength())
            {
                HHHeader = hh.Points.CountU;
            }
            else
            {
                HHHeader = hh.Points.CountV;
            }
            // Flattens all control points; their order here does not matter because they are
            // re-sorted by distance below.
            List<Point3d> srf_points = new List<Point3d>();
            for (int i = 0; i < hh.Points.CountU; i++)
            {
                for (int j = 0; j < hh.Points.CountV; j++)
                {
                    Point3d tempo = new Point3d();
                    hh.Points.GetPoint(i, j, out tempo);
                    srf_points.Add(tempo);
                }
            }
            var ran = new Random();
            double treshold = .05;
            List<Point3d> a_points = new List<Point3d>();
            foreach (var p in srf_points)
            {
                var d = ran.NextDouble();
                Point3d temp = new Point3d(p);
                temp.X -= 0;
                a_points.Add(temp);
            }
            // The edge whose midpoint has the largest X is taken as the hull side the bow attaches
            // to; on a tie the first such edge is kept.
            var edges = hullSrf.ToBrep().Edges;
            Curve SideCurve = null;
            Point3d pt_SideCurve = Point3d.Unset;
            foreach (var curve in edges)
            {
                var c = curve.DuplicateCurve();
                if (SideCurve == null)
                {
                    SideCurve = c;
                    pt_SideCurve = c.PointAtLength(c.GetLength() / 2);
                }
                else
                {
                    Point3d midPt = c.PointAtLength(c.GetLength() / 2);
                    if (midPt.X > pt_SideCurve.X)
                    { SideCurve = c; pt_SideCurve = midPt; }
                }
            }
            // Orients the side edge from its higher end to its lower end, so sorting by parameter
            // lists rows top to bottom and PointAtEnd is the lowest point.
            if (SideCurve.PointAtStart.Z >= SideCurve.PointAtEnd.Z)
            { }
            else
            {
                SideCurve.Reverse();
            }

            List<GuidePoint> a_sort = new List<GuidePoint>();
            foreach (var item in a_points)
            {
                GuidePoint b = new GuidePoint();
                b.pt = item;
                SideCurve.ClosestPoint(item, out var t);
                b.dist = item.DistanceTo(SideCurve.PointAt(t));
                a_sort.Add(b);
            }
            // The HHHeader control points closest to the side edge form c_sort, the row on the
            // edge, and the next HHHeader form d_sort, the row just inside it. The list holds
            // CountU × CountV entries, so it has at least 2 × HHHeader entries whenever the other
            // direction has two or more control points.
            a_sort = a_sort.OrderBy(el => el.dist).ToList();
            List<GuidePoint> c_sort = new List<GuidePoint>();
            List<GuidePoint> d_sort = new List<GuidePoint>();
            for (int i = 0; i < HHHeader; i++)
            {
                c_sort.Add(a_sort[i]);
            }
            for (int i = HHHeader; i < HHHeader * 2; i++)
            {
                d_sort.Add(a_sort[i]);
            }
            foreach (var item in c_sort)
            {
                SideCurve.ClosestPoint(item.pt, out item.t);
            }
            // Sorting by parameter on the oriented side edge puts c_sort in top-to-bottom order.
            c_sort = c_sort.OrderBy(x => x.t).ToList();
            //Topside string on XZ plane
            double tol = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            // A plane normal to X through the fourth inner-row point cuts the hull. Exactly one
            // section curve is required, otherwise the solve warns and stops; indexing d_sort[3]
            // needs HHHeader of at least 4.
            Point3d sectionPt = new Point3d(d_sort[3].pt);
            Plane plane3 = new Plane(sectionPt, Vector3d.XAxis);
            bool i_worked = Intersection.BrepPlane(hullSrf.ToBrep(), plane3, tol, out Curve[] sectionCrvs, out Point3d[] sectionPts);
            Curve topline2 = null;
            if (i_worked && sectionCrvs.Length == 1)
            {
                topline2 = sectionCrvs[0];
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Error during intersection");
                return;
            }
            // Uses the same top-to-bottom orientation as the side edge, so after sorting,
            // d_sort[i] has the same height rank as c_sort[i].
            if (topline2.PointAtStart.Z >= topline2.PointAtEnd.Z)
            { }
            else
            {
                topline2.Reverse();
            }
            //Find the closest point on the topline2 for every point of d_sort
            foreach (var item in d_sort)
            {
                topline2.ClosestPoint(item.pt, out item.t);
            }
            d_sort = d_sort.OrderBy(x => x.t).ToList();
            List<Vector3d> transform_vector = new List<Vector3d>();
            List<Vector3d> planevector = new List<Vector3d>();
            List<Plane> Planes = new List<Plane>();
            //This loop prepares the planes for the intersection with the planes parallel to the topside plane
            for (int i = 0; i < c_sort.Count; i++)
            {
                // The vector from the inner-row point to the edge-row point approximates the hull
                // tangent leaving the edge at that height. It is both a plane axis here and the
                // direction the tangency points move along below.
                Vector3d vector = new Vector3d(c_sort[i].pt - d_sort[i].pt);
                transform_vector.Add(vector);
                Vector3d planevector1 = new Vector3d(Vector3d.ZAxis);
                // Z turned a quarter turn about the tangent gives a second direction, so each
                // plane passes through the edge point and contains the tangent.
                planevector1.Transform(Transform.Rotation(Math.PI / 2, vector, c_sort[i].pt));
                planevector.Add(planevector1);
                Plane pl = new Plane(c_sort[i].pt, vector, planevector1);
                Planes.Add(pl);
            }
            //This loop intersects the planes with the line which also represents the height.
            List<Point3d> stemPoints = new List<Point3d>();
            foreach (var item in Planes)
            {
                // A plane parallel to the stem line gives no intersection and ends the solve with
                // a warning.
                bool check = Intersection.LinePlane(topline, item, out double t);
                if (!check)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There is a problem with the plane-line intersection");
                    return;
                }
                stemPoints.Add(topline.PointAt(t));
            }
            //This loop creates the last two column of the bow surface.
            double p1_dist;
            List<Point3d> blueSercond = new List<Point3d>();
            List<Point3d> greenSecond = new List<Point3d>();
            // Each row gets two inner control points. For example, with an edge-to-stem distance
            // of 10 and tHH 50, the span is 1 to 9, so t = 50 × 8 / 100 + 1 = 5 and the blue point
            // lies 5 along the unit tangent from the edge point.
            for (int i = 0; i < c_sort.Count; i++)
            {
                double tempdist = c_sort[i].pt.DistanceTo(stemPoints[i]);
                double tempo1 = tempdist * .1;//These three lines are used to normalize
                double tempo2 = tempdist * .9;//the t value of the tangency that is from 0 to 100
                double t_blueroot2 = (tHH * (tempo2 - tempo1)) / 100 + tempo1;
                var ptcutblue2 = new Point3d(c_sort[i].pt);
                Vector3d ptmovevector2 = transform_vector[i];
                ptmovevector2.Unitize();
                ptcutblue2.Transform(Transform.Translation(ptmovevector2 * (t_blueroot2)));
                blueSercond.Add(ptcutblue2);


                ptmovevector2.Unitize();
                // The green point starts at the stem point and moves toward negative Y. Its span
                // is the distance from the stem point to a point 90% of the way along the tangent,
                // mapped by tXZ the same way tHH is mapped.
                var ptcutgreen2 = new Point3d(c_sort[i].pt);
                ptcutgreen2.Transform(Transform.Translation(ptmovevector2 * (tempo2)));
                p1_dist = stemPoints[i].DistanceTo(ptcutgreen2);
                tempo1 = p1_dist * .1;
                tempo2 = p1_dist * .9;
                double t_blueroot1 = (tXZ * (tempo2 - tempo1)) / 100 + tempo1;
                ptcutblue2 = new Point3d(stemPoints[i]);
                ptmovevector2 = Vector3d.YAxis * -1;
                ptmovevector2.Unitize();
                ptcutblue2.Transform(Transform.Translation(ptmovevector2 * t_blueroot1));
                greenSecond.Add(ptcutblue2);
            }
            //After creating the points, this loop creates the surface.
            List<Point3d> bowPoints = new List<Point3d>();
            // Each row lists the edge point, blue, green and stem point in that order, giving
            // HHHeader rows of four that match the counts passed to CreateFromPoints.
            for (int i = 0; i < HHHeader; i++)
            {
                bowPoints.Add(c_sort[i].pt);
                bowPoints.Add(blueSercond[i]);
                bowPoints.Add(greenSecond[i]);
                bowPoints.Add(stemPoints[i]);
            }
            //This loop ensures that the last four points of the surface are on the end point of the hull side.
            for (int i = bowPoints.Count - 4; i < bowPoints.Count; i++)
            {
                    // The last row collapses to the lowest end of the side edge, so the bow closes
                    // to a single point at the foot of that edge.
                    bowPoints[i] = SideCurve.PointAtEnd;
            }
            // With four points per row and degree 3, each row forms one cubic span across the bow.
            var bow = NurbsSurface.CreateFromPoints(bowPoints, HHHeader, bowPoints.Count / HHHeader, 3, 3);
            DA.SetData(0, bow);

        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Bow_24;

        // Each component must have a unique Guid to identify it. 
        // It is vital this Guid doesn't change otherwise old ghx files 
        // that use the old ID will partially fail during loading.
        public override Guid ComponentGuid => new Guid("2105EF21-9570-4F0C-9146-78D3EFE3CCEF");
    }
}
