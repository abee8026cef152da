/*
 * Selects elements in a Revit view that lie under a rectangle dragged on screen. The two screen
 * corners are turned into model points and then moved into a frame aligned with the view, with its
 * origin at the first corner, so the rectangle becomes an axis-aligned 3D box. Only elements
 * highlighted by the current mode are tested. Each one's view bounding box is moved into the same
 * frame and compared with the rectangle box. The drag direction, stored at the start of each call,
 * decides whether an element must be fully enclosed or only touched.
 */
namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.BoundingBoxIntersectorNS;

using System.Windows.Media.Media3D;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Common.EnumsNS;
using CommonToolsNS.HighlightedPointsManagerNS;
using IoC;
using PointsSelectorNS.CoordinateTransformerNS;
using PointsSelectorNS.PointsAdjusterNS;
using AddLinesNS.SelectionManagerNS;
using Point = System.Drawing.Point;

/// <inheritdoc />
internal class BoundingBoxIntersector:IBoundingBoxIntersector
{
    private readonly ICoordinateTransformer _coordinateTransformer;
    private readonly IPointsAdjuster _pointsAdjuster;
    private readonly ISelectionManager _selectionManager;
    private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
    /// <summary>
    /// Set on each call in GetUnderRectangle and read later by AllPointsInsideBBox, so it must be
    /// assigned before filtering runs.
    /// </summary>
    private HiglightType _higlightType;

    /// <inheritdoc />
    public BoundingBoxIntersector(ICoordinateTransformer coordinateTransformer, IPointsAdjuster pointsAdjuster, ISelectionManager selectionManager, IHighlightedTopoElementsManager highlightedTopoElementsManager)
    {
        _coordinateTransformer = coordinateTransformer;
        _pointsAdjuster = pointsAdjuster;
        _selectionManager = selectionManager;
        _highlightedTopoElementsManager = highlightedTopoElementsManager;
    }

    /// <inheritdoc />
    public IList<Element> GetUnderRectangle(View view, (Point, Point) rectanglePoints)
    {
        try
        {
            // A left-to-right drag gives Contains. A right-to-left drag, or one whose corners
            // share the same X, gives Intersects.
            _higlightType = GetHighlightType(rectanglePoints);
            (XYZ, XYZ) revitPoints = GetRevitPoints(rectanglePoints, view);
            // The first corner becomes the frame origin, so once transformed it lands at (0,0,0).
            Transform transform = GetTransform(revitPoints.Item1, view);
            Rect3D boundRect3D = CreateRect3D(revitPoints, view, transform);
            return FindIntersectionBetweenElementsAndBoundingBox(view, boundRect3D, transform);
        }
        catch (Exception)
        {
            // Any failure, from coordinate conversion through filtering, gives an empty selection
            // instead of an exception.
            return new List<Element>();
        }
    }
    
    private HiglightType GetHighlightType((Point, Point) rectanglePoints)
    {
        if (rectanglePoints.Item1.X < rectanglePoints.Item2.X)
        {
            return HiglightType.Contains;
        }

        return HiglightType.Intersects;
    }

    private (XYZ, XYZ) GetRevitPoints((Point, Point) rectanglePoints, View view)
    {
        // A new UIDocument wraps the view's document for each conversion, and each converted point
        // is then adjusted against the view before use.
        XYZ firstPoint = _coordinateTransformer.FromScreenToRevit(new UIDocument(view.Document), rectanglePoints.Item1);
        XYZ firstAdjustedPoint = _pointsAdjuster.Adjust(firstPoint, view);
        
        XYZ secondPoint = _coordinateTransformer.FromScreenToRevit(new UIDocument(view.Document), rectanglePoints.Item2);
        XYZ secondAdjustedPoint = _pointsAdjuster.Adjust(secondPoint, view);

        return (firstAdjustedPoint, secondAdjustedPoint);
    }

    private IList<Element> FindIntersectionBetweenElementsAndBoundingBox(View view, Rect3D boundRect3D, Transform transform)
    {
        // Built once per call, so the filter for each element is a set lookup.
        HashSet<ElementId> permittedIds = GetPermittedIds();

        // Narrowed first to non-type elements visible in this view, then to permitted ids, and
        // only then to the more costly geometric test.
        return new FilteredElementCollector(view.Document, view.Id)
            .WhereElementIsNotElementType()
            .Where(x => permittedIds.Contains(x.Id))
            .Where(x => AllPointsInsideBBox(x, view, boundRect3D, transform)).ToList();
    }

    private HashSet<ElementId> GetPermittedIds()
    {
        MainMode mainMode = IoCContainer.CurrentState.MainMode;
        switch (mainMode)
        {
            case MainMode.StartMode:
                return GetHighlightedTopoElementsIds();
            case MainMode.AddLinesMode:
                return GetHighlightedLines();
            // In any other mode the set is empty, so no element passes and the result is empty.
            default:
                return new HashSet<ElementId>();
        }
    }
    
