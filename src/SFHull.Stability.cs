/*
 * Heels a working hull through a range of angles, one degree per angle, and balances it at each
 * angle. It first raises or lowers the hull until its submerged volume matches the load case's
 * displacement, then trims it about a transverse axis until CG lies close enough to the transverse
 * plane through CB. Each balanced hull is stored in the returned hull's Stability array at its
 * angle index, and its edges are shown in the preview. One iteration counter is shared by every
 * angle and every volume and trim step, so iMax limits the whole run rather than a single angle.
 * Each angle starts from the previous angle's hull and adds one more degree about that hull's own
 * frame, so heel builds up step by step.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Rhino;

using Grasshopper.Kernel;

using Eto.Forms;
using System.Drawing;
using Rhino.UI;
using Rhino.Display;

namespace Swordfish
{
    public partial class SFHull
    {
        /// <summary>
        /// Data flows from this hull's geometry and the load case's CG and Weight into a chain of
        /// per-angle copies. outHull receives the hull holding the stored angles, or null when the
        /// run is refused or aborted. outReport receives the detailed log when devMode is set and
        /// the short log otherwise.
        /// </summary>
        public void RunStabilityRoutine(SFLoadCase LoadCase, double waterdensity, int start, int target, double tolVol,
    double tolLOA, int iMax, int mode, bool devMode, CustomDisplay myPrev, out SFHull outHull, out List<string> outReport)
        {
            // The abort flag is set by Esc or by closing the window. It is checked at the start of
            // each angle and inside both balancing loops.
            bool _escPressed = false;
            ProgressWindow Pform = new ProgressWindow(start, target, "Stability progress bar", "Computing heel angle: ", "Swordfish.Resources.progress.png");
            RhinoEtoApp.MainWindowForDocument(RhinoDoc.ActiveDoc);
            // Closing the window by any route counts as an abort, so the user can stop the run by
            // closing it as well as by pressing Esc.
            Pform.Closing += (s, e) => _escPressed = true;
            Pform.Show();

            // Pressing Esc sets the flag and closes the window. Closing the window also fires the
            // Closing handler above, which sets the same flag.
            EventHandler escHandler = (s, e) =>
            {
                _escPressed = true;
                Pform.Close();
            };
            RhinoApp.EscapeKeyPressed += escHandler;
            // The handler lives as long as the window: once it is closed, by any route, Esc no
            // longer reaches it.
            Pform.Closed += (s, e) => RhinoApp.EscapeKeyPressed -= escHandler;
            // tabHull is the hull that is returned. Its Stability slots are cleared first, so any
            // angle that fails leaves its slot at the default value instead of data copied from
            // this hull.
            SFHull tabHull = DuplicateSFHull(true);
            Array.Clear(tabHull.Stability, 0, tabHull.Stability.Length); //Maximum angle for stability +-90
            // myHull is the pose that each new angle starts from. It is replaced by that angle's
            // copy after every angle, whether the angle succeeded or failed.
            SFHull myHull = DuplicateSFHull(true);
            myHull.IsInBalance = this.IsInBalance; //Be sure the IsInBalance for initial vol has not been changed in the full balance routine.

            //Init some variables
            // FoR, CG and Weight are set before the hull is heeled or moved, so every later
            // transform carries them along with the geometry.
            myHull.FoR = FoR;
            myHull.CG = LoadCase.CG;
            myHull.Weight = LoadCase.Weight;
            List<string> mySR = new List<string>();
            List<string> shortReport = new List<string>();


            myPrev.Enabled = true;

            // Sources 0 and 1 keep their geometry in Hull, whose edge curves are drawn in the
            // preview. Source 2 keeps it in HullMesh, which this method never previews.
            if (myHull.Source == 0 || myHull.Source == 1)
            {
                if (myHull.Hull is not null)
                {
                    foreach (Curve crv in myHull.Hull.DuplicateEdgeCurves())
                    {
                        myPrev.AddCurve(crv, Color.White);
                    }
                }
            }

            int iOuterLoop = 0;
            int i = 0;

            mySR.Add("----------------- Scenario -----------------");
            mySR.Add("Max iterations allowed: " + iMax);

            Point3d pivot = Point3d.Origin;
            BoundingBox bbox = myHull.GetBoundingBox();

            double tLOA = tolLOA; //Tolerance in percentage on centers distance
            double l_diff;
            double l_distTot;

            // The length that the trim tolerance refers to is LOA for a primary hull, and the
            // hull's bounding-box length along X otherwise.
            if(myHull.IsPrimaryHP)
            {
                l_distTot = myHull.LOA;
            }
            else
            {
                l_distTot = bbox.Max.X - bbox.Min.X;
            }
            // tolLOA is a fraction of that length. For example, a length of 10000 mm with tolLOA
            // 0.01 gives a tolerance of 100 mm between the centres.
            tLOA = tLOA * l_distTot;
            mySR.Add("Tolerance distance to start: " + Math.Round(tLOA, 2).ToString() + " mm");

            /***** Initial setup *****/
            double disp = 0; //displacement in mm3
            // Weight divided by water density gives the volume in m3, and multiplying by 1e9
            // converts it to mm3. For example, 1025 kg in water of density 1025 gives 1 m3, which
            // is 1e9 mm3.
            disp = myHull.Weight / waterdensity * 1e9;
            mySR.Add("Volume = " + Math.Round(disp, 2).ToString() + " mm3 = " + Math.Round(disp / 1e9 * waterdensity, 2).ToString() + " kg"); // For debug and footnote
            // tolVol is a fraction of the displacement. With disp 1e9 mm3 and tolVol 0.01, the
            // volume may miss by up to 1e7 mm3.
            mySR.Add("Tolerance volume: " + Math.Round(tolVol * disp, 2).ToString() + " mm3 = " + Math.Round(tolVol * disp / 1e9 * waterdensity, 2).ToString() + " kg"); // For debug and footnote
            /********************/

            if (mode == 1)
            {
                // Mode 1 is refused before any geometry is moved. The window is closed, the
                // preview is cleared, and outHull is null.
                string mode1NotAvailable = "Mode = 1 is under development. Please use mode = 0 from a Brep routine or mode = 2 for a Hydro Sections routine.";
                shortReport.Add(mode1NotAvailable);
                mySR.Add(mode1NotAvailable);
                outHull = null;
                Pform.Close();
                myPrev.Clear();
                if (devMode)
                {
                    outReport = mySR;
                }
                else
                {
                    outReport = shortReport;
                }
                return;
            }

            // Mode 2 computes hydrostatics from the hull's hydro sections, so an empty set of
            // sections stops the run here.
            if (mode == 2 && myHull.HydroSections.Count == 0)
            {
                string mode2NotAvailable = "You can not run this component with mode = 2 with any Hydrostatic section. Use the SF_AddHydroSections component to add a sections pack to your SFHull object. Operation aborted";
                shortReport.Add(mode2NotAvailable);
                mySR.Add(mode2NotAvailable);
                outHull = null;
                Pform.Close();
                myPrev.Clear();
                if (devMode)
                {
                    outReport = mySR;
                }
                else
                {
                    outReport = shortReport;
                }
                return;
            }

            // The initial heel turns the hull by the magnitude of start, in degrees, about the
            // world X axis through the frame origin. Hydro sections are rotated with the hull only
            // in mode 2, because only that mode reads them.
            if (start != 0)
            {
                Transform initialHeel = Transform.Rotation(Math.PI / 180.0 * Math.Abs(start), Vector3d.XAxis, myHull.FoR.Origin);

                if (myHull.Source == 0 || myHull.Source == 1)
                {
                    myHull.Hull.Transform(initialHeel);
                }
                else if (myHull.Source == 2)
                {
                    myHull.HullMesh.Transform(initialHeel);
                }
                myHull.CG.Transform(initialHeel);
                myHull.FoR.Transform(initialHeel);

                if (mode == 2)
                {
                    foreach (Curve cc in myHull.HydroSections)
                    {
                        cc.Transform(initialHeel);
                    }
                }
            }


            // The scenario header is copied into the short report, so both reports begin with the
            // same lines.
            foreach (string ss in mySR)
            {
                shortReport.Add(ss);
            }

            mySR.Add("-----------------  START FULL CYCLE -----------------");
            shortReport.Add("-----------------  START STABILITY CYCLE -----------------");

            // These lists are filled in parallel, one entry per angle. Failed angles add Unset or
            // NaN entries, which keeps the indices aligned with the angles.
            List<SFHull> myStabilityOutput = new List<SFHull>();
            List<Plane> myForLoutput = new List<Plane>();
            List<Point3d> myCBLoutput = new List<Point3d>();
            List<Point3d> myCGLoutput = new List<Point3d>();
            List<Point3d> myMLoutput = new List<Point3d>();
            List<double> myGZLoutput = new List<double>();

            // Each angle adds one degree. angleGuard limits how many volume and trim iterations a
            // single angle may spend before that angle is abandoned.
            int step = 1;
            int angleGuard = 50;
            int angleProgCounter = 0;
            // The bounds are inclusive, so start 0 and target 90 visit 91 angles.
            for (int j = start; j <= target; j += step)
            {
                Pform.Increment(step);

                angleProgCounter = 0;

                if (_escPressed)
                {
                    string returnOp = "Operation aborted by Esc button.";
                    RhinoApp.WriteLine(returnOp);
                    myPrev.Clear();
                    shortReport.Add(returnOp);
                    mySR.Add(returnOp);
                    outHull = null;
                    if (devMode)
                    {
                        outReport = mySR;
                    }
                    else
                    {
                        outReport = shortReport;
                    }
                    return;
                }

                // i is shared by all angles. Once it reaches iMax, no further angles are started.
                if (i < iMax)
                {
                    mySR.Add("*** Starting rotation degrees: " + j);
                    shortReport.Add("Starting rotation degrees: " + j);
                    // Waiting lets Rhino process pending events, so the progress window repaints
                    // and a press of Esc can set the flag.
                    Rhino.RhinoApp.Wait();
                }
                else
                {
                    mySR.Add("-----------------  iTotMax REACHED -----------------");
                    shortReport.Add("-----------------  iTotMax REACHED -----------------");
                    RhinoApp.WriteLine("iTotMax reached. Stability loop interrupted. ");
                    break;
                }

                SFHull tempHull = myHull.DuplicateSFHull(true);

                // The suffix is taken from this hull's Name. For example, a hull named "Hull" at
                // angle 15 gives "Hull_15", and an unnamed hull gives "Swordfish Hull_15°".
                if (Name != "")
                {
                    tempHull.Name = Name + "_" + j;
                }
                else
                {
                    tempHull.Name = "Swordfish Hull_" + j + "°";
                }

                int currentAngle;

                // The first angle adds no rotation because the initial heel has already been
                // applied. Each later angle rotates the previous angle's hull by one more step.
                // For example, with start 10, angle 10 adds 0 degrees and angle 11 adds 1.
                if (j == start)
                {
                    currentAngle = 0;
                }
                else
                {
                    currentAngle = step;
                }

                // The rotation axis is the hull's own frame X axis at its current origin. That
                // frame has already been moved by earlier sinking and trimming, so each new step
                // continues from the balanced pose.
                Transform currentHeel = Transform.Rotation(Math.PI / 180.0 * Math.Abs(currentAngle), tempHull.FoR.XAxis, tempHull.FoR.Origin);

                if (myHull.Source == 0 || myHull.Source == 1)
                {
                    tempHull.Hull.Transform(currentHeel);
                }
                else if (myHull.Source == 2)
                {
                    tempHull.HullMesh.Transform(currentHeel);
                }
                tempHull.CG.Transform(currentHeel);
                tempHull.FoR.Transform(currentHeel);

                if (mode == 2)
                {
                    foreach (Curve cc in tempHull.HydroSections)
                    {
                        cc.Transform(currentHeel);
                    }
                }

                bool breakAngle = false;
                List<double> zArray = new List<double> { };

                // Each pass first matches the volume and then checks the trim. A trim changes the
                // submerged volume, so a trim goes back to the top of this loop to match the
                // volume again.
                while (i <= iMax) // Volume computation followed by the Trim
                {
                    if (_escPressed)
                    {
                        string returnOp = "Operation aborted by Esc button.";
                        RhinoApp.WriteLine(returnOp);
                        myPrev.Clear();
                        shortReport.Add(returnOp);
                        mySR.Add(returnOp);
                        outHull = null;
                        if (devMode)
                        {
                            outReport = mySR;
                        }
                        else
                        {
                            outReport = shortReport;
                        }
                        return;
                    }
                    // Hydrostatics are recomputed for the current pose before the volume test. A
                    // NaN volume abandons this angle without storing it.
                    tempHull.ComputeHydroProp(mode, waterdensity);
                    if (double.IsNaN(tempHull.Vol))
                    {
                        RhinoApp.WriteLine("*** SWORDFISH EROOR: From hydrostatics: Error computing Hull volume.");
                        breakAngle = true;

                        break;
                    }

                    while (i <= iMax) // * first while. This is the VOLUME computation.
                    {
                        if (_escPressed)
                        {
                            string returnOp = "Operation aborted by Esc button.";
                            RhinoApp.WriteLine(returnOp);
                            myPrev.Clear();
                            shortReport.Add(returnOp);
                            mySR.Add(returnOp);
                            outHull = null;
                            if (devMode)
                            {
                                outReport = mySR;
                            }
                            else
                            {
                                outReport = shortReport;
                            }
                            return;
                        }
                        // The error is taken relative to the current volume, not the target. For
                        // example, Vol 1.02e9 and disp 1e9 give 0.0196, which passes with tolVol
                        // 0.02. A zero volume gives an infinite ratio and falls through to the
                        // degenerate case below.
                        if (Math.Abs(tempHull.Vol - disp) / tempHull.Vol <= tolVol) // Volume match
                        {
                            mySR.Add("Volume ok");
                            break;
                        }
                        mySR.Add("Volume out of tolerance");

                        if (_escPressed)
                        {
                            string returnOp = "Operation aborted by Esc button.";
                            RhinoApp.WriteLine(returnOp);
                            myPrev.Clear();
                            shortReport.Add(returnOp);
                            mySR.Add(returnOp);
                            outHull = null;
                            if (devMode)
                            {
                                outReport = mySR;
                            }
                            else
                            {
                                outReport = shortReport;
                            }
                            return;
                        }

                        double zShift;
                        if (tempHull.WPA != 0)
                        {
                            // Dividing the excess volume by the waterplane area estimates how far
                            // to move the hull as if its sides were vertical. For example, an
                            // excess of 1e8 mm3 over 2e7 mm2 gives 5 mm, and a positive shift
                            // raises the hull.
                            zShift = (tempHull.Vol - disp) / tempHull.WPA;
                        }
                        else
                        {
                            zShift = 0;
                        }


                        BoundingBox BB = tempHull.GetBoundingBox();

                        // With no waterplane or no volume, the formula gives nothing usable. A
                        // hull lying wholly above or below z = 0 is centred on it, and a hull that
                        // crosses z = 0 is raised 1 mm.
                        if (tempHull.WPA == 0 || tempHull.Vol == 0)
                        {
                            if (BB.Min.Z > 0 || BB.Max.Z < 0) // The hull is not crossing the WaterReference
                            {
                                zShift = -BB.Center.Z;
                                mySR.Add("Hull repositioned across the waterPlane");
                            }
                            else //The hull cross the waterPlane but uses a degenerated Brep
                            {
                                zShift = 1;
                                mySR.Add("zShift forced to 1");
                            }
                        }
                        else
                        {
                            // A shift larger than the draft (minus Min.Z) would lift the hull
                            // clear of the water, and one larger than the freeboard (Max.Z) would
                            // sink it completely. Either is replaced by a tenth of that distance.
                            // For example, Min.Z of -200 with a computed shift of 300 becomes 20.
                            if (zShift > 0 && zShift >= -BB.Min.Z)
                            {
                                zShift = -BB.Min.Z / 10;
                                mySR.Add("zShift forced to 1/10");
                            }
                            else if (zShift < 0 && zShift <= -BB.Max.Z)
                            {
                                zShift = -BB.Max.Z / 10;
                                mySR.Add("zShift forced to -1/10");
                            }
                            else
                            {
                                mySR.Add("zShift = " + Math.Round(zShift, 2));
                            }
                        }

                        // The shift history is used only to detect a loop that is going nowhere.
                        // It is cleared after each trim.
                        zArray.Add(zShift);

                        // If the last two to five shifts, rounded to 0.01, sum to zero, the hull
                        // is moving back and forth. For example, +3.21 followed by -3.21 triggers
                        // this. The per-angle guard below sits inside the same block, so it
                        // applies only once more than five shifts have been recorded.
                        if (zArray.Count > 5)
                        {
                            double zl1 = Math.Round(zArray[zArray.Count - 1], 2);
                            double zl2 = Math.Round(zArray[zArray.Count - 2], 2);
                            double zl3 = Math.Round(zArray[zArray.Count - 3], 2);
                            double zl4 = Math.Round(zArray[zArray.Count - 4], 2);
                            double zl5 = Math.Round(zArray[zArray.Count - 5], 2);
                            if (zl1 + zl2 == 0 || zl1 + zl2 + zl3 == 0 || zl1 + zl2 + zl3 + zl4 == 0 || zl1 + zl2 + zl3 + zl4 + zl5 == 0)
                            {
                                // Escape!!!
                                breakAngle = true;
                                iOuterLoop++;
                                mySR.Add("*** SWORDFISH ERROR: The routine is looping. Escaping from this angle loop.");
                                RhinoApp.WriteLine("*** SWORDFISH ERROR: The routine is looping. Escaping from this angle loop.");
                                shortReport.Add("Result: Failed");
                                break;
                            }

                            if (angleProgCounter > angleGuard)
                            {
                                angleProgCounter = 0;
                                breakAngle = true;
                                iOuterLoop++;
                                mySR.Add("***SWORDFISH ERROR: The routine is going too long. Escaping from this angle.");
                                RhinoApp.WriteLine("***SWORDFISH ERROR: The routine is going too long. Escaping from this angle.");
                                shortReport.Add("Result: Failed");
                                break;
                            }
                        }

                        // Ten consecutive shifts equal to 1 mean the degenerate nudge is repeating
                        // without producing a usable volume, so the angle is abandoned.
                        if (zArray.Count > 10)
                        {
                            int counter = 0;
                            for (int k = zArray.Count - 1; k > zArray.Count - 11; k--)
                            {
                                if (zArray[k] == 1)
                                {
                                    counter += 1;
                                }
                            }
                            if (counter == 10)
                            {
                                // Escape!!!
                                breakAngle = true;
                                iOuterLoop++;
                                mySR.Add("ERROR: The routine is looping with ZShift = 1. Escaping from this angle loop.");
                                RhinoApp.WriteLine("ERROR: The routine is looping. Escaping from this angle loop.");
                                shortReport.Add("Result: Failed");
                                break;
                            }
                        }

                        // The geometry, CG, frame and, in mode 2, the sections all move by the
                        // same vector, so they stay in one consistent pose.
                        Vector3d zTranslation = new Vector3d(0, 0, zShift);
                        if (myHull.Source == 0 || myHull.Source == 1)
                        {
                            tempHull.Hull.Translate(zTranslation);
                        }
                        else if (myHull.Source == 2)
                        {
                            tempHull.HullMesh.Translate(zTranslation);
                        }
                        tempHull.CG.Z = tempHull.CG.Z + zShift;
                        tempHull.FoR.Translate(zTranslation);

                        if (mode == 2)
                        {
                            foreach (Curve cc in tempHull.HydroSections)
                            {
                                cc.Translate(zTranslation);
                            }
                        }

                        // Recomputing after the move lets the next pass test the new volume. Each
                        // shift uses one iteration from the shared budget.
                        tempHull.ComputeHydroProp(mode, waterdensity);

                        mySR.Add("New volume = " + Math.Round(tempHull.Vol, 2));

                        mySR.Add("End iteration #" + i);
                        i++;
                        angleProgCounter++;
                    }
                    // A volume failure skips the trim step and leaves the angle unstored.
                    if (breakAngle)
                    {
                        break;
                    }
                    mySR.Add("Starting TRIM ROUTINE");
                    if (!tempHull.CB.IsValid)
                    {
                        breakAngle = true;
                    }

                    // The plane passes through CB with its normal along X. The distance from CG to
                    // this plane is therefore the fore-aft gap between CG and CB.
                    Plane longitudinalPlane = new Plane(tempHull.CB, Vector3d.XAxis);
                    pivot.X = tempHull.CB.X;
                    pivot.Y = tempHull.CB.Y;
                    // pivot is the centre of the trim rotation: a point above CB at the
                    // longitudinal metacentre height, or at 2 × LOA above CB when BM_l is zero.
                    if (tempHull.BM_l != 0)
                    {
                        pivot.Z = tempHull.CB.Z + tempHull.BM_l;
                    }
                    else
                    {
                        pivot.Z = tempHull.CB.Z + tempHull.LOA * 2;
                    }
                    l_diff = Math.Abs(longitudinalPlane.DistanceTo(tempHull.CG));
                    mySR.Add("Distance = " + Math.Round(l_diff, 2));
                    // Both vectors start at the pivot. Their Y parts are zeroed so the angle
                    // between them is measured in the side view only. For example, CG 50 mm ahead
                    // of CB at the same height, with BM_l of 5000, gives about 0.01 rad.
                    Vector3d vCB = tempHull.CB - pivot;
                    Vector3d vCG = tempHull.CG - pivot;

                    vCB.Y = 0;
                    vCG.Y = 0;

                    double L_trimAngle = Vector3d.VectorAngle(vCB, vCG);
                    // Folding the angle to at most 90 degrees keeps it as an acute correction
                    // whichever side of pivot CG lies. The sign is then chosen from the fore-aft
                    // order of CG and CB.
                    if (L_trimAngle > (Math.PI / 2))
                    {
                        L_trimAngle = Math.Abs(Math.PI - L_trimAngle);
                        mySR.Add("L_trimAngle inverted");
                    }

                    double angle;
                    // A positive angle about +Y lowers the +X end, by the right-hand rule. The
                    // sign is therefore set by whether CG lies ahead of CB along X.
                    if (tempHull.CG.X > tempHull.CB.X)
                    {
                        angle = L_trimAngle;
                    }
                    else
                    {
                        angle = -L_trimAngle;
                    }

                    // The branches are tried in order. Out of tolerance with budget left means
                    // trim and rebalance. Out of tolerance with the budget exhausted means the
                    // angle is abandoned. Within tolerance means success.
                    if (l_diff > tLOA && i < iMax)
                    {
                        mySR.Add("Distance out of tolerance");

                        mySR.Add("Starting iteration #" + i + ". Type: TRIM");

                        Transform myTrim = Transform.Rotation(angle, Vector3d.YAxis, pivot);
                        if (myHull.Source == 0 || myHull.Source == 1)
                        {
                            tempHull.Hull.Transform(myTrim);
                        }
                        else if (myHull.Source == 2)
                        {
                            tempHull.HullMesh.Transform(myTrim);
                        }
                        tempHull.CG.Transform(myTrim);
                        tempHull.FoR.Transform(myTrim);

                        if (mode == 2)
                        {
                            foreach (Curve cc in tempHull.HydroSections)
                            {
                                cc.Transform(myTrim);
                            }
                        }
                        mySR.Add("Rotation angle L = " + angle * 180 / Math.PI);
                        mySR.Add("One rotation done");
                        mySR.Add("End iteration #" + i);
                        i++;
                        angleProgCounter++;
                        // The shift history is cleared so the oscillation checks start fresh after
                        // the trim. angleProgCounter is not reset, so the per-angle guard covers
                        // every step taken at this angle.
                        breakAngle = false;
                        zArray.Clear();
                        continue;
                    }
                    else if (l_diff > tLOA && i == iMax)
                    {
                        mySR.Add("-----------------  iTotMax REACHED -----------------");
                        mySR.Add("operation aborted");
                        // The hull is still untrimmed, so this angle is not stored.
                        breakAngle = true;
                        break;
                    }
                    else if (l_diff <= tLOA && !breakAngle && i <= iMax)
                    {
                        mySR.Add("Distance ok, no rotation needed");
                        shortReport.Add("Result: Success");
                        break;
                    }
                    else if (breakAngle)
                    {
                        mySR.Add("ERROR: The routine is looping. Escaping from this angle loop.");
                        shortReport.Add("Result: Failed");
                        break;
                    }
                }
                // An angle is stored only if it balanced without a failure and without using more
                // iterations than iMax.
                if (!(i > iMax) && !breakAngle)
                {
                    // This translation moves the hull horizontally so that its frame origin sits
                    // on the world Z axis, keeping its height. Every stored angle therefore shares
                    // the same plan position.
                    Transform originTranslation = Transform.Translation(new Vector3d(-tempHull.FoR.OriginX, -tempHull.FoR.OriginY, 0));
                    if (myHull.Source == 0 || myHull.Source == 1)
                    {
                        tempHull.Hull.Transform(originTranslation);
                    }
                    else if (myHull.Source == 2)
                    {
                        tempHull.HullMesh.Transform(originTranslation);
                    }
                    tempHull.FoR.Transform(originTranslation);
                    tempHull.CG.Transform(originTranslation);
                    tempHull.CB.Transform(originTranslation);
                    if (mode == 2)
                    {
                        foreach (Curve cc in tempHull.HydroSections)
                        {
                            cc.Transform(originTranslation);
                        }
                    }

                    // Hydrostatics are recomputed after the move, and GZ is read from the hull
                    // after these two calls.
                    tempHull.ComputeHydroProp(mode, waterdensity);
                    tempHull.ComputeSecondaryHydroProp(false, waterdensity);



                    // The pivot is reused here as the longitudinal metacentre point for the output
                    // list. Unlike the trim step, it has no fallback for a BM_l of zero.
                    pivot.X = tempHull.CB.X;
                    pivot.Y = tempHull.CB.Y;
                    pivot.Z = tempHull.CB.Z + tempHull.BM_l;

                    myStabilityOutput.Add(tempHull);
                    myForLoutput.Add(tempHull.FoR);
                    myCBLoutput.Add(tempHull.CB);
                    myCGLoutput.Add(tempHull.CG);
                    myMLoutput.Add(pivot);
                    myGZLoutput.Add(tempHull.GZ);

                    // The next angle starts from this balanced hull.
                    myHull = tempHull;
                    // The slot index is the heel angle in degrees.
                    tabHull.Stability[j] = tempHull;

                    if (myHull.Source == 0 || myHull.Source == 1)
                    {
                        if (myHull.Hull is not null)
                        {
                            myPrev.Clear();
                            foreach (Curve crv in myHull.Hull.DuplicateEdgeCurves())
                            {
                                myPrev.AddCurve(crv, Color.White);
                            }
                        }
                    }
                    // Redrawing after each angle shows the newest balanced hull while the loop
                    // continues.
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
                else
                {
                    // A failed angle adds placeholders. Because myHull is still replaced by
                    // tempHull, the next angle starts from the pose where this one stopped.
                    myStabilityOutput.Add(null);
                    myForLoutput.Add(Plane.Unset);
                    myCBLoutput.Add(Point3d.Unset);
                    myCGLoutput.Add(Point3d.Unset);
                    myMLoutput.Add(Point3d.Unset);
                    myGZLoutput.Add(Double.NaN);
                    myHull = tempHull;
                }
            }

            // iOuterLoop counts the angles abandoned because of oscillation or the per-angle
            // guard.
            if (iOuterLoop > 0)
            {
                string anyErrorsInAngles = "Something went wrong with some angle analysis. You may have null results.\nTry to set higher tolerances and run again the SF_Stability component.";
                shortReport.Add(anyErrorsInAngles);
                mySR.Add(anyErrorsInAngles);
            }

            // i stops at iMax + 1 when the budget runs out, so it is clamped for the report;
            // otherwise it is decremented so the reported total matches the last counted
            // iteration.
            if (i >= iMax)
            {
                i = iMax;
                string iTotMaxReach = "You have reached the max iterations available. You may have partial results as output.";
                shortReport.Add(iTotMaxReach);
                mySR.Add(iTotMaxReach);
            }
            else
            {
                i--;
            }

            // The returned hull is always tabHull. Angles that failed keep their cleared Stability
            // slots.
            outHull = tabHull;
            mySR.Add("----------------- End of the script -----------------");
            mySR.Add("Total iterations: " + i + " of " + iMax + " max.");
            shortReport.Add("----------------- End of the script -----------------");
            shortReport.Add("Total iterations: " + i + " of " + iMax + " max.");

            mySR.Add("************* shortReport *************");
            // The detailed report ends with a copy of the short report, so a devMode run shows
            // both.
            foreach (string s in shortReport)
            {
                mySR.Add(s);
            }

            if (devMode)
            {
                outReport = mySR;
            }
            else
            {
                outReport = shortReport;
            }
            // This is reached only at a normal finish; the mode checks close the window before
            // they return, and the Esc returns follow a window already closed.
            Pform.Close();
            // The preview is cleared at the end, leaving only the returned hull as the result.
            myPrev.Clear();
        }
    }
}
