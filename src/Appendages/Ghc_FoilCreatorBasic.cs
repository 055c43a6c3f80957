/*
 * Builds a closed foil solid from one SFNaca profile and two edge curves in the world XZ plane,
 * with a fixed mid-span position of 0.5 and a gap of 1.0. SolveInstance checks the licence, then
 * flattens and orients the edges. It places the same profile three times: at the top, at the
 * middle of the leading edge axis and at the bottom, each on a plane parallel to the top section.
 * The three profiles are swept along both edges, capped at top and bottom, and joined. The
 * trailing edge, trimmed at the bottom section, is output with the leading edge.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Swordfish.Properties;

namespace Swordfish.Appendages
{
    public class Ghc_FoilCreatorBasic : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Ghc_FoilCreatorBasic()
          : base("SF_FoilCreatorBasic", "SF_FoilCreatorBSC",
              "Create a foil on the XZ plane.",
              "Swordfish", "Appendages")
        {
        }

        /// <summary>
        /// Shows the component in the secondary group of its Grasshopper panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Registration order fixes the input indices 0 to 2 read in SolveInstance.
            pManager.AddGenericParameter("SFNaca", "SFNaca",
                "SFNaca profile",
                GH_ParamAccess.item);
            pManager.AddCurveParameter("Leading edge", "L",
                "Leading edge curve",
                GH_ParamAccess.item);
            pManager.AddCurveParameter("Trailing edge", "T",
                "Trailing edge curve",
                GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Edges", "E",
                "Leading and trailing edges",
                GH_ParamAccess.list);
            pManager.AddCurveParameter("Profiles", "P",
                "Naca profiles dimensioned in position",
                GH_ParamAccess.list);
            pManager.AddBrepParameter("Appendage", "A",
                "Appendage as closed Brep",
                GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs Parameter type and to store results in output Parameter</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The licence is checked before any input is read; if the check fails, the licence
            // error text is reported and no outputs are set.
            var Lic = new SFLicence();
            Lic.GetExpDate();
            var Message = Lic.GetErrorMessage();
            if (!Lic.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Message);
                return;
            }

            this.Message = Lic.GetVersion();

            // The single user profile fills all three sections, so the foil keeps one shape and
            // varies only in chord.
            var NacaUser = new SFNaca();
            DA.GetData(0, ref NacaUser);
            var Naca = new List<SFNaca>();
            Naca.Add(NacaUser);
            Naca.Add(NacaUser);
            Naca.Add(NacaUser);
            // These values are fixed rather than read: 0.5 puts the middle section halfway along
            // the leading edge axis, and 1.0 is the gap passed to every profile.
            var Pos = 0.5;
            var Gap = 1.0;
            Curve Le = null;
            DA.GetData(1, ref Le);
            Curve Te = null;
            DA.GetData(2, ref Te);

            // An edge that is not planar or not in the world ZX plane is projected onto that
            // plane, which drops its Y offsets.
            if (!Le.IsPlanar() || !Le.IsInPlane(Plane.WorldZX))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Leading edge curve is not planar. It will be projected onto the XZ plane");
                Le = Curve.ProjectToPlane(Le, Plane.WorldZX);
            }

            if (!Te.IsPlanar() || !Te.IsInPlane(Plane.WorldZX))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Trailing edge curve is not planar. It will be projected onto the XZ plane");
                Te = Curve.ProjectToPlane(Te, Plane.WorldZX);
            }

            // After reversing, each edge starts at its higher Z end, so index 0 below is the top
            // section and index 2 the bottom.
            if (Le.PointAtStart.Z < Le.PointAtEnd.Z) Le.Reverse();
            if (Te.PointAtStart.Z < Te.PointAtEnd.Z) Te.Reverse();
            // SectionDir points from the top of the trailing edge to the top of the leading edge
            // and sets the chord direction shared by all three section planes.
            var SectionDir = new Vector3d(Le.PointAtStart - Te.PointAtStart);
            var LeAxis = new Line(Le.PointAtStart, Le.PointAtEnd);

            // Half the straight leading edge axis length: for an axis 80 long, the middle section
            // sits 40 units from the top.
            var LePositionPoint = new Point3d(LeAxis.PointAtLength(Pos * LeAxis.Length));
            // The trailing edge gets a 10000-unit straight extension past its bottom end, so
            // section planes below its original end still cut it; its start, used for the top
            // chord, does not move.
            Te = Te.Extend(CurveEnd.End, 10000, CurveExtensionStyle.Line);


            var LeaverPlane =
                new Plane(Le.PointAtStart, SectionDir, Vector3d.YAxis);
            // A half turn about world Y through the origin reverses X and Z and keeps Y, so X
            // points from the leading toward the trailing edge: SectionDir (-100,0,0) gives X
            // (1,0,0).
            LeaverPlane
                .Rotate(Math.PI,
                    Vector3d.YAxis, LeaverPlane.Origin);
            var Out = new List<Plane>();
            var PlanarDimensioned = new List<Curve>();
            var rightSides = new List<Curve>();
            var leftSides = new List<Curve>();

            var BottomPoint = new Point3d();
            for (var i = 0; i < 3; i++)
            {
                Plane pl = Plane.Unset;
                double chord;
                if (i == 0)
                {
                    // The top section uses the rotated plane itself, and its chord is the distance
                    // between the tops of the two edges.
                    pl = LeaverPlane;
                    chord = Le.PointAtStart.DistanceTo(Te.PointAtStart);
                    Out.Add(LeaverPlane);
                }
                else if (i == 1)
                {
                    // Using the top plane's Z axis as the normal makes this cut parallel to the
                    // top section; it must cross both edges, as only the first hit of each is
                    // read.
                    var cutPlane = new Plane(LePositionPoint, LeaverPlane.ZAxis);
                    var iLe = Intersection.CurvePlane(Le, cutPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    var iTe = Intersection.CurvePlane(Te, cutPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    // Sharing the top plane's X and Y axes keeps the middle profile parallel to
                    // the top one.
                    var pl1 = new Plane(iLe[0].PointA, LeaverPlane.XAxis, LeaverPlane.YAxis);
                    Out.Add(pl1);
                    chord = iLe[0].PointA.DistanceTo(iTe[0].PointA);
                    pl = pl1;
                }
                else
                {
                    // The bottom plane's origin already lies on the leading edge, so only the
                    // extended trailing edge is intersected; its hit is kept in BottomPoint to
                    // trim that edge afterwards.
                    var planeEnd = new Plane(Le.PointAtEnd, LeaverPlane.XAxis, LeaverPlane.YAxis);
                    Out.Add(planeEnd);
                    var iTe = Intersection.CurvePlane(Te, planeEnd, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    var point = iTe[0].PointA;
                    BottomPoint = point;
                    chord = planeEnd.Origin.DistanceTo(point);
                    pl = planeEnd;
                }

                Curve dimProfile = null;
                Curve rightSide = null;
                Curve leftSide = null;

                // Each profile is built at its chord with the fixed gap, then PlaneToPlane maps
                // world origin, X and Y onto the section plane.
                Naca[i].GetDimensionedCurve(chord, Gap, out dimProfile, out rightSide, out leftSide);
                dimProfile.Transform(Transform.PlaneToPlane(Plane.WorldXY, pl));
                rightSide.Transform(Transform.PlaneToPlane(Plane.WorldXY, pl));
                leftSide.Transform(Transform.PlaneToPlane(Plane.WorldXY, pl));


                PlanarDimensioned.Add(dimProfile);
            }

            // The leading edge and the extended trailing edge are the sweep rails, with the three
            // profiles as shapes.
            var sweep = Brep.CreateFromSweep(Le, Te, PlanarDimensioned, false, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            var capTop = Brep.CreatePlanarBreps(PlanarDimensioned[0], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            // Index 0 is the top profile and index 2 the bottom, giving the two end caps.
            var capBottom = Brep.CreatePlanarBreps(PlanarDimensioned[2],
                RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

            //Gap
            var gapEdges = new List<Curve>();
            var teCopy = Te.DuplicateCurve();

            // Splitting the extended trailing edge at the parameter nearest BottomPoint leaves
            // piece 0 running from its top down to the bottom section, without the extension.
            teCopy.ClosestPoint(BottomPoint, out var tBottom);
            var gapCrvs = teCopy.Split(tBottom);

            var gapCurve = gapCrvs[0].DuplicateCurve();
            gapCurve.Translate(new Vector3d(0, Gap / 2, 0));
            gapEdges.Add(gapCurve);

            var gapCopy = gapCurve.DuplicateCurve();
            gapCopy.Translate(new Vector3d(0, -Gap, 0));
            gapEdges.Add(gapCopy);

            var gapsLoft = Brep.CreateFromLoft(gapEdges, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);

            var Edges = new List<Curve>();
            Edges.Add(Le);
            // The output edges are the leading edge and the trimmed trailing edge, not the
            // extended rail used by the sweep.
            Edges.Add(gapCrvs[0]);

            var BrepJoin = new List<Brep>();
            foreach (var b in capTop)
                BrepJoin.Add(b);
            foreach (var b in capBottom)
                BrepJoin.Add(b);
            foreach (var b in sweep)
                BrepJoin.Add(b);

            // Sweep faces and caps are joined at model tolerance; only the first joined Brep is
            // checked and output.
            var BrepFinal = Brep.JoinBreps(BrepJoin, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            var app = new SFApp();

            if (BrepFinal == null)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep result is not valid");
            else if (!BrepFinal[0].IsSolid)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Brep result is not closed");

            DA.SetDataList(0, Edges);
            DA.SetDataList(1, PlanarDimensioned);
            if (BrepFinal != null)
                DA.SetData(2, BrepFinal[0]);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.App_simple24; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9C15FFB5-79E4-4927-850F-0D862D837F1C"); }
        }
    }
}
