/*
 * Reads a list of points through ImportListStarter for the active document and turns them into
 * profile points. OpenDocument stores the document first, because ReadPoints, CreatePoint and
 * RebuildCurveIndex all use it. An empty read only commits the segment manager. Otherwise the
 * points pass through the R-tree comparer, the segment manager's validity check and the point
 * factory. They then go to the profile editor, the curve index is rebuilt in a transaction, and
 * the main view is shown.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ImportListHandler : IDocumentOpener
{
    private readonly IProfileEditor profileEditor;
    private readonly ISegmentManager segmentManager;
    private readonly IRTreeXYZComparer rTreeComparer;
    private readonly IPointFactory pointFactory;
    private readonly IViewController viewController;
    private readonly ICurveIndex curveIndex;

    private Document document;

    public ImportListHandler(
        IProfileEditor pointSolidDictionaryCreator,
        ISegmentManager xyzComparer,
        IRTreeXYZComparer rTreeXYZComparer,
        IPointFactory importListPointToPointSolidAdapter,
        IViewController mainModeChanger,
        ICurveIndex exceptionMessageShower)
    {
        this.profileEditor = pointSolidDictionaryCreator;
        this.segmentManager = xyzComparer;
        this.rTreeComparer = rTreeXYZComparer;
        this.pointFactory = importListPointToPointSolidAdapter;
        this.viewController = mainModeChanger;
        this.curveIndex = exceptionMessageShower;
    }

    public void OpenDocument(UIDocument uiDocument)
    {
        SetDocument(uiDocument);

        var points = ReadPoints();

        // This branch is also reached when Init fails, since ReadPoints then returns an empty
        // list. On this path the curve index is not rebuilt and the view does not change.
        if (!points.Any())
        {
            segmentManager.Commit();
            return;
        }

        ImportPoints(points);
    }

    private void ImportPoints(IList<XYZ> importedPoints)
    {
        // InitialiseAndDistinct gets 0.0032808398950131233 and true; ArePointsValid in
        // TopographyEditController requires the same distance between a picked pair. The first
        // ToList makes every IsValidPoint check finish before any CreatePoint call runs.
        List<IProfilePoint> profilePoints = rTreeComparer.InitialiseAndDistinct(importedPoints, 0.0032808398950131233, true)
                                                         .Where(IsValidPoint)
                                                         .ToList()
                                                         .Select(CreatePoint)
                                                         .ToList();

        profileEditor.HandlePointRemoval(profilePoints);

        RebuildCurveIndex();

        viewController.ShowMainView();
    }

    private IList<XYZ> ReadPoints()
    {
        var pointListStarter = new ImportList.Commands.ImportListStarter(document, true);

        if (!pointListStarter.Init())
        {
            return new List<XYZ>();
        }

        pointListStarter.Start();

        var points = pointListStarter.Points;
        return points;
    }

    private void SetDocument(UIDocument uiDocument)
    {
        document = uiDocument.Document;
    }

    private void RebuildCurveIndex()
    {
        using Transaction Transaction = new Transaction(document);
        // If Rebuild throws, the using block disposes the transaction while it is still started,
        // and Revit rolls it back.
        Transaction.Start(StringResolver.Lookup2(-1193621079));

        curveIndex.Rebuild();

        Transaction.Commit();
    }

    private bool IsValidPoint(Autodesk.Revit.DB.XYZ point)
    {
        return segmentManager.IsValidPoint(point);
    }

    private IProfilePoint CreatePoint(Autodesk.Revit.DB.XYZ point)
    {
        return pointFactory.CreatePoint(document, point, true);
    }
}
