/*
 * Derives secondary hydrostatic quantities for a hull from values already held on the partial
 * class: the design waterline curves (DWL), the immersed breps, the hull brep or mesh, and primary
 * figures such as Vol, WPA, T, LCB and LCF, which must be set before the call. Waterline length
 * and beam come from bounding boxes of the DWL curves, the lateral plan area from projected
 * immersed geometry, and the maximum-section position from a two-pass sectional area curve (SAC).
 * That position then drives the prismatic, aft and forward prismatic, and midship coefficients.
 * Freeboard points and plain ratios are then read off the hull. Results are written straight into
 * the class's fields, and SACgeom and PAcurves are cleared and refilled as display geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino;

namespace Swordfish
{
    public partial class SFHull
    {
        /// <summary>
        /// The stages run in a fixed order because later ones read fields set by earlier ones: LWL
        /// and BWL feed every coefficient, and AmX and Am from the SAC stage feed Cp, Cp_aft,
        /// Cp_fwd and Cm. When runSAC is false, Am and AmX are null and the coefficients built on
        /// them become null. waterdensity is used only for TPc. The method ends by setting
        /// LOAonBOA, the other ratios, RMat1deg = ((BM_t + VCB) / 1000 - VCG) * sin(1°) * Displ,
        /// and IsSecondaryHP = true; the early return in the SAC stage leaves that flag and all
        /// later fields as they were.
        /// </summary>
        public void ComputeSecondaryHydroProp(bool runSAC, double waterdensity)
        {
            //check the values for LWL and BWL by rotating the DWL by angles
            List<BoundingBox> BBoxes = new List<BoundingBox>();

            //first rotate the DWL
            for (int k = -45; k <= 45; k++)
            {
                // Transform.Rotation with a centre point turns about the world Z axis, so each of
                // the 91 steps from -45 to +45 degrees rotates the waterline in plan about the
                // origin; copies are transformed so DWL itself stays unrotated.
                var rotationTransform = Transform.Rotation((k * Math.PI) / 180, Point3d.Origin);
                List<Curve> tmpC = new List<Curve>();
                foreach (var item in this.DWL)
                {
                    var tmp = item.DuplicateCurve();
                    tmp.Transform(rotationTransform);
                    tmpC.Add(tmp);
                }

                //create a composite bounding box
                BoundingBox BB = new BoundingBox();
                // Seeds the composite box from the first curve and unions the rest into it; with
                // an empty DWL the box stays the default empty BoundingBox.
                for (int i = 0; i < tmpC.Count; i++)
                {
                    //create a bounding box at the end
                    if (i == 0)
                    {
                        BB = tmpC[0].GetBoundingBox(true);
                    }
                    else
                    {
                        var BBx = tmpC[i].GetBoundingBox(true);
                        BB.Union(BBx);
                    }
                }
                BBoxes.Add(BB);
            }
            int r = 0;

            // Linear search for the rotation whose box has the least surface area; because the
            // comparison is strict, a tie keeps the earliest angle, counting from -45 degrees.
            for (int i = 0; i < BBoxes.Count; i++)
            {
                if (BBoxes[i].Area < BBoxes[r].Area)
                {
                    r = i;
                }
            }

            //obtain the one with the less area
            BoundingBox smallestBox = BBoxes[r];

            // BB2 is the box of the unrotated waterline; it fixes LWL and later the SAC station
            // range and the lengths used for Cp_aft and Cp_fwd.
            BoundingBox BB2 = new BoundingBox();

            for (int i = 0; i < DWL.Count; i++)
            {
                //create a bounding box at the end
                if (i == 0)
                {
                    BB2 = DWL[0].GetBoundingBox(true);
                }
                else
                {
                    BoundingBox BBx = DWL[i].GetBoundingBox(true);
                    BB2.Union(BBx);
                }
            }

            // LWL is the X extent of the unrotated box while BWL is the Y extent of the smallest
            // rotated box, so a waterline lying skew in plan has its beam measured across its
            // tightest orientation.
            LWL = Math.Abs(BB2.Max.X - BB2.Min.X);
            BWL = Math.Abs(smallestBox.Min.Y - smallestBox.Max.Y);

            //compute LCB_perc
            LCB_perc = (LCB / LWL) * 100;

            // Both positions become percentages of LWL; for example LCB 4000 and LCF 4500 with LWL
            // 10000 give 40 and 45, and LCB_LCF_perc is then -5.
            LCF_perc = (LCF / LWL) * 100;

            //compute LCB_LCF_perc
            LCB_LCF_perc = LCB_perc - LCF_perc;

            //Compute the plan area and centroid
            PAcurves.Clear();

            // lb collects planar faces kept as candidates for the plan area and lc collects every
            // curve projected onto the world ZX plane, so the plan area is the side profile seen
            // along Y.
            List<Brep> lb = new List<Brep>();
            List<Curve> lc = new List<Curve>();

            foreach (Brep brep in ImmersedBrep)
            {
                BoundingBox brepBox = brep.GetBoundingBox(true);

                //project all of them to the plane
                Curve[] toProject = brep.DuplicateEdgeCurves();

                // Edge curves of each immersed brep are flattened onto Y = 0; null entries from
                // the duplication are skipped.
                foreach (var item in toProject)
                {
                    if (item != null)
                    {
                        var tmpC = Curve.ProjectToPlane(item, Plane.WorldZX);
                        lc.Add(tmpC);
                    }
                }


                // The boundary silhouette seen along the Y axis adds outline that the edges alone
                // may not trace, using 1 for both tolerances.
                var sil = Silhouette.Compute(brep, SilhouetteType.Boundary, Vector3d.YAxis, 1, 1);

                foreach (var item in sil)
                {
                    if (item.Curve != null)
                    {
                        var tmpC = Curve.ProjectToPlane(item.Curve, Plane.WorldZX);
                        lc.Add(tmpC);
                    }
                }
            }

            // Builds planar breps from all projected curves at tolerance 1; a null result leaves
            // lb empty.
            Brep[] extrmsbrep = Brep.CreatePlanarBreps(lc, 1);
            if (extrmsbrep != null)
            {
                foreach (var br in extrmsbrep)
                {
                    var tmpBB = br.GetBoundingBox(true);

                    if (br != null)
                    {
                        // Keeps only faces whose lowest Z lies within 10 units of the draft, both
                        // taken as absolute values; with T = 1500 a face bottoming at Z = -1495 is
                        // kept and one bottoming at -1200 is dropped.
                        if (Math.Abs(Math.Abs(tmpBB.Min.Z) - Math.Abs(T)) < 10)
                        {
                            lb.Add(br);
                        }
                    }
                }
            }

            // Unions the kept faces so overlapping pieces count once; the naked edges of the union
            // then form the outer plan outline.
            var resultingbrep = Brep.CreateBooleanUnion(lb,1);

            if(resultingbrep!=null)
            {
                foreach (var brp in resultingbrep)
                {
                    // DuplicateEdgeCurves(true) returns only naked edges, the boundary of the
                    // unioned region, and JoinCurves chains them into as few curves as it can.
                    Curve[] nakedEdges = brp.DuplicateEdgeCurves(true);
                    List<Curve> toProduceCLosedCrv = new List<Curve>();
                    foreach (var item in nakedEdges)
                    {
                        toProduceCLosedCrv.Add(item);
                    }

                    Curve[] closedCrvs = Curve.JoinCurves(toProduceCLosedCrv);

                    foreach (var item in closedCrvs)
                    {
                        PAcurves.Add(item);
                    }
                }
            }

            List<double> Areas = new List<double>();
            List<Point3d> AreaCentroids = new List<Point3d>();

            // An outline that did not join closed gets a straight chord from its end back to its
            // start. The joined curve replaces the outline only if the join yields one closed
            // curve; otherwise the open curve goes on to the area step.
            for (int i = 0; i < PAcurves.Count; i++)
            {
                //add a line to the end
                if (!PAcurves[i].IsClosed)
                {
                    Line line2Close = new Line(PAcurves[i].PointAtStart, PAcurves[i].PointAtEnd);
                    Curve[] join = Curve.JoinCurves(new List<Curve>() { PAcurves[i], line2Close.ToNurbsCurve() });
                    if (join.Length == 1 && join[0].IsClosed)
                    {
                        PAcurves[i] = join[0];
                    }
                }

                // An outline whose area cannot be computed counts as area 0 at the origin, so it
                // adds nothing to PA or to the weighted centroid.
                var pAmp = AreaMassProperties.Compute(PAcurves[i]);
                if (pAmp == null)
                {
                    Areas.Add(0);
                    AreaCentroids.Add(Point3d.Origin);
                }
                else
                {
                    Areas.Add(pAmp.Area);
                    AreaCentroids.Add(pAmp.Centroid);
                }
            }

            // PA is the sum of outline areas and CPA their area-weighted centroid; areas 2 and 6
            // with centroids at X = 1 and X = 5 give PA = 8 and CPA.X = (2 + 30) / 8 = 4.
            PA = 0;
            CPA = new Point3d(0, 0, 0);

            for (int i = 0; i < Areas.Count; i++)
            {
                PA += Areas[i];
                CPA.X = CPA.X + AreaCentroids[i].X * Areas[i];
                CPA.Y = CPA.Y + AreaCentroids[i].Y * Areas[i];
                CPA.Z = CPA.Z + AreaCentroids[i].Z * Areas[i];
            }

            // If PA is 0 these divisions are 0/0 and each component becomes NaN.
            CPA.X = CPA.X / PA;
            CPA.Y = CPA.Y / PA;
            CPA.Z = CPA.Z / PA;

            // LCP takes the longitudinal (X) coordinate of the plan-area centroid and VCP the
            // vertical (Z) one.
            LCP = CPA.X;
            VCP = CPA.Z;


            //Compute the SAC area - AmX
            SACgeom.Clear();

            if (runSAC)
            {
                //Compute area Am

                //obtain a point at the bottom centre line of the LWL
                //create a growing plane

                List<double> parAreasSAC1 = new List<double>();
                List<double> xposArraySAC1 = new List<double>();
                List<Point3d> ptsSAC1 = new List<Point3d>();

                // 50 divisions give 51 stations in the first SAC pass, ends included.
                int subdivs = 50;
                // The station line runs from the minimum to the maximum X of the unrotated
                // waterline box.
                Point3d p1 = new Point3d(BB2.Min.X, 0, 0);
                Point3d p2 = new Point3d(BB2.Max.X, 0, 0);
                Line lineAlongLwl = new Line(p1, p2);

                // Shrinking the line by one station spacing in total about its midpoint moves each
                // end inward by half a spacing; LWL 10000 gives a spacing of 200, a line from
                // Min.X + 100 to Max.X - 100, and 51 stations 196 apart.
                double distanceSAC1 = lineAlongLwl.Length / subdivs;
                //first scale to reduce it by one mesh space on each side
                lineAlongLwl.Transform(Transform.Scale(lineAlongLwl.PointAt(0.5), (lineAlongLwl.Length - distanceSAC1) / lineAlongLwl.Length));

                Curve supCurve = lineAlongLwl.ToNurbsCurve();

                if (supCurve == null)
                {
                    RhinoApp.WriteLine("*** Swordfish Error: Cannot run SAC. supCurve is null");
                    return;
                }


                // DivideByCount with includeEnds true returns the parameter of every station; the
                // area and X-position lists are filled in the same order, so index i matches in
                // both.
                double[] t_SAC1 = supCurve.DivideByCount(subdivs, true);

                for (int i = 0; i < t_SAC1.Length; i++)
                {

                    parAreasSAC1.Add(0);
                    // Each station's area starts at 0 and is accumulated, so a station with no
                    // section keeps area 0 and still has a point on the curve.
                    xposArraySAC1.Add(supCurve.PointAt(t_SAC1[i]).X);

                    if (ImmersedBrep.Count > 0)
                    {
                        foreach (var item in ImmersedBrep)
                        {
                            // A plane through the station point with normal X cuts a transverse
                            // section; every contour of every immersed brep adds its enclosed
                            // area.
                            Plane p0 = new Plane(supCurve.PointAt(t_SAC1[i]), Vector3d.XAxis);
                            Curve[] c0 = Brep.CreateContourCurves(item, p0);
                            if (c0.Length == 0 || c0 == null)
                            {
                                continue;
                            }
                            foreach (var item2 in c0)
                            {
                                var aP1 = AreaMassProperties.Compute(item2);
                                if (aP1 != null)
                                {
                                    parAreasSAC1[i] += aP1.Area;
                                }
                                else
                                {
                                    RhinoApp.WriteLine($"Problem computing area for SAC - {i} of {subdivs}");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without immersed breps the whole hull is cut and only the part at or
                        // below Z = 0 is kept, so the hull's sections are trimmed to the
                        // waterplane here.
                        List<Curve> con_sac1 = new List<Curve>();

                        Plane p0 = new Plane(supCurve.PointAt(t_SAC1[i]), Vector3d.XAxis);
                        Curve[] c0 = Brep.CreateContourCurves(Hull, p0);
                        if (c0.Length == 0 || c0 == null)
                        {
                            continue;
                        }
                        foreach (var item in c0)
                        {
                            List<double> t_sac1 = new List<double>();

                            // Crossings with the world XY plane mark where the section passes
                            // through Z = 0; their parameters are where the curve is split.
                            var inters = Intersection.CurvePlane(item, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

                            // With no crossing, the curve's midpoint decides which side of Z = 0
                            // it lies on, and a curve at or below it is kept as is.
                            if (inters == null)
                            {
                                var middle = item.PointAtLength(item.GetLength() / 2);
                                if (middle.Z <= 0)
                                {
                                    con_sac1.Add(item);
                                    continue;
                                }
                            }
                            else
                            {
                                foreach (var i1 in inters)
                                {
                                    t_sac1.Add(i1.ParameterA);
                                }
                            }

                            // If Split returns no pieces, the whole curve is judged by its
                            // midpoint instead.
                            Curve[] split = item.Split(t_sac1);
                            if (split.Length == 0)
                            {
                                var middle = item.PointAtLength(item.GetLength() / 2);
                                if (middle.Z <= 0)
                                {
                                    con_sac1.Add(item);
                                }
                            }

                            else
                            {
                                // Each piece is kept only if its midpoint lies at or below Z = 0.
                                // It is closed with a straight chord between its ends so
                                // AreaMassProperties can measure it, and it is dropped if the
                                // chord does not join into exactly one curve.
                                foreach (var item1 in split)
                                {
                                    var middle = item1.PointAtLength(item1.GetLength() / 2);
                                    if (middle.Z <= 0)
                                    {
                                        Line temp = new Line(item1.PointAtStart, item1.PointAtEnd);
                                        Curve[] cStraight = Curve.JoinCurves(new List<Curve>() { item1, temp.ToNurbsCurve() });
                                        if (cStraight.Length == 1)
                                        {
                                            con_sac1.Add(cStraight[0]);
                                        }
                                    }
                                }
                            }
                        }

                        // Areas of all kept pieces at this station are summed; a failed
                        // measurement is logged with the station index and adds nothing.
                        foreach (var item3 in con_sac1)
                        {

                            //create an area out of it
                            var aP1 = AreaMassProperties.Compute(item3);
                            if (aP1 != null)
                            {
                                parAreasSAC1[i] += aP1.Area;
                            }
                            else
                            {
                                RhinoApp.WriteLine($"Problem computing area for SAC - {i} of {subdivs}");
                            }
                        }
                    }
                }

                // maxVal normalises the curve; if every station area is 0 the ratios below are 0/0
                // and give NaN.
                double maxVal = parAreasSAC1.Max();

                for (int i = 0; i < xposArraySAC1.Count; i++)
                {
                    // Each point's Y height is its area divided by the peak, scaled to 0.3 of the
                    // station span, which gives the curve a fixed aspect: with a span of 9800 the
                    // largest section plots at Y = 2940 and one of half that area at 1470.
                    ptsSAC1.Add(new Point3d(xposArraySAC1[i], (parAreasSAC1[i] / maxVal) * 0.3 * (lineAlongLwl.To.X - lineAlongLwl.From.X), 0));
                }

                //draw a curve through them
                Curve sac1 = Curve.CreateInterpolatedCurve(ptsSAC1, 3, CurveKnotStyle.ChordSquareRoot);

                SACgeom.Add(sac1);//2

                //get the extremity points
                BoundingBox nBB1 = sac1.GetBoundingBox(true);

                // A line along the top edge of the curve's box, raised 1 unit above it, lets
                // ClosestPoints find the point of sac1 nearest that height; its X is the first
                // estimate of the maximum-section position.
                Line rl1 = new Line(new Point3d(nBB1.Min.X, nBB1.Max.Y, 0), nBB1.Max);
                Curve peakCurve1 = rl1.ToNurbsCurve();
                peakCurve1.Translate(new Vector3d(0, 1, 0));

                Point3d ClosestPoint0, ClosestPoint1;

                sac1.ClosestPoints(peakCurve1, out ClosestPoint0, out ClosestPoint1);

                List<double> parAreasSAC2 = new List<double>();
                List<double> xposArraySAC2 = new List<double>();
                List<Point3d> ptsSAC2 = new List<Point3d>();

                int subdivsSAC2 = 20;
                // The second pass refines that estimate. It spans one twentieth of the first-pass
                // line on each side of ClosestPoint0.X and divides that window into 20, giving 21
                // stations; a 9800 line gives a 980 window with stations 49 apart.
                Line lineAlongLwl2 = new Line(new Point3d(ClosestPoint0.X - lineAlongLwl.Length / subdivsSAC2, 0, 0), new Point3d(ClosestPoint0.X + lineAlongLwl.Length / subdivsSAC2, 0, 0));
                double distanceSAC2 = lineAlongLwl2.Length / subdivsSAC2;
                Curve supCurve2 = lineAlongLwl2.ToNurbsCurve();

                double[] t_SAC2 = supCurve2.DivideByCount(subdivsSAC2, true);
                for (int i = 0; i < t_SAC2.Length; i++)
                {

                    parAreasSAC2.Add(0);
                    xposArraySAC2.Add(supCurve2.PointAt(t_SAC2[i]).X);

                    // Areas are found exactly as in the first pass: from the immersed breps if any
                    // exist, otherwise from the hull trimmed at Z = 0.
                    if (ImmersedBrep.Count > 0)
                    {
                        foreach (var item in ImmersedBrep)
                        {
                            Plane p0 = new Plane(supCurve2.PointAt(t_SAC2[i]), Vector3d.XAxis);
                            Curve[] c0 = Brep.CreateContourCurves(item, p0);
                            if (c0.Length == 0 || c0 == null) continue;
                            foreach (var item2 in c0)
                            {
                                var aP1 = AreaMassProperties.Compute(item2);
                                if (aP1 != null)
                                {
                                    parAreasSAC2[i] += aP1.Area;
                                }
                                else
                                {
                                    RhinoApp.WriteLine($"Problem computing area for SAC - {i} of {subdivsSAC2}");
                                }
                            }
                        }
                    }
                    else
                    {
                        List<Curve> con_sac1 = new List<Curve>();

                        Plane p0 = new Plane(supCurve2.PointAt(t_SAC2[i]), Vector3d.XAxis);
                        Curve[] c0 = Brep.CreateContourCurves(Hull, p0);
                        if (c0.Length == 0 || c0 == null) continue;
                        foreach (var item in c0)
                        {
                            List<double> t_sac1 = new List<double>();

                            var inters = Intersection.CurvePlane(item, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

                            if (inters == null)
                            {
                                var middle = item.PointAtLength(item.GetLength() / 2);
                                if (middle.Z <= 0)
                                {
                                    con_sac1.Add(item);
                                    continue;
                                }
                            }
                            else
                            {
                                foreach (var i1 in inters)
                                {
                                    t_sac1.Add(i1.ParameterA);
                                }
                            }

                            Curve[] split = item.Split(t_sac1);
                            if (split.Length == 0)
                            {
                                var middle = item.PointAtLength(item.GetLength() / 2);
                                if (middle.Z <= 0)
                                {
                                    con_sac1.Add(item);
                                }
                            }

                            else
                            {
                                foreach (var item1 in split)
                                {
                                    var middle = item1.PointAtLength(item1.GetLength() / 2);
                                    if (middle.Z <= 0)
                                    {
                                        Line temp = new Line(item1.PointAtStart, item1.PointAtEnd);
                                        Curve[] cStraight = Curve.JoinCurves(new List<Curve>() { item1, temp.ToNurbsCurve() });
                                        if (cStraight.Length == 1)
                                        {
                                            con_sac1.Add(cStraight[0]);
                                        }
                                    }
                                }
                            }
                        }
                        foreach (var item3 in con_sac1)
                        {

                            //create an area out of it
                            var aP1 = AreaMassProperties.Compute(item3);
                            if (aP1 != null)
                            {
                                parAreasSAC2[i] += aP1.Area;
                            }
                            else
                            {
                                RhinoApp.WriteLine($"Problem computing area for SAC - {i} of {subdivsSAC2}");
                            }
                        }
                    }
                }

                // The second curve is normalised to its own peak and window width, so its heights
                // cannot be compared with sac1's; only the X of its peak is used.
                double maxVal2 = parAreasSAC2.Max();

                for (int i = 0; i < xposArraySAC2.Count; i++)
                {
                    ptsSAC2.Add(new Point3d(xposArraySAC2[i], (parAreasSAC2[i] / maxVal2) * 0.3 * (lineAlongLwl2.To.X - lineAlongLwl2.From.X), 0));
                }

                //draw a curve through them
                Curve sac2 = Curve.CreateInterpolatedCurve(ptsSAC2, 3, CurveKnotStyle.ChordSquareRoot);

                //get the extremity points
                BoundingBox nBB2 = sac2.GetBoundingBox(true);

                // Same peak search as for sac1; ClosestPoint02.X becomes AmX.
                Line rl2 = new Line(new Point3d(nBB2.Min.X, nBB2.Max.Y, 0), nBB2.Max);
                Curve peakCurve2 = rl2.ToNurbsCurve();
                peakCurve2.Translate(new Vector3d(0, 1, 0));

                Point3d ClosestPoint02, ClosestPoint12;

                sac2.ClosestPoints(peakCurve2, out ClosestPoint02, out ClosestPoint12);

                Point3d pointAm = new Point3d(ClosestPoint02.X, 0, 0);

                //set the AmX point
                AmX = ClosestPoint02.X;

                // The AmX marker line is drawn to 1.2 times the first curve's peak height, so it
                // stands above sac1 in the displayed geometry.
                Line AmLine = new Line(pointAm, new Point3d(ClosestPoint02.X, nBB1.Max.Y * 1.2, 0));
                SACgeom.Add(AmLine.ToNurbsCurve());//4

                // Am is rebuilt from scratch as the section area exactly at AmX rather than read
                // from the refined curve.
                Am = 0;

                Plane amPlane = new Plane();

                if (AmX != null)
                {
                    amPlane = new Plane(new Point3d((double)AmX, 0, 0), Vector3d.XAxis);
                }

                // Am is summed from immersed breps. With none, the SAC passes cut the whole hull at
                // Z = 0, so Am is the largest area of the second pass.
                foreach (var item in ImmersedBrep)
                {


                    // Each immersed brep is cut at AmX and all contour areas are summed; a failed
                    // intersection or area computation is logged and that part adds nothing.
                    var amContours = Brep.CreateContourCurves(item, amPlane);
                    if (amContours.Length == 0 || amContours == null)
                    {
                        RhinoApp.WriteLine("Problem computing final Am Area - Intersection failed");
                    }

                    foreach (var item2 in amContours)
                    {
                        var aP1 = AreaMassProperties.Compute(item2);
                        if (aP1 != null)
                        {
                            Am += aP1.Area;
                        }
                        else
                        {
                            RhinoApp.WriteLine("Problem computing final Am Area - area prop failed");
                        }
                    }
                }

                if (ImmersedBrep.Count == 0)
                {
                    Am = maxVal2;
                }
            }
            else
            {
                // Nulling Am and AmX here makes Cp, Cp_aft, Cp_fwd and Cm null below instead of
                // reusing values from an earlier run.
                SACgeom.Clear();
                Am = null;
                AmX = null;
            }

            // Cp is the volume over the prism of the largest section times LWL; Vol 12, Am 2 and
            // LWL 10 give 0.6.
            if (Am != null)
            {
                Cp = Vol / ((double)Am * LWL);
            }
            else
            {
                Cp = null;
            }

            //Compute the VolumeAft and VolumeFwd
            //split the immersed breps at AmX for the calculations of Cp_aft and Cp_fwd
            Point3d ptAtAmX = Point3d.Unset;
            // ptAtAmX stays Point3d.Unset when AmX is null; the section plane further down is
            // built from it either way.
            if (AmX != null)
                ptAtAmX = new Point3d((double)AmX, 0, 0);

            Line long_line_aft_fwd = new Line(ptAtAmX, Vector3d.YAxis, LWL * 2);
            Vector3d moveVector = new Vector3d(0, -LWL, 0);
            long_line_aft_fwd.Transform(Transform.Translation(moveVector));

            List<Brep> Brep_parts_aft = new List<Brep>();
            List<Brep> Brep_parts_fwd = new List<Brep>();

            BoundingBox longBB_aft = new BoundingBox();
            // The box spans X from AmX to AmX + LWL and ±LWL in Y and Z; subtracting it from each
            // immersed brep leaves the part with X below AmX.
            if (AmX != null)
                longBB_aft = new BoundingBox(new Point3d((double)AmX, -LWL, -LWL), new Point3d((double)AmX + LWL, LWL, LWL));
            Brep toCalculate = new Brep();
            toCalculate = longBB_aft.ToBrep();

            if (toCalculate != null)
            {
                for (int i = 0; i < ImmersedBrep.Count; i++)
                {
                    if (ImmersedBrep[i] != null)
                    {
                        // The Boolean difference runs at the model tolerance and may return null,
                        // in which case that brep adds no aft piece.
                        var diff1 = Brep.CreateBooleanDifference(ImmersedBrep[i], toCalculate, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                        if (diff1 != null)
                        {
                            foreach (var item in diff1)
                            {
                                Brep_parts_aft.Add(item);
                            }
                        }
                    }
                }
            }

            BoundingBox longBB_fwd = new BoundingBox();
            // The mirrored box spans X from AmX - LWL to AmX, so the difference leaves each
            // immersed brep's part with X above AmX.
            if (AmX != null)
                longBB_fwd = new BoundingBox(new Point3d((double)AmX - LWL, -LWL, -LWL), new Point3d((double)AmX, LWL, LWL));
            Brep toCalculate_fwd = new Brep();
            toCalculate_fwd = longBB_fwd.ToBrep();

            if (toCalculate_fwd != null)
            {
                for (int i = 0; i < ImmersedBrep.Count; i++)
                {
                    if (ImmersedBrep[i] != null)
                    {
                        var diff1 = Brep.CreateBooleanDifference(ImmersedBrep[i], toCalculate_fwd, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                        if (diff1 != null)
                        {
                            foreach (var item in diff1)
                            {
                                Brep_parts_fwd.Add(item);
                            }
                        }
                    }
                }
            }

            // Volumes are sums over all remaining pieces; with no immersed breps both stay 0.
            VolumeAft = 0d;

            for (int i = 0; i < Brep_parts_aft.Count; i++)
                VolumeAft += Brep_parts_aft[i].GetVolume();

            VolumeFwd = 0d;

            for (int i = 0; i < Brep_parts_fwd.Count; i++)
                VolumeFwd += Brep_parts_fwd[i].GetVolume();



            //Cp_aft and Cp_fwd, from the immersed breps only
            if (AmX != null && Am != null && ImmersedBrep.Count > 0)
            {
                // Each part's volume is divided by Am times its own length, measured from a
                // waterline box end to AmX; VolumeAft 4, Am 2 and a length of 4 from Min.X to AmX
                // give Cp_aft 0.5.
                Cp_aft = (double)VolumeAft / ((double)Am * Math.Abs(BB2.Min.X - (double)AmX));
                Cp_fwd = (double)VolumeFwd / ((double)Am * Math.Abs((double)AmX - BB2.Max.X));
            }
            else
            {
                Cp_aft = null;
                Cp_fwd = null;
            }

            // Cb divides Vol by the box LWL × BWL × T; Vol 12, LWL 10, BWL 2 and T 1 give 0.6.
            Cb = Vol / (LWL * BWL * T);

            // The plane is spanned by Y and Z, so its normal is X. When runSAC is false, ptAtAmX
            // stays Point3d.Unset.
            Plane plane_at_AmX = new Plane(ptAtAmX, Vector3d.YAxis, Vector3d.ZAxis);

            List<Curve> cs_x = new List<Curve>();
            BoundingBox cs_bb = new BoundingBox();

            foreach (Brep brep2 in ImmersedBrep)
            {
                // Each immersed brep is cut by the section plane; only successful intersections
                // add their curves, and the returned points are not used.
                if (Rhino.Geometry.Intersect.Intersection.BrepPlane(brep2, plane_at_AmX, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out Curve[] crvs, out Point3d[] pts))
                {
                    foreach (var item in crvs)
                    {
                        cs_x.Add(item);
                    }
                }
            }

            // The section box uses GetBoundingBox(false), which can be larger than the exact box;
            // its Y width and lowest Z serve as section breadth and depth.
            for (int i = 0; i < cs_x.Count; i++)
            {
                if (i == 0)
                {
                    cs_bb = cs_x[0].GetBoundingBox(false);
                }
                else
                {
                    BoundingBox BBox = cs_x[i].GetBoundingBox(false);
                    cs_bb.Union(BBox);
                }
            }

            // cs_t is the lowest Z of the section, so its absolute value is the depth below Z = 0.
            var cs_w = Math.Abs(cs_bb.Min.Y - cs_bb.Max.Y);
            var cs_t = cs_bb.Min.Z;
            // The midship section is cut from the immersed breps, so without them Cm stays null.
            if (Am != null && cs_x.Count > 0)
            {
                // Cm compares Am with the rectangle of section width times depth; Am 1.6 in a
                // section 2 wide and 1 deep gives 0.8.
                Cm = (double)Am / (cs_w * Math.Abs(cs_t));
            }
            else
            {
                Cm = null;
            }

            // Cwp relates waterplane area to the LWL × BWL rectangle.
            Cwp = WPA / (LWL * BWL);
            // The exponent 0.333333 is just under one third, so this divides LWL by an approximate
            // cube root of Vol.
            LWLonV13 = LWL / Math.Pow(Vol, 0.333333);
            // TPc scales WPA by 1/1,000,000, then by 1/100, then by density/1000; WPA 20,000,000
            // and density 1025 give 0.2 × 1.025 = 0.205.
            TPc = ((WPA / 1000000) / 100) * (waterdensity / 1000);

            List<Point3d> ExtremesHull = new List<Point3d>();
            BoundingBox BBoxSmall = GetBoundingBox();

            Point3d[] corners = BBoxSmall.GetCorners();
            List<Point3d> HullVertices = new List<Point3d>();

            // Source selects the vertex set: 0 or 1 read the brep's vertices and 2 the mesh's
            // vertices. Any other value, or a null hull, leaves the list empty, and the
            // first-element lookups below then throw ArgumentOutOfRangeException.
            if (Source == 0 || Source == 1)
            {
                if (Hull != null)
                {
                    foreach (BrepVertex bpV in Hull.Vertices)
                    {
                        HullVertices.Add(bpV.Location);
                    }
                }
            }
            else if (Source == 2)
            {
                if (HullMesh != null)
                {
                    foreach (Point3f item in HullMesh.Vertices)
                    {
                        HullVertices.Add(new Point3d(item));
                    }
                }
            }

            //compute forward point of the boat
            Point3d toEval0 = corners[5];
            // Corner 5 of a Rhino bounding box is (Max.X, Min.Y, Max.Z); its Z is doubled, and the
            // hull vertex nearest this reference point becomes FFpt.
            toEval0.Z = toEval0.Z + toEval0.Z;

            List<Point3d> computeFF_FA_1 = new List<Point3d>();
            List<double> dist0 = new List<double>();
            List<double> dist1 = new List<double>();

            // dist0 keeps the vertex order while dist1 is sorted; IndexOf maps each sorted
            // distance back to the first vertex with that distance, so equal distances map to the
            // same vertex. Only element 0, the nearest vertex, is used.
            foreach (Point3d item in HullVertices)
            {
                dist0.Add(item.DistanceTo(toEval0));
                dist1.Add(item.DistanceTo(toEval0));
            }

            dist1.Sort();
            foreach (double item in dist1)
            {
                computeFF_FA_1.Add(HullVertices[dist0.IndexOf(item)]);
            }

            Point3d toEval1 = corners[4];
            // Corner 4 is (Min.X, Min.Y, Max.Z); the same construction at the other X end gives
            // FApt.
            toEval1.Z = toEval1.Z + toEval1.Z;

            List<Point3d> computeFF_FA_2 = new List<Point3d>();
            List<double> dist2 = new List<double>();
            List<double> dist3 = new List<double>();

            foreach (Point3d item in HullVertices)
            {
                dist2.Add(item.DistanceTo(toEval1));
                dist3.Add(item.DistanceTo(toEval1));
            }

            dist3.Sort();
            foreach (double item in dist3)
            {
                computeFF_FA_2.Add(HullVertices[dist2.IndexOf(item)]);
            }

            // FF and FA are the Z heights of these two nearest vertices.
            FFpt = computeFF_FA_1[0];
            FF = computeFF_FA_1[0].Z;

            FApt = computeFF_FA_2[0];
            FA = computeFF_FA_2[0].Z;


            Curve[] edges = new Curve[] { };

            // The mid-length freeboard is found only for brep sources; for a mesh, edges stays
            // empty and FM and FMpt keep their previous values.
            if (Source == 0 || Source == 1)
            {
                if (Hull != null)
                {
                    edges = Hull.DuplicateEdgeCurves();
                }
            }

            if (edges.Length != 0)
            {
                Line l2P = new Line(BBoxSmall.Min, BBoxSmall.Max);
                // The plane sits at the centre of the bounding box diagonal with normal X, a
                // transverse cut at mid-length; every crossing with any hull edge is collected.
                Plane plane = new Plane(l2P.PointAtLength(l2P.Length / 2), Vector3d.XAxis);

                List<Point3d> crvPts = new List<Point3d>();

                foreach (var crv in edges)
                {
                    CurveIntersections CI = Rhino.Geometry.Intersect.Intersection.CurvePlane(crv, plane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

                    if (CI != null)
                    {
                        foreach (IntersectionEvent IE in CI)
                        {
                            crvPts.Add(IE.PointA);
                        }
                    }
                }
                {
                    var t1 = new List<double>();

                    var t2 = new List<double>();

                    foreach (var pt1 in crvPts)
                    {
                        // Points lying exactly on the world ZX plane (Y = 0, by exact equality)
                        // count as height 0 instead of their Z.
                        if (Plane.WorldZX.DistanceTo(pt1) == 0)
                        {
                            t1.Add(0);
                            t2.Add(0);
                        }

                        else
                        {
                            t1.Add(pt1.Z);
                            t2.Add(pt1.Z);
                        }
                    }
                    // Sorting descending puts the largest height first, so FM is the highest value
                    // and FMpt the first collected point with it; if no edge crosses the plane, t2
                    // is empty and t2[0] throws.
                    t2.Sort();
                    t2.Reverse();

                    FM = t2[0];
                    FMpt = crvPts[t1.IndexOf(FM)];
                }
            }

            //LOA / BOA
            LOAonBOA = LOA / BOA;

            LWLonBWL = LWL / BWL;
            BWLonT = BWL / T;
            BWLonBOA = BWL / BOA;
            LWLonT = LWL / T;

            // FFonFA divides the two freeboard heights found above; with FA equal to 0 double
            // arithmetic gives infinity or NaN.
            FFonFA = FF / FA;

            //some very naive configure for computation
            RMat1deg = ((BM_t + VCB) / 1000 - VCG) * Math.Sin(1 * Math.PI / 180) * Displ;

            //let swordfish know that these are computed
            IsSecondaryHP = true;
        }
    }
}
