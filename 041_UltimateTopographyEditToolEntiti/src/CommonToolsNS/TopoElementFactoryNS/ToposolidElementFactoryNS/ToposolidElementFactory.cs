/*
 * Builds topography elements backed by Revit Toposolids, either as a preview surface from an
 * existing element or as a new Toposolid made from a list of points. For a preview, a Toposolid
 * that already has a saved coordinate system is rebuilt from saved points. Otherwise the surface
 * comes from its current points plus points along its top-face border edges, and can then be
 * refined with edge intersection points from the aligner. New elements are created from points,
 * wrapped by the element creator, and then topped up with any input points the result lacks.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ToposolidNewPointsWillBeAddedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.ToposolidPointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSolidsAlignerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;
using ITopoElementFactory = UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.ITopoElementFactory;
using TriangulationTopoElement = UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS.TriangulationTopoElement;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.ToposolidElementFactoryNS;

/// <summary>
/// The constructor only stores the injected collaborators, so the factory keeps no state of its own
/// between calls.
/// </summary>
class ToposolidElementFactory : IToposolidElementFactory, ITopoElementFactory
{
    private readonly IReferenceToposolidCreator _referenceToposolidCreator;
    private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
    private readonly IToposolidPointsExtractor _toposolidPointsExtractor;
    private readonly ITopoSolidsAligner _topoSolidsAligner;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly IToposolidNewPointsWillBeAddedMessage _toposolidNewPointsWillBeAddedMessage;
    private readonly IToposolidElementCreator _toposolidElementCreator;

    public ToposolidElementFactory(IReferenceToposolidCreator referenceToposolidCreator,
        IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage,
        IToposolidPointsExtractor toposolidPointsExtractor,
        ITopoSolidsAligner topoSolidsAligner,
        IRTreeXYZComparer rTreeXyzComparer,
        IToposolidNewPointsWillBeAddedMessage toposolidNewPointsWillBeAddedMessage, 
        IToposolidElementCreator toposolidElementCreator)
    {
        _referenceToposolidCreator = referenceToposolidCreator;
        _toposolidCoordinateSystemStorage = toposolidCoordinateSystemStorage;
        _toposolidPointsExtractor = toposolidPointsExtractor;
        _topoSolidsAligner = topoSolidsAligner;
        _rTreeXyzComparer = rTreeXyzComparer;
        _toposolidNewPointsWillBeAddedMessage = toposolidNewPointsWillBeAddedMessage;
        _toposolidElementCreator = toposolidElementCreator;
    }

    public ITopoElement CreatePreviewTopoElement(Document doc, ElementId elemId)
    {
        return CreatePreviewFromPointsWithoutCreases(doc, elemId);
    }

    private ITopoElement CreatePreviewFromPointsWithoutCreases(Document doc, ElementId elemId)
    {
        // An invalid id gives an empty source triangulation instead of a failure, so the caller
        // still gets an element it can work with.
        if (elemId.Equals(ElementId.InvalidElementId)) 
            return new TriangulationTopoElement(
                new UIDocument(doc), new List<XYZ>(), true, true, TopoElemType.Source);

        // When the element is not a Toposolid, the cast gives null and the null is passed on as
        // the result.
        Toposolid? toposolid = doc.GetElement(elemId) as Toposolid;
        return GetReferenceSurfaceToposolid(toposolid);
    }

    private ITopoElement? GetReferenceSurfaceToposolid(Toposolid? toposolid)
    {
        if (toposolid == null) return null;

        // A missing saved coordinate system sends the Toposolid down the path that reads its
        // current geometry; otherwise the saved points are used.
        if (_toposolidCoordinateSystemStorage.Get(toposolid) == null)
            return CreateReferenceSurfaceToposolidFromCurrentToposolid(toposolid);

        return CreateReferenceSurfaceToposolidFromSavedPoints(toposolid);
    }

    private ITopoElement CreateReferenceSurfaceToposolidFromSavedPoints(Toposolid toposolid)
    {
        IList<XYZ> points = _toposolidPointsExtractor.GetReferenceSurfacePointsForCreateFromSavedPoints(toposolid);
        return new TriangulationTopoElement(
            new UIDocument(toposolid.Document), points, true, true, TopoElemType.Source);
    }

    private ITopoElement? CreateReferenceSurfaceToposolidFromCurrentToposolid(Toposolid toposolid)
    {
        // Only Modify mode asks the user first; when Post returns false, the method returns null
        // and builds nothing.
        StartMode startMode = IoCContainer.ResolveMain<ICurrentState>().StartMode;
        if (startMode.Equals(StartMode.Modify))
        {
            if (!PostMessage()) return null;
        }

        IList<XYZ> points = _toposolidPointsExtractor.GetCurrentElemPoints(toposolid);

        // Border points that are not already within tolerance of an existing point are added to
        // the current points, so the surface keeps the solid's outline.
        IList<XYZ> pointsToAddMissed = AddPointsWithTolerance(points, GetTopEdgesPoints(toposolid));
        UIDocument uiDoc = new(toposolid.Document);
        // This first triangulation, built with both flags false, acts only as an input for
        // alignment below.
        TriangulationTopoElement triToposolid = new(uiDoc, pointsToAddMissed, false, false, TopoElemType.Source);

        IList<XYZ> pointsFromEdges = _topoSolidsAligner.AlignByEdgeIntersectionPoints(toposolid, triToposolid);
        // When alignment finds no edge points, the first triangulation is reused as a
        // visualisation element with general point updates turned on.
        if (!pointsFromEdges.Any())
        {
            triToposolid.SetIsForVisualisation();
            triToposolid.UpdatePointsInGeneral = true;
            return triToposolid;
        }

        // Edge intersection points are merged into the outline-extended set with the same
        // tolerance before the final element is built.
        IList<XYZ> pointsWithTolerance = AddPointsWithTolerance(pointsToAddMissed, pointsFromEdges);
        
        return new TriangulationTopoElement(
            uiDoc, pointsWithTolerance, true, true, TopoElemType.Source);
    }

    private IList<XYZ> GetTopEdgesPoints(Toposolid toposolid)
    {
        // Collects edges from every top-face loop and keeps only those that occur exactly once
        // under Edge's default equality. Each kept edge is then tessellated into points.
        var edgesPoints = HostObjectUtils.GetTopFaces(toposolid)
            .Select(toposolid.GetGeometryObjectFromReference)
            .OfType<Face>()
            .SelectMany(s => s.EdgeLoops.Cast<EdgeArray>())
            .SelectMany(s => s.Cast<Edge>()) // EdgesPoints of toposolid
            .GroupBy(x => x)
            .Where(x => x.Count() == 1) // edges without neighbours
            .Select(s => s.Key.AsCurve())
            .SelectMany(s => s.Tessellate())
            .ToList();
        return edgesPoints;
    }

    /// <summary>
    /// Every call in this class uses the default tolerance, and the merge itself is done by the
    /// R-tree comparer.
    /// </summary>
    private IList<XYZ> AddPointsWithTolerance(IList<XYZ> points, IList<XYZ> newPoints, double tolerance = 0.0032808398950131233)
    {
        return _rTreeXyzComparer.AddPointsWithTolerance(points, newPoints, tolerance);
    }

    private bool PostMessage()
    {
        return _toposolidNewPointsWillBeAddedMessage.Post();
    }

    /// <summary>
    /// The Toposolid must exist before its points can be read and compared, so missed points are
    /// added only after the element has been created.
    /// </summary>
    public ITopoElement CreateTopoElement(Document doc, IList<XYZ> points)
    {
        Toposolid? toposolid = CreateTopoSolidFromPoints(doc, points);
        // When SmartCreate returns null, the invalid id leads CreateTopoElement to pass a null
        // Toposolid to the element creator.
        var topoElemId = toposolid != null ? toposolid.Id : ElementId.InvalidElementId;
        ITopoElement topoElement = CreateTopoElement(doc, topoElemId);
        AddMissedPoints(topoElement, points);
        return topoElement;
    }

    private void AddMissedPoints(ITopoElement topoElement, IList<XYZ> points)
    {
        var startPoints = topoElement.GetPoints();
        
        // GetMissed gets the requested points first and the element's points second; the result is
        // offered to the element, which may add only those it accepts as inside.
        IList<XYZ> missedPoints = IoCContainer.ResolveMain<IPointsComparer>()
            .GetMissed(points, startPoints);
        
        topoElement.TryToAddPointsInsideMain(missedPoints);
    }

    private Toposolid CreateTopoSolidFromPoints(Document doc, IList<XYZ> points)
    {
        // An empty curve-loop list is passed, so no boundary loops are supplied and only the
        // points shape the Toposolid.
        return _referenceToposolidCreator.SmartCreate(doc, points, new List<CurveLoop>());
    }

    public ITopoElement CreateTopoElement(Document doc, ElementId elementId)
    {
        Toposolid? toposolid = GetToposolid(doc, elementId);
        // The true flag is always passed, both for new elements and for ones looked up by id.
        return _toposolidElementCreator.Create(doc, toposolid, true);
    }

    private Toposolid? GetToposolid(Document doc, ElementId elementId)
    {
        // An invalid id yields null without a document lookup, and an element that is not a
        // Toposolid also yields null.
        if (elementId.Equals(ElementId.InvalidElementId)) return null;

        return doc.GetElement(elementId) as Toposolid;
    }
}