    private HashSet<ElementId> GetHighlightedLines()
    {
        IList<Reference> highlightedReferences = _selectionManager.GetHighlighted();
        // Several references to the same element collapse into a single id.
        return new HashSet<ElementId>(highlightedReferences.Select(s => s.ElementId));
    }

    private HashSet<ElementId> GetHighlightedTopoElementsIds()
    {
        IList<IHighlightElement> highlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();
        return highlightedElements.Select(s => s.GetMainElemId()).ToHashSet();
    }


    private bool AllPointsInsideBBox(Element element, View view, Rect3D boundRect3D, Transform transform)
    {
        BoundingBoxXYZ? bbox = element.get_BoundingBox(view);

        // An element with no bounding box in this view is never selected.
        if (bbox == null)
        {
            return false;
        }

        // get_Bounds(0) is the box Min and get_Bounds(1) is its Max. All eight corners built from
        // them are mapped into the view frame before the element's extent is rebuilt from them.
        IEnumerable<int> range = Enumerable.Range(0, 2);
        List<XYZ> boundPoints = range.SelectMany(i => range.SelectMany(j => range.Select(k =>
                new XYZ(bbox.get_Bounds(i).X, bbox.get_Bounds(j).Y, bbox.get_Bounds(k).Z))))
            .Select(transform.OfPoint).ToList();

        // The transformed corners need not be axis-aligned in the view frame, so the minimum and
        // maximum on each axis rebuild a box that encloses them.
        Rect3D elemRect3D = CreateRect3DForElement(boundPoints);

        if (_higlightType.Equals(HiglightType.Intersects))
        {
            return boundRect3D.IntersectsWith(elemRect3D);
        }

        return boundRect3D.Contains(elemRect3D);
    }

    private Rect3D CreateRect3DForElement(List<XYZ> boundPoints)
    {
        double minX = boundPoints.Min(x => x.X);
        double maxX = boundPoints.Max(x => x.X);
        double minY = boundPoints.Min(x => x.Y);
        double maxY = boundPoints.Max(x => x.Y);
        double minZ = boundPoints.Min(x => x.Z);
        double maxZ = boundPoints.Max(x => x.Z);

        // Rect3D takes a corner plus sizes. For example, X from -2 to 3 becomes X = -2 with SizeX
        // = 5.
        return new Rect3D(minX, minY, minZ, maxX - minX, maxY - minY, maxZ - minZ);
    }

    private Rect3D CreateRect3D((XYZ, XYZ) revitPoints, View view, Transform transform)
    {
        // Example: if the corners map to (0,0,0) and (5,-3,0), the box spans X 0..5 and Y -3..0,
        // which gives Rect3D(0, -3, minZ, 5, 3, 90).
        List<XYZ> modifiedPoints = new()
        {
            revitPoints.Item1,
            revitPoints.Item2
        }.Select(transform.OfPoint).ToList();

        double minX = modifiedPoints.Min(x => x.X);
        double maxX = modifiedPoints.Max(x => x.X);
        double minY = modifiedPoints.Min(x => x.Y);
        double maxY = modifiedPoints.Max(x => x.Y);

        double minZ;
        double maxZ;

        // The rectangle has no depth of its own, so Z gets a fixed span of 90 units on one side of
        // the origin. The side depends on whether the frame's Z axis matches the reversed view
        // direction.
        if (transform.BasisZ.IsAlmostEqualTo(view.ViewDirection.Negate().Normalize()))
        {
            minZ = -90;
            maxZ = 0;
        }
        else
        {
            minZ = 0;
            maxZ = 90;
        }

        XYZ minPoint = new(minX, minY, minZ);
        XYZ maxPoint = new(maxX, maxY, maxZ);

        return new Rect3D(minPoint.X, minPoint.Y, minPoint.Z, maxPoint.X - minPoint.X, maxPoint.Y - minPoint.Y,
            maxPoint.Z - minPoint.Z);
    }

    private Transform GetTransform(XYZ startPoint, View view)
    {
        Transform result = Transform.Identity;
        result.BasisZ = view.ViewDirection.Normalize();
        result.BasisX = view.RightDirection.Normalize();
        // Z crossed with X gives the third axis of a right-handed frame, and normalizing keeps the
        // basis orthonormal.
        result.BasisY = (result.BasisZ.CrossProduct(result.BasisX)).Normalize();
        result.Origin = startPoint;

        // The transform as built maps view-frame coordinates to model coordinates. Its inverse is
        // returned so that model points are mapped into the view frame.
        return result.Inverse;
    }

    /// <summary>
    /// Contains requires the element box to lie fully inside the rectangle box, while Intersects
    /// accepts any overlap.
    /// </summary>
    private enum HiglightType
    {
        Contains,
        Intersects
    }
}
