/*
 * Hides topography elements behind the abstract TopoElement, so callers can get the element, its
 * id and its edge curves without knowing the concrete type. The factory wraps a TopographySurface
 * and returns null for anything else. GetTopLoops reads the element's geometry with the given
 * Options and gathers the edges of each solid into one curve list per solid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;

namespace TestExtractingScetchLines.Common.TopoElementNS
{
    public abstract class TopoElement
    {
        private readonly ElementId _id;
        /// <summary>
        /// Uses the stored id when there is one, otherwise the wrapped element's id; the result is
        /// null if GetElement returns null.
        /// </summary>
        public ElementId Id => _id ?? GetElement()?.Id;
        public abstract Element GetElement();
        public abstract List<List<Curve>> GetTopLoops(Options opt);
    }

    public class TopoElementFactory
    {
        public TopoElement Get(Element element)
        {
            if(element is TopographySurface topo)
            {
                return new TopographySurfcaeElement(topo);
            }

            // Any other element, and a null argument, produce null, so callers must check the
            // result.
            return null;
        }
    }
    public class TopographySurfcaeElement : TopoElement
    {
        private readonly TopographySurface _topo;
        public TopographySurfcaeElement(TopographySurface topo) 
        {
            _topo = topo;
        }
        public override Element GetElement()
        {
            return _topo;
        }

        public override List<List<Curve>> GetTopLoops(Options opt)
        {
            // The Options decide which geometry comes back; options bound to a view, such as those
            // from Utils.CreateOptionsForView, return that view's geometry.
            var geoElement = _topo.get_Geometry(opt);
            return GetTopLoops(geoElement);
        }
        /// <summary>
        /// Builds one list per Solid holding all of that solid's edges as curves, skips other
        /// geometry objects, and returns an empty list when there is no geometry.
        /// </summary>
        private List<List<Curve>> GetTopLoops(GeometryElement geoElement)
        {
            List<List<Curve>> topLoops = new List<List<Curve>>();
            if (null == geoElement)
            {
                return topLoops;
            }

            foreach (GeometryObject geomObj in geoElement)
            {
                Solid geomSolid = geomObj as Solid;
                if (null != geomSolid)
                {
                    List<Curve> curveLoop = new List<Curve>();
                    foreach (Edge firstEdge in geomSolid.Edges)
                    {
                        curveLoop.Add(firstEdge.AsCurve());
                    }
                    topLoops.Add(curveLoop);
                }
            }
            return topLoops;
        }
    }


}
