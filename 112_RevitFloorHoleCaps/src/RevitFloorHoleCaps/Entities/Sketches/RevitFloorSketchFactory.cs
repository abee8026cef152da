using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Geometry;
using UltimateTopographyEditTool.Tools;

namespace RevitFloorHoleCaps.Entities.Sketches
{
    public class RevitFloorSketchFactory : IFloorSketchFactory
    {
        private readonly IPointInPolygon pointInPolygon;

        public RevitFloorSketchFactory(IPointInPolygon pointInPolygon)
        {
            this.pointInPolygon = pointInPolygon;
        }
        /// <summary>
        /// Sorts the sketch profile loops into outer and inner by testing whether each loop's start
        /// point lies inside any other loop.
        /// </summary>
        public IFloorSketch Create(Element floor) ///Raw Multi-Loop Geometry
        {
            var sk = GetSketch(floor);
            var result = new RevitFloorSketch(sk.SketchPlane.GetPlane().Origin.Z);

            var curveLoops = sk.Profile.Cast<CurveArray>().Select(GeometryHelpers.ToCurveLoop).ToList();
            var curveLoopsWork = curveLoops.ToList();
            while (curveLoopsWork.Count > 0)
            {
                // Takes loops from the end; each loop is tested against every other loop, so a hole
                // listed before its boundary is still found inside it.
                var loop = curveLoopsWork[curveLoopsWork.Count-1];
                curveLoopsWork.Remove(loop);
                var startPoint = loop.First().GetEndPoint(0);
                if(curveLoops.Any(cl=> cl != loop && pointInPolygon.IsInside(startPoint, cl)))
                {
                    result.AddInner(loop);
                }
                else
                {
                    result.AddOuter(loop);
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the first dependent sketch whose host is this floor; throws if there is none.
        /// </summary>
        private static Sketch GetSketch(Element floor)
        {
            var hostFilter = new ElementParameterFilter(
                            ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.HOST_ID_PARAM), floor.Id));
            return floor.GetDependentElements(new ElementClassFilter(typeof(Sketch)))
                .Select(floor.Document.GetElement).Cast<Sketch>()
                .First(s => hostFilter.PassesFilter(s));
        }
    }
}
