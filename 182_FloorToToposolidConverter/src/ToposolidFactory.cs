/*
 * Builds a toposolid from floor data using the type id supplied by the injected holder. When the
 * floor has no variable layers, or no boundary point lies below the variable layer's base, it
 * creates the toposolid directly. Otherwise it computes an offset, passes it to
 * ScaleBoundaryPoints, creates the toposolid from the returned points, and sets its height above
 * level to the negated offset. Creation dispatches on whether boundary points, curve loops or both
 * are present. When there are fewer than three points, they are drawn afterwards with the slab
 * shape editor.
 */
using System ;
using System.Collections.Generic ;
using System.Linq ;
using Autodesk.Revit.DB ;

internal sealed class ToposolidFactory : IToposolidFactory
{
  private readonly IToposolidTypeHolder _typeProvider ;
  private Document                      _document ;
  private ElementId                     _typeId ;
  public ToposolidFactory( IToposolidTypeHolder typeProvider ) { _typeProvider = typeProvider ; }

  public Toposolid Create( Document document, FloorData floor )
  {
    // Setup must precede every branch, since each creation overload reads _document and _typeId.
    Setup( document ) ;
    if ( ! floor.HasVariableLayers() ) return Create( floor.GetBoundaryPoints(), floor.GetCurveLoops(), floor.GetLevelId() ) ;

    if ( ! NeedsOffset( floor ) ) return Create( floor.GetBoundaryPoints(), floor.GetCurveLoops(), floor.GetLevelId() ) ;

    return CreateWithOffset( floor ) ;
  }

  private bool NeedsOffset( FloorData floor )
  {
    // A missing or non-host floor type has no compound structure to measure, so no offset is
    // applied.
    if ( _document.GetElement( floor.GetTypeId() ) is not HostObjAttributes type ) return false ;

    CompoundStructure structure = type.GetCompoundStructure() ;
    if ( structure.VariableLayerIndex < 0 ) return false ;

    double baseElevation = GetBaseElevation( floor.GetLevelId(), structure ) ;
    // For example, a level at elevation 10 with a variable layer 0.5 thick gives a base of 9.5, so
    // a boundary point at Z 9.4 selects the offset path.
    return floor.GetBoundaryPoints().Any( point => point.Z < baseElevation ) ;
  }

  private double GetBaseElevation( ElementId levelId, CompoundStructure structure )
  {
    double width = structure.GetLayerWidth( structure.VariableLayerIndex ) ;
    // A missing level counts as elevation 0, so the base becomes the negated layer width.
    return ( ( _document.GetElement( levelId ) as Level )?.ProjectElevation ?? 0 ) - width ;
  }

  private void Setup( Document document )
  {
    _document = document ;
    _typeId   = _typeProvider.GetToposolidTypeForNewToposolidId() ;
  }

  private Toposolid CreateWithOffset( FloorData floor )
  {
    double offset = GetOffset( floor.GetTypeId(), floor.GetBoundaryPoints(), floor.GetLevelId() ) ;
    // An offset whose magnitude is below double.Epsilon falls back to plain creation.
    if ( Math.Abs( offset ) < double.Epsilon ) return Create( floor.GetBoundaryPoints(), floor.GetCurveLoops(), floor.GetLevelId() ) ;

    IList<XYZ> vertices = floor.ScaleBoundaryPoints( offset ) ;
    Toposolid  tsolid   = Create( vertices, floor.GetCurveLoops(), floor.GetLevelId() ) ;
    if ( tsolid == null ) return null ;

    // For example, a base of 9.5 and a lowest point at 9.3 give an offset of 0.2. The points are
    // scaled with 0.2, and the height above level is set to -0.2.
    AdjustElevation( tsolid, -offset ) ;
    return tsolid ;
  }

  private double GetOffset( ElementId typeId, IList<XYZ> vertices, ElementId levelId )
  {
    if ( _document.GetElement( typeId ) is not HostObjAttributes type ) return 0 ;

    CompoundStructure structure = type.GetCompoundStructure() ;
    if ( structure.VariableLayerIndex < 0 ) return 0 ;

    return GetBaseElevation( levelId, structure ) - vertices.Min( t => t.Z ) ;
  }

  private void AdjustElevation( Toposolid tsolid, double change )
  {
    tsolid.get_Parameter( BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM )?.Set( change ) ;
    _document.Regenerate() ;
  }

  private Toposolid Create( IList<XYZ> vertices, IList<CurveLoop> cloops, ElementId levelId )
  {
    // Both inputs go to the combined path, a single input goes to its matching overload, and
    // neither input gives null.
    if ( vertices.Any() && cloops.Any() ) return CreateWithVertices( vertices, cloops, levelId ) ;
    if ( vertices.Any() && ! cloops.Any() ) return Create( vertices, levelId ) ;
    if ( ! vertices.Any() && cloops.Any() ) return Create( cloops, levelId ) ;

    return null ;
  }

  private Toposolid Create( IList<CurveLoop> cloops, ElementId levelId )
  {
    return Toposolid.Create( _document, cloops, _typeId, levelId ) ;
  }

  private Toposolid Create( IList<XYZ> vertices, ElementId levelId )
  {
    return Toposolid.Create( _document, vertices, _typeId, levelId ) ;
  }

  private Toposolid CreateWithVertices( IList<XYZ> vertices, IList<CurveLoop> cloops, ElementId levelId )
  {
    // Three or more points use the combined overload. One or two points are drawn onto a loop-only
    // toposolid afterwards.
    if ( vertices.Count > 2 ) return Toposolid.Create( _document, cloops, vertices, _typeId, levelId ) ;

    return CreateAndDrawVertices( vertices, cloops, levelId ) ;
  }

  private Toposolid CreateAndDrawVertices( IList<XYZ> vertices, IList<CurveLoop> cloops, ElementId levelId )
  {
    var tsolid = Create( cloops, levelId ) ;
    AddVertices( tsolid, vertices ) ;
    return tsolid ;
  }

  private void AddVertices( Toposolid main, IList<XYZ> vertices )
  {
    using var shapeEditor = main.GetSlabShapeEditor() ;
    // Points are drawn only through an enabled editor, and the document is regenerated after
    // enabling, before any point is drawn.
    if ( ! shapeEditor.IsEnabled )
    {
      shapeEditor.Enable() ;
      _document.Regenerate() ;
    }

    foreach ( var vertex in vertices ) shapeEditor.DrawPoint( vertex ) ;
  }
}
