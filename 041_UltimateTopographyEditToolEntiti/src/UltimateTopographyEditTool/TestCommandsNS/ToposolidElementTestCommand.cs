/*
 * Runs a manual Revit command that exercises the toposolid element wrapper. It builds a toposolid
 * from random points, wraps it as an ITopoElement, adds points to it and then deletes a chosen mix
 * of its vertices. All work happens inside a transaction group that is rolled back at the end, so
 * the model is left unchanged. Execute stores the document and UI application in fields that every
 * helper reads, so the helpers only work once Execute has set them.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.TestCommandsNS;

[Transaction(TransactionMode.Manual)]
public class ToposolidElementTestCommand : IExternalCommand
{
    /// <summary>
    /// Width and Height are halved for outer points and divided by 100 for internal points.
    /// Elevation bounds z and is also the start of the internal x and y range.
    /// </summary>
    private const int Width = 1000;
    private const int Height = 1000;
    private const int Elevation = 10;
    private Document _doc;
    private UIApplication _uiApp;

    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        _uiApp = commandData.Application;
        _doc = commandData.Application.ActiveUIDocument.Document;
        // The reference creator and properties manager are initialised before the test runs,
        // because CreateToposolid calls SetInitialProperties on the same properties manager.
        IoCContainer.ResolveMain<IReferenceToposolidCreator>().Init(_uiApp);
        IoCContainer.ResolveMain<IPropertiesManager>().Init(_uiApp);
        using TransactionGroup tg = new TransactionGroup(_doc);
        tg.Start(nameof(tg));
        MainTest();
        // Rolling back the group discards every transaction committed inside it, including the one
        // that creates the toposolid.
        tg.RollBack();

        return Result.Succeeded;
    }

    private void MainTest()
    {
        Toposolid toposolid = CreateToposolid(15);
        ITopoElement topoElement = CreateTopoElement(toposolid, false, false);
        // Points are added before deletion, so the delete step acts on the element after the
        // additions.
        AddPointsTests(topoElement);
        DeletePointsTest(topoElement);
    }
    private void DeletePointsTest(ITopoElement topoElement)
    {
        // Three interior, three edge and three corner vertex positions are wrapped as TopoPoint
        // objects and deleted in one call.
        List<ITopoPoint> points = GetPointsToDelete(topoElement, 3, 3, 3)
            .Select(xyz => new TopoPoint(_doc, xyz))
            .Cast<ITopoPoint>()
            .ToList();
        topoElement.DeleteTopoPointsMain(points);
    }
    private IList<XYZ> GetPointsToDelete(ITopoElement topoElement, int innerPointsCount, int borerPointsCount, int cornerPointsCount)
    {
        IList<XYZ> innerPoints = GetInnerPoints(topoElement, innerPointsCount);
        IList<XYZ> borderPoints = GetBorderPoints(topoElement, borerPointsCount);
        IList<XYZ> cornerPoints = GetCornerPoints(topoElement, cornerPointsCount);

        return innerPoints.Concat(borderPoints).Concat(cornerPoints).ToList();
    }
    private IList<XYZ> GetCornerPoints(ITopoElement topoElement, int count)
    {
        return GetPointsByTypeAndCount(topoElement, count, SlabShapeVertexType.Corner);
    }
    private IList<XYZ> GetBorderPoints(ITopoElement topoElement, int count)
    {
        return GetPointsByTypeAndCount(topoElement, count, SlabShapeVertexType.Edge);
    }
    private IList<XYZ> GetInnerPoints(ITopoElement topoElement, int count)
    {
        return GetPointsByTypeAndCount(topoElement, count, SlabShapeVertexType.Interior);
    }
    private IList<XYZ> GetPointsByTypeAndCount(ITopoElement topoElement, int count, SlabShapeVertexType vertexType)
    {
        using SlabShapeEditor editor = ((Toposolid)_doc.GetElement(topoElement.Id)).GetSlabShapeEditor();
        // Vertices are read from the shape editor. When the editor is off, it is enabled first and
        // the document is regenerated.
        if (!editor.IsEnabled)
        {
            editor.Enable();
            _doc.Regenerate();
        }
        // Take returns fewer than count positions when the slab has fewer vertices of that type.
        return editor.SlabShapeVertices.Cast<SlabShapeVertex>()
            .Where(x => x.VertexType.Equals(vertexType))
            .Take(count)
            .Select(s => s.Position)
            .ToList();
    }
    private void AddPointsTests(ITopoElement topoElement)
    {
        IList<XYZ> pointsToAdd = GetPointsToAdd(5, 3);
        topoElement.AddPointsMain(pointsToAdd);
    }
    private IList<XYZ> GetPointsToAdd(int internalCount, int outCount)
    {
        IList<XYZ> internalPoints = GetInternalPoints(internalCount);
        IList<XYZ> outerPoints = GetOuterPoints(outCount);
        return internalPoints.Concat(outerPoints).ToList();
    }
    private IList<XYZ> GetOuterPoints(int outCount)
    {
        // With Width and Height at 1000, the x and y bounds are 500 to 500. Random.Next returns
        // 500 when both bounds match, so these points get x 500 and y 500, with z from -10 to 9.
        return GeneratePoints(outCount, Width / 2, Width / 2, Height / 2, Height / 2, Elevation);
    }
    private IList<XYZ> GetInternalPoints(int internalCount)
    {
        // The x and y bounds are 10 to 10, so Random.Next gives 10 for both, while z still ranges
        // from -10 to 9.
        return GeneratePoints(internalCount, Elevation, Width / 100, Elevation, Height / 100, Elevation);
    }
    private ITopoElement CreateTopoElement(Toposolid toposolid, bool isPreview, bool isDelete)
    {
        return IoCContainer.ResolveMain<IToposolidElementCreator>().Create(_doc, toposolid, isPreview, isDelete);
    }
    private Toposolid CreateToposolid(int pointsCount)
    {
        using Transaction t = new Transaction(_doc);
        {
            // The failure preprocessor is attached before Start so that it is in place for the
            // transaction that creates the toposolid.
            ToposolidFailurePreProcessor failureHandler = new ToposolidFailurePreProcessor();
            failureHandler.Set(t);
            t.Start(nameof(CreateToposolid));

            // Here x and y are whole numbers from 0 to 19 and z runs from -10 to 9.
            IList<XYZ> points = GeneratePoints(pointsCount, 0, 20, 0, 20, Elevation);
            var levelId = GetLevelId();
            var typeId = GetTypeId();
            Toposolid toposolid = Toposolid.Create(_doc, points, typeId, levelId);
            t.Commit();

            // Properties and the interface manager are set up after Commit, once the toposolid
            // exists in the document.
            IoCContainer.ResolveMain<IPropertiesManager>().SetInitialProperties(toposolid.Id);
            Toposolid res = toposolid;
            IoCContainer.ResolveMain<IInterfaceManager>().Init(_uiApp, new ElementId(BuiltInCategory.OST_Toposolid));
            return res;
        }
    }
    private ElementId GetTypeId()
    {
        return new FilteredElementCollector(_doc)
            .OfClass(typeof(ToposolidType))
            .FirstElementId();
    }
    private ElementId GetLevelId()
    {
        return new FilteredElementCollector(_doc)
            .OfClass(typeof(Level))
            .FirstElementId();
    }
    private IList<XYZ> GeneratePoints(int pointsCount,
        int startWidth, int width, int startHeight, int height, int elevation)
    {
        // A new Random is made for each call. Enumerable.Range(1, pointsCount) yields pointsCount
        // candidates, and the comparer's result, called with 5 and true, is what is returned.
        Random random = new Random();
        List<XYZ> points = Enumerable.Range(1, pointsCount)
            .Select(_ => GetRandomPoint(random, startWidth, width, startHeight, height, elevation)).ToList();
        return IoCContainer.ResolveMain<IRTreeXYZComparer>().InitialiseAndDistinct(points, 5, true);
    }
    private XYZ GetRandomPoint(Random random, int startWidth, int width, int startHeight, int height, int elevation)
    {
        double x = GetRandomValue(random, startWidth, width);
        double y = GetRandomValue(random, startHeight, height);
        double z = GetRandomValue(random, -elevation, elevation);

        return new XYZ(x, y, z);
    }
    /// <summary>
    /// Random.Next includes start and excludes end, so values are whole numbers. For start 0 and
    /// end 20 they run from 0 to 19.
    /// </summary>
    private double GetRandomValue(Random random, int start, int end)
    {
        return random.Next(start, end);
    }
}
