/*
 * Merges several nested line contours into a single outer contour. A lone contour is simply
 * flattened. Otherwise, inside a transaction that is rolled back on success, the builder creates
 * elements for the contours in a fresh view and takes their combined bounding rectangle, centred
 * on the origin. It then places a floor of that shape on a new level, passes the ids to a view
 * colorizer, and reads the lines of an entity created for the floor. The rollback discards all the
 * Revit changes, so only the returned EnvLines survive. ToCurveLoop separately turns a list of
 * lines into a closed CurveLoop.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class RevitSurfaceBuilder : ICurveLoopBuilder
{
    private readonly IViewFactory _generatePointsCreator;
    private readonly IElementExtractor _elementCreator;
    private readonly IViewColorizer _elementDeletor;
    private readonly IViewNameResolver _nameCreator;
    private readonly IEntityFactory _elementViewsUpdator;
    private readonly INewLogger _logger;
    /// <summary>
    /// Set by Initialize at the start of every multi-contour BuildCurveLoops call. The private
    /// helpers read it, so they must run after Initialize.
    /// </summary>
    private Document _document;
    private bool _isInitialized;

    public RevitSurfaceBuilder(IViewFactory generatePointsCreator, IElementExtractor elementCreator, IViewColorizer elementDeletor, IViewNameResolver nameCreator, IEntityFactory elementViewsUpdator, INewLogger logger)
    {
        _generatePointsCreator = generatePointsCreator;
        _elementCreator = elementCreator;
        _elementDeletor = elementDeletor;
        _nameCreator = nameCreator;
        _elementViewsUpdator = elementViewsUpdator;
        _logger = logger;
    }
    public IList<EnvLine> BuildCurveLoops(Document revitDocument, IList<IList<IList<EnvLine>>> contours, bool isReal = false)
    {
        // A single contour needs no document work: its line lists are concatenated in order.
        if (contours.Count == 1)
        {
            return contours.First().SelectMany(x => x).ToList();
        }
        Initialize(revitDocument, isReal);
        // Revit allows document changes only inside a started transaction. Rolling it back removes
        // the view, elements, level and floor created along the way.
        var transaction = new Transaction(_document);
        try
        {
            transaction.Start("Temporary Transaction");
            // The lines are gathered before the rollback, while the elements they come from still
            // exist.
            var lines = InternalGetOuterContour(contours);
            transaction.RollBack();
            return lines.OfType<EnvLine>().ToList();
        }
        finally
        {
            // Disposing in finally releases the transaction even when an exception skips the
            // rollback.
            transaction.Dispose();
        }
    }

    /// <summary>
    /// Connects the start point of each non-null underlying Line to the next start point, and the
    /// last one back to the first. For example, starts A, B and C give AB, BC and CA. Any
    /// exception, such as Line.CreateBound rejecting two coincident points, makes the result null.
    /// </summary>
    public CurveLoop ToCurveLoop(IList<EnvLine> outerContour)
    {
        try
        {
            var outerPoints = outerContour.Select(x => x.Line).Where(x => x != null).Select(x => x.GetEndPoint(0)).ToList();
            var outerCurve = new CurveLoop();
            for (int i = 0; i < outerPoints.Count; i++)
            {
                var startPoint = outerPoints[i];
                var endPointIndex = i == outerPoints.Count - 1 ? 0 : i + 1;
                var endPoint = outerPoints[endPointIndex];
                outerCurve.Append(Line.CreateBound(startPoint, endPoint));
            }

            return outerCurve;
        }
        catch
        {
            return null;
        }
    }

    private void Initialize(Document revitDocument, bool isReal)
    {
        _document = revitDocument;
        _isInitialized = isReal;
    }
    /// <summary>
    /// Any stage that produces nothing (no elements, no bounding boxes, no entity) ends the process
    /// with an empty list.
    /// </summary>
    private IList<IRevitLine> InternalGetOuterContour(IList<IList<IList<EnvLine>>> contours)
    {
        var view = GetView();
        var createdElements = CreateElements(view, contours);
        if (!createdElements.Any())
        {
            return new List<IRevitLine>();
        }

        // Regenerating updates the new elements, so their view bounding boxes can be read next.
        _document.Regenerate();
        var revitOuterContour = CreateOuterContour(createdElements, view);
        if (revitOuterContour == null)
        {
            return new List<IRevitLine>();
        }

        var newFloor = CreateFloor(revitOuterContour);
        _document.Regenerate();
        DeleteElements(view, createdElements, newFloor);
        var contourName = GetFloorContourName(view);
        var faceReference = _elementViewsUpdator.CreateEntity(_document, contourName, newFloor.Id);
        if (faceReference == null)
        {
            return new List<IRevitLine>();
        }

        var lines = GetFloorLines(faceReference, revitOuterContour);
        return lines;
    }

    /// <summary>
    /// Returns only the EnvLine items that the entity exposes.
    /// </summary>
    private IList<IRevitLine> GetFloorLines(SurfaceLoop faceReference, CurveLoop revitOuterContour)
    {
        var envLines = revitOuterContour.Select(x => new EnvLine(x));
        return faceReference.GetLines().Where(x => x is EnvLine).ToList();
    }

    private string GetFloorContourName(View view)
    {
        return _nameCreator.ResolveViewName(view, "toRemove");
    }

    /// <summary>
    /// The created elements and the floor are handed to the view colorizer together, then the
    /// document is regenerated.
    /// </summary>
    private void DeleteElements(View view, IList<Element> createdElements, Element floor)
    {
        var elementIds = createdElements.Select(x => x.Id).ToList();
        elementIds.Add(floor.Id);
        _elementDeletor.ApplyToView(view, elementIds);
        _document.Regenerate();
    }

    private Element CreateFloor(CurveLoop revitOuterContour)
    {
        var newLevel = CreateLevel();
        var outerCurve = new CurveArray();
        foreach (Curve curve in revitOuterContour)
        {
            outerCurve.Append(curve);
        }
        // The floor uses the document's default floor type, and the false argument makes it
        // non-structural.
        return _document.Create.NewFloor(outerCurve, _document.GetElement(_document.GetDefaultElementTypeId(ElementTypeGroup.FloorType)) as FloorType, newLevel, false);
    }

    private Level CreateLevel()
    {
        var newLevel = Level.Create(_document, 0);
        return newLevel;
    }

    /// <summary>
    /// The union of all view bounding boxes, flattened to Z = 0, is shifted so that its centre is
    /// at the origin. Example: boxes (0,0)-(2,1) and (1,-1)-(3,4) span x 0..3 and y -1..4. The
    /// centre is (1.5,1.5), so the corners become (-1.5,-2.5), (1.5,-2.5), (1.5,2.5) and
    /// (-1.5,2.5).
    /// </summary>
    private CurveLoop CreateOuterContour(IList<Element> createdElements, View view)
    {
        var boundingBoxes = createdElements.Select(x => x.get_BoundingBox(view)).Where(x => x != null).ToList();
        if (!boundingBoxes.Any())
        {
            return null;
        }
        var extremums = boundingBoxes.Select(x => new EnvPoint(x.Min.X, x.Min.Y, 0)).ToList();
        var maximums = boundingBoxes.Select(x => new EnvPoint(x.Max.X, x.Max.Y, 0)).ToList();
        var minX = extremums.Min(x => x.X);
        var minY = extremums.Min(x => x.Y);
        var maxX = maximums.Max(x => x.X);
        var maxY = maximums.Max(x => x.Y);
        var outerRectangle = new List<XYZ>
        {
            new XYZ(minX, minY, 0),
            new XYZ(maxX, minY, 0),
            new XYZ(maxX, maxY, 0),
            new XYZ(minX, maxY, 0),
        };
        // The centre is the average of the four corners, which is the rectangle's midpoint.
        var center = outerRectangle.Aggregate((x, y) => x + y) / outerRectangle.Count;
        var convertedOuterRectangle = outerRectangle.Select(x => (x - center)).ToList();
        var outerCurve = new CurveLoop();
        for (int i = 0; i < convertedOuterRectangle.Count; i++)
        {
            var startPoint = convertedOuterRectangle[i];
            var endPointIndex = i == convertedOuterRectangle.Count - 1 ? 0 : i + 1;
            var endPoint = convertedOuterRectangle[endPointIndex];
            var convertedLine = Line.CreateBound(startPoint, endPoint);
            outerCurve.Append(convertedLine);
        }

        return outerCurve;
    }

    private View GetView()
    {
        var elementView = _generatePointsCreator.CreateView(_document, 0);
        return elementView;
    }

    private IList<Element> CreateElements(View view, IList<IList<IList<EnvLine>>> contours)
    {
        var elements = _elementCreator.CreateElements(_document, view, contours);
        return elements;
    }
}
