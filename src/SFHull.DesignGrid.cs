/*
 * Builds the hull's design-grid curves: the design waterline at Z = 0, families of sections,
 * buttocks and waterlines spread over the bounding box, and the three cuts through a single point.
 * The geometry comes from the shared Source selector: 0 uses the half-hull Brep, 1 the full Brep,
 * 2 the mesh, each used only when its field is not null. Half-hull results are cut once and then
 * kept or mirrored across the world XZ plane to reach the requested side. Full-hull and mesh
 * results for one side are instead found by projecting a line that spans that half onto the hull.
 * Sizes come from GetBoundingBox() and tolerances from the active Rhino document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace Swordfish
{
    public partial class SFHull
    { 
        #region Code

        /// <summary>
        /// Returns the design waterline at Z = 0 for the side named "Full", "Starboard" or "Port".
        /// The result is empty when the geometry for the current Source is null or Source is not 0,
        /// 1 or 2. With the half hull, an unknown side also prints a warning. With the Brep or
        /// mesh, an unknown side returns nothing and prints nothing.
        /// </summary>
        public List<Curve> GetDesignDWL(string side)
        {
            List<Curve> Result = new List<Curve>();

            // The box is used only by the one-side projection branches, to place the projected
            // line and give it a length that spans the whole hull.
            BoundingBox bBox = GetBoundingBox();
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            // World XY is the plane Z = 0, so every contour cut against it lies on the design
            // waterline.
            Plane WL = Plane.WorldXY;

            // half hull: the DWL is computed on the half hull, both half or full can be selected
            if ((Source == 0) && (HalfHull != null))
            {
                // A half hull cut at Z = 0 gives open curves that end on or near the centreline.
                Curve[] DWLCurve = Brep.CreateContourCurves(HalfHull, WL);
                DWLCurve.ToList();
                List<Curve> DWLExtended = new List<Curve>();

                // Any contour end more than one tolerance off Y = 0 gets a straight segment to the
                // centreline at the same X and Z = 0. For example, an end at (10, 2.5, 0) gets a
                // segment to (10, 0, 0), so the joined waterline closes onto the centreline.
                foreach (Curve DWLC in DWLCurve)
                {
                    if (Math.Abs(DWLC.PointAtStart.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                    {
                        Line l = new Line(DWLC.PointAtStart, new Point3d(DWLC.PointAtStart.X, 0, 0));
                        DWLExtended.Add(l.ToNurbsCurve());
                    }

                    if (Math.Abs(DWLC.PointAtEnd.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                    {
                        Line l = new Line(DWLC.PointAtEnd, new Point3d(DWLC.PointAtEnd.X, 0, 0)); 
                        DWLExtended.Add(l.ToNurbsCurve());
                    }

                    DWLExtended.Add(DWLC);
                }

                // Joining merges each contour with its closing segments, and returns new curves
                // that the side branches may change in place.
                Curve[] DWLJoined = Curve.JoinCurves(DWLExtended);

                if (side == "Full")
                {
                    foreach (Curve c in DWLJoined)
                    {
                        // Transform changes a curve in place, so the mirrored copy is taken from a
                        // duplicate and the original is kept unchanged for the other half.
                        Curve m = c.DuplicateCurve();
                        m.Transform(Transform.Mirror(Plane.WorldZX));

                        Result.Add(c);
                        Result.Add(m);
                    }

                }
                else if (side == "Starboard")
                {
                    foreach (Curve c in DWLJoined)
                    {
                        Result.Add(c);
                    }

                }
                else if (side == "Port")
                {
                    foreach (Curve c in DWLJoined)
                    {
                        // Mirroring across world ZX flips the sign of Y, which moves the half-hull
                        // waterline to the other side of the centreline.
                        c.Transform(Transform.Mirror(Plane.WorldZX));
                        Result.Add(c);
                    }

                }
                else
                {
                    // An unrecognised side leaves Result empty.
                    RhinoApp.WriteLine("*** SWORDFISH WARNING: from Design Grid: DWL side unknown");
                }
                    
            }

            // hull brep    
            else if ((Source == 1) && (Hull != null))
            {
                Brep hull = Hull;
                Line l = new Line();
                Vector3d vector = new Vector3d();
                Point3d start = new Point3d();

                if (side == "Full")
                {
                    // A full Brep hull is cut directly at Z = 0, so no mirroring is needed; a closed
                    // waterline takes no closing segments.
                    Curve[] DWLCurve = Brep.CreateContourCurves(hull, WL);
                    DWLCurve.ToList();
                    List<Curve> DWLExtended = new List<Curve>();

                    foreach (Curve DWLC in DWLCurve)
                    {
                        // A closed contour already surrounds the full hull, so only open ones get
                        // centreline segments.
                        if (!DWLC.IsClosed && Math.Abs(DWLC.PointAtStart.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtStart, new Point3d(DWLC.PointAtStart.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        if (!DWLC.IsClosed && Math.Abs(DWLC.PointAtEnd.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtEnd, new Point3d(DWLC.PointAtEnd.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        DWLExtended.Add(DWLC);

                    }

                    foreach (Curve c in Curve.JoinCurves(DWLExtended))
                    {
                        Result.Add(c);
                    }

                }
                else if (side == "Starboard")
                {
                    // The line starts at the forward or aft box limit on the centreline and runs
                    // along -Y for the box diagonal, so it always reaches past the beam.
                    // Projecting it along +X onto the Brep gives the hull's cut on the Z = 0
                    // half-plane with Y ≤ 0.
                    start = new Point3d(bBox.Min.X, 0, 0);
                    l = new Line(start, -Vector3d.YAxis, bBox.Diagonal.Length);
                    vector = Vector3d.XAxis;

                    Curve[] DWLCurve = Curve.ProjectToBrep(l.ToNurbsCurve(), hull, vector, tol);
                    DWLCurve.ToList();
                    List<Curve> DWLExtended = new List<Curve>();

                    foreach (Curve DWLC in DWLCurve)
                    {
                        // Projected pieces can end off the centreline, so the same closing
                        // segments as for the half hull are added before joining.
                        if (Math.Abs(DWLC.PointAtStart.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtStart, new Point3d(DWLC.PointAtStart.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        if (Math.Abs(DWLC.PointAtEnd.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtEnd, new Point3d(DWLC.PointAtEnd.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        DWLExtended.Add(DWLC);

                    }

                    foreach (Curve c in Curve.JoinCurves(DWLExtended))
                    {
                        Result.Add(c);
                    }

                   
                } 
                else if (side == "Port")
                {
                    // Same projection as the Starboard case, but the line runs along +Y, so the
                    // result lies on the Y ≥ 0 half.
                    start = new Point3d(bBox.Min.X, 0, 0);
                    l = new Line(start, Vector3d.YAxis, bBox.Diagonal.Length);
                    vector = Vector3d.XAxis;

                    Curve[] DWLCurve = Curve.ProjectToBrep(l.ToNurbsCurve(), hull, vector, tol);
                    DWLCurve.ToList();
                    List<Curve> DWLExtended = new List<Curve>();

                    foreach (Curve DWLC in DWLCurve)
                    {
                        if (Math.Abs(DWLC.PointAtStart.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtStart, new Point3d(DWLC.PointAtStart.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        if (Math.Abs(DWLC.PointAtEnd.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtEnd, new Point3d(DWLC.PointAtEnd.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        DWLExtended.Add(DWLC);

                    }

                    foreach (Curve c in Curve.JoinCurves(DWLExtended))
                    {
                        Result.Add(c);
                    }
                   

                }
            }

            // hull Mesh
            else if ((Source == 2) && (HullMesh != null))
            {
                // Mirrors the Brep branch step for step. The only changes are the mesh calls:
                // Mesh.CreateContourCurves takes the model tolerance, and Curve.ProjectToMesh
                // replaces Curve.ProjectToBrep.
                Mesh hull = HullMesh;
                Line l = new Line();
                Vector3d vector = new Vector3d();
                Point3d start = new Point3d();

                if (side == "Full")
                {
                    // copied from above, could fit better
                    Curve[] DWLCurve = Mesh.CreateContourCurves(hull, WL, tol);
                    DWLCurve.ToList();
                    List<Curve> DWLExtended = new List<Curve>();

                    foreach (Curve DWLC in DWLCurve)
                    {
                        if (!DWLC.IsClosed && Math.Abs(DWLC.PointAtStart.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtStart, new Point3d(DWLC.PointAtStart.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        if (!DWLC.IsClosed && Math.Abs(DWLC.PointAtEnd.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtEnd, new Point3d(DWLC.PointAtEnd.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        DWLExtended.Add(DWLC);
                    }

                    foreach (Curve c in Curve.JoinCurves(DWLExtended))
                    {
                        Result.Add(c);
                    }

                }
                else if (side == "Starboard")
                {
                    start = new Point3d(bBox.Min.X, 0, 0);
                    l = new Line(start, -Vector3d.YAxis, bBox.Diagonal.Length);
                    vector = Vector3d.XAxis;
                    // As for the Brep, a line along -Y at Z = 0 is projected along +X, giving the
                    // waterline on the Y ≤ 0 half of the mesh.
                    Curve[] DWLCurve = Curve.ProjectToMesh(l.ToNurbsCurve(), hull, vector, tol);
                    DWLCurve.ToList();
                    List < Curve > DWLExtended = new List<Curve>();

                    foreach (Curve DWLC in DWLCurve)
                    {
                        if (Math.Abs(DWLC.PointAtStart.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtStart, new Point3d(DWLC.PointAtStart.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        if (Math.Abs(DWLC.PointAtEnd.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtEnd, new Point3d(DWLC.PointAtEnd.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        DWLExtended.Add(DWLC);
                    }

                    foreach (Curve c in Curve.JoinCurves(DWLExtended))
                    {
                        Result.Add(c);
                    }

                }
                else if (side == "Port")
                {
                    start = new Point3d(bBox.Min.X, 0, 0);
                    l = new Line(start, Vector3d.YAxis, bBox.Diagonal.Length);
                    vector = Vector3d.XAxis;
                    // The line here runs along +Y, so the projection gives the Y ≥ 0 half of the
                    // mesh.
                    Curve[] DWLCurve = Curve.ProjectToMesh(l.ToNurbsCurve(), hull, vector, tol);
                    DWLCurve.ToList();
                    List < Curve > DWLExtended = new List<Curve>();

                    foreach (Curve DWLC in DWLCurve)
                    {
                        if (Math.Abs(DWLC.PointAtStart.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtStart, new Point3d(DWLC.PointAtStart.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        if (Math.Abs(DWLC.PointAtEnd.Y) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            Line l2 = new Line(DWLC.PointAtEnd, new Point3d(DWLC.PointAtEnd.X, 0, 0));
                            DWLExtended.Add(l2.ToNurbsCurve());
                        }

                        DWLExtended.Add(DWLC);
                    }

                    foreach (Curve c in Curve.JoinCurves(DWLExtended))
                    {
                        Result.Add(c);

                    }
                }
            }

            // Holds the joined, centreline-closed waterline curves for the chosen side.
            return Result;
        }

        /// <summary>
        /// Builds sections ("S", planes normal to X), buttocks ("B", normal to Y) or waterlines
        /// ("W", normal to Z). With type 0, units is a count of divisions of the box diagonal. With
        /// type 1, units is a spacing along one box edge. Any other type leaves Positions empty, so
        /// the result is empty. For each station, the half hull is always contoured. The full Brep
        /// and the mesh are contoured for "Full", and otherwise cut on one half by projecting a
        /// line.
        /// </summary>
        public List<Curve> GetSBW(string what, int type, double units, string side)
        {
            List<Curve> Result = new List<Curve>();
            List<Plane> Positions = new List<Plane>();
            BoundingBox bBox = GetBoundingBox();

            // Running from the box maximum to its minimum, the diagonal passes through every X, Y
            // and Z in the box. Points spaced along it therefore give stations for any of the
            // three directions.
            Line guideline = new Line(bBox.Max, bBox.Min);
            Curve guidecurve = guideline.ToNurbsCurve();

            // For guide (planar) surfaces
            Vector3d normTrnsUneven = new Vector3d();
            // Normal of each cutting plane. For any what other than S, B or W, this and the two
            // vectors below stay zero.
            if (what == "S")
            { normTrnsUneven = Vector3d.XAxis; }
            else if (what == "B")
            { normTrnsUneven = Vector3d.YAxis; }
            else if (what == "W")
            { normTrnsUneven = Vector3d.ZAxis; }

            // For curves
            Vector3d normTrns = new Vector3d();
            // Direction of the line that spans one half at a station in the projection branches.
            // Starboard uses it as given, and the side logic in the loop may reverse it.
            if (what == "S")
            { normTrns = -Vector3d.YAxis; }
            else if (what == "B")
            { normTrns = -Vector3d.XAxis; }
            else if (what == "W")
            { normTrns = -Vector3d.YAxis; }

            // For points (for SWPlanar)
            Vector3d normPlns = new Vector3d();
            // Direction in which that line is projected onto the hull: down for sections, up for
            // buttocks, forward along X for waterlines.
            if (what == "S")
            { normPlns = -Vector3d.ZAxis; }
            else if (what == "B")
            { normPlns = Vector3d.ZAxis; }
            else if (what == "W")
            { normPlns = Vector3d.XAxis; }

            // build the curve that divides the boundingbox in many parts
            if (type == 0)
            {
                if (guidecurve != null)
                {
                    // With includeEnds true, an open curve divided into n segments gives n + 1
                    // parameters. For example, units = 10 gives 11 stations including both box
                    // corners. The double is cast to int, so 10.7 also gives 10 segments.
                    double[] ts = guidecurve.DivideByCount((int)units, true);

                    if (ts != null)
                    {
                        foreach (double t in ts)
                        {
                            Plane position = new Plane(guidecurve.PointAt(t), normTrnsUneven);
                            Positions.Add(position);
                        }
                    }
                }
            }

            else if (type == 1)
            {
                // For type 1, each kind gets a guide along its own axis: S from max X toward min X
                // along the top edge, B from min Y toward max Y, W from min Z toward max Z.
                // Stations are then spaced exactly units apart from the guide's start.
                if (what == "S")
                {
                    Line guidelineX = new Line(bBox.Max, new Point3d(bBox.Min.X, bBox.Max.Y, bBox.Max.Z));
                    guidecurve = guidelineX.ToNurbsCurve();
                }
                else if (what == "B")
                {
                    Line guidelineZ = new Line(bBox.Min, new Point3d(bBox.Min.X, bBox.Max.Y, bBox.Min.Z));
                    guidecurve = guidelineZ.ToNurbsCurve();
                }
                else if (what == "W")
                {
                    Line guidelineY = new Line(bBox.Min, new Point3d(bBox.Min.X, bBox.Min.Y, bBox.Max.Z));
                    guidecurve = guidelineY.ToNurbsCurve();
                }

                if (guidecurve != null)
                {
                    // The result is checked for null before use; when it is null, no stations are
                    // added and the method returns an empty list.
                    double[] ts = guidecurve.DivideByLength(units, true);

                    if (ts != null)
                    {
                        foreach (double t in ts)
                        {
                            Plane position = new Plane(guidecurve.PointAt(t), normTrnsUneven);
                            Positions.Add(position);
                        }
                    }
                }
            }

            // go through the positions
            for (int position = 0; position < Positions.Count; position++)
            {
                // Each station is handled on its own. A skipped or empty cut only leaves that
                // station out of Result.
                double ModelTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
                Plane positionplane = Positions[position];
                Vector3d direction = new Vector3d(normTrns);

                List<Curve> crvs = new List<Curve>();
                // The plane origin is copied and then moved to the start of the line that spans
                // one half at this station.
                Point3d pnt = positionplane.Origin;

                // Divide the boundingbox according to the options
                if (what == "S")
                {
                    // A section line starts on the centreline at the top of the box, at the
                    // station's X, and is later projected downward onto one half.
                    pnt.Y = 0; 
                    pnt.Z = bBox.Max.Z;

                    // The direction starts as -Y; Port reverses it to +Y.
                    if (side == "Port") 
                    { 
                        direction.Reverse(); 
                    }
                    else if ((side == "Split at Midship") && (position > Positions.Count / 2)) 
                    { 
                        // Index Count / 2 is the middle station. Split at Midship reverses the
                        // stations after it, and Split Inverse reverses it and those before it.
                        // These are the same stations the half-hull branch mirrors, so both
                        // sources split the sections at the same index.
                        direction.Reverse(); 
                    }
                    else if ((side == "Split Inverse") && (position <= Positions.Count / 2)) 
                    { 
                        direction.Reverse(); 
                    }
                }
                else if (what == "B")
                {
                    // For the full Brep or mesh, buttocks lying on the half opposite the requested
                    // side are dropped: Starboard keeps Y ≤ 0 and Port keeps Y ≥ 0. The half hull
                    // and "Full" keep every buttock.
                    if (
                        (Source == 1) && (side == "Starboard") && (pnt.Y > 0) ||
                        (Source == 1) && (side == "Port")      && (pnt.Y < 0) ||
                        (Source == 2) && (side == "Starboard") && (pnt.Y > 0) ||
                        (Source == 2) && (side == "Port")      && (pnt.Y < 0)
                        )
                    {
                        continue;
                    }
                    // The buttock line starts at X = 0 on the bottom of the box at the station's
                    // Y, runs along -X and is projected upward.
                    pnt.X = 0; pnt.Z = bBox.Min.Z;
                }
                else if (what == "W")
                {
                    // The waterline line starts on the centreline at the box's minimum X and the
                    // station's Z. Only Port reverses it; the split sides do not change
                    // waterlines.
                    pnt.X = bBox.Min.X; pnt.Y = 0;

                    if (side == "Port") 
                    { 
                        direction.Reverse(); 
                    }
                }

                // This constructor takes a start point and a span vector, so the line is as long
                // as the box diagonal because the direction vector has unit length. It is used
                // only by the one-side projection branches.
                Line line = new Line(pnt, direction * bBox.Diagonal.Length);

                if ((Source == 0) && (HalfHull != null))
                {
                    // The half hull is always cut by the full station plane. The side options
                    // below only decide whether each joined cut is kept, mirrored or both.
                    Curve[] hullcurves = Brep.CreateContourCurves(HalfHull, positionplane);
                    hullcurves.ToList();
                    Curve[] joinedCurves = Curve.JoinCurves(hullcurves);

                    // Result of Projection is always on the starboard side
                    if (side == "Full")
                    {
                        // Both the cut and a mirrored duplicate are added, giving the section,
                        // buttock or waterline on both halves.
                        foreach (Curve c in joinedCurves)
                        {
                            Curve m = c.DuplicateCurve();
                            m.Transform(Transform.Mirror(Plane.WorldZX));

                            Result.Add(c);
                            Result.Add(m);
                        }
                    }
                    else if (side == "Starboard")
                    {
                        foreach (Curve c in joinedCurves)
                        {
                            Result.Add(c);
                        }
                    }
                    else if (side == "Port")
                    {
                        foreach (Curve c in joinedCurves)
                        {
                            // The joined curves are new objects, so they are mirrored in place
                            // before being added.
                            c.Transform(Transform.Mirror(Plane.WorldZX));
                            Result.Add(c);
                        }
                    }
                    else if (side == "Split at Midship")
                    {
                        // The middle position (Count / 2) stays on the unmirrored side here and is
                        // mirrored in "Split Inverse". So with 11 positions, index 5 is unmirrored
                        // here only.
                        if (position <= Positions.Count / 2)
                        {
                            foreach (Curve c in joinedCurves)
                            {
                                Result.Add(c);
                            }
                        }
                        else
                        {
                            foreach (Curve c in joinedCurves)
                            {
                                c.Transform(Transform.Mirror(Plane.WorldZX));
                                Result.Add(c);
                            }
                        }
                    }
                    else if (side == "Split Inverse")
                    {
                        // This is the opposite of Split at Midship: later stations stay as cut and
                        // the middle one and those before it are mirrored.
                        if (position > Positions.Count / 2)
                        {
                            foreach (Curve c in joinedCurves)
                            {
                                Result.Add(c);
                            }
                        }
                        else
                        {
                            foreach (Curve c in joinedCurves)
                            {
                                c.Transform(Transform.Mirror(Plane.WorldZX));
                                Result.Add(c);
                            }
                        }
                    }
                }

                // Hull as a brep
                else if ((Source == 1) && (Hull != null))
                {
                    Brep hullBrep = Hull;

                    if (side == "Full")
                    {
                        // A full Brep cut by the whole plane already covers both halves, so no
                        // projection or mirroring is needed.
                        Curve[] hullCurves = Brep.CreateContourCurves(hullBrep, positionplane);
                        hullCurves.ToList();
                        Curve[] joinedCurves = Curve.JoinCurves(hullCurves);
                        foreach (Curve c in joinedCurves)
                        {
                            Result.Add(c);
                        }
                    }
                    else
                    {
                        // For a single side, including the split options, the half-spanning line
                        // is projected along normPlns onto the Brep, and the projected pieces are
                        // joined into the station's curve or curves.
                        Curve[] Curves = Curve.ProjectToBrep(line.ToNurbsCurve(), hullBrep, normPlns, ModelTolerance);
                        Curves.ToList();

                        Curve[] joinedCurves = Curve.JoinCurves(Curves);

                        foreach (Curve c in joinedCurves)
                        {
                            Result.Add(c);
                        }
                    }
                }

                // HullMesh
                else if ((Source == 2) && (HullMesh != null))
                {
                    Mesh hullmesh = HullMesh;

                    if (side == "Full")
                    {
                        // The mesh counterpart of the full-Brep cut, with the model tolerance
                        // passed to the contouring call.
                        Curve[] Curves = Mesh.CreateContourCurves(hullmesh, positionplane, ModelTolerance);
                        Curves.ToList();
                        Curve[] joinedCurves = Curve.JoinCurves(Curves);

                        foreach (Curve c in joinedCurves)
                        {
                            Result.Add(c);
                        }
                    }

                    else
                    {
                        // The mesh counterpart of the one-side Brep projection, using the same
                        // line and projection direction.
                        Curve[] Curves = Curve.ProjectToMesh(line.ToNurbsCurve(), hullmesh, normPlns, ModelTolerance);
                        Curves.ToList();
                        Curve[] joinedCurves = Curve.JoinCurves(Curves);

                        foreach (Curve c in joinedCurves)
                        {
                            Result.Add(c);
                        }
                    }
                }

            }

            // Curves are in station order; a station may add none, one or several curves.
            return Result;
        }
        /// <summary>
        /// Returns, through the out lists, the section, buttock and waterline of the half hull
        /// through one point, on planes normal to X, Y and Z. The curves are not joined, mirrored
        /// or closed at the centreline.
        /// </summary>
        public void GetSBWAtPoint(int origin, Point3d point, out List<Curve> sec, out List<Curve> but, out List<Curve> wat)
        {
            List<Curve> Sec = new List<Curve>();
            List<Curve> But = new List<Curve>();
            List<Curve> Wat = new List<Curve>();

            // Only origin 0 is handled. Any other value prints a notice and returns three empty
            // lists. The out parameters are assigned first because C# requires them to be set on
            // every return path.
            if (origin != 0)
            {
                RhinoApp.WriteLine("*** MISSING CODE *** Case with origin != 0 not developed yet");
                sec = Sec;
                but = But;
                wat = Wat;
                return ;
            }

            Brep brep = new Brep();
            Mesh mesh = new Mesh();

            // After the guard above, this always picks the half hull, so all three cuts below are
            // taken from the HalfHull Brep.
            if (origin == 0) brep = HalfHull;
            else if (origin == 1) brep = Hull;
            else if (origin == 2) mesh = HullMesh;

            // The plane through the point with an X normal gives the section at the point's X.
            Plane sBPlaneTemp = new Plane(point, Vector3d.XAxis);

            foreach (Curve pl in Rhino.Geometry.Brep.CreateContourCurves(brep, sBPlaneTemp))
            {
                    Sec.Add(pl);
            }

            // The plane with a Y normal gives the buttock at the point's Y.
            Plane bLPlaneTemp = new Plane(point, Vector3d.YAxis);

            foreach (Curve pl in Rhino.Geometry.Brep.CreateContourCurves(brep, bLPlaneTemp))
            {
                But.Add(pl);
            }

            // The plane with a Z normal gives the waterline at the point's Z.
            Plane wLPlaneTemp = new Plane(point, Vector3d.ZAxis);
            foreach (Curve pl in Rhino.Geometry.Brep.CreateContourCurves(brep, wLPlaneTemp))
            {
                    Wat.Add(pl);

            }

            // Each out list holds the raw contour pieces for its plane and is empty when the plane
            // misses the half hull.
            sec = Sec;
            but = But;
            wat = Wat;
        }
        #endregion
    }
}
