/*
 * Computes hydrostatic values for one appendage solid relative to the plane Z = 0. The constructor
 * sorts the solid into one of three immersion states by its bounding box, and ComputeHydroProp
 * branches on that state. A solid above the plane gets everything zeroed, and a solid below it is
 * measured whole. A solid that crosses the plane is handed to SFHull and its results are copied.
 * When exactly two Edges curves are set, they are projected onto the ZX plane and closed into a
 * loop whose area feeds PA.
 */
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Collections.Generic;
using System.Linq;

namespace Swordfish
{
    internal class SFApp
    {
        public Brep Appendage;
        public List<Curve> Dwl = new List<Curve>();
        public List<Brep> Operaviva = new List<Brep>();
        /// <summary>
        /// 0 means the solid lies wholly at or above Z = 0, 1 that it crosses that plane, and 2
        /// that it lies wholly at or below it.
        /// </summary>
        public int IsImmersed;
        public Point3d CoB = Point3d.Unset;
        public Point3d CF = Point3d.Unset;
        public double Vol;
        public double WSA;
        public double T;
        public double Displ;
        public Plane FoR = Plane.WorldXY;
        public double PA;
        public Point3d CPA = Point3d.Unset;
        public string Name = "";
        public List<Curve> PAcurves = new List<Curve>();
        public List<Curve> Edges = new List<Curve>();
        public double BM_t;
        public double WPA;

        public SFApp()
        {
        }

        public SFApp(Brep appendage)
        {
            Appendage = appendage;

            // check whether the appendage is over or zero or under the waterline

            BoundingBox box = Appendage.GetBoundingBox(true);

            // This test runs first, so a solid whose top touches Z = 0 exactly counts as immersed;
            // a box spanning Z -0.5 to 1.2 fails both tests and gets 1.
            if (box.Max.Z <= 0)
            {
                IsImmersed = 2; //fully immersed
            }
            else if (box.Min.Z >= 0)
            {
                IsImmersed = 0; //fully emersed
            }
            else
            {
                IsImmersed = 1; //partially immersed
            }
        }

        /// <summary>
        /// Without properties only the geometry copy, its immersion state and the name are carried
        /// over; all hydrostatic values start at zero or unset.
        /// </summary>
        public SFApp DuplicateSFApp(bool withProperties)
        {
            SFApp newAppendage = new SFApp();
            newAppendage.IsImmersed = IsImmersed;

            if (!withProperties)
            {
                newAppendage.Appendage = Appendage.DuplicateBrep();
                newAppendage.Name = Name;
            }
            else
            {
                newAppendage.Appendage = Appendage.DuplicateBrep();
                newAppendage.Name = Name;
                newAppendage.Vol = Vol;
                newAppendage.CoB = CoB;
                newAppendage.CF = CF;
                newAppendage.FoR = FoR;
                newAppendage.WSA = WSA;
                newAppendage.T = T;
                newAppendage.Displ = Displ;
                newAppendage.PA = PA;
                newAppendage.CPA = CPA;
                // PAcurves and Edges are assigned by reference, so the copy and the source share
                // the same lists; Dwl and Operaviva are not carried over.
                newAppendage.PAcurves = PAcurves;
                newAppendage.Edges = Edges;
                newAppendage.BM_t = BM_t;
                newAppendage.WPA = WPA;
            }
            return newAppendage;
        }

