/*
 * Prepares contour loops for being joined into one loop. It projects the group's origin onto the
 * contour elevation and stores the document for later steps. It then builds a spatial tree over
 * every curve of every loop. Each loop is visited with that tree and the projected point.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS
{
    internal class ContoursUniter : IContoursUniter
    {
        private readonly IVisiblePointsDefiner _visibleRegionFactory;
        /// <summary>
        /// This is set by Initialise at the start of each unite call, so it holds the document of
        /// the latest call.
        /// </summary>
        private Document _doc;

        public ContoursUniter(IVisiblePointsDefiner visibleRegionFactory)
        {
            _visibleRegionFactory = visibleRegionFactory;
        }

        public CurveLoop Unite(Document doc, TestGroup testGroup, IVisiblePointsDefiner visiblePointsDefiner)
        {
            var curveLoops = testGroup.CurveLoops;
            var origin = testGroup.Origin;
            // The elevation comes from the start point of the first curve of the first loop. If
            // there are no loops, or the first loop is empty, it is null and 0 is used. For
            // example, origin (10, 5) with a first curve starting at Z 120 gives the point (10, 5,
            // 120).
            var elevation = curveLoops.FirstOrDefault()?.FirstOrDefault()?.GetEndPoint(0).Z;
            var pointOnTheSameElevation = new XYZ(origin.X, origin.Y, elevation ?? 0);
            return UniteCurveLoops(doc, curveLoops, pointOnTheSameElevation);
        }

        private CurveLoop UniteCurveLoops(Document doc, IList<CurveLoop> curveLoops, XYZ point)
        {
            Initialise(doc);
            var tree = CreateTree(curveLoops);
            foreach (var curveLoop in curveLoops)
            {
                CreateVisibleRegion(curveLoop, tree, point);
            }
            return CurveLoop.Create(new List<Curve>());
        }

        private VisibleRegion CreateVisibleRegion(CurveLoop curveLoop, RTree<Curve> tree, XYZ point)
        {
            return null;
        }

        private RTree<Curve> CreateTree(IList<CurveLoop> curveLoops)
        {
            // All loops are merged into one flat list, so the tree does not record which loop a
            // curve came from.
            var curves = curveLoops.SelectMany(s => s.ToList()).ToList();
            return IoCContainer.ResolveMain<IRectangleCreator>().GetTree(curves, 5);
        }

        private void Initialise(Document doc)
        {
            _doc = doc;
        }
    }
}
