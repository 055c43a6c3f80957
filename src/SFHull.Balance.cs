/*
 * Floats a copy of the hull so that its displaced volume matches the load case weight and its
 * centre of gravity sits on the vertical through the centre of buoyancy. Each pass of the outer
 * loop first shifts the draft until the volume is within tolerance, then trims and heels the hull
 * about its two metacentres if the CG is still too far from that vertical. Every move is applied
 * together to the hull geometry (Brep or mesh by Source), the CG, the frame of reference and, in
 * mode 2, the hydrostatic sections, so they stay in step, and hydrostatics are recomputed before
 * each check. The balanced copy is returned, or null on a rejected input, an ESC abort or running
 * out of iterations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino;

namespace Swordfish
{
    public partial class SFHull
    {
        /// <summary>
        /// tolVol is a fraction of the current volume and tolLOA a fraction of LOA. Mode 0 works
        /// from the Brep, mode 2 from hydrostatic sections, and mode 1 is rejected. devMode picks
        /// the full log over the short report for outReport.
        /// </summary>
        public void RunBalanceRoutine(SFLoadCase LoadCase, double waterdensity, double tolVol, double tolLOA, int iMax, int mode, bool devMode
            , out SFHull newHull, out List<string> outReport)
        {

            // subscribe ESC key events, for early termination of execution
            bool _escPressed = false; // flag to indicate ESC key pressed
            // The flag is read only at the top of each volume-phase pass, so an ESC pressed during
            // a rotation takes effect on the next volume check.
            Rhino.RhinoApp.EscapeKeyPressed += (s,e) => { _escPressed = true; };


            //INPUT PARAMETERS: copy and rename inputs for readability
            Plane intPlane = Plane.WorldXY;
            // Holds a fraction until it is scaled by LOA further down.
            double tolDistFromAxis = tolLOA;



            //INITIALIZATIONS
            List<string> log = new List<string>();
            List<string> shortReport = new List<string>();

            // All work is done on a duplicate, so this hull is never moved. Hydrostatics are
            // computed before CG and Weight are taken from the load case, giving the first CB, Vol
            // and WPA.
            SFHull _SFHull = this.DuplicateSFHull( true);
            _SFHull.FoR = FoR;
            _SFHull.ComputeHydroProp(mode, waterdensity);
            _SFHull.CG = LoadCase.CG;
            _SFHull.Weight = LoadCase.Weight;

            bool balanceOk = false;

            List<string> zShiftList = new List<string>();
            Line centerLine;
            Transform rotation;
            List<string> rotationAnglesL = new List<string>();
            Transform traslation;
            int i = 0;

            BoundingBox bbox;



            // Each early exit sets newHull to null and still fills outReport, so callers always
            // get a report.
            if (mode == 1)
            {
                string logString = "*** ERROR *** : Mode = 1 is under development. Please use mode = 0 from a Brep routine or mode = 2 for a Hydro Sections routine.";
                shortReport.Add(logString);
                log.Add(logString);

                newHull = null;
                if (devMode) outReport = log;
                else outReport = shortReport;
                return; 
            }

            // Mode 2 computes hydrostatics from the section curves, so it cannot run without them.
            if (mode == 2 && _SFHull.HydroSections.Count == 0)
            {
                string logString = "*** ERROR *** : You can not run this component with mode = 2 with any Hydrostatic section. Use the SF_AddHydroSections component to add a sections pack to your SFHull object. Operation aborted";
                shortReport.Add(logString);
                log.Add(logString);

                newHull = null;
                if (devMode) outReport = log;
                else outReport = shortReport;
                return;
            }

            // Point3d.Unset marks a CG that was never assigned.
            if (_SFHull.CG == Point3d.Unset)
            {
                string logString = "*** ERROR *** : The SFHull center of gravity is unset. Assign a CG to the shull with the SF_SetCG component before usign this component.";
                shortReport.Add(logString);
                log.Add(logString);

                newHull = null;
                if (devMode) outReport = log;
                else outReport = shortReport;
                return;
            }

            log.Add("----------------- Scenario -----------------");
            RhinoApp.WriteLine("Starting Balance routine...");
            log.Add("Max iterations allowed: " + iMax.ToString());

            //BBox
            bbox = _SFHull.GetBoundingBox();
            Point3d mid = bbox.Center;
            bbox.GetCorners();

            // Example: tolLOA 0.01 on an LOA of 5000 gives a tolerance distance of 50 mm.
            tolDistFromAxis = tolDistFromAxis * _SFHull.LOA;
            log.Add("Tolerance distance to start: " + Math.Round(tolDistFromAxis, 2) + " mm");

            //Informations
            if (_SFHull.CG.ToString() == "0,0,0") log.Add("CG: not specified");
            else log.Add("CG: " + _SFHull.CG.ToString());

            // Weight over density gives cubic metres; the factor 1e9 turns that into mm3. Example:
            // 1000 kg at 1025 kg/m3 is about 0.9756 m3, or 9.756e8 mm3.
            double targetVol = _SFHull.Weight / waterdensity * 1000000000;                               //Target volume, expressed in mm3
            // A CG exactly at the origin is treated as unspecified and replaced by a point 1 unit
            // above the CB, which gives the rotation phase a point to work from.
            if (_SFHull.CG.ToString() == "0,0,0")
            {
                _SFHull.CG.X = _SFHull.CB.X;
                _SFHull.CG.Y = _SFHull.CB.Y;
                _SFHull.CG.Z = _SFHull.CB.Z + 1;
                log.Add("Self CG generated");
            }
            log.Add("Target volume = " + Math.Round(targetVol, 2).ToString() + " mm3 = " + Math.Round(((targetVol / 1000000000) * waterdensity), 2) + " kg");
            log.Add("Starting volume = " + Math.Round(_SFHull.Vol, 2).ToString() + " mm3 = " + Math.Round(((_SFHull.Vol / 1000000000) * waterdensity), 2) + " kg");
            log.Add("Tolerance volume: " + Math.Round(tolVol * _SFHull.Vol, 2) + " mm3 = " + Math.Round((((tolVol * _SFHull.Vol) / 1000000000) * waterdensity), 2) + " kg");
            // The short report starts with the same scenario lines as the full log.
            foreach (string longLog in log)
            {
                shortReport.Add(longLog);
            }


            //SIMPLE BALANCE AND TRIM
            //First, match the volume by changing my Draft. Upon volume:
            //      VolDifference = volume - targetVolume
            //      zShift        = VolDifference / WPA
            //Then, trim with some crazy trigonometry
            double zShift_ = 0;
            double zShiftOld = 0;

            double distance = 0;
            List<string> distanceList = new List<string>();
            List<string> rotationAnglesT = new List<string>();

            log.Add("-----------------  START FULL CYCLE -----------------");
            shortReport.Add("-----------------  START BALANCING -----------------");
            // One counter i is shared by the volume and rotation phases, so iMax caps the total
            // number of volume and rotation steps together, not each phase separately.
            while (i <= iMax)
            {
                ///////////////// 1st PART: BALANCE VOLUME /////////////////
                while (i <= iMax)
                {

                    // check if ESC pressed, if so terminate early
                    if (_escPressed)
                    {
                        RhinoApp.WriteLine("Operation aborted by ESC button.");
                        newHull = null;
                        if (devMode) outReport = log;
                        else outReport = shortReport;
                        return; // error handling for UI
                    }

                    // Recomputed on every pass because the previous translation or rotation
                    // changed the immersed shape.
                    _SFHull.ComputeHydroProp(mode, waterdensity);
                    log.Add("New volume = " + Math.Round(_SFHull.Vol, 2).ToString());


                    // The tolerance is relative to the current volume. Example: Vol 1.00e9 and
                    // target 0.98e9 give about 0.02, which fails a tolVol of 0.01.
                    if (Math.Abs(_SFHull.Vol - targetVol) / _SFHull.Vol <= tolVol)
                    {
                        log.Add("Volume ok");
                        break;
                    }
                    else
                    {
                        log.Add("Volume out of tolerance");

                        log.Add("Starting iteration #" + i.ToString() + ". Type: VOLUME");
                        RhinoApp.Wait();

                        // With no waterplane area or no volume, the shift formula would divide by
                        // zero, so a fixed step of 1 is used instead.
                        if (_SFHull.WPA == 0 || _SFHull.Vol == 0)
                        {
                            zShift_ = 1;
                            zShiftOld = 1;
                            log.Add("zShift forced to 1");
                        }
                        else if (Math.Abs(zShift_ + zShiftOld) < Math.Abs(zShift_) * 0.1)
                        {
                            zShift_ = zShift_ / 2;
                            zShiftOld = zShift_;
                            log.Add("zShift forced to 1");
                        }
                        else
                        {
                            // Excess volume divided by waterplane area approximates the sinkage
                            // change. Example: 2e7 mm3 too much over a WPA of 4e6 mm2 gives a
                            // shift of +5, raising the hull 5 mm.
                            zShift_ = (_SFHull.Vol - targetVol) / _SFHull.WPA;
                            zShiftOld = zShift_;
                            log.Add("zShift = " + Math.Round(zShift_, 2));

                        }

                        zShiftList.Add("(" + i.ToString() + ") " + zShift_.ToString());
                        // The same translation goes to the hull, CG and FoR so their relative
                        // positions are kept. CB is not moved because the next ComputeHydroProp
                        // call recomputes it.
                        traslation = Transform.Translation(new Vector3d(0, 0, zShift_));
                        if (_SFHull.Source == 0 || _SFHull.Source == 1) _SFHull.Hull.Transform(traslation);  //Brep
                        else if (_SFHull.Source == 2) _SFHull.HullMesh.Transform(traslation); //Mesh
                        _SFHull.CG.Transform(traslation);
                        _SFHull.FoR.Transform(traslation);

                        // Sections are moved only in mode 2, the only mode that reads them.
                        if (mode == 2)
                        {
                            foreach (Curve sect in _SFHull.HydroSections)
                            {
                                sect.Transform(traslation);
                            }
                        }
                        
                        log.Add("End iteration #" + i.ToString());
                        // Volume steps use the same counter as rotation steps, so both draw on one
                        // iMax budget.
                        i++;
                    }
                }


                ///////////////// 2nd PART: VERIFY AND ROTATE /////////////////

                Point3d pCB_l;  // 1st Metaccentric height (along X global axis)
                // Metacentres are placed above the CB by the longitudinal and transverse BM. They
                // are the pivots for trim and heel, using the CB and BM from the last volume
                // check.
                pCB_l = new Point3d(_SFHull.CB.X, _SFHull.CB.Y, _SFHull.CB.Z + _SFHull.BM_l);
                Point3d pCB_t;  // nd Metaccentric height   (along Y global axis)
                pCB_t = new Point3d(_SFHull.CB.X, _SFHull.CB.Y, _SFHull.CB.Z + _SFHull.BM_t);

                // DistanceTo with false measures to the infinite line, so the result is the
                // horizontal offset of the CG from the vertical through the CB. The 2*LOA length
                // does not limit it.
                centerLine = new Line(_SFHull.CB, Vector3d.ZAxis, _SFHull.LOA * 2);

                distance = centerLine.DistanceTo(_SFHull.CG, false);
                double angolo_T;
                double angolo_L;
                distanceList.Add("(" + i.ToString() + ") " + distance.ToString());
                log.Add("Distance = " + Math.Round(distance, 2));

                // Vectors from each metacentre to the CB and to the CG. Their angle is the tilt
                // needed to bring the CG under that metacentre.
                Vector3d trimAngleCB_l = _SFHull.CB - pCB_l;
                Vector3d trimAngleCB_t = _SFHull.CB - pCB_t;
                Vector3d trimAngleCG_l = _SFHull.CG - pCB_l;
                Vector3d trimAngleCG_t = _SFHull.CG - pCB_t;

                // Dropping Y keeps only the XZ components for trim about the Y axis; dropping X
                // keeps the YZ components for heel about the X axis.
                trimAngleCB_l.Y = 0;
                trimAngleCG_l.Y = 0;
                trimAngleCB_t.X = 0;
                trimAngleCG_t.X = 0;

                // VectorAngle returns 0 to π, and angles past π/2 are folded back so a step never
                // exceeds a quarter turn.
                angolo_L = Vector3d.VectorAngle(trimAngleCB_l, trimAngleCG_l);
                angolo_T = Vector3d.VectorAngle(trimAngleCB_t, trimAngleCG_t);
                if (angolo_L > Math.PI / 2)
                {
                    angolo_L = Math.Abs(Math.PI - angolo_L);
                    log.Add("L_trimAngle inverted");
                }
                if (angolo_T > Math.PI / 2)
                {
                    angolo_T = Math.Abs(Math.PI - angolo_T);
                    log.Add("T_trimAngle inverted");
                }

                double rotationAngle_l;
                double rotationAngle_t;
                // The sign comes from the side of the CB the CG lies on. The two axes use opposite
                // conventions so that, under the right-hand rule, each rotation moves the CG
                // toward the vertical through the CB.
                if (_SFHull.CG.X <= _SFHull.CB.X) rotationAngle_l = -angolo_L;       // IF inversion management
                else rotationAngle_l = angolo_L;
                if (_SFHull.CG.Y <= _SFHull.CB.Y) rotationAngle_t = angolo_T;         // IF inversion management
                else rotationAngle_t = -angolo_T;

                // A rotation is made only while iterations remain. Using i == iMax instead falls
                // to the abort branch below.
                if (distance > tolDistFromAxis && i < iMax)
                {
                    log.Add("Distance out of tolerance");
                    log.Add("Starting iteration #" + i.ToString() + ". Type: ROTATION");
                    RhinoApp.Wait();
                    rotation = Transform.Rotation(rotationAngle_l, Vector3d.YAxis, pCB_l);
                    rotationAnglesL.Add("(" + i.ToString() + ") " + rotationAngle_l.ToString());
                    Transform rotation_t = Transform.Rotation(rotationAngle_t, Vector3d.XAxis, pCB_t);
                    rotationAnglesT.Add("(" + i.ToString() + ") " + rotationAngle_t.ToString());
                    // Trim and heel are combined into one transform, applied in turn to hull, CG,
                    // FoR and sections.
                    if (_SFHull.Source == 0 || _SFHull.Source == 1) _SFHull.Hull.Transform(Transform.Multiply(rotation, rotation_t)); //Brep
                    else if (_SFHull.Source == 2) _SFHull.HullMesh.Transform(Transform.Multiply(rotation, rotation_t)); //Mesh

                    _SFHull.CG.Transform(Transform.Multiply(rotation, rotation_t));
                    _SFHull.FoR.Transform(Transform.Multiply(rotation, rotation_t));

                    if (mode == 2)
                    {
                        foreach (Curve sect in _SFHull.HydroSections)
                        {
                            sect.Transform(Transform.Multiply(rotation, rotation_t));
                        }
                    }

                    // Angles are logged in degrees.
                    log.Add("Rotation angle L + T = " + (rotationAngle_l * 180 / Math.PI).ToString() + "+" + (rotationAngle_t * 180 / Math.PI).ToString());
                    log.Add("One rotation done");

                    log.Add("End iteration #" + i.ToString());
                    // Rotating changes the immersed volume, so the outer loop goes back to the
                    // volume phase before the distance is checked again.
                    i++;
                }
                else if ((distance > tolDistFromAxis && i == iMax) || i > iMax)
                {
                    // i passes iMax only when the volume phase ran out of iterations, so the
                    // volume was never matched and the hull is not balanced whatever the distance.
                    log.Add("-----------------  iTotMax REACHED -----------------");
                    log.Add("operation aborted");
                    shortReport.Add("iTotMax REACHED. Operation aborted");
                    RhinoApp.WriteLine("iMax reached. Operation aborted");
                    break;
                }
                else if (distance <= tolDistFromAxis)
                {
                    // Success requires both checks to pass in the same outer pass: volume within
                    // tolerance, then distance.
                    log.Add("Distance ok");
                    shortReport.Add("Result: Success");
                    balanceOk = true;
                    break;
                }
            }


            // Adjusts the reported count on success: 0 stays 0, iMax+1 is capped at iMax, and any
            // other value is reduced by one.
            if (i == 0 && balanceOk) i = 0;
            else if (i == iMax + 1 && balanceOk) i = iMax;
            else if (i < iMax + 1 && balanceOk) i--;

            log.Add("----------------- End of the script -----------------");
            shortReport.Add("----------------- End of the script -----------------");
            log.Add("Total iterations: " + i.ToString() + " of " + iMax.ToString() + " max.");
            shortReport.Add("Total iterations: " + i.ToString() + " of " + iMax.ToString() + " max.");

            //Debug
            log.Add("************* shortReport *************");
            // The full log ends with the short report and each per-step list, tagged with the
            // iteration number at which it was recorded.
            log.AddRange(shortReport);
            log.Add("************* values exploded *************");
            log.Add("zShiftList");
            log.AddRange(zShiftList);
            log.Add("L_rotationAngleList");
            log.AddRange(rotationAnglesL);
            log.Add("T_rotationAngleList");
            log.AddRange(rotationAnglesT);
            log.Add("distanceList");
            log.AddRange(distanceList);

            // Translates only in X and Y so the FoR origin lands on world X=0, Y=0 while the
            // vertical position reached by balancing stays unchanged. CB is moved here too because
            // no recompute follows until the end.
            if (balanceOk)
            {
                //AT THE END of EVERYTHING: make the FoR coincident with the model
                Transform releaseFoR = Transform.Translation(new Vector3d(-_SFHull.FoR.OriginX, -_SFHull.FoR.OriginY, 0));
                if (_SFHull.Source == 0 || _SFHull.Source == 1) _SFHull.Hull.Transform(releaseFoR); //Brep
                else if (_SFHull.Source == 2) _SFHull.HullMesh.Transform(releaseFoR); //Mesh
                _SFHull.FoR.Transform(releaseFoR);
                _SFHull.CG.Transform(releaseFoR);
                _SFHull.CB.Transform(releaseFoR);
                if (mode == 2)
                {
                    foreach (Curve sect in _SFHull.HydroSections)
                    {
                        sect.Transform(releaseFoR);
                    }
                }

                // Primary hydrostatics are recomputed first, since the secondary properties are
                // computed after them for the final position.
                _SFHull.ComputeHydroProp(mode, waterdensity);
                _SFHull.ComputeSecondaryHydroProp(false, waterdensity);
                _SFHull.IsInBalance = true;

                if (devMode)  outReport = log;
                else outReport = shortReport;
                newHull = _SFHull;
                return;
            }
            else
            {
                // On failure the report is still returned, but no hull is.
                RhinoApp.WriteLine("Somethig went wrong during the balancing routine. More info at help@support.example");
                if (devMode) outReport = log;
                else outReport = shortReport;

            }

            // Reached only on the failure path; the success path returns earlier.
            newHull = null;
        }

    }



}
