using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Swordfish.Design
{
    /// <summary>
    /// Builds a deck surface from an untrimmed half hull surface and three deck heights at bow, mid
    /// and stern.
    /// </summary>
    public class Ghc_Deck : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Ghc_Deck()
          : base("SF Deck", "SF_Deck", "Use this component to build the deck from a single surface hull.", "Swordfish", "3D Design")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("HH", "Half Hull", "Half hull as a single untrimmed surface", GH_ParamAccess.item);
            pManager.AddNumberParameter("hB", "hBow", "Heigth of the deck at bow position", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("hM", "hMid", "Heigth of the deck at mid position", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("hS", "hStern", "Heigth of the deck at stern position", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("D", "Deck", "Resulting deck as a surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            SFLicence license = new SFLicence();
            license.GetExpDate();
            string license_msg = license.GetErrorMessage();
            if (!license.CheckLicence() == true)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, license_msg);
                return;
            }
            else
            {
                Message = license.GetVersion();
            }

            // --- Variables Definition and Initialization ---
            Surface HH = null; DA.GetData(0, ref HH);
            double hB = 0; DA.GetData(1, ref hB);
            double hM = 0; DA.GetData(2, ref hM);
            double hS = 0; DA.GetData(3, ref hS);


            // The sheer line is taken as the edge whose midpoint sits highest in Z; with equal
            // heights the first edge found wins.
            BrepEdgeList ListEdges = HH.ToBrep().Edges;
            Curve ref_curve = null;
            Point3d midPoint = Point3d.Unset;

            foreach (BrepEdge edge in ListEdges)
            {
                Curve crv = edge.DuplicateCurve();
                if (ref_curve == null)
                {
                    ref_curve = crv;
                    midPoint = crv.PointAtLength(crv.GetLength() / 2);
                }
                else
                {
                    Point3d tmpMidPoint = crv.PointAtLength(crv.GetLength() / 2);
                    if (tmpMidPoint.Z > midPoint.Z)
                    {
                        ref_curve = crv;
                        midPoint = tmpMidPoint;
                    }
                }
            }

            // The curve is oriented so its start has the larger X, making the start the bow under
            // the bow-at-x=0, aft-negative convention.
            if (ref_curve.PointAtStart.X < ref_curve.PointAtEnd.X) { ref_curve.Reverse(); }

            // --- Profile Construction ---
            Point3d bowPoint = ref_curve.PointAtStart;
            Point3d midDeckPoint = Point3d.Unset;
            Point3d sternPoint = ref_curve.PointAtEnd;

            BoundingBox bbox = HH.GetBoundingBox(true);
            // The plane through the bounding box centre with an X normal cuts the sheer at mid
            // length; anything but exactly one hit aborts.
            Plane verticalPlane = new Plane(bbox.Center, Vector3d.XAxis);
            CurveIntersections intersections = Intersection.CurvePlane(ref_curve, verticalPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

            if (intersections.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There is a problem getting the mid point of your hull.");
                return;
            }

            midDeckPoint = intersections[0].PointA;

            // Each deck control point is moved onto the centreline (Y=0) and raised by its height,
            // e.g. a bow at Z=1.2 with hB=0.3 gives a centreline point at Z=1.5.
            Point3d vB_bow = new Point3d(bowPoint.X, 0, bowPoint.Z + hB);
            Point3d vM_mid = new Point3d(midDeckPoint.X, 0, midDeckPoint.Z + hM);
            Point3d vS_stern = new Point3d(sternPoint.X, 0, sternPoint.Z + hS);

            Curve bowCurve = null;
            Curve midCurve = null;
            Curve sternCurve = null;

            // A nonzero height gives a three-point arc from centreline to sheer, tangent along -Y
            // at the centreline; a zero height would collapse the arc, so a straight line is used
            // instead.
            if (bowPoint.Z != vB_bow.Z)
            {
                var bowArc = new Arc(vB_bow, Vector3d.YAxis * -1, bowPoint); bowCurve = bowArc.ToNurbsCurve();
            }
            else
            {
                var bowLine = new Line(vB_bow, bowPoint); bowCurve = bowLine.ToNurbsCurve();
            }

            if (midDeckPoint.Z != vM_mid.Z)
            {
                var midArc = new Arc(vM_mid, Vector3d.YAxis * -1, midDeckPoint); midCurve = midArc.ToNurbsCurve();
            }
            else
            {
                var midLine = new Line(vM_mid, midDeckPoint); midCurve = midLine.ToNurbsCurve();
            }

            if (sternPoint.Z != vS_stern.Z)
            {
                var sternArc = new Arc(vS_stern, Vector3d.YAxis * -1, sternPoint); sternCurve = sternArc.ToNurbsCurve();
            }
            else
            {
                var sternLine = new Line(vS_stern, sternPoint); sternCurve = sternLine.ToNurbsCurve();
            }

            // The centreline curve interpolates the three raised points, so it passes through all
            // three heights exactly.
            Curve medCurve = Curve.CreateInterpolatedCurve(new List<Point3d> { vB_bow, vM_mid, vS_stern }, 3, CurveKnotStyle.Uniform);

            List<Curve> profiles = new List<Curve>();
            profiles.Add(medCurve);
            profiles.Add(ref_curve);

            List<Curve> aPath = new List<Curve> { bowCurve, midCurve, sternCurve };

            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            // The network surface uses the centreline and sheer as one direction and the three
            // transverse curves as the other; a failed one stops with its error code.
            NurbsSurface outd = NurbsSurface.CreateNetworkSurface(profiles, 1, 1, aPath, 1, 1, tol, tol, tol, out int err);
            if (err != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Problem creating network surface. Error code: " + err.ToString());
                return;
            }
            DA.SetData(0, outd);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Coperta_24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("C5B301EA-EE9C-4F30-9585-2EC057E501BC"); }
        }
    }
}
