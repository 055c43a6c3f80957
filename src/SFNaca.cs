/*
 * Turns two stored half-profile curves into one closed section of a given length, pulling part of
 * each side in by half the gap. GetDimensionedCurve scales copies of both curves and splits each
 * at a reference point. It flattens the piece after the split in Y, then rebuilds each side from
 * control points of the original curve and the flattened piece. The two sides and a straight
 * closing segment are joined into the profile.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Swordfish
{
    internal class SFNaca
    {
        public Curve pRight;
        public Curve pLeft;
        public double Gap = 0.0;
        public Curve Profile;
        public string Name = "";
        public double Length = 1;
        public SFNaca()
        {
        }

        /// <summary>
        /// Stores the curves as given; GetDimensionedCurve only works on duplicates, so these stay
        /// unchanged.
        /// </summary>
        public SFNaca(Curve right, Curve left)
        {
            pRight = right;
            pLeft = left;
        }

        public void GetDimensionedCurve(double length, double gap, out Curve profile, out Curve right, out Curve left)
        {
            profile = null;
            var dupLeft = pLeft.DuplicateCurve().ToNurbsCurve();
            // Scale multiplies about the world origin, so a curve spanning X from 0 to 1 ends up
            // spanning 0 to length.
            dupLeft.Scale(length);
            var bbox = dupLeft.GetBoundingBox(true);
            // The reference line lies length below the curve's lowest Y and spans its X extent.
            // The curve point closest to it decides where to split.
            var referenceLine = new Line(new Point3d(bbox.Min.X, bbox.Min.Y - length, 0), new Point3d(bbox.Max.X, bbox.Min.Y - length, 0));
            var p_on_crv = Point3d.Unset; var p_on_line = Point3d.Unset;
            dupLeft.ClosestPoints(referenceLine.ToNurbsCurve(), out p_on_crv, out p_on_line);

            dupLeft.ClosestPoint(p_on_crv, out double t);
            var parts = dupLeft.Split(t);

            var bbox2 = parts[1].GetBoundingBox(true);
            // The Y span is reduced by gap / 2 and turned into a factor: a span of 0.12 with gap
            // 0.02 gives 0.11 / 0.12, about 0.917.
            double reducedSpan = ((bbox2.Max.Y - bbox2.Min.Y) - gap / 2);
            double scaleFactor = reducedSpan / (bbox2.Max.Y - bbox2.Min.Y);

            // Scaling in Y only, about the piece's start point, keeps that point fixed, so the
            // piece still meets the rest of the curve.
            parts[1].Transform(Transform.Scale(new Plane(parts[1].PointAtStart, Vector3d.ZAxis), 1, scaleFactor, 1));

            var scaledPart = parts[1].ToNurbsCurve();

            var split = 0.7;

            var list = new List<Point3d>();

            // Control points with X up to 0.7 times length come from the unmodified curve, and
            // those beyond come from the scaled piece; with length 2 the switch is at X = 1.4.
            foreach (var cp in dupLeft.Points)
            {
                if (cp.X <= length * split)
                {
                    list.Add(new Point3d(cp.X, cp.Y, cp.Z));
                }
            }

            foreach (var cp in scaledPart.Points)
            {
                if (cp.X > length * split)
                {
                    list.Add(new Point3d(cp.X, cp.Y, cp.Z));
                }
            }

            var finalCurve1 = Curve.CreateControlPointCurve(list, 3);

            var dupRight = pRight.DuplicateCurve().ToNurbsCurve();
            dupRight.Scale(length);
            var bboxR = dupRight.GetBoundingBox(true);
            // The right side mirrors the left, except that its reference line sits length above
            // its lowest Y.
            var referenceLineR = new Line(new Point3d(bboxR.Min.X, bboxR.Min.Y + length, 0), new Point3d(bboxR.Max.X, bboxR.Min.Y + length, 0));
            var p_on_crvR = Point3d.Unset; var p_on_lineR = Point3d.Unset;
            dupRight.ClosestPoints(referenceLineR.ToNurbsCurve(), out p_on_crvR, out p_on_lineR);

            dupRight.ClosestPoint(p_on_crvR, out double tR);
            var partsR = dupRight.Split(tR);

            var bbox2R = partsR[1].GetBoundingBox(true);
            double reducedSpanR = ((bbox2R.Max.Y - bbox2R.Min.Y) - gap / 2);
            double scaleFactorR = reducedSpanR / (bbox2R.Max.Y - bbox2R.Min.Y);
            partsR[1].Transform(Transform.Scale(new Plane(partsR[1].PointAtStart, Vector3d.ZAxis), 1, scaleFactorR, 1));

            var scaledPartR = partsR[1].ToNurbsCurve();

            var splitR = 0.7;

            var listR = new List<Point3d>();

            foreach (var cp in dupRight.Points)
            {
                if (cp.X <= length * splitR)
                {
                    listR.Add(new Point3d(cp.X, cp.Y, cp.Z));
                }
            }

            foreach (var cp in scaledPartR.Points)
            {
                if (cp.X > length * splitR)
                {
                    listR.Add(new Point3d(cp.X, cp.Y, cp.Z));
                }
            }

            var finalCurve2 = Curve.CreateControlPointCurve(listR, 3);

            var finalCurves = new List<Curve> { finalCurve2, finalCurve1 };

            // The closing segment links the end points of both rebuilt sides. Only the first curve
            // returned by JoinCurves becomes profile.
            var end = new Line(finalCurve2.PointAtEnd, finalCurve1.PointAtEnd);

            finalCurves.Add(end.ToNurbsCurve());

            var joined = Curve.JoinCurves(finalCurves);
            profile = joined[0];
            right = finalCurve2;
            left = finalCurve1;

        }
    }
}
