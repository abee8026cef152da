/*
 * Adapts a TopographySurface to TopoElement. It reads the element's geometry with options supplied
 * by the caller and turns each solid's edges into a list of curves.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace TestExtractingScetchLines.Common.TopoElementNS
{
    public class TopographySurfcaeElement : TopoElement
    {
        private readonly TopographySurface topoElement;

        public TopographySurfcaeElement(TopographySurface topo)
        {
            this.topoElement = topo;
        }

        public override Element GetElement() => topoElement;

        public override List<List<Curve>> GetTopLoops(Options opt)
        {
            GeometryElement geomElem = topoElement.get_Geometry(opt);
            return GetTopLoops(geomElem);
        }

        /// <summary>
        /// Each Solid in the geometry yields one list holding all of its edges as curves. Each
        /// inner list is therefore one solid's edges, not grouped by face or loop. Non-solid
        /// objects are skipped, and null geometry gives an empty outer list.
        /// </summary>
        private List<List<Curve>> GetTopLoops(GeometryElement geomElem)
        {
            List<List<Curve>> lines = new List<List<Curve>>();

            if (null == geomElem)
            {
                return lines;
            }

            foreach (GeometryObject geomObj in geomElem)
            {
                if (geomObj is Solid solid)
                {
                    List<Curve> curves = new List<Curve>();

                    foreach (Edge edge in solid.Edges)
                    {
                        curves.Add(edge.AsCurve());
                    }

                    lines.Add(curves);
                }
            }

            return lines;
        }
    }
}
