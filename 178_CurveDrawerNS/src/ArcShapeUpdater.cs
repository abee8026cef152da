/*
 * Redraws an arc-shaped direct shape at a new radius and reports the change. UpdateShape checks
 * whether the only related line and arc are one element that matches this arc except for a moved
 * midpoint. It then chooses between a concentric arc and an arc rebuilt through the same end
 * points. In one transaction it records each old and new curve pair and writes the new geometry,
 * and it also resizes the paired element when the midpoint moved. After the commit it raises the
 * change event and completes the tool.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.SelectionProviderNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ArcShapeUpdater : DirectShapeUpdateBase
{
    private readonly IElementSplitter _elementSplitter;
    private readonly IDirectShapeManager _directShapeManager;
    private readonly IToolConfigurator _toolConfigurator;
    private Document? _doc;
    private readonly ChangeNotifier _changeNotifier;

    public ArcShapeUpdater()
    {
        _elementSplitter = ServiceLocator.Get<IElementSplitter>();
        _directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        _toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
        _changeNotifier = ServiceLocator.Get<ChangeNotifier>();
    }

    public void UpdateShape( DirectShape ds, double radius, CurveModifyOptions options )
    {
        _doc = ds.Document;
        var (lns, arcs) = _elementSplitter.SplitElements( ds );
        var dsAsArc = GetCurve( ds ) as Arc;
        var isMiddleMoved = IsOnePointModifiedFrom2LinesSample( lns, arcs, dsAsArc );
        var alignmentLine = GetLine( dsAsArc, radius, lns.Count, arcs.Count, isMiddleMoved );

        // A null curve here means no arc could be built through the end points; the document is
        // left untouched and the tool is not completed.
        if( alignmentLine is null )
            return;

        var args = new List<CurvesChangedArgs>();

        using( var tr = new Transaction( _doc ) )
        {
            _ = tr.Start( "Modify Arc" );

            // Each entry is built before UpdateShape runs, so the curve it reads from the manager
            // is the one in place before the change.
            args.Add( new CurvesChangedArgs( _directShapeManager.FindElement( new Reference( ds ) ),
                _directShapeManager.GetCurve( ds.Id ), alignmentLine ) );

            _directShapeManager.UpdateShape( ds, alignmentLine );

            if( isMiddleMoved )
                ModifyArcAndLine( lns[ 0 ], radius, args );

            _ = tr.Commit();
        }

        // Raised after Commit and outside the transaction, so listeners hear only of changes that
        // were written.
        _changeNotifier.RaiseCurvesChanged( args );

        _toolConfigurator.Complete();
    }

    private void ModifyArcAndLine( Element lne, double radius, List<CurvesChangedArgs> args )
    {
        var crvSmblAsArcToModify = GetCurve( lne ) as Arc;

        if( crvSmblAsArcToModify is null )
            return;

        var crvSmblModified = CreateConcentricArc( crvSmblAsArcToModify, radius );

        args.Add( new CurvesChangedArgs( _directShapeManager.FindElement( new Reference( lne ) ),
            _directShapeManager.GetCurve( lne.Id ), crvSmblModified ) );

        _directShapeManager.UpdateShape( lne as DirectShape, crvSmblModified );
    }

    private Curve? GetLine( Arc? arc, double radius, int lnsCount, int arcsCount, bool isMiddleMoved )
    {
        if( arcsCount == 0 && lnsCount == 0 )
            return CreateConcentricArc( arc!, radius );

        return isMiddleMoved
            ? CreateConcentricArc( arc!, radius )
            : CreateLine( arc!, radius );
    }

    /// <summary>
    /// Returns true only when exactly one line and one arc were found and they are the same
    /// element. Its curve must be an arc that matches dsAsArc in radius and center within 1e-05,
    /// while the two midpoints lie more than 1e-05 apart.
    /// </summary>
    private bool IsOnePointModifiedFrom2LinesSample( IList<Element> lns, IList<Element> arcs, Arc? dsAsArc )
    {
        if( lns.Count != 1 || arcs.Count != 1 || ! lns[ 0 ].Id.Equals( arcs[ 0 ].Id ) )
            return false;

        if( GetCurve( lns[ 0 ] ) is not Arc lnArc )
            return false;

        if( Math.Abs( lnArc.Radius - dsAsArc!.Radius ) > 1e-05 )
            return false;

        if( lnArc.Center.DistanceTo( dsAsArc.Center ) > 1e-05 )
            return false;

        var dsMid = GetMiddle( dsAsArc );
        var lnMid = GetMiddle( lnArc );

        return dsMid.DistanceTo( lnMid ) > 1e-05;
    }

    private XYZ GetMiddle( Arc arc )
    {
        // Averaging the raw end parameters gives the halfway parameter; for 0 and π this evaluates
        // at π/2.
        var dstnc = 0.5 * ( arc.GetEndParameter( 0 ) + arc.GetEndParameter( 1 ) );
        return arc.Evaluate( dstnc, false );
    }

    private Curve? CreateLine( Arc arc, double radius )
    {
        var endParamLn = ( arc.GetEndParameter( 0 ) + arc.GetEndParameter( 1 ) ) * 0.5;

        var ptLn = arc.Evaluate( endParamLn, false );

        // The current midpoint is passed in with the end points and radius, and the returned point
        // becomes the third point of the new arc, so both end points stay where they were.
        var ptsSmbl = new CurveDrawingTool4( null )
            .BuildArcFromPoints( arc.GetEndPoint( 0 ), arc.GetEndPoint( 1 ), radius, arc.Normal, ptLn );

        if( ptsSmbl is null )
            return null;

        var crvSmblModified = Arc.Create( arc.GetEndPoint( 0 ), arc.GetEndPoint( 1 ), ptsSmbl );

        return GeomUtils.MoveZeroToMiddle( crvSmblModified );
    }

    private Curve CreateConcentricArc( Arc arc, double radius )
    {
        // An unbound arc is a full circle, so it gets 0 to 2π; a quarter arc from 0 to π/2 at
        // radius 5, asked for radius 8, keeps its span, center and axes.
        var startParam = arc.IsBound ? arc.GetEndParameter( 0 ) : 0d;
        var endParam = arc.IsBound ? arc.GetEndParameter( 1 ) : 2 * Math.PI;

        return Arc.Create( arc.Center, radius, startParam, endParam, arc.XDirection, arc.YDirection );
    }

    private Curve? GetCurve( Element ele ) => _directShapeManager.GetCurve( ele.Id );
}
