/*
 * Builds a foil solid from freeform leading and trailing edge curves, with SFNaca sections placed
 * along the leading edge by arc length fraction. Each section lies in the plane perpendicular to
 * the leading edge at its position and reaches to where that plane meets the trailing edge. The
 * profile is scaled to that distance. The profiles are swept along both edges, capped at the first
 * and last, and joined. The trailing edge, trimmed between the first and last sections, is output
 * with the leading edge; neither edge is projected or reordered by height.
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
    public class Ghc_FoilCreatorFree : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Ghc_FoilCreatorFree()
          : base("SF_FoilCreatorFreeform", "SF_FoilFree",
              "Create an appendage from freeform curves and SFNaca objects. SFNaca objects and positions must be equal number.",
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
            // Registration order fixes the input indices 0 to 4 read in SolveInstance.
            pManager.AddGenericParameter("SFNaca", "SFNaca",
                "SFNaca objects as a list.",
                GH_ParamAccess.list);
            pManager.AddNumberParameter("Positions", "P",
                "Leading edge length position in percentage as a list of parameters from 0 to 1.",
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

            // Each profile pairs with the position at the same index, so both lists must have
            // equal length.
            if (Naca.Count != Pos.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Naca profiles and positions must be equal number");
                return;
            }

            var SectionDir = new Vector3d(Le.PointAtStart - Te.PointAtStart);
            // Extending the trailing edge 10000 units in straight lines at both ends lets planes
            // near either end of the leading edge still cut it, and keeps the later trim points
            // inside the curve.
            Te = Te.Extend(CurveEnd.End, 10000, CurveExtensionStyle.Line);
            Te = Te.Extend(CurveEnd.Start, 10000, CurveExtensionStyle.Line);


            var Out = new List<Plane>();
            var PlanarDimensioned = new List<Curve>();
            var rightSides = new List<Curve>();
            var leftSides = new List<Curve>();
            var firstPt = new Point3d();
            var lastPt = new Point3d();
            // Positions are fractions of this arc length, measured from the leading edge's own
            // start point, since the edge is not reoriented.
            var leLength = Le.GetLength();


            for (var i = 0; i < Naca.Count; i++)
            {
                Curve dimProfile = null;
                Curve rightSide = null;
                Curve leftSide = null;
                double leFactor;
                // PointAtLength finds the point at that distance and ClosestPoint turns it into a
                // curve parameter: for a 200-long edge and position 0.25, the point lies 50 units
                // along the curve.
                Le.ClosestPoint(Le.PointAtLength(Pos[i] * leLength), out leFactor);
                var secPlane = Plane.Unset;
                // The perpendicular frame's normal follows the leading edge tangent, so each
                // section is normal to the leading edge.
                Le.PerpendicularFrameAt(leFactor, out secPlane);
                double chord;
                var normDir = Le.TangentAt(leFactor);
                // Only the first hit of the section plane with the extended trailing edge is read,
                // so the plane must cross it.
                var cutPt = Intersection.CurvePlane(Te, secPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)[0].PointA;
                // Because cutPt and the origin both lie in the section plane, normA is
                // perpendicular to the tangent; crossing it with the tangent gives normB, also in
                // the plane and perpendicular to normA.
                var normA = cutPt - secPlane.Origin;
                var normB = Vector3d.CrossProduct(normA, normDir);

                // X points from the leading edge to the trailing edge hit and Y is normB, so the
                // placed profile lies in the section plane.
                var pl1 = new Plane(secPlane.Origin, normA, normB);


                Out.Add(pl1);
                chord = secPlane.Origin.DistanceTo(cutPt);

                // The profile is built at this chord and gap, then PlaneToPlane maps world origin,
                // X and Y onto pl1.
                Naca[i].GetDimensionedCurve(chord, Gap, out dimProfile, out rightSide, out leftSide);
                dimProfile.Transform(Transform.PlaneToPlane(Plane.WorldXY, pl1));
                rightSide.Transform(Transform.PlaneToPlane(Plane.WorldXY, pl1));
                leftSide.Transform(Transform.PlaneToPlane(Plane.WorldXY, pl1));
                PlanarDimensioned.Add(dimProfile);
                rightSides.Add(rightSide);
                leftSides.Add(leftSide);
                // The trailing edge hits of the first and last sections by list index are kept to
                // trim the output trailing edge.
                if (i == 0)
                    firstPt = cutPt;
                if (i == Naca.Count - 1)
                    lastPt = cutPt;
            }


            // The leading edge and the extended trailing edge are the sweep rails, with the placed
            // profiles as shapes in list order.
            var sweep = Brep.CreateFromSweep(Le, Te, PlanarDimensioned, false, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            // Caps come from the first and last profiles in list order, so those must be the end
            // sections for the join to close.
            var capTop = Brep.CreatePlanarBreps(PlanarDimensioned[0], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            var capBottom = Brep.CreatePlanarBreps(PlanarDimensioned[Naca.Count - 1],
                RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);


            //Gap
            var gapEdges = new List<Curve>();
            var teParams = new List<double>();
            var teCopy = Te.DuplicateCurve();
            // Each trim point is turned into a parameter on a copy of the extended edge; with both
            // inside the curve, the split yields three pieces in curve order and piece 1 is the
            // span between them.
            teCopy.ClosestPoint(firstPt, out var tFirst);
            teParams.Add(tFirst);
            teCopy.ClosestPoint(lastPt, out var tLast);
            teParams.Add(tLast);
            var gapCrvs = teCopy.Split(teParams);

            var gaph = gapCrvs[1].DuplicateCurve();

            var Edges = new List<Curve>();
            Edges.Add(Le);
            // The output trailing edge is this trimmed span, not the extended rail used by the
            // sweep.
            Edges.Add(gapCrvs[1]);

            var BrepJoin = new List<Brep>();
            foreach (var b in sweep)
                BrepJoin.Add(b);
            foreach (var b in capTop)
                BrepJoin.Add(b);
            foreach (var b in capBottom)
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
            get { return Resources.App_adv24; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8ACD215B-79FD-45B0-A078-1E21CFE33024"); }
        }
    }
}
