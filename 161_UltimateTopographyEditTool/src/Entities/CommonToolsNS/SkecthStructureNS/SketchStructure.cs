/*
 * Builds a nested tree of closed loops from a Revit sketch's curve elements and answers point and
 * curve queries against it. The constructor must set _doc first, because curve collection looks up
 * the sketch's element ids through it. The loops are then grouped by a collector and linked into
 * parent/child nesting by a manager, both resolved from the IoC container. Point lookups flatten
 * the query onto the sketch plane's height and walk that nesting from the top-level loops down.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsNestedManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS
{
    internal class SketchStructure
    {
        Document _doc;
        double _elevation;
        public IList<SketchLoop> SketchLoops { get; private set; }

        public SketchStructure(Sketch sketch)
        {
            Initialise(sketch);

            var sketchCurves = CollectAllCurveElements(sketch);
            var loops = CollectSketchLoops(sketchCurves);
            SetNested(loops);
            SketchLoops = loops;
            // Z of the sketch plane origin; GetLoopContainsPoint puts it in place of a query
            // point's Z, so points picked at any height are tested in the sketch's plane.
            _elevation = SetElevation(sketch);
        }

        private double SetElevation(Sketch sketch)
        {
            return sketch.SketchPlane.GetPlane().Origin.Z;
        }

        private void SetNested(IList<SketchLoop> sketchLoops)
        {
            var manager = IoCContainer.ResolveMain<ISketchLoopsNestedManager>();
            manager.CreateNestedStructure(sketchLoops);
        }

        private IList<SketchLoop> CollectSketchLoops(IList<SketchCurve> sketchCurves)
        {
            var sketchLoopsCollector = IoCContainer.ResolveMain<ISketchLoopsCollector>();
            return sketchLoopsCollector.Collect(_doc, sketchCurves);
        }

        private IList<SketchCurve> CollectAllCurveElements(Sketch sketch)
        {
            var elements = sketch.GetAllElements().Select(_doc.GetElement);
            // Only curve elements become SketchCurves; any other elements the sketch owns are
            // dropped.
            var curveElements = elements.Where(x => x is CurveElement).Cast<CurveElement>();
            var curves = curveElements.Select(s => new SketchCurve(s)).ToList();

            return curves;
        }

        private void Initialise(Sketch sketch)
        {
            _doc = sketch.Document;
        }

        public SketchLoop? GetLoopContainsPoint(XYZ point)
        {
            XYZ checkPoint = new XYZ(point.X, point.Y, _elevation);
            // Only top-level loops (no OuterLoop) are tried here; if several contain the point,
            // the first in list order wins.
            SketchLoop? outerLoop = SketchLoops.Where(x => x.OuterLoop == null).FirstOrDefault(x => x.IsPointInside(checkPoint));

            if (outerLoop == null)
                return null;

            return GetLoop(outerLoop, checkPoint);
        }

        /// <summary>
        /// Recurses into the first nested loop containing the point until none does, so a point
        /// inside a hole inside a boundary returns the hole.
        /// </summary>
        private SketchLoop GetLoop(SketchLoop outerLoop, XYZ checkPoint)
        {
            var innerLoop = outerLoop.NestedLoops.FirstOrDefault(x => x.IsPointInside(checkPoint));

            if (innerLoop != null)
                return GetLoop(innerLoop, checkPoint);

            return outerLoop;
        }

        public void RemoveLoop(SketchLoop sketchLoop)
        {
            // Children move up to the removed loop's parent; with no parent their OuterLoop
            // becomes null, so they turn top-level for GetLoopContainsPoint.
            var outerLoop = sketchLoop.OuterLoop;
            outerLoop?.RemoveNested(sketchLoop);

            // Copied so the loop walks a fixed snapshot while OuterLoop values change.
            var nestedLoops = sketchLoop.NestedLoops.ToList();
            foreach (var nestedLoop in nestedLoops) nestedLoop.OuterLoop = outerLoop;
            outerLoop?.AddToNested(nestedLoops);

            SketchLoops.Remove(sketchLoop);
        }


        public IList<Curve> GetAllCurves()
        {
            return SketchLoops.SelectMany(s => s.GetCurves()).ToList();
        }

        public IList<SketchCurve> GetCloseSketchCurves(XYZ sketchPoint)
        {
            // 10e-6 is 1e-5, in the document's length units.
            return SketchLoops.SelectMany(s => s.SketchCurves)
                .Where(x => x.DistanceTo(sketchPoint) < 10e-6).ToList();
        }

    }
}
