/*
 * Cuts floor openings into a replacement toposolid by splitting it along the openings' outlines.
 * UpdateOpenings gathers the openings that depend on the initial element and shifts their loops to
 * the toposolid sketch plane's Z before splitting. The options provider then picks which pieces to
 * keep. Unkept pieces are deleted, along with the final element when it is not among them, and the
 * kept pieces go to the combiner. IsPending reports whether a split has run since the last Reset.
 */
using System ;
using System.Collections.Generic ;
using System.Linq ;
using Autodesk.Revit.DB ;
using FloorToToposolidConverter.Entities.ToposolidCombinerNS ;
using FloorToToposolidConverter.Tools ;

internal sealed class ToposolidOpeningUpdater : CacheService
{
  private readonly OptionsProvider    _optionsProvider ;
  private readonly IToposolidCombiner _combiner ;
  private Document                    _document ;
  private bool                        _isSplitPerformed ;
  public ToposolidOpeningUpdater( OptionsProvider optionsProvider, IToposolidCombiner combiner )
  {
    _optionsProvider = optionsProvider ;
    _combiner        = combiner ;
  }

  public void Reset() { _isSplitPerformed = false ; }

  public void UpdateOpenings( Element initial, Element final )
  {
    // Only a toposolid target is handled. Any other target leaves the stored document and the flag
    // untouched.
    if (    ! ( final is Toposolid toposolid ) ) return ;
    Setup( initial ) ;

    List<Opening> openings = initial.GetDependentElements( new ElementClassFilter( typeof( Opening ) ) )
                                    .Select( id => initial.Document.GetElement( id ) )
                                    .Cast<Opening>()
                                    .ToList() ;
    // Without openings, no split happens and _isSplitPerformed keeps its previous value.
    if ( ! CollectionHelper.Exist( openings ) ) return ;

    // The flag is set before the split, so IsPending is true even if a later step throws.
    _isSplitPerformed = true ;

    List<CurveLoop> cloops = openings.SelectMany( FlattenCurveLoops ).ToList() ;

    // The unshifted loops stay in cloops and are what Merge receives. Only the split uses the
    // shifted copies.
    var acloops = AdjectToZElevation( cloops, toposolid ) ;
    toposolid.Document.Regenerate() ;

    List<Toposolid> tsolids = toposolid.Split( acloops )
                                       .Select( _document.GetElement )
                                       .Where( t => t is Toposolid )
                                       .Cast<Toposolid>()
                                       .ToList() ;

    var result      = MergeSplittedShapes( tsolids, cloops ) ;

    Clean( tsolids, result ) ;
    // Clean removes only pieces the provider did not keep. The final element is then deleted only
    // when it is absent from the kept list.
    if ( IsCleane( result, final ) )
      _document.Delete( final.Id ) ;
    MergeShapes( result ) ;
  }

  public bool IsPending => _isSplitPerformed ;

  private Toposolid MergeShapes( IList<Toposolid> tsolids ) { return _combiner.Combine( tsolids ) ; }

  private bool IsCleane( IList<Toposolid> toposolids, Element el )
  {
    List<ElementId> ids = toposolids.Select( t => t.Id ).ToList() ;
    return ! ids.Contains( el.Id ) ;
  }

  private void Clean( List<Toposolid> source, IList<Toposolid> target )
  {
    List<ElementId> keepSates = target.Select( t => t.Id ).ToList() ;
    List<ElementId> ids       = source.Where( t => ! keepSates.Contains( t.Id ) ).Select( t => t.Id ).ToList() ;
    if ( ! CollectionHelper.Exist( ids ) ) return ;
    _document.Delete( ids ) ;
  }

  private IList<Toposolid> MergeSplittedShapes( List<Toposolid> toposolids, IList<CurveLoop> cloops ) { return _optionsProvider.Merge( toposolids, cloops ) ; }

  private void Setup( Element first ) { _document = first.Document ; }

  private IList<CurveLoop> AdjectToZElevation( IList<CurveLoop> cloops, Toposolid toposolid )
  {
    if ( toposolid.Document.GetElement( toposolid.SketchId ) is not Sketch sketch ) return cloops ;

    var lvlZ               = sketch.SketchPlane.GetPlane().Origin.Z ;
    // The first tessellated point of the first curve of the first loop stands in for all loops,
    // and 0 is used when there are none. For example, a sketch plane at Z 3.0 and an opening at Z
    // 2.5 give dz 0.5, which moves every loop up by 0.5.
    var tsZ                = cloops.FirstOrDefault()?.FirstOrDefault()?.Tessellate().FirstOrDefault()?.Z ?? 0 ;

    double dz = lvlZ - tsZ ;
    // Differences smaller than 1e-5 return the input loops unchanged.
    if ( Math.Abs( dz ) < 1e-5 ) return cloops ;

    Transform transform = Transform.CreateTranslation( XYZ.BasisZ * dz ) ;
    List<CurveLoop>           adjusted  = cloops.Select( t => CurveLoop.CreateViaTransform( t, transform ) ).ToList() ;

    return adjusted ;
  }

  private IList<CurveLoop> FlattenCurveLoops( Opening opening )
  {
    List<Curve>                 curves = opening.BoundaryCurves.Cast<Curve>().ToList() ;
    // GeomUtils.OrderCurves2 groups the boundary curves into curve lists, and each list becomes
    // one curve loop.
    IEnumerable<IList<Curve>>   sorted = GeomUtils.OrderCurves2( curves ) ;
    IList<CurveLoop>            cloops = sorted.Select( CurveLoop.Create ).ToList() ;
    return cloops ;
  }
}
