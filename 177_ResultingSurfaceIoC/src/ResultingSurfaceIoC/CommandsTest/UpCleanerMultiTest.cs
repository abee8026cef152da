/*
 * Builds up to 100 random triangles from three random points each and times a filter pass followed
 * by drawing the results as shapes in one Revit transaction. _doc and _randomPointFactory are
 * shared state that must be set before any of these methods run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC.CommandsTest
{
    [Transaction(TransactionMode.Manual)]
    public class UpCleanerMultiTest
    {
        public UpCleanerMultiTest()
        {
        }

        private Document _doc;
        private RandomPointFactory _randomPointFactory;

        /// <summary>
        /// The time covers both Filter and the shape creation with its commit, returned in seconds;
        /// for example, 1534 ms becomes 1.534.
        /// </summary>
        private double TestUpCleanerSimpleXY(TriangleFilter2 sut, IList<ITriangle> triangles)
        {
            var timer = Stopwatch.StartNew();
            IList<ITriangle> list = sut.Filter(triangles);

            // Revit only lets a model change happen inside a started transaction; disposing it
            // without Commit would roll the shapes back.
            using (Transaction tr = new Transaction(_doc))
            {
                tr.Start("Add DirectShapes");
                new GeometryHelpers().CreateTriangleShapes(_doc, list, 1.0);
                tr.Commit();
            }
            timer.Stop();
            return timer.ElapsedMilliseconds / 1000.0;
        }

        /// <summary>
        /// Invalid triangles come back as null and are removed, so the list can hold fewer than 100
        /// items.
        /// </summary>
        private IList<ITriangle> GetTriangles()
        {
            return Enumerable.Range(0, 100)
                .Select(GetTriangle)
                .Where(x => x != null)
                .ToList();
        }

        /// <summary>
        /// The index is ignored; each call draws three new random points.
        /// </summary>
        private ITriangle GetTriangle(int index)
        {
            SurfaceTriangle t = new SurfaceTriangle(Enumerable.Range(0, 3)
                .Select(GetFloatPoint)
                .ToList());
            if (t.IsValid() == false) return null;
            return t;
        }

        private IList<ITriangle> DuplerensFilter(IList<ITriangle> triangles) 
            => triangles
                .Select(DuplerensFilter)
                .ToList();
        
        /// <summary>
        /// Builds a new SurfaceTriangle that carries over the source's points, IntersectionLines
        /// and Id.
        /// </summary>
        private ITriangle DuplerensFilter(ITriangle tr)
        {
            SurfaceTriangle r = new SurfaceTriangle(tr.Points)
            {
                IntersectionLines = tr.IntersectionLines

            };
            r.SetId(tr.Id);
            return r;
        }
        
        /// <summary>
        /// The discarded parameter only lets this method be passed to Select.
        /// </summary>
        private EnvPoint GetFloatPoint(int _) => _randomPointFactory.RandomXyz().ToEnvPoint();
    }
}
