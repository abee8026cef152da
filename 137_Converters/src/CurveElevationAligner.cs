/*
 * Shifts curves along Z so they sit on the top faces of a host element chosen by reference. The
 * top faces are triangulated and, when the element lives in a linked model, moved into host
 * coordinates. They are then passed to PublicPointsAligner.Elevate with one point per curve, and
 * each curve is translated by the gap between its point's Z and the height returned for it.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.PublicClassesNS.PublicPointsAlignerNS;
using System;
using System.Collections.Generic;
using System.Linq;



internal sealed class CurveElevationAligner : CurveAlignerBase
{
    public IList<Curve> AlignCurves( Document dRevDoc, Reference dRef, IList<Curve> l )
    {
        var lstMeshes = GetHostRevitMeshes( dRevDoc, dRef );

        // With no top-face meshes, because the element is not a host object or has no top faces,
        // the curves come back unchanged in a new list.
        if ( !lstMeshes.Any())
            return l.ToList();

        var dPoints            =      l.Select( GetCurveConventionealMiddlePoint ).ToList();
        var dAxisProjectZOfRef =      PublicPointsAligner.Elevate( dRevDoc, dPoints, lstMeshes );
        // Heights are matched to curves by index, so entry i of Elevate's result belongs to curve
        // i.
        return l.Select(  (  m, i) => MoveInMiddleOfModel( m, dPoints[ i ].Z, dAxisProjectZOfRef[ i ] ) )
                .ToList();
    }


    private Curve MoveInMiddleOfModel( Curve o, double dZ, double? d )
    {
        if( !d.HasValue ) return o;

        // Example: a middle point at Z 10.0 with a returned height of 12.5 gives a shift of +2.5
        // along BasisZ.
        var d1 = d.Value - dZ;

        if( Math.Abs( d1 ) < 0.000001 ) return o;

        var oTran = Transform.CreateTranslation( d1 * XYZ.BasisZ );

        return o.CreateTransformed(oTran);
    }


    private XYZ GetCurveConventionealMiddlePoint( Curve o )
    {
        if( o is Line oLine )
            return ( oLine.GetEndPoint(0) + oLine.GetEndPoint(1) ) * 0.5;

        // Other curves use the middle tessellation vertex: 7 points give index 3, and 6 points
        // also give index 3.
        var lstPoints = o.Tessellate();
        var nMiddle   = lstPoints.Count / 2;
        return lstPoints[ nMiddle ];
    }


    private IList<Mesh> GetHostRevitMeshes( Document dRevDoc, Reference dRef )
    {
        var oElement = dRevDoc.GetElement( dRef );

        if( !( oElement is RevitLinkInstance oLink ) )
            return GetHostRevitMeshes( oElement );

        // The reference is converted into one valid inside the linked document, and the meshes
        // that come out in link coordinates are moved by the link's total transform.
        var oLinkedElement = oLink.GetLinkDocument().GetElement( dRef.CreateReferenceInLink() );
        var lstMeshes      = GetHostRevitMeshes( oLinkedElement );
        var oTran          = oLink.GetTotalTransform();

        return lstMeshes.Select( m => m.get_Transformed( oTran ) )
                        .ToList();
    }


    private IList<Mesh> GetHostRevitMeshes( Element oElement )
    {
        if( !( oElement is HostObject oHost ) )
            return new List<Mesh>();

        return HostObjectUtils.GetTopFaces( oHost )
                              .Select ( oElement.GetGeometryObjectFromReference )
                              .OfType<Face>()
                              .Select ( m => m.Triangulate() )
                              .ToList();
    }
}
