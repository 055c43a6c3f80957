/*
 * Computes the hull's hydrostatic properties with the waterplane fixed at world Z = 0 and stores
 * the results in SFHull fields. A Brep (Source 0 or 1) or a mesh (Source 2) is cut by that plane,
 * giving the waterline curves kept in DWL; their areas give WPA, CF and the second moments used
 * for BM. The immersed volume, CB and WSA come from a Boolean difference with a raised box (type
 * 0) or from summing the HydroSections curves times step (type 2). LCB, LCF, displacement, heel,
 * trim, GZ and RM are then derived from these values, and IsPrimaryHP is set last.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

// ReSharper disable once CheckNamespace
// ReSharper disable IdentifierTypo
// ReSharper disable StringLiteralTypo
namespace Swordfish;

public partial class SFHull
{
    /// <summary>
    /// Results go into fields, not a return value. type picks the volume method: 0 uses the Boolean
    /// cut, 2 uses sections, and other values compute only the waterplane values and leave Vol at
    /// the 0 set below. waterdensity only scales Vol into Displ.
    /// </summary>
    public void ComputeHydroProp ( int type, double waterdensity )
    {
        // Base tolerance for the Boolean attempts below, which retry at 5 and then 20 times this
        // value.
        var Tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        // Clearing these makes ImmersedBrep and DWL hold only the pieces and waterlines of this
        // run, not those left by earlier calls.
        ImmersedBrep.Clear( );
        DWL.Clear( );
        var waterPlane = Plane.WorldXY;
        // Running sums of transverse and longitudinal waterplane second moments; if no waterline
        // is found they stay 0, and BM_t and BM_l stay 0 too.
        double BM_t_moments = 0, BM_l_moments = 0;
        Vol  = 0;
        WPA  = 0;
        BM_l = 0;
        BM_t = 0;

        // Maps the hull frame FoR onto world XY; the copy used for LOA and BOA goes through it,
        // and so do CB and CF before LCB, LCF, VCB and TCB are read from them.
        var transformToZero = Transform.PlaneToPlane( FoR, Plane.WorldXY );
        // Only a copy for measuring overall size; the waterplane cuts and the Boolean below work
        // on Hull and HullMesh as they are.
        GeometryBase finalHull = null;

        if ( Source == 0 || Source == 1 )
        {
            if ( Hull is not null )
                finalHull = Hull.DuplicateBrep( );
            else
                RhinoApp.WriteLine( "*** SWORDFISH ERROR: From Hydrostatics: Hull is null" );
        }
        else if ( Source == 2 )
        {
            if ( HullMesh is not null )
                finalHull = HullMesh.DuplicateMesh( );
            else
                RhinoApp.WriteLine( "*** SWORDFISH ERROR: From Hydrostatics: HullMesh is null" );
        }

        finalHull.Transform( transformToZero );
        var FullBBox = finalHull.GetBoundingBox( accurate: true );
        // Overall sizes are the full X and Y spans of the moved copy, e.g. X from -500 to 9500
        // gives LOA 10000.
        LOA = Math.Abs( FullBBox.Min.X - FullBBox.Max.X );
        BOA = Math.Abs( FullBBox.Min.Y - FullBBox.Max.Y );

        var bb = GetBoundingBox( );
        // Draft is the depth of the lowest point below z = 0: bb.Min.Z = -1.2 gives T = 1.2.
        T = -bb.Min.Z;

        // Shifting by -basepoint puts the box bottom on z = 0, and scaling by 3 about a point on z
        // = 0 keeps it there while making the box wider and taller than the hull. For z from -2 to
        // 5: the shift gives 0 to 7 and the scale gives 0 to 21. Subtracting this box leaves only
        // the part below the waterplane.
        var basepoint = new Vector3d( 0, 0, bb.Min.Z );
        var bbox = bb.ToBrep( );
        bbox.Translate( -basepoint );
        var anchorPoint = new Point3d( bb.Center.X, bb.Center.Y, 0 );
        var transform = Transform.Scale( anchorPoint, 3 );
        bbox.Transform( transform );

        // success means a waterline was found and gates both volume branches; immersedSuccess
        // records whether any Boolean attempt returned a result.
        var success = false;
        var immersedSuccess = false;

        if ( Source == 0 || Source == 1 )
        {
            if ( Intersection.BrepPlane( Hull, waterPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out var intersectionCurves, out var intersectionPoints ) )
                if ( intersectionCurves.Length != 0 )
                {
                    success = true;
                    // Intersection segments are joined so each waterline loop is a single curve
                    // for the area calculation.
                    var joinedIntersectionCurves = Curve.JoinCurves( intersectionCurves );

                    foreach ( var item in joinedIntersectionCurves ) DWL.Add( item );

                    if ( joinedIntersectionCurves.Length >= 1 )
                    {
                        var areas = new List<double>( );
                        var centroids = new List<Vector3d>( );
                        var centroids3d = new List<Point3d>( );
                        for ( var i = 0; i < joinedIntersectionCurves.Length; i++ )
                        {
                            // An open waterline is closed by moving its end point onto its start,
                            // so the area calculation gets a closed curve.
                            if ( !joinedIntersectionCurves[ i ].IsClosed )
                                joinedIntersectionCurves[ i ].SetEndPoint( joinedIntersectionCurves[ i ].PointAtStart );

                            // Flattening onto world XY removes tolerance noise in Z before the
                            // area is computed.
                            joinedIntersectionCurves[ i ] = Curve.ProjectToPlane( joinedIntersectionCurves[ i ], Plane.WorldXY );

                            AreaMassProperties amp = null;
                            if ( joinedIntersectionCurves[ i ] is not null )
                                amp = AreaMassProperties.Compute( joinedIntersectionCurves[ i ] );

                            // A failed area calculation is stored as zero area with an Unset
                            // centroid, which keeps the three lists index-aligned; zero areas are
                            // skipped in the WPA sum and Unset centroids in the moment loop.
                            if ( amp is null )
                            {
                                areas.Add( 0 );
                                centroids3d.Add( Point3d.Unset );
                                centroids.Add( Vector3d.Unset );
                            }
                            else
                            {
                                areas.Add( amp.Area );
                                centroids.Add( amp.CentroidCoordinatesMomentsOfInertia );
                                centroids3d.Add( amp.Centroid );
                            }
                        }

                        // WPA is the total loop area and CF is their area-weighted centroid: areas
                        // 2 and 6 with centroid X of 1 and 5 give CF.X = (2 + 30) / 8 = 4.
                        WPA = 0;
                        CF = new Point3d( 0, 0, 0 );
                        for ( var i = 0; i < areas.Count; i++ )
                            if ( areas[ i ] != 0 )
                            {
                                WPA += areas[ i ];
                                CF.X += centroids3d[ i ].X * areas[ i ];
                                CF.Y += centroids3d[ i ].Y * areas[ i ];
                                CF.Z += centroids3d[ i ].Z * areas[ i ];
                            }

                        CF.X /= WPA;
                        CF.Y /= WPA;
                        CF.Z /= WPA;

                        BM_t_moments = 0;
                        BM_l_moments = 0;
                        for ( var i = 0; i < centroids.Count; i++ )
                            if ( centroids[ i ] != Vector3d.Unset )
                            {
                                // The distance to the ZX plane through CF is |y - CF.Y|, which
                                // feeds the transverse moment; the distance to the YZ plane
                                // through CF is |x - CF.X|, which feeds the longitudinal one.
                                var XZPlane = new Plane( Plane.WorldZX );
                                XZPlane.Translate( new Vector3d( CF ) );
                                var YZPlane = new Plane( Plane.WorldYZ );
                                YZPlane.Translate( new Vector3d( CF ) );
                                var distanceFromCFT = XZPlane.DistanceTo( centroids3d[ i ] );
                                var distanceFromCFL = YZPlane.DistanceTo( centroids3d[ i ] );
                                // Parallel-axis form: a centroid-axis term from
                                // CentroidCoordinatesMomentsOfInertia plus area times squared
                                // offset, e.g. area 4 at offset 3 adds 36 on top of that term.
                                BM_t_moments += centroids[ i ].X + areas[ i ] * distanceFromCFT * distanceFromCFT;
                                BM_l_moments += centroids[ i ].Y + areas[ i ] * distanceFromCFL * distanceFromCFL;
                            }
                    }
                }
        }

        if ( Source == 2 )
        {
            // Mesh path: the section polylines are turned into NURBS curves so they can be joined
            // and measured like the Brep waterlines.
            var polylines = Intersection.MeshPlane( HullMesh, waterPlane );
            if ( polylines is not null && polylines.Length != 0 )
            {
                var joined = new List<Curve>( );
                foreach ( var polyline in polylines ) joined.Add( polyline.ToNurbsCurve( ) );

                success = true;

                var joinedIntersectionCurves = Curve.JoinCurves( joined );

                foreach ( var item in joinedIntersectionCurves ) DWL.Add( item );

                if ( joinedIntersectionCurves.Length >= 1 )
                {
                    var areas = new List<double>( );
                    var centroids = new List<Vector3d>( );
                    var centroids3d = new List<Point3d>( );
                    for ( var i = 0; i < joinedIntersectionCurves.Length; i++ )
                    {
                        if ( !joinedIntersectionCurves[ i ].IsClosed )
                            joinedIntersectionCurves[ i ].SetEndPoint( joinedIntersectionCurves[ i ].PointAtStart );
                        joinedIntersectionCurves[ i ] = Curve.ProjectToPlane( joinedIntersectionCurves[ i ], Plane.WorldXY );
                        var amp = AreaMassProperties.Compute( joinedIntersectionCurves[ i ] );
                        // Here a failed area is stored as the origin, a zero vector and area 0, so
                        // the moment loop below, which has no Unset check, adds 0 + 0 * d² for it.
                        if ( amp is null )
                        {
                            areas.Add( 0 );
                            centroids3d.Add( Point3d.Origin );
                            centroids.Add( new Vector3d( 0.0, 0.0, 0.0 ) );
                        }
                        else
                        {
                            areas.Add( amp.Area );
                            centroids.Add( amp.CentroidCoordinatesMomentsOfInertia );
                            centroids3d.Add( amp.Centroid );
                        }
                    }

                    WPA = 0;
                    CF = new Point3d( 0, 0, 0 );
                    for ( var i = 0; i < areas.Count; i++ )
                        if ( areas[ i ] != 0 )
                        {
                            WPA += areas[ i ];
                            CF.X += centroids3d[ i ].X * areas[ i ];
                            CF.Y += centroids3d[ i ].Y * areas[ i ];
                            CF.Z += centroids3d[ i ].Z * areas[ i ];
                        }

                    CF.X /= WPA;
                    CF.Y /= WPA;
                    CF.Z /= WPA;

                    BM_t_moments = 0;
                    BM_l_moments = 0;
                    for ( var i = 0; i < centroids.Count; i++ )
                    {
                        var XZPlane = new Plane( Plane.WorldZX );
                        XZPlane.Translate( new Vector3d( CF ) );
                        var YZPlane = new Plane( Plane.WorldYZ );
                        YZPlane.Translate( new Vector3d( CF ) );
                        var distanceFromCFT = XZPlane.DistanceTo( centroids3d[ i ] );
                        var distanceFromCFL = YZPlane.DistanceTo( centroids3d[ i ] );
                        BM_t_moments += centroids[ i ].X + areas[ i ] * distanceFromCFT * distanceFromCFT;
                        BM_l_moments += centroids[ i ].Y + areas[ i ] * distanceFromCFL * distanceFromCFL;
                    }
                }
            }
        }

        if ( success && type == 0 )
        {
            // The submerged solid is Hull minus the raised box; Boolean failures are retried at
            // wider tolerances before giving up.
            var trimmedhull = Brep.CreateBooleanDifference( Hull, bbox, Tol, false );
            immersedSuccess = true;

            if ( trimmedhull is null )
            {
                trimmedhull = Brep.CreateBooleanDifference( Hull, bbox, Tol * 5, false );
                if ( trimmedhull is null )
                {
                    // Try even a bigger tolerance.
                    trimmedhull = Brep.CreateBooleanDifference( Hull, bbox, Tol * 20, false );
                    if ( trimmedhull is null )
                    {
                        // When all three attempts fail, volume, CB and both radii are zeroed and
                        // the volume sums are skipped.
                        Vol         = 0;
                        CB          = Point3d.Origin;
                        BM_l        = 0;
                        BM_t        = 0;
                        immersedSuccess = false;
                    }
                }
            }

            if ( immersedSuccess )
            {
                var centroids = new List<Point3d>( );
                var volumes = new List<double>( );
                var areas = new List<double>( );
                // Each remaining piece is recorded in ImmersedBrep, and its volume, surface area
                // and centroid are kept at the same index.
                for ( var i = 0; i < trimmedhull.Length; i++ )
                {
                    ImmersedBrep.Add( trimmedhull[ i ] );
                    var volume = trimmedhull[ i ].GetVolume( );
                    var area = trimmedhull[ i ].GetArea( );
                    volumes.Add( volume );
                    areas.Add( area );
                    var center = VolumeMassProperties.Compute( trimmedhull[ i ] );
                    centroids.Add( center.Centroid );
                }

                Vol = 0;
                for ( var i = 0; i < volumes.Count; i++ ) Vol += volumes[ i ];

                // The cut face lying on z = 0 is part of each piece's area, so WPA is subtracted:
                // pieces of 30 and 20 with WPA 12 give WSA 38. If WPA is 0, WSA stays 0.
                WSA = 0;
                if ( WPA != 0 )
                {
                    for ( var i = 0; i < areas.Count; i++ ) WSA += areas[ i ];
                    WSA -= WPA;
                }

                // CB is the volume-weighted centroid of the pieces.
                CB = new Point3d( 0, 0, 0 );
                for ( var i = 0; i < centroids.Count; i++ )
                {
                    CB.X += centroids[ i ].X * volumes[ i ];
                    CB.Y += centroids[ i ].Y * volumes[ i ];
                    CB.Z += centroids[ i ].Z * volumes[ i ];
                }

                CB.X /= Vol;
                CB.Y /= Vol;
                CB.Z /= Vol;
            }
        }

        // Section branch: each HydroSections curve is trimmed to its part at or below z = 0, and
        // areas are then summed with spacing step.
        if ( success && type == 2 )
        {
            var listc = new List<Curve>( );
            var listline = new List<Line>( );
            WSA = 0;

            foreach ( var c in HydroSections )
                if ( c is not null )
                {
                    var pars = new List<double>( );
                    var crossings = Intersection.CurvePlane( c, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance );
                    // With no crossing, the whole section is kept when its midpoint lies at or
                    // below the waterplane.
                    if ( crossings is null )
                    {
                        if ( c.PointAtLength( c.GetLength( ) / 2 ).Z <= 0 )
                            listc.Add( c );
                    }
                    else
                    {
                        foreach ( var e in crossings )
                            pars.Add( e.ParameterA );
                        // The curve is split at each crossing parameter. Each submerged piece is
                        // closed with a chord between its ends, and the chord is kept in listline
                        // so its strip can be removed from WSA later.
                        var split = c.Split( pars );
                        if ( split.Length == 0 )
                        {
                            if ( c.PointAtLength( c.GetLength( ) / 2 ).Z <= 0 )
                                listc.Add( c );
                        }
                        else
                        {
                            foreach ( var item in split )
                                if ( item.PointAtLength( item.GetLength( ) / 2 ).Z <= 0 )
                                {
                                    var li = new Line( item.PointAtStart, item.PointAtEnd );
                                    var joinedPiece = Curve.JoinCurves( new List<Curve> { item, li.ToNurbsCurve( ) } );
                                    // A piece is kept only if it and its chord join into a single
                                    // curve.
                                    if ( joinedPiece.Length == 1 )
                                    {
                                        listc.Add( joinedPiece[ 0 ] );
                                        listline.Add( li );
                                    }
                                }
                        }
                    }
                }

            var areas = new List<double>( );
            var centroids = new List<Point3d>( );
            var volTot = 0.0;
            var CBtot = new Point3d( 0, 0, 0 );

            // Sections shorter than this still add their perimeter strip to WSA, but they give no
            // area or centroid.
            var PerimeterLimit = 10.0;

            // Each section tries closure in turn: already closed, then MakeClosed, then joining a
            // chord, then the SolveAreaNull fallback. SectionClosed makes the later blocks skip
            // once one of them succeeds.
            for ( var i = 0; i < listc.Count; i++ )
            {
                var section = listc[ i ];
                var SectionClosed = section.IsClosed;

                var Planar = section.IsPlanar( );

                // First of all: if curves are alredy closed:
                if ( SectionClosed )
                {
                    var amp = AreaMassProperties.Compute( section );

                    if ( amp is null )
                    {
                        // The wetted strip of a section is its perimeter times step, e.g. 800 *
                        // 500 = 400000.
                        WSA += section.GetLength( ) * step;
                        if ( section.GetLength( ) < PerimeterLimit )
                            continue;
                        var area = 0.0;
                        var centroid = Point3d.Unset;
                        // SolveAreaNull receives half of step and returns the area and centroid
                        // through its out parameters.
                        SolveAreaNull( section, step / 2, out area, out centroid );

                        areas.Add( area );
                        centroids.Add( centroid );
                        // The first and last sections also add their own area, closing the two
                        // ends of the wetted surface.
                        if ( i == 0 || i == listc.Count - 1 )
                            WSA += area;
                    }

                    else
                    {
                        areas.Add( amp.Area );
                        centroids.Add( amp.Centroid );
                        WSA += section.GetLength( ) * step;
                        if ( i == 0 || i == listc.Count - 1 )
                            WSA += amp.Area;
                    }
                }

                if ( !SectionClosed )
                {
                    // MakeClosed uses ten times the model tolerance; when it succeeds,
                    // section.IsClosed becomes true and the chord block below is skipped.
                    section.MakeClosed( RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 10 );
                    SectionClosed = section.IsClosed;
                    if ( SectionClosed )
                    {
                        var amp = AreaMassProperties.Compute( section );

                        if ( amp is null )
                        {
                            WSA += section.GetLength( ) * step;
                            if ( section.GetLength( ) < PerimeterLimit )
                                continue;
                            var area2 = 0.0;
                            var centroid2 = Point3d.Unset;
                            SolveAreaNull( section, step / 2, out area2, out centroid2 );

                            areas.Add( area2 );
                            centroids.Add( centroid2 );
                            if ( i == 0 || i == listc.Count - 1 )
                                WSA += area2;
                        }

                        else
                        {
                            areas.Add( amp.Area );
                            centroids.Add( amp.Centroid );
                            WSA += section.GetLength( ) * step;
                            if ( i == 0 || i == listc.Count - 1 )
                                WSA += amp.Area;
                        }
                    }
                }

                // The area comes from the section joined with its chord, but the SolveAreaNull
                // fallback is still passed the unjoined section.
                if ( !section.IsClosed )
                {
                    var listTry = new List<Curve> { section };
                    var lineTry = new Line( section.PointAtStart, section.PointAtEnd );
                    listTry.Add( lineTry.ToNurbsCurve( ) );
                    var joinedTry = Curve.JoinCurves( listTry );
                    if ( joinedTry.Length == 1 && joinedTry[ 0 ].IsClosed )
                    {
                        SectionClosed = true;
                        var amp = AreaMassProperties.Compute( joinedTry[ 0 ] );

                        if ( amp is null )
                        {
                            WSA += section.GetLength( ) * step;
                            if ( section.GetLength( ) < PerimeterLimit )
                                continue;
                            var area2 = 0.0;
                            var centroid2 = Point3d.Unset;
                            SolveAreaNull( section, step / 2, out area2, out centroid2 );

                            areas.Add( area2 );
                            centroids.Add( centroid2 );
                            if ( i == 0 || i == listc.Count - 1 )
                                WSA += area2;
                        }

                        else
                        {
                            areas.Add( amp.Area );
                            centroids.Add( amp.Centroid );
                            WSA += section.GetLength( ) * step;
                            if ( i == 0 || i == listc.Count - 1 )
                                WSA += amp.Area;
                        }
                    }
                }

                // Reached only if no closing method worked; the section goes straight to the
                // fallback.
                if ( !SectionClosed )
                {
                    WSA += section.GetLength( ) * step;
                    if ( section.GetLength( ) < PerimeterLimit )
                        continue;
                    var area = 0.0;
                    var centroid = Point3d.Unset;
                    SolveAreaNull( section, step / 2, out area, out centroid );

                    areas.Add( area );
                    centroids.Add( centroid );

                    if ( i == 0 || i == listc.Count - 1 )
                        WSA += area;
                }
            }

            // volTot sums section areas, and Vol becomes that sum times step. Areas 2, 4 and 6 at
            // X of 0, 500 and 1000 with step 500 give Vol 6000 and CB.X = (0 + 2000 + 6000) / 12 ≈
            // 666.7.
            for ( var i = 0; i < areas.Count; i++ )
            {
                var area = areas[ i ];
                volTot += area;
                CBtot.X += centroids[ i ].X * area;
                CBtot.Y += centroids[ i ].Y * area;
                CBtot.Z += centroids[ i ].Z * area;
            }

            CBtot.X /= volTot;
            CBtot.Y /= volTot;
            CBtot.Z /= volTot;

            CB.X = CBtot.X;
            CB.Y = CBtot.Y;
            CB.Z = CBtot.Z;

            Vol = volTot * step;

            // Chord strips lie on the waterplane, not the hull skin, so they are taken out of WSA:
            // a 300 chord with step 500 removes 150000.
            foreach ( var line in listline ) WSA -= line.Length * step;
        }

        // When Vol is 0 (no waterline, or the Boolean difference failed) both radii stay 0.
        if ( Vol != 0 )
        {
            // Each metacentric radius is second moment over volume, e.g. 36000 / 6000 = 6.
            BM_l = BM_l_moments / Vol;
            BM_t = BM_t_moments / Vol;
        }
        // Copies are transformed so that CB and CF themselves keep the coordinates computed above.
        var CBT = new Point3d( CB.X, CB.Y, CB.Z );
        var CFT = new Point3d( CF.X, CF.Y, CF.Z );
        CBT.Transform( transformToZero );
        CFT.Transform( transformToZero );

        // LCB, TCB and VCB are the X, Y and Z of the transformed CB.
        LCB          = CBT.X;
        LCF          = CFT.X;
        VCB          = CBT.Z;
        TCB          = CBT.Y;
        // Displacement is density times volume divided by 10^9, e.g. 1025 * 2e9 / 1e9 = 2050.
        Displ        = waterdensity * Vol / 1000000000;
        ZShift       = FoR.OriginZ;
        // VectorAngle returns radians between 0 and π, so Heel and Trim start as non-negative
        // degrees; only Trim gets a sign below.
        Heel         = ( Vector3d.VectorAngle( FoR.YAxis, Plane.WorldXY.YAxis ) * 180.0 ) / Math.PI;
        Trim         = ( Vector3d.VectorAngle( FoR.XAxis, Plane.WorldXY.XAxis ) * 180.0 ) / Math.PI;

        // The point lies 1000 along FoR.XAxis from the origin, so its Z has the sign of that
        // axis's Z component; Trim becomes negative when the X axis points downward.
        var PointCheck = new Point3d( 0, 0, 0 );
        PointCheck.Transform( Transform.Translation( FoR.XAxis * 1000 ) );
        if ( PointCheck.Z < 0 )
            Trim = -Trim;

        // GZ is the horizontal distance across the hull (world Y) from CB to the vertical line
        // through CG: CB is taken at CG's X, so a longitudinal offset adds nothing. The sign is set
        // by comparing CB.Y with CG.Y, so it follows the world Y direction.
        var MetacenterLine = new Line( CG, Vector3d.ZAxis );
        var d = MetacenterLine.DistanceTo( new Point3d( CG.X, CB.Y, CB.Z ), limitToFiniteSegment: false );
        if ( CB.Y <= CG.Y )
            GZ = d;
        else
            GZ = -d;

        // Righting moment is GZ divided by 1000 times Displ, e.g. 150 / 1000 * 2050 = 307.5.
        RM              = GZ / 1000 * Displ;
        // Set at the end of the run, including runs where the volume stage gave 0.
        IsPrimaryHP = true;
    }
}
