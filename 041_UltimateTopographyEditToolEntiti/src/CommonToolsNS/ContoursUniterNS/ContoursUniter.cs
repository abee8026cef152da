/*
 * Unites the curve loops of a test group around its origin. The origin is placed at the Z of the
 * first loop's first curve start, or null is returned if there is no such curve. All curves go
 * into an R-tree obtained from an IoC-resolved rectangle creator, and each loop is then visited
 * with the tree and origin point. The current result is a CurveLoop built from an empty curve
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.IoC;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS
{
    class ContoursUniter : IContoursUniter
    {
        private readonly IVisiblePointsDefiner _visibleRegionFactory;

        /// <summary>
        /// Overwritten by Initialise on every Unite call, so one instance holds only the latest
        /// document.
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
            var curveLoop = curveLoops.FirstOrDefault();
            // Null when the group has no loops or its first loop has no curves; this case ends in
            // a null result.
            var z= curveLoop?.FirstOrDefault()?.GetEndPoint(0).Z;
            if (z != null)
            {
                var zz = z.GetValueOrDefault();
                var point1 = new XYZ(origin.X, origin.Y, zz);
                return UniteCurveLoops(doc, curveLoops, point1);
            }
            return null;
        }

        private CurveLoop UniteCurveLoops(Document doc, IList<CurveLoop> curveLoops, XYZ point)
        {
            Initialise(doc);
            var bbbox = CreateTree(curveLoops);
            foreach (var curveLoop in curveLoops)
                CreateVisibleRegion(curveLoop, bbbox, point);
            return CurveLoop.Create(new List<Curve>());
        }

        private VisibleRegion CreateVisibleRegion(CurveLoop curveLoop,  RTree<Curve> tree, XYZ point)
        {
            return null;
        }

        private RTree<Curve> CreateTree(IList<CurveLoop> curveLoops)
        {
            // Curves from every loop go into one tree, so lookups span all contours.
            var curves = curveLoops.SelectMany(s=>s.ToList()).ToList();
            return IoCContainer.ResolveMain<IRectangleCreator>().GetTree(curves, 20);
        }

        private void Initialise(Document doc)
        {
            this._doc = doc;
        }
    }
}
