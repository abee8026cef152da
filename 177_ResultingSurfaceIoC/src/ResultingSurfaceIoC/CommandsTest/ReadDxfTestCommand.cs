/*
 * Runs as a Revit command that scatters random copies of model groups inside a boundary taken from
 * group 0. The command's curves are indexed in an R-tree by their bounding boxes. Each placement
 * attempt picks a random point; if the point falls inside the boundary polygon, the attempt
 * rotates and moves a copy of the group there. The copy is kept only if none of its curves touch a
 * curve already indexed. Accepted copies are drawn as model curves and added to the tree, so later
 * attempts and later groups avoid them. SingleTestCommand holds separate helpers that build a
 * padded rectangle loop, turn border lines into triangles and draw triangle shapes inside
 * transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC.CommandsTest
{

    [Transaction(TransactionMode.Manual)]
    public class PolygonCreationTestExternalCommand : IExternalCommand
    {
        /// <summary>
        /// Both fields are filled by Initialization; DoCreate and the helpers read _document, so
        /// Initialization must run first.
        /// </summary>
        Autodesk.Revit.UI.UIApplication _application;
        Autodesk.Revit.DB.Document _document;
        /// <summary>
        /// Any exception from DoCreate is shown in a dialog with its message and stack trace, and
        /// the command still returns Succeeded.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
           
            Initialization(commandData);
            try
            {
                DoCreate();
            }
            catch (System.Exception ex)
            {
                Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog("Отладка")
                {
                    MainInstruction = ex.Message,
                    MainContent = ex.StackTrace
                };

                taskDialog.Show();
            }


            return Autodesk.Revit.UI.Result.Succeeded;
          
        }

        private void Initialization(Autodesk.Revit.UI.ExternalCommandData data)
        {
            _document = data.Application.ActiveUIDocument.Document;
            _application = data.Application;
      
        }

        #region одна плоскость

        private void DoCreate()
        {
            // The tree is seeded with group 0's curves, each boxed with a 0.001 padding, so no
            // placed copy may cross the boundary curves themselves.
            var service = new SpatialIndexBuilder();
            RTree.RTree<Autodesk.Revit.DB.Curve> rTree = new RTree.RTree<Autodesk.Revit.DB.Curve>();
            var curves = GetCurves();
            foreach (var specifiedCurve in curves)
            {
                var box = service.ComputeBounds(specifiedCurve, 0.001, false);
                rTree.Add(box, specifiedCurve);
            }



            // All seven groups are placed inside one transaction; an exception in any group skips
            // Commit for the whole run.
            using (Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(_document))
            {
                t.Start("Создание кривых");
                // Groups 1 to 7 share one R-tree, so each later group is also tested against the
                // copies already placed by earlier groups.
                for (int i = 1; i <= 7; i++)
                {
                    CreateChildsGroup(rTree, i, curves, service);
                }

                t.Commit();
            }
        }
        
        private void CreateChildsGroup(RTree.RTree<Autodesk.Revit.DB.Curve> rTree, int groupIndex, IList<Autodesk.Revit.DB.Curve> parentCurves, SpatialIndexBuilder spatialIndexBuilder)
        {
            // Each group gets its own horizontal sketch plane through the origin, and its accepted
            // curves are drawn on it.
            var sketchPlane = Autodesk.Revit.DB.SketchPlane.Create(_document, Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(Autodesk.Revit.DB.XYZ.BasisZ, Autodesk.Revit.DB.XYZ.Zero));
            
            


            var selectedGroup = GetSelectedGroup(groupIndex);
            // The location point is the pivot for rotation and the reference for translation:
            // moving by randomPoint minus this point lands the group's location exactly on
            // randomPoint.
            var groupLocationPoint = (selectedGroup.Location as Autodesk.Revit.DB.LocationPoint).Point;
            var groupCurves = selectedGroup.GetMemberIds()
             .Select(_document.GetElement)
             .SelectMany(e => e.GetGeometryObjectsFromElement())
             .OfType<Autodesk.Revit.DB.Curve>()
             .ToList();

            Random random = new Random();


            // The polygon is made from the start points of the first chained loop of group 0's
            // curves; for example, a closed chain of four lines gives its four corners.
            var polygonPoints = new GeometryHelpers().ChainCurves(parentCurves)
                .FirstOrDefault()
                .Select(curve => curve.GetEndPoint(0))
                .ToList();


            // There are 100 independent attempts per group; points outside the polygon and copies
            // that collide are dropped, so fewer than 100 copies may be placed.
            for (int i = 0; i < 100; i++)
            {
                
                var randomPoint = GetRandomPoint(random);
                var inside = new GeometryHelpers().IsPointInPolygon(polygonPoints, randomPoint);

                if (inside)
                {
                   

                    // The rotation angle is drawn from [0, 2π) and applied about the location
                    // point before the move, so the group turns in place and then shifts as a
                    // whole.
                    var randomRotateTransform = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(
                        Autodesk.Revit.DB.XYZ.BasisZ, random.NextDouble() * Math.PI * 2,
                        groupLocationPoint);


                   
                    var randomVector = randomPoint - groupLocationPoint;
                    var randomMoveTransform = Autodesk.Revit.DB.Transform.CreateTranslation(randomVector);


                    var groupMovedCurves = groupCurves
                        .Select(curve => curve.CreateTransformed(randomRotateTransform))
                        .Select(curve => curve.CreateTransformed(randomMoveTransform))
                        .ToList();




                    // The R-tree query returns only curves whose boxes overlap; Revit's exact
                    // Intersect then confirms the contact, and the first real hit stops the check
                    // for the whole copy.
                    bool intersect = false;
                    foreach (var c in groupMovedCurves)
                    {
                        var box = spatialIndexBuilder.ComputeBounds(c, 0.001, false);
                        intersect = rTree.Intersects(box).Any(cu => cu.Intersect(c) != Autodesk.Revit.DB.SetComparisonResult.Disjoint);
                        if (intersect)
                        {
                            break;
                        }

                    }

                    if (!intersect)
                    {

                        // Accepted curves go into the tree before later attempts, so copies within
                        // the same group cannot overlap one another either.
                        foreach (var c in groupMovedCurves)
                        {
                            var box = spatialIndexBuilder.ComputeBounds(c, 0.001, false);
                            rTree.Add(box, c);
                            _document.Create.NewModelCurve(c, sketchPlane);
                        }
                    }

                }

            }

        }


        /// <summary>
        /// Coordinates are whole numbers from 0 to 999 on X and Y, because Next's upper bound is
        /// exclusive. Z is 0, matching the sketch plane.
        /// </summary>
        private static Autodesk.Revit.DB.XYZ GetRandomPoint(System.Random random)
        {
            var x = random.Next(0, 1000);
            var y = random.Next(0, 1000);

            return new Autodesk.Revit.DB.XYZ(x, y, 0);
        }

        /// <summary>
        /// Matching is by substring, so any group whose name contains the index digits qualifies
        /// and collector order decides among several; null is returned when none matches.
        /// </summary>
        private Autodesk.Revit.DB.Group GetSelectedGroup(int groupIndex)
        {
            return new Autodesk.Revit.DB.FilteredElementCollector(_document)
                .OfClass(typeof(Autodesk.Revit.DB.Group))
                .Cast<Autodesk.Revit.DB.Group>()
                .Where(g => g.Name.Contains($"{groupIndex}")).FirstOrDefault();
        }

        
        #endregion

        /// <summary>
        /// Group 0's member curves serve both as the initial obstacles in the tree and as the
        /// boundary polygon.
        /// </summary>
        private IList<Autodesk.Revit.DB.Curve> GetCurves()
        {
            return GetSelectedGroup(0).GetMemberIds()
                .Select(_document.GetElement)
                .SelectMany(e => e.GetGeometryObjectsFromElement())
                .OfType<Autodesk.Revit.DB.Curve>()
                .ToList();
        }
    }

    /// <summary>
    /// Carries only the transaction attribute and an empty constructor; it does not implement
    /// IExternalCommand.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ReadDxfTestCommand
    {
        public ReadDxfTestCommand()
        {

        }
    }

    [Transaction(TransactionMode.Manual)]
    public partial class SingleTestCommand : IExternalCommand
    {

        private Autodesk.Revit.DB.Document _document;

        private string name = "Структура_Лоток перфорированный";

        public SingleTestCommand()
        {

        }
        /// <summary>
        /// Collects the points of the first triangle of every surface, returning null when there
        /// are none, and builds a rectangle padded by 1.0 on each side at Z=0. For example, X from
        /// 2 to 5 and Y from 3 to 4 give corners (1,2), (6,2), (6,5), (1,5).
        /// </summary>
        private SurfaceLoop GetSurfaces(IList<SurfaceLoop> coordinatingSurfaces)
        {

            var envPoints = coordinatingSurfaces.SelectMany(surface => surface.Triangles.First().Points).ToList();

            if (!CollectionChecks.AnyItem(envPoints))
            {
                return null;
            }

            var pointIndent = 1.0;
            var minX = envPoints.Min(e => e.X) - pointIndent;
            var maxX = envPoints.Max(e => e.X) + pointIndent;
            var minY = envPoints.Min(e => e.Y) - pointIndent;
            var maxY = envPoints.Max(e => e.Y) + pointIndent;
            List<EnvPoint> boxPoints = new List<EnvPoint>()
            {

                new EnvPoint(minX,minY,0), new EnvPoint(maxX,minY,0), new EnvPoint(maxX,maxY,0),
                new EnvPoint(minX,maxY,0), 
            };
            List<IRevitLine> boxEdges = new List<IRevitLine>();
            for (int i = 0; i < boxPoints.Count; i++)
            {
                // The last corner wraps to index 0, so the four corners yield four edges closing
                // the loop.
                var nextIndex = i == boxPoints.Count - 1 ? 0 : i + 1;
                var firstPoint = boxPoints[i];
                var lastPoint = boxPoints[nextIndex];
                boxEdges.Add(new EnvLine(firstPoint, lastPoint));
            }

            var coorSurface = new SurfaceLoop(_document, boxEdges);
            return coorSurface;
        }

        /// <summary>
        /// Each border contributes two triangles, so n borders give 2n triangles.
        /// </summary>
        private IList<ITriangle> CreateTriangles(SurfaceTriangle triangle, double maxTriangleLength)
        {
            return triangle.Borders
                .SelectMany(b => GetTriangles(b, maxTriangleLength)).ToList();
        }
        
        
        /// <summary>
        /// Both endpoints are shifted by maxTriangleLength along +Y, and the resulting
        /// parallelogram is split into two triangles. For example, the line (0,0)-(2,0) with length
        /// 1 gives the triangles (0,0),(2,0),(0,1) and (2,0),(0,1),(2,1).
        /// </summary>
        private IList<ITriangle> GetTriangles(IRevitLine line, double maxTriangleLength)
        {
            
            var elementLocations = Enumerable.Range(0, 2)
                .Select(line.GetEndPoint)
                .ToList();
            var parallelLeftPoints = elementLocations.Select(p =>
                p + new EnvPoint(0, maxTriangleLength, 0)).ToList();
      
            
     
            return new List<ITriangle>
            {
                new SurfaceTriangle(new List<EnvPoint>()
                {
                    elementLocations[0], elementLocations[1], parallelLeftPoints[0]
                }),
                new SurfaceTriangle(new List<EnvPoint>()
                {
                    elementLocations[1], parallelLeftPoints[0], parallelLeftPoints[1]
                }),
            };
        }

        
        private void Create(Document document, ITriangle startTriangle, IList<ITriangle> triangles)
        {

            try
            {
                Autodesk.Revit.UI.TaskDialog.Show("Отладка", "Получилось");

            }
            catch (System.Exception ex)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Отладка", ex.Message);
            }
           
        }

        /// <summary>
        /// Rebuilds the start triangle from the start points of its plane borders and draws it as
        /// triangle shapes. Its intersection lines are drawn as one direct shape, with both steps
        /// in a single transaction.
        /// </summary>
        private void Create(Document document, ITriangle startTriangle, double maxLength)
        {
            
            using (Transaction t = new Transaction(document))
            {
                t.Start("Создание кривых");

                var newStartTriangle =
                    new SurfaceTriangle(startTriangle.PlaneBorders.Select(p=>new EnvPoint(p.StartPoint.X, p.StartPoint.Y, p.StartPoint.Z)).ToList());
                new GeometryHelpers().CreateTriangleShapes(document, new ITriangle[]{newStartTriangle}.ToList(), maxLength);
                var lineEnvs = startTriangle.IntersectionLines
                    .Select(l => new EnvLine(new EnvPoint(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z), new EnvPoint(l.EndPoint.X, l.EndPoint.Y, l.EndPoint.Z)))
                    .ToList();
                new GeometryHelpers().CreateDirectShape(document, lineEnvs.Select(l=>l.Line).Cast<GeometryObject>().ToList());
                t.Commit();
            }




        }

        /// <summary>
        /// Each point is raised by step along Z, and the original Id is kept so the copy can be
        /// matched back to its source triangle.
        /// </summary>
        private ITriangle GetCopyTriangle(ITriangle triangle, double step)
        {

            var points = triangle.Points
                .Select(p => new EnvPoint(p.X, p.Y,
                    p.Z + step)).ToList();
            var pointTriangle = new SurfaceTriangle(points);
            
       
            pointTriangle.SetId(triangle.Id);


            return pointTriangle;
        }
        
               /// <summary>
               /// Every triangle is copied upward by step, and all copies are drawn in one
               /// transaction, with 1.0 passed as the length argument.
               /// </summary>
               private void Create(Document document, IList<ITriangle> triangles, double step)
        {
            using (Transaction t = new Transaction(document))
            {
                t.Start("Создание кривых");
                var copiedTriangles = triangles.Select(
                    triangle => GetCopyTriangle(triangle, step)).ToList();
                new GeometryHelpers().CreateTriangleShapes(document, copiedTriangles, 1.0);

                t.Commit();
            }




        }
    }
}
