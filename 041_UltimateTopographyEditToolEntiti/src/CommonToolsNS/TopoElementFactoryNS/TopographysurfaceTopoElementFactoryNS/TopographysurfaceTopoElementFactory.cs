/*
 * Builds triangulation topo elements of type DirectShapeTSurface from Revit TopographySurface
 * elements. Points come from the points extractor, either as current reference points that are
 * deduplicated through the R-tree comparer, or as saved points that are used unchanged. Each
 * result wraps a new UIDocument over the surface's document. The public methods either look up an
 * existing surface by id, or first create a surface from raw points and then continue by its id.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using ElementId = Autodesk.Revit.DB.ElementId;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.TopographysurfaceTopoElementFactoryNS;

/// <summary>
/// Фабрика для создания ITopoElement из TopographySurface (DirectShape).
/// </summary>
internal partial class TopographysurfaceTopoElementFactory : ITopographysurfaceTopoElementFactory {
    /// <summary>
    /// Supplies the reference point sets read from a surface, for both the current and the saved
    /// case.
    /// </summary>
    private readonly IPointsExtractor _pointsExtractor;
    private readonly Entities.StoragesNS.TopographyCoordinateSystemStorageNS.ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
    /// <summary>
    /// Removes near-duplicate coordinates from the current points before triangulation.
    /// </summary>
    private readonly IRTreeXYZComparer _rTreeXyzComparer;

    public TopographysurfaceTopoElementFactory(IPointsExtractor pointsExtractor, Entities.StoragesNS.TopographyCoordinateSystemStorageNS.ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage,
        IRTreeXYZComparer rTreeXyzComparer) {
        _pointsExtractor = pointsExtractor;
        _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
        _rTreeXyzComparer = rTreeXyzComparer;
        }

    private ITopoElement CreateFromCurrentPoints(TopographySurface topographySurface) {
        var refPoints = _pointsExtractor.GetReferenceSurfacePointsForCreateNew(topographySurface);
        // 1e-10 is the tolerance handed to the comparer for treating two points as the same.
        var distinctCoords = _rTreeXyzComparer.InitialiseAndDistinct(refPoints, 1e-10,
            false);
        var topoElem = new TriangulationTopoElement(new UIDocument(topographySurface.Document), distinctCoords, false,
            false,
            TopoElemType.DirectShapeTSurface);

        return topoElem;
        }

    private ITopoElement CreateFromSavedPoints(TopographySurface topographySurface) {
        // Saved points skip the deduplication step that current points go through.
        var refPoints = _pointsExtractor.GetReferenceSurfacePointsForCreateFromSavedPoints(topographySurface);
        var topoElem = new TriangulationTopoElement(new UIDocument(topographySurface.Document), refPoints, false, false,
            TopoElemType.DirectShapeTSurface);

        return topoElem;
        }

    public ITopoElement? CreatePreviewTopoElement(Document? doc, ElementId? elemId) {
        // Returns null when the id does not resolve to a TopographySurface, so other element kinds
        // give no preview.
        if (doc.GetElement(elemId) is not TopographySurface topographySurface)
            return null;
        return CopyAndCreateElem(topographySurface);
        }

    public ITopoElement CreateTopoElement(Document doc, IList<XYZ>? points) {
        var topographySurface = CreateTopographySurfaceFromPoints(doc, points);
        // If surface creation failed, InvalidElementId is passed on instead of a null id.
        return CreateTopoElement(doc, topographySurface?.Id ?? ElementId.InvalidElementId);
        }

    private TopographySurface? CreateTopographySurfaceFromPoints(Document doc, IList<XYZ> points) {
        // Any exception from TopographySurface.Create, such as one raised for unusable points, is
        // swallowed here and turned into null.
        try {
            return TopographySurface.Create(doc, points);
            }
        catch {
            return null;
            }
        }

    private TopographySurface? GetTopographySurface(Document doc, ElementId elementId) {
        // Skips the lookup for an invalid id. A valid id of a non-topography element still yields
        // null through the "as" cast.
        if (elementId != ElementId.InvalidElementId)
            return doc.GetElement(elementId) as TopographySurface;

        return null;
        }
    }
