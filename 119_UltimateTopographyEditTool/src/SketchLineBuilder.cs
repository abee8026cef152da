/*
 * Builds sketch lines at a picked height, shows them in the model and turns them into profile
 * points. CreateSketchNodes asks the segment builder for coordinate pairs nearest the point's Z
 * and drops pairs shorter than the smoothing tolerance. It then has the line grouper reduce the
 * lines for that point, draws raised copies as a direct shape whose id is recorded, and converts
 * the unshifted lines through the segment manager. SetDocument must come first, and
 * DeleteCreatedSketches removes each recorded shape that still exists.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchLineBuilder : ISelectionProvider
{
    private readonly ISegmentBuilder _segmentBuilder;
    private readonly ILineGrouper _lineGrouper;
    private readonly ISegmentManager _segmentManager;
    private readonly IInterfaceManager _interfaceManager;
    private readonly IGeometryHost _geometryHost;
    private readonly IToleranceSettings _toleranceSettings;
    /// <summary>
    /// Ids of direct shapes drawn since the last SetDocument or DeleteCreatedSketches call.
    /// </summary>
    private IList<ElementId> _detailCurveIds;
    private Document _document;
    private UIDocument _uiDocument;

    public SketchLineBuilder(ISegmentBuilder segmentBuilder, ILineGrouper lineGrouper, ISegmentManager segmentManager,
        IInterfaceManager interfaceManager, IGeometryHost geometryHost, IToleranceSettings toleranceSettings)
    {
        _segmentBuilder = segmentBuilder;
        _lineGrouper = lineGrouper;
        _segmentManager = segmentManager;
        _interfaceManager = interfaceManager;
        _geometryHost = geometryHost;
        _toleranceSettings = toleranceSettings;
    }

    public IList<IProfilePoint> CreateSketchNodes(XYZ pPosition)
    {
        var linesOnView = GetLines(pPosition);

        VisibleLines(linesOnView);

        return CreateCoordPoints(linesOnView);
    }

    public void SetDocument(UIDocument uiDocument)
    {
        _uiDocument = uiDocument;
        _document = uiDocument.Document;
        _detailCurveIds = new List<ElementId>();
    }

    private void VisibleLines(IList<Line> lines)
    {
        // The copies are lifted 0.1 internal units along Z; only these display copies move, not
        // the lines converted into profile points.
        var transform = Transform.CreateTranslation(XYZ.BasisZ * 0.1);

        var curves = lines.Select(q => q.CreateTransformed(transform)).ToList();

        _interfaceManager.SetLineStyle(curves, InnerLineStyle.Sketch);

        var lineIds = _geometryHost.CreateDirectShape(curves.Cast<GeometryObject>().ToList());

        _detailCurveIds.Add(lineIds);
    }

    public void DeleteCreatedSketches()
    {
        var elementIds = _detailCurveIds.Where(IsExistingElement).ToList();

        // Cleared before the early return as well, so ids that no longer resolve are dropped along
        // with the rest.
        _detailCurveIds = new List<ElementId>();

        if (CollectionHelper.IsNullOrEmpty(elementIds))
        {
            return;
        }

        // Document.Delete and Regenerate need a transaction opened by the caller.
        _document.Delete(elementIds);
        _document.Regenerate();
    }

    private IList<IProfilePoint> CreateCoordPoints(IList<Line> lines)
    {
        return _segmentManager.ConvertLines(lines);
    }

    private IList<Line> GetLines(XYZ pPosition)
    {
        var closestYZCoords = _segmentBuilder.GetClosestLines(pPosition.Z);

        var resultLines = closestYZCoords.Select(AddNewLine).ToList();

        return _lineGrouper.GroupLines(resultLines, pPosition);
    }

    private List<Line> AddNewLine(List<(XYZ, XYZ)> coords)
    {
        return coords.Select(CreateLine).Where(q => q != null).ToList();
    }

    private Line CreateLine((XYZ, XYZ) coords)
    {
        // Example: with a smoothing factor of 0.05, a pair 0.03 apart gives null, and AddNewLine
        // filters it out.
        if (coords.Item1.DistanceTo(coords.Item2) < _toleranceSettings.GetSmoothingFactor())
        {
            return null;
        }

        return Line.CreateBound(coords.Item1, coords.Item2);
    }

    private bool IsExistingElement(ElementId elementId)
    {
        if (elementId is null)
        {
            return false;
        }

        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return false;
        }

        // Null ids, invalid ids, and deleted or otherwise invalidated elements all count as gone.
        return _document.GetElement(elementId)?.IsValidObject ?? false;
    }
}
