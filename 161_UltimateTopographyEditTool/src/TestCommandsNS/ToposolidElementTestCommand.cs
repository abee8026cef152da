/*
 * Runs a Revit test inside a transaction group: it builds a toposolid from random points, adds
 * more random points, then deletes a mix of interior, edge and corner vertices, and finally rolls
 * everything back. Execute first initialises the container-resolved services it needs, stores the
 * document and application in fields, and then calls MainTest. The helper methods pass coordinates
 * as integers in feet, bounded by the Width, Height and Elevation constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;

namespace UltimateTopographyEditTool.TestCommandsNS
{
    /// <summary>
    /// Команда для тестирования <see cref="Toposolid"/>.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ToposolidElementTestCommand : IExternalCommand
    {
        #region Поля и свойства

        /// <summary>
        /// Width is used both as the coordinate extent and as the number of random points for the
        /// initial toposolid, and Height is not read by the shown methods.
        /// </summary>
        private const int Width = 1000;
        private const int Height = 1000;
        private const int Elevation = 10;

        /// <summary>
        /// Both fields are set in Execute before MainTest runs, and every helper reads them, so the
        /// helpers cannot be called on their own.
        /// </summary>
        private Document _doc;
        private UIApplication _uiApp;

        #endregion

        #region Методы

        /// <inheritdoc/>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _uiApp = commandData.Application;
                        
            // These Init calls take the application before the document is read, and before any
            // service is used in the tests.
            IoCContainer.ResolveMain<Entities.CommonToolsNS.ReferenceToposolidCreatorNS.IReferenceToposolidCreator>().Init(commandData.Application);
            IoCContainer.ResolveMain<Entities.MainPropertiesNS.PropertiesManagerNS.IPropertiesManager>().Init(commandData.Application);

            _doc = commandData.Application.ActiveUIDocument.Document;

            using TransactionGroup transactionGroup = new TransactionGroup(_doc);
            // The group wraps the inner transaction committed in CreateToposolid, so its RollBack
            // undoes that commit and every later edit, leaving the model unchanged.
            transactionGroup.Start("Test transaction group");

            MainTest();

            transactionGroup.RollBack();

            // Returning Cancelled after the rollback reports that the command left no changes.
            return Result.Cancelled;
        }
                

        private void MainTest()
        {
            Toposolid toposolid = CreateToposolid(Width);
            // The two true flags are passed to the creator as isPreview and isDelete.
            Common.DTO.TopoElementNS.ITopoElement topoElement = CreateTopoElement(toposolid, true, true);

            // Adding runs before deleting, so the vertices chosen for deletion are read from the
            // shape after the points were added.
            AddPointsTests(topoElement);

            DeletePointsTest(topoElement);
        }

        private void DeletePointsTest(Common.DTO.TopoElementNS.ITopoElement topoElement)
        {
            // The counts ask for 100 interior, 10 edge and 1 corner vertex, and each position is
            // wrapped as a TopoPoint with the flag set to false.
            var points = GetPointsToDelete(topoElement, 100, 10, 1)
                .Select(s => new Entities.CommonToolsNS.TopoPointNS.TopoPoint(_doc, s, false))
                .Cast<Entities.CommonToolsNS.TopoPointNS.ITopoPoint>().ToList();

            topoElement.DeleteTopoPointsMain(points);
        }

        private IList<XYZ> GetPointsToDelete(Common.DTO.TopoElementNS.ITopoElement topoElement, int innerPointsCount, int borerPointsCount, int cornerPointsCount)
        {
            var innerPoints = GetInnerPoints(topoElement, innerPointsCount);
            var borderPoints = GetBorderPoints(topoElement, borerPointsCount);
            var cornerPoints = GetCornerPoints(topoElement, cornerPointsCount);

            return innerPoints.Concat(borderPoints).Concat(cornerPoints).ToList();
        }

        private IList<XYZ> GetCornerPoints(Common.DTO.TopoElementNS.ITopoElement topoElement, int count) 
        {
            return GetPointsByTypeAndCount(topoElement, count, SlabShapeVertexType.Corner);
        }

        private IList<XYZ> GetBorderPoints(Common.DTO.TopoElementNS.ITopoElement topoElement, int count)
        {
            return GetPointsByTypeAndCount(topoElement, count, SlabShapeVertexType.Edge);
        }

        private IList<XYZ> GetInnerPoints(Common.DTO.TopoElementNS.ITopoElement topoElement, int count)
        {
            return GetPointsByTypeAndCount(topoElement, count, SlabShapeVertexType.Interior);
        }

        private IList<XYZ> GetPointsByTypeAndCount(Common.DTO.TopoElementNS.ITopoElement topoElement, int count, SlabShapeVertexType vertexType)
        {
            using var editor = (_doc.GetElement(topoElement.Id) as Toposolid).GetSlabShapeEditor();
            // A disabled editor is enabled and the document regenerated, so that SlabShapeVertices
            // holds the current vertices before they are read.
            if (editor.IsEnabled == false)
            {
                editor.Enable();
                _doc.Regenerate();
            }
                        
            // Take returns fewer than count when the shape has fewer vertices of this type, and
            // never throws for a shortfall.
            var vertexes = editor.SlabShapeVertices.Cast<SlabShapeVertex>().Where(x => x.VertexType.Equals(vertexType)).Take(count);
                
            return vertexes.Select(s => s.Position).ToList();
        }

        private void AddPointsTests(Common.DTO.TopoElementNS.ITopoElement topoElement) 
        {
            // This adds 100 points from the inner range and 1 from the outer range.
            var points = GetPointsToAdd(100, 1);
            topoElement.AddPointsMain(points);
        }

        private IList<XYZ> GetPointsToAdd(int internalCount, int outCount)
        {
            var internalPoints = GetInternalPoints(internalCount);
            var outerPoints = GetOuterPoints(outCount);

            return internalPoints.Concat(outerPoints).ToList();
        }

        private IList<XYZ> GetOuterPoints(int outCount)
        {
            // Random.Next excludes its upper bound, so x and y fall in [1000, 2000) and z in [-10,
            // 10).
            return GeneratePoints(outCount, Width, Width + Width, Width, Width + Width, Elevation);
        }

        private IList<XYZ> GetInternalPoints(int internalCount)
        {
            // x and y fall in [10, 990), which keeps these points at least 10 feet inside the
            // lower 1000 by 1000 square.
            return GeneratePoints(internalCount, Elevation, Width - 10, Elevation, Width - 10, Elevation);
        }

        private Common.DTO.TopoElementNS.ITopoElement CreateTopoElement(Toposolid toposolid, bool isPreview, bool isDelete) 
        {
            return IoCContainer.ResolveMain<IToposolidElementCreator>().Create(_doc, toposolid, isPreview, isDelete);
        }

        private Toposolid CreateToposolid(int pointsCount)
        {
            using Transaction transaction = new Transaction(_doc); 

            // The failure preprocessor is attached before Start, so it is in place when the
            // transaction begins and when the toposolid is created.
            new Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS.ToposolidFailurePreProcessor().Set(transaction);

            transaction.Start("Test command");

            // The initial points cover x and y in [1, 2000), which contains the ranges used later
            // for the added points.
            var points = GeneratePoints(pointsCount, 1, 2 * Width, 1, 2 * Width, Elevation);

            var levelId = GetLevelId();
            var id = GetTypeId();

            // The type and level are the first ToposolidType and first Level found by the
            // collectors, so the document must contain at least one of each.
            var toposolid = Toposolid.Create(_doc, points, id, levelId);

            IoCContainer.ResolveMain<Entities.MainPropertiesNS.PropertiesManagerNS.IPropertiesManager>().SetInitialProperties(toposolid.Id);

            IoCContainer.ResolveMain<Entities.CommonToolsNS.InterfaceManagerNS.IInterfaceManager>().Init(_uiApp, new ElementId(BuiltInCategory.OST_Toposolid));

            // The commit is needed so that later steps, which open the shape editor and wrap the
            // element, work on a created element.
            transaction.Commit();

            return toposolid;
        }

        private ElementId GetTypeId()
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(ToposolidType)).FirstElementId();
        }

        private ElementId GetLevelId()
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(Level)).FirstElementId();
        }

        private IList<XYZ> GeneratePoints(int pointsCount, int startWidth, int width, int startHeight, int height, int elevation) 
        {
            // A new Random is made on each call and shared by all points of that call.
            var random = new Random();

            var points = Enumerable.Range(1, pointsCount).Select(s => GetRandomPoint(random, startWidth, width, startHeight, height, elevation)).ToList();

            // The random list is returned only after passing through the comparer with a tolerance
            // of 10 feet.
            return IoCContainer.ResolveMain<Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer>().InitialiseAndDistinct(points, tolerance: 10, true);
        }

        private XYZ GetRandomPoint(Random random, int startWidth, int width, int startHeight, int height, int elevation)
        {
            var x = GetRandomValue(random, startWidth, width);
            var y = GetRandomValue(random, startHeight, height);
            var z = GetRandomValue(random, -elevation, elevation);

            return new XYZ(x, y, z);
        }

        private double GetRandomValue(Random random, int start, int end)
        {
            // Next returns an integer, so every coordinate is a whole number of feet, and it
            // throws when start is greater than end.
            return random.Next(start, end);
        }

        #endregion
    }
}
