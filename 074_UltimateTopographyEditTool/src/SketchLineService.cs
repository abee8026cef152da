/*
 * Finds the topography lines at a picked point's elevation, draws raised copies of them as sketch
 * lines, and returns the topo points the point manager derives from them. ProvidePoints(Document)
 * must run first, because it sets the document and the list of drawn line-set ids. Each
 * ProvidePoints(XYZ) call adds one line set to that list. The parameterless ProvidePoints deletes
 * the sets still present in the document and clears the list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchLineService(IPolylineSampler polylineSamplerParam, ILineSearcher lineSearcherParam, ITopoPointManager topoPointManagerParam, IInterfaceManager interfaceManagerParam, IGeometryResolver geometryResolverParam, IToleranceSettings toleranceSettingsParam  ) : ITopoPointProvider
{
    readonly IPolylineSampler polylineSamplerParam =
        polylineSamplerParam;

    readonly ILineSearcher lineSearcherParam = lineSearcherParam;
    readonly ITopoPointManager     topoPointManagerParam     = topoPointManagerParam;
    readonly IInterfaceManager                       interfaceManagerParam             = interfaceManagerParam;
    readonly IGeometryResolver                       geometryResolverParam                 = geometryResolverParam;
    readonly IToleranceSettings                      toleranceSettingsParam         = toleranceSettingsParam;
    IList<ElementId>       linesList;
    Document               doc;

    public IList<ITopoPoint> ProvidePoints(XYZ xyzParam)
    {
        var lines      = FindLinesAtElevation(xyzParam);
        DrawSketchLines(lines);
        return ManageLinePoints(lines);
    }

    public void ProvidePoints(Document docParam)
    {
        doc       = docParam;
        linesList = new List<ElementId>();
    }
    
    private void DrawSketchLines(IList<Line> listOfLinesParam)
    {
        // The copies are moved 0.1 up along Z, so the drawn lines sit just above the source lines.
        // The lines handed to the point manager stay unmoved.
        var translatedLines =
            listOfLinesParam.Select(l => l.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * 0.1)))
                            .ToList();
        
        interfaceManagerParam.SetLineStyle(translatedLines, InnerLineStyle.Sketch);
        
        ElementId linesSetId = geometryResolverParam.ResolveElement
        (
            translatedLines.Cast<GeometryObject>().ToList()
        );
        
        // The id is kept so DeleteLineSets can remove this set later.
        linesList.Add(linesSetId);
    }

    public void ProvidePoints() => DeleteLineSets();

    private void DeleteLineSets()
    {
        var lineSetsToDelete = GetExistingLineSetsFromDocument();
        // The list is cleared before deleting, so stale ids are dropped even when nothing valid is
        // left to delete.
        linesList = new List<ElementId>();

        if (!CollectionHelper.HasElements(lineSetsToDelete))
        {
            return;
        }

        // Deletion runs in its own transaction, which Dispose in finally rolls back if Delete
        // throws before Commit.
        Transaction deleteOldLineSetsTrans = new Transaction(doc);

        try
        {
            deleteOldLineSetsTrans.Start("Delete old line sets");

            doc.Delete(lineSetsToDelete);

            deleteOldLineSetsTrans.Commit();
        }
        finally
        {
            deleteOldLineSetsTrans.Dispose();
        }
    }

    private IList<ITopoPoint> ManageLinePoints(IList<Line> listOfLinesParam)
    {
        return topoPointManagerParam.ManagePoints(listOfLinesParam);
    }

    private IList<Line> FindLinesAtElevation(XYZ xyzParam)
    {
        // Each polyline sampled at the point's Z becomes a list of lines, one per point pair. The
        // searcher then picks from these groups using the full point.
        var listOfGroupedLines =
            polylineSamplerParam.SampleTopoPolylines(xyzParam.Z)
                                .Select(CreateLines)
                                .ToList();

        var result = FindLines(listOfGroupedLines, xyzParam);
        return result;
    }

    private IList<Line> FindLines(List<List<Line>> groupedLines, XYZ xyzParam) =>
        lineSearcherParam.FindLines(groupedLines, xyzParam);

    private List<Line> CreateLines(List<(XYZ, XYZ)> pairsOfPointsParam)
    {
        return pairsOfPointsParam.Select(CreateLine).Where(i=> i is not null).ToList();
    }
    
    private  Line CreateLine((XYZ, XYZ) pairOfPointsParam)
    {
        // Pairs closer than the minimum length become null and are filtered out, since
        // Line.CreateBound rejects lines that are too short. Example: with a minimum of 0.01,
        // points 0.005 apart give no line.
        bool checkParam = pairOfPointsParam.Item1.DistanceTo(pairOfPointsParam.Item2) <
                      toleranceSettingsParam.GetMinimumLength();
        
        return (checkParam)?null:Line.CreateBound(pairOfPointsParam.Item1, pairOfPointsParam.Item2);
    }
    
    private bool IsValidLineSet(ElementId elementIdParam)
    {
        if (elementIdParam == null)
        {
            return false;
        }

        // Null and InvalidElementId are rejected. Otherwise the element must still exist and be
        // valid, so a set that has already been removed is skipped.
        if (!elementIdParam.Equals(ElementId.InvalidElementId)) return doc.GetElement(elementIdParam)?.IsValidObject ?? false;
        return false;
    }
    
    List<ElementId> GetExistingLineSetsFromDocument()
    {
        return linesList.Where(IsValidLineSet).ToList();
    }
}
