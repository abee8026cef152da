/*
 * Turns a rectangle dragged on screen into a list of Revit elements in a view, picking either the
 * elements that lie fully inside it or those that only touch it, depending on which way the drag
 * went. GetUnderRectangle converts both screen corners to adjusted model points. It then builds a
 * transform into a view-aligned frame anchored at the start point, and expresses both the drag box
 * and each candidate's view bounding box as Rect3D values in that frame for comparison. Only
 * elements whose ids are in the current mode's highlighted set are tested. The highlight mode is
 * kept in a field, so it must be set before any element is tested.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.PointsAdjusterNS;
using UltimateTopographyEditTool.IoC;
using Point = System.Drawing.Point;
#endregion
namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.BoundingBoxIntersectorNS;

internal class BoundingBoxIntersector : IBoundingBoxIntersector
{
  private readonly ICoordinateTransformer _coordinateTransformer;
  private readonly IPointsAdjuster _pointsAdjuster;
  private readonly ISelectionManager _selectionManager;
  private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
  /// <summary>
  /// Written at the start of every GetUnderRectangle call and read by AllPointsInsideBBox while the
  /// collector is being filtered.
  /// </summary>
  private HiglightType _higlightType;

  public BoundingBoxIntersector( ICoordinateTransformer coordinateTransformer,
                                 IPointsAdjuster pointsAdjuster,
                                 ISelectionManager selectionManager,
                                 IHighlightedTopoElementsManager highlightedTopoElementsManager )
  {
    _coordinateTransformer = coordinateTransformer;
    _selectionManager = selectionManager;
    _pointsAdjuster = pointsAdjuster;
    _highlightedTopoElementsManager = highlightedTopoElementsManager;
  }

  public IList<Element> GetUnderRectangle( View view, (Point startPoint, Point endPoint) rectanglePoints )
  {
    // Any exception raised while converting, transforming or collecting gives an empty list
    // instead of propagating to the caller.
    try
    {
      _higlightType = GetHighlightType( rectanglePoints );
      (XYZ startPoint, XYZ endPoint) revitPoints = GetRevitPoints( rectanglePoints, view );
      Transform transform = GetTransform( revitPoints.startPoint, view );
      Rect3D boundRect3D = CreateRect3D( revitPoints, view, transform );
      IList<Element> elements = FindIntersectionBetweenElementsAndBoundingBox( view, boundRect3D, transform );
      return elements;
    }
    catch ( Exception exception )
    {
      return new List<Element>();
    }
  }

  private HiglightType GetHighlightType( (Point startPoint, Point endPoint) rectanglePoints )
  {
    // A left-to-right drag (start X smaller, e.g. 10 to 200) requires full containment. A
    // right-to-left drag or an equal X selects anything the box overlaps.
    return rectanglePoints.startPoint.X < rectanglePoints.endPoint.X
             ? HiglightType.Contains
             : HiglightType.Intersects;
  }

  private (XYZ startPoint, XYZ endPoint) GetRevitPoints( (Point startPoint, Point endPoint) rectanglePoints, View view )
  {
    // Each corner is converted with its own new UIDocument wrapping the view's document, then
    // passed through the points adjuster before use.
    XYZ startPoint = _coordinateTransformer.FromScreenToRevit( new UIDocument( view.Document ), rectanglePoints.startPoint );
    XYZ startAdjusted = _pointsAdjuster.Adjust( startPoint, view );
    XYZ endPoint = _coordinateTransformer.FromScreenToRevit( new UIDocument( view.Document ), rectanglePoints.endPoint );
    XYZ endAdjusted = _pointsAdjuster.Adjust( endPoint, view );
    return ( startAdjusted, endAdjusted );
  }

  private IList<Element> FindIntersectionBetweenElementsAndBoundingBox( View view, Rect3D boundRect3D, Transform transform )
  {
    // The permitted ids are gathered once, so the per-element filter below is a hash lookup and
    // not a fresh query.
    HashSet<ElementId> permittedIds = GetPermittedIds();
    return new FilteredElementCollector( view.Document, view.Id )
          .WhereElementIsNotElementType().Where( x=> permittedIds.Contains(x.Id) )
          .Where( x => AllPointsInsideBBox( x, view, boundRect3D, transform ) )
          .ToList();
  }

  private HashSet<ElementId> GetPermittedIds()
  {
    MainMode currentMode = IoCContainer.CurrentState.MainMode;
    switch( currentMode )
    {
      case MainMode.Start:
        return GetHighlightedTopoElementsIds();
      case MainMode.AddLines:
        return GetHighlightedLines();
    }

    // Modes other than Start and AddLines get an empty set, so no element passes the filter.
    return new HashSet<ElementId>();
  }

  private HashSet<ElementId> GetHighlightedLines()
  {
    IList<Reference> selectedModelCurvesElementsReferences = _selectionManager.GetHighlighted();
    // Only the element ids of the highlighted references are kept, and duplicates collapse in the
    // set.
    return new HashSet<ElementId>( selectedModelCurvesElementsReferences.Select( s => s.ElementId ) );
  }

  private HashSet<ElementId> GetHighlightedTopoElementsIds()
  {
    IList<IHighlightElement> highlightedTopoElements = _highlightedTopoElementsManager.GetHighlightedElements();
    return highlightedTopoElements.Select( s => s.GetMainElemId() ).ToHashSet();
  }

  private bool AllPointsInsideBBox( Element element, View view, Rect3D boundRect3D, Transform transform )
  {
    BoundingBoxXYZ? boundBoxXYZ = element.get_BoundingBox( view );
    if( boundBoxXYZ == null )
    {
      // An element with no bounding box in this view is never selected.
      return false;
    }

    // All eight corners are first moved into the view frame, then min/max are taken again, because
    // a rotation can swap which corner is smallest on each axis.
    IEnumerable<int> range = Enumerable.Range( 0, 2 );
    // Each of i, j and k is 0 or 1 and picks the min or max bound for one axis, which gives 2×2×2
    // combinations.
    List<XYZ> boundPoints = range.SelectMany( i => range.SelectMany( j => range.Select( k =>
                                      new XYZ( boundBoxXYZ.get_Bounds( i ).X, boundBoxXYZ.get_Bounds( j ).Y, boundBoxXYZ.get_Bounds( k ).Z ) ) ) )
                                 .Select( transform.OfPoint ).ToList();
    Rect3D elementRect3D = CreateRect3DForElement( boundPoints );
    return _higlightType.Equals(HiglightType.Intersects)
             ? boundRect3D.IntersectsWith( elementRect3D )
             : boundRect3D.Contains( elementRect3D );
  }

  private Rect3D CreateRect3DForElement( List<XYZ> boundPoints )
  {
    double minX = boundPoints.Min( x => x.X );
    double maxX = boundPoints.Max( x => x.X );
    double minY = boundPoints.Min( x => x.Y );
    double maxY = boundPoints.Max( x => x.Y );
    double minZ = boundPoints.Min( x => x.Z );
    double maxZ = boundPoints.Max( x => x.Z );

    // Width, height and depth are max minus min, so they are never negative, as Rect3D requires.
    return new Rect3D( minX, minY, minZ, maxX - minX, maxY - minY, maxZ - minZ );
  }

  private Rect3D CreateRect3D( (XYZ startPoint, XYZ endPoint) revitPoints, View view, Transform transform )
  {
    List<XYZ> boundPoints = new List<XYZ>() { revitPoints.startPoint, revitPoints.endPoint }
                           .Select( transform.OfPoint ).ToList();

    double minX = boundPoints.Min( x => x.X );
    double maxX = boundPoints.Max( x => x.X );
    double minY = boundPoints.Min( x => x.Y );
    double maxY = boundPoints.Max( x => x.Y );

    double startZ;
    double endZ;

    // The drag box is flat in the view's X and Y but is stretched 100000 units along the view axis
    // on one side of the start point. The side depends on whether the transform's Z basis matches
    // the reversed, normalized view direction.
    if( transform.BasisZ.IsAlmostEqualTo( view.ViewDirection.Negate().Normalize() ) )
    {
      startZ = -100000;
      endZ = 0;
    }
    else
    {
      startZ = 0;
      endZ = 100000;
    }

    XYZ startPoint = new XYZ( minX, minY, startZ );
    XYZ endPoint = new XYZ( maxX, maxY, endZ );

    return new Rect3D( startPoint.X, startPoint.Y, startPoint.Z,
                       endPoint.X - startPoint.X, endPoint.Y - startPoint.Y, endPoint.Z - startPoint.Z );
  }

  private Transform GetTransform( XYZ startPoint, View view )
  {
    // The frame has Z along the view direction, X along the right direction and Y equal to Z×X,
    // which makes it right-handed with its origin at the start point. Returning the inverse means
    // OfPoint maps model points into this frame, so the start point becomes (0,0,0).
    Transform transform = Transform.Identity;
    transform.BasisZ = view.ViewDirection.Normalize();
    transform.BasisX = view.RightDirection.Normalize();
    transform.BasisY = transform.BasisZ.CrossProduct( transform.BasisX ).Normalize();
    transform.Origin = startPoint;
    return transform.Inverse;
  }

  /// <summary>
  /// Contains needs the element's box to lie wholly inside the drag box, while Intersects accepts
  /// any overlap.
  /// </summary>
  private enum HiglightType
  {
    Contains,
    Intersects
  }
}
