/*
 * Builds a closed foil solid from a list of SFNaca sections, their span positions, a trailing edge
 * gap and two edge curves in the world XZ plane. SolveInstance checks the licence and reads the
 * inputs. It flattens both edges onto XZ and orients them top to bottom, then places one scaled
 * profile per position on a section plane stretched between the two edges. The placed profiles are
 * swept along both edges as rails, capped at the first and last profiles, and joined into the Brep
 * output.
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
    public class Ghc_FoilCreatorAdv : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Ghc_FoilCreatorAdv()
          : base("SF_FoilCreatorAdvanced", "SF_FoilCreatorADV",
              "Create a foil on the XZ plane. Naca profiles and positions must be equal number.",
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
            // The order of these registrations fixes the input indices 0 to 4 read in
            // SolveInstance, so inserting or moving one shifts every later index.
            pManager.AddGenericParameter("SFNaca", "SFNaca",
                "SFNaca objects as a list.",
                GH_ParamAccess.list);
            pManager.AddNumberParameter("Positions", "P",
                "Position as a list of t parameters from 0 to 1. The position is referred to the leading edge chord.",
                GH_ParamAccess.list);
            pManager.AddNumberParameter("Gap", "g", "Trailing edge gap thickness", GH_ParamAccess.item, 2.5);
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
            // The licence is checked before any input is read; if the check fails, the component
            // reports the licence error text and sets no outputs.
            var Lic = new SFLicence();
            Lic.GetExpDate();
            // This local Message holds the error text, unlike this.Message below, which is the
            // caption drawn under the component.
            var Message = Lic.GetErrorMessage();
            if (!Lic.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Message);
                return;
            }

            this.Message = Lic.GetVersion();

            var Naca = new List<SFNaca>();
            DA.GetDataList(0, Naca);
            var Pos = new List<double>();
            DA.GetDataList(1, Pos);
            var Gap = 2.5;
            DA.GetData(2, ref Gap);
            Curve Le = null;
            DA.GetData(3, ref Le);
            Curve Te = null;
            DA.GetData(4, ref Te);

            // Each profile is paired with the position at the same index, so the two lists must
            // line up one to one.
            if (Naca.Count != Pos.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Naca profiles and positions must be equal number");
                return;
            }

            // An edge is kept only if it is planar and lies in the world ZX plane; otherwise it is
            // projected onto that plane, which drops its Y offsets.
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

            // Reversing makes each edge start at its higher Z end, so position 0 means the top and
            // 1 the bottom of both edges.
            if (Le.PointAtStart.Z < Le.PointAtEnd.Z) Le.Reverse();
            if (Te.PointAtStart.Z < Te.PointAtEnd.Z) Te.Reverse();
            var SectionDir = new Vector3d(Le.PointAtStart - Te.PointAtStart);
            // Positions are read on the straight lines between each edge's ends, not on the
            // curves: with a leading edge axis from Z 0 to Z -100, t 0.25 gives Z -25.
            var LeAxis = new Line(Le.PointAtStart, Le.PointAtEnd);
            var TeAxis = new Line(Te.PointAtStart, Te.PointAtEnd);
            var Out = new List<Plane>();
            var PlanarDimensioned = new List<Curve>();
            var rightSides = new List<Curve>();
            var leftSides = new List<Curve>();
            for (var i = 0; i < Naca.Count; i++)
            {
                Curve dimProfile = null;
                Curve rightSide = null;
                Curve leftSide = null;
                var pLe = LeAxis.PointAt(Pos[i]);
                var pTe = TeAxis.PointAt(Pos[i]);
                // Crossing the chord direction with world Y gives a normal for a plane that
                // contains both the chord line and the Y axis; for a chord along +X, (1,0,0) x
                // (0,1,0) = (0,0,1), a horizontal cut.
                var secDir = Vector3d.CrossProduct(new Vector3d(pTe - pLe), Vector3d.YAxis);
                var cutPlane = new Plane(pLe, secDir);
                // The cut plane must cross both real edges, since only the first intersection
                // event of each is read.
                var isLe = Intersection.CurvePlane(Le, cutPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                var isTe = Intersection.CurvePlane(Te, cutPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                // The section plane starts at the leading edge hit, with X along the axis chord
                // direction and Y along world Y.
                var pl1 = new Plane(isLe[0].PointA, new Vector3d(pTe - pLe), Vector3d.YAxis);
                Out.Add(pl1);

                // Chord length is taken between the real edge hits, not the axis points, so a
                // bowed edge changes the section size.
                var chord = isLe[0].PointA.DistanceTo(isTe[0].PointA);

                // The profile is built at this chord with the given gap; PlaneToPlane maps world
                // origin, X and Y onto the section plane's origin and axes.
                Naca[i].GetDimensionedCurve(chord, Gap, out dimProfile, out rightSide, out leftSide);
                dimProfile.Transform(Transform.PlaneToPlane(Plane.WorldXY, pl1));
                PlanarDimensioned.Add(dimProfile);
                rightSides.Add(rightSide);
                leftSides.Add(leftSide);
            }

            // Both edges are sweep rails and the placed profiles are the shapes in list order;
            // false requests an open sweep.
            var sweep = Brep.CreateFromSweep(Le, Te, PlanarDimensioned, false, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            // Caps use the first and last profiles in list order, so those must be the end
            // sections for the join to close.
            var capTop = Brep.CreatePlanarBreps(PlanarDimensioned[0], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            var capBottom = Brep.CreatePlanarBreps(PlanarDimensioned[Naca.Count - 1],
                RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);


            var Edges = new List<Curve>();
            Edges.Add(Le);
            Edges.Add(Te);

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

            // Edges and profiles are set even when the join fails, so the curves stay available.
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
            get { return Resources.App_simple_2_24; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("F428191B-4E7E-49E6-8710-5F0575D34565"); }
        }
    }
}
