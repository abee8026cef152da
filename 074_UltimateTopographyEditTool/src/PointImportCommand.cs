/*
 * Imports a list of points into the tool. ExecuteOperation takes the active document and gets
 * points from ImportListStarter. It removes near duplicates with the R-tree comparer and keeps
 * only the points the point manager accepts. It then wraps each point in a TopoPointMarker inside
 * a transaction and hands the list to the point editor. Nothing more happens when the import
 * yields no points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.Commands;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointImportCommand(ITopoPointEditor pointsFillerTabParam, ITopoPointManager removeSimilarOrWithinByTabInterfaceParam, IRTreeXYZComparer ırTreeXyzComparerParam, IEditCommandRunner editCommandRunnerParam) : IDocumentOperator
{
    readonly ITopoPointEditor pointsFillerTabParam = pointsFillerTabParam;

    readonly ITopoPointManager removeSimilarOrWithinByTabInterfaceParam =
        removeSimilarOrWithinByTabInterfaceParam;

    readonly IRTreeXYZComparer ırTreeXyzComparerParam     = ırTreeXyzComparerParam;
    readonly IEditCommandRunner   editCommandRunnerParam = editCommandRunnerParam;
    private  Document                        doc;

    public void ExecuteOperation(UIDocument uiDocParam)
    {
        SetDocument(uiDocParam);

        var importListPoints = ImportPoints();

        if (!importListPoints.Any())
        {
            return;
        }

        FilterAndFillPoints(importListPoints);
    }


    private void FilterAndFillPoints(IList<XYZ> toFillThemParam)
    {
        // Distinct runs first, with the fixed tolerance and flag shown. Each remaining point then
        // goes through ManagePoints, and only points for which it returns true are kept.
        var filteredListXyzs =ırTreeXyzComparerParam.InitialiseAndDistinct(toFillThemParam, 0.0032808398950131233, true)
            .Where(IsPointAccepted)
            .ToList();

        var toFillWithThesePoints = CreateTopoPoints(filteredListXyzs);

        pointsFillerTabParam.FillPoints(toFillWithThesePoints);
    }

    private IList<ITopoPoint> CreateTopoPoints(List<XYZ> xyzsParam)
    {
        Transaction toConvertGeneratedFromPointCatalogTrans = new Transaction(doc);

        try
        {
            toConvertGeneratedFromPointCatalogTrans.Start("Convert generated from point catalog");
            
            // ToList forces every TopoPointMarker to be built here, between Start and Commit; a
            // lazy query would build them after the transaction ends.
            var toDisplayInThePointsFillingTab = xyzsParam.
                Select(s=>new TopoPointMarker(doc, s)).
                Cast<ITopoPoint>().ToList();
            
            toConvertGeneratedFromPointCatalogTrans.Commit();
            return toDisplayInThePointsFillingTab;
        }
        finally
        {
            // If a marker constructor throws, Commit is skipped and Dispose rolls the started
            // transaction back.
            toConvertGeneratedFromPointCatalogTrans.Dispose();
        }
    }

    private IList<XYZ> ImportPoints()
    {
        var importListStarter = new ImportListStarter(doc, true);
        
        // A failed Init returns an empty list, which ExecuteOperation treats as nothing to import.
        if (!importListStarter.Init())
        {
            return new List<XYZ>();
        }
        importListStarter.Start();

        return importListStarter.Points;
    }


    private void SetDocument(UIDocument uiDocumentParam)
    {
        this.doc = uiDocumentParam.Document;
    }

    private bool IsPointAccepted(XYZ i) => removeSimilarOrWithinByTabInterfaceParam.ManagePoints(i);
}
