/*
 * Builds a tree of closed sketch loops from a Revit sketch and answers queries against it. The
 * constructor gathers the sketch's curve elements, groups them into loops and links each loop to
 * its nested loops through services from the IoC container. The flat SketchLoops list holds every
 * loop, and a null OuterLoop marks a top-level one. Point lookup starts at a top-level loop and
 * descends to the innermost loop that contains the point.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonTools.SkecthStructure.SketchLoopsCollector;
using UltimateTopographyEditTool.Entities.CommonTools.SkecthStructure.SketchLoopsNestedManager;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonTools.SkecthStructure
{
    internal class SketchStructure
    {
        private Document _doc; private double _elevation;
        public IList<SketchLoop> SketchLoops { get; private set; }
        public SketchStructure(Sketch sketch)
        {
            // _doc must be set first, because CollectAllCurveElements resolves the element ids
            // through it.
            Initialise(sketch);
            IList<SketchCurve> sketchCurves = CollectAllCurveElements(sketch);
            IList<SketchLoop> sketchLoops = CollectSketchLoops(sketchCurves);
            SetNested(sketchLoops); SketchLoops = sketchLoops;
            _elevation = SetElevation(sketch);
        }
        private double SetElevation(Sketch sketch) => sketch.SketchPlane.GetPlane().Origin.Z;
        private void SetNested(IList<SketchLoop> sketchLoops) => IoCContainer.ResolveMain<ISketchLoopsNestedManager>().CreateNestedStructure(sketchLoops);
        private IList<SketchLoop> CollectSketchLoops(IList<SketchCurve> sketchCurves)
            => IoCContainer.ResolveMain<ISketchLoopsCollector>().Collect(_doc, sketchCurves);
        /// <summary>
        /// Any sketch element that is not a CurveElement is dropped here.
        /// </summary>
        private IList<SketchCurve> CollectAllCurveElements(Sketch sketch) => sketch.GetAllElements()
            .Select(_doc.GetElement)
            .Where(x => x is CurveElement).Cast<CurveElement>()
            .Select(s => new SketchCurve(s))
            .ToList();
        private void Initialise(Sketch sketch) => _doc = sketch.Document;
        public SketchLoop GetLoopContainsPoint(XYZ point)
        {
            // The Z value is replaced by the sketch plane's elevation, so a point at any height is
            // tested in the plane of the loops.
            XYZ checkPoint = new XYZ(point.X, point.Y, _elevation);
            SketchLoop loop = SketchLoops.Where(x => x.OuterLoop == null)
                .FirstOrDefault(x => x.IsPointInside(checkPoint));
            if (loop == null) return null;
            return GetLoop(loop, checkPoint);
        }
        /// <summary>
        /// Each pass moves one level deeper, into the first nested loop that contains the point.
        /// For example, with A holding B and B holding C, a point inside C returns C, and a point
        /// inside B but outside C returns B.
        /// </summary>
        private SketchLoop GetLoop(SketchLoop outerLoop, XYZ checkPoint)
        {
            SketchLoop targetLoop = null;
            while (true && outerLoop != null)
            {
                targetLoop = outerLoop.NestedLoops.FirstOrDefault(x => x.IsPointInside(checkPoint));
                if (targetLoop == null) return outerLoop;
                outerLoop = targetLoop;
            }
            return null;
        }
        public void RemoveLoop(SketchLoop sketchLoop)
        {
            SketchLoop outerLoop = sketchLoop.OuterLoop;
            outerLoop?.RemoveNested(sketchLoop);
            // The children are copied first so the list is not read while it is being changed.
            // With no parent, the children's OuterLoop becomes null and they become top-level
            // loops.
            List<SketchLoop> toAdds = sketchLoop.NestedLoops.ToList();
            foreach (SketchLoop toAdd in toAdds) toAdd.OuterLoop = outerLoop;
            outerLoop?.AddToNested(toAdds);
            SketchLoops.Remove(sketchLoop);
        }
        public IList<Curve> GetAllCurves()
            => SketchLoops.SelectMany(s => s.GetCurves()).ToList();
        /// <summary>
        /// Keeps curves whose DistanceTo result is strictly below 0.05.
        /// </summary>
        public IList<SketchCurve> GetCloseSketchCurves(XYZ sketchPoint) 
            => SketchLoops.SelectMany(s => s.SketchCurves).Where(x => x.DistanceTo(sketchPoint) < 0.05).ToList();
    }
}
