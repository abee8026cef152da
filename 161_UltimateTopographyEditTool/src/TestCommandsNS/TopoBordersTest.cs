/*
 * Lets the user pick an element, treats it as a TopographySurface and draws its border curves as
 * direct shapes in one transaction. Tolerances are first set on the IProjectTolerance service from
 * the IoC container. The borders come from TopographysurfaceInitialSketchDefiner, also resolved
 * from that container. A cancelled pick or a non-topography selection ends the command early with
 * Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Tests.ResultsViewNS;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.IoC;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.TopographysurfaceInitialSketchDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;

namespace UltimateTopographyEditTool.TestCommandsNS;

[Transaction(TransactionMode.Manual)]
public class TopoBordersTest : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var projectTolerance = IoCContainer.ResolveMain<IProjectTolerance>();
        projectTolerance.OutlineTolerance = 10;
        // MinLineLength takes the application's short-curve tolerance, the shortest curve length
        // Revit accepts.
        projectTolerance.MinLineLength = commandData.Application.Application.ShortCurveTolerance;

        var uiDoc = commandData.Application.ActiveUIDocument;
        var doc = uiDoc.Document;

        var topo = GeTopo(uiDoc);
        if (topo == null)
            return Result.Succeeded;


        var borders = GetBorders(topo);

        var directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();
        // The creator gets the document here, before Create is called inside the transaction.
        directShapeCreator.Init(doc);


        using var trans = new Transaction(doc);
        trans.Start("");
        // Curves are cast to GeometryObject because Create takes a list of that type.
        directShapeCreator.Create(borders.Cast<GeometryObject>().ToList());
        trans.Commit();

        return Result.Succeeded;
    }

    private IList<Curve> GetBorders(TopographySurface topo)
    {
        // Get returns a tuple; only its first item, the curve list, is used.
        return IoCContainer
            .ResolveMain<TopographysurfaceInitialSketchDefiner>()
            .Get(topo.Document, topo.Id).Item1;
    }

    private TopographySurface GeTopo(UIDocument uiDoc)
    {
        try
        {
            // PickObject throws when the user cancels; the catch turns that, and any other
            // exception, into null, and the as cast gives null for any element that is not a
            // TopographySurface.
            var obj = uiDoc.Selection.PickObject(ObjectType.Element);
            return uiDoc.Document.GetElement(obj) as TopographySurface;
        }
        catch
        {
            return null;
        }
    }
}