        public void ComputeHydroProp(double waterdensity)
        {
            // Nothing is submerged, so every value is reset; PAcurves is left as it is, and Displ
            // ends at 0 because Vol is 0.
            if (IsImmersed == 0)
            {
                Vol = 0;
                Dwl.Clear();
                Operaviva.Clear();
                CoB = new Point3d(0, 0, 0);
                CF = new Point3d(0, 0, 0);
                WSA = 0;
                T = 0;
                Displ = 0;
                PA = 0;
                CPA = new Point3d(0, 0, 0);
                BM_t = 0;
                WPA = 0;
            }

            if (IsImmersed == 2)
            {
                // The whole solid is submerged, so its volume, full surface area and volume
                // centroid give Vol, WSA and CoB directly; CF is left unchanged.
                VolumeMassProperties vmp = VolumeMassProperties.Compute(Appendage);
                Vol = vmp.Volume;
                WSA = Appendage.GetArea();
                CoB = vmp.Centroid;

                BoundingBox box = Appendage.GetBoundingBox(true);
                // A bounding box minimum Z of -3.2 gives T = 3.2.
                T = -box.Min.Z;
                Operaviva = new List<Brep> { Appendage };

                // The solid has no section at Z = 0, so BM_t and WPA are zero.
                BM_t = 0;
                WPA = 0;

                // Any count other than two leaves PA, CPA and PAcurves untouched.
                if (Edges.Count == 2)
                {
                    List<Curve> list = new List<Curve>();
                    Curve edge1 = Curve.ProjectToPlane(Edges[0], Plane.WorldZX);
                    Curve edge2 = Curve.ProjectToPlane(Edges[1], Plane.WorldZX);
                    list.Add(edge1);
                    list.Add(edge2);

                    //Connect the two open curves
                    Line ln = new Line(edge1.PointAtStart, edge2.PointAtStart);
                    // The start-to-start and end-to-end lines close the two projected edges into a
                    // loop, provided both edges run the same way.
                    Curve line1 = ln.ToNurbsCurve();
                    list.Add(line1);

                    ln = new Line(edge1.PointAtEnd, edge2.PointAtEnd);
                    Curve line2 = ln.ToNurbsCurve();
                    list.Add(line2);

                    // Join them into a closed curve
                    Curve[] pacurve = Curve.JoinCurves(list);
                    // Curves are appended, so repeated calls keep adding to PAcurves.
                    foreach (var curve in pacurve)
                        PAcurves.Add(curve);

                    // PA and CPA change only when the join yields a single closed curve; otherwise
                    // they keep their earlier values.
                    if (pacurve.Length == 1 && pacurve[0].IsClosed)
                    {
                        AreaMassProperties areaMassProperties = AreaMassProperties.Compute(pacurve);
                        PA = areaMassProperties.Area;
                        CPA = areaMassProperties.Centroid;
                    }

                }
            }

            if (IsImmersed == 1)
            {
                SFHull hull = new SFHull(Appendage);
                // The hull work is delegated to SFHull with Source set to 1, and its results,
                // including CPA, are copied field by field.
                hull.Source = 1;
                hull.ComputeHydroProp(0, waterdensity);
                hull.ComputeSecondaryHydroProp(false, waterdensity);

                Vol = hull.Vol;
                Dwl = hull.DWL;
                Operaviva = hull.ImmersedBrep;
                WSA = hull.WSA;
                CoB = hull.CB;
                CF = hull.CF;
                WSA = hull.WSA;
                T = hull.T;
                BM_t = hull.BM_t;
                WPA = hull.WPA;
                CPA = hull.CPA;

                if (Edges.Count == 2)
                {
                    List<Curve> list = new List<Curve>();

                    Curve zxEdge1 = Curve.ProjectToPlane(Edges[0], Plane.WorldZX);
                    Curve zxEdge2 = Curve.ProjectToPlane(Edges[1], Plane.WorldZX);

                    // Each projected edge is intersected with Z = 0 at a 0.2 tolerance. With
                    // exactly one point hit, the edge is split there and only the piece after that
                    // parameter is kept; otherwise the whole edge is used.
                    CurveIntersections cc = Intersection.CurvePlane(zxEdge1, Plane.WorldXY, 0.2);

                    if (cc != null && cc.Count == 1 && cc.First().IsPoint)
                    {
                        double t = cc.First().ParameterA;
                        Curve[] splitedcc = zxEdge1.Split(t);
                        list.Add(splitedcc[1]);
                    }
                    else
                    {
                        list.Add(zxEdge1);
                    }

                    cc = Intersection.CurvePlane(zxEdge2, Plane.WorldXY, 0.2);

                    if (cc != null && cc.Count == 1 && cc.First().IsPoint)
                    {
                        double t = cc.First().ParameterA;
                        Curve[] splitedcc = zxEdge2.Split(t);
                        list.Add(splitedcc[1]);
                    }
                    else
                    {
                        list.Add(zxEdge2);
                    }

                    // connect two edges of the hoop
                    Line ln = new Line(list[0].PointAtStart, list[1].PointAtStart);
                    Curve line1 = ln.ToNurbsCurve();
                    ln = new Line(list[0].PointAtEnd, list[1].PointAtEnd);
                    Curve line2 = ln.ToNurbsCurve();

                    list.Add(line1);
                    list.Add(line2);

                    Curve[] pacurve = Curve.JoinCurves(list);
                    foreach (var curve in pacurve)
                        PAcurves.Add(curve);

                    // Only PA comes from the loop here; CPA keeps the value taken from SFHull.
                    if (pacurve.Length == 1 && pacurve[0].IsClosed)
                    {

                        AreaMassProperties areaMassProperties = AreaMassProperties.Compute(pacurve);
                        PA = areaMassProperties.Area;


                    }
                }

            }

            // This runs for every state; for example, density 1025 and Vol 2.0e9 give Displ 2050.
            Displ = waterdensity * Vol / 1000000000.0;
        }
    }
}
