/*
 * Wraps TopographySurface and Toposolid behind one TopoElement type so callers can read an element
 * and its edge curves without checking the class themselves. TopoElementFactory picks the wrapper
 * from the element's runtime type. The surface wrapper reads the element's geometry with the
 * caller's Options and turns it into one list of curves per solid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;

namespace TestExtractingScetchLines.Common.TopoElementNS
{
    public abstract class TopoElement
    {
        public abstract Element GetElement();
        public abstract List<List<Curve>> GetTopLoops(Options opt);
        /// <summary>
        /// Null when the wrapper holds no element, so callers must check before using it.
        /// </summary>
        public ElementId Id => GetElement()?.Id;
    }

    public class TopoElementFactory
    {
        public TopoElement Get(Element element)
        {
            if (element is TopographySurface s1)
                return new TopographySurfcaeElement(s1);
            else if (element is Toposolid s2)
                return new ToposolidElement(s2);
            // Any other element type, including null, gives null rather than an exception.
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

        /// <summary>
        /// The result depends on the supplied Options: a View set on them limits the geometry to
        /// what that view shows.
        /// </summary>
        public override List<List<Curve>> GetTopLoops(Options opt)
        {
            GeometryElement geo = _topo.get_Geometry(opt);

            return GetCurvesInPlane(geo);
        }
        private List<List<Curve>> GetCurvesInPlane(GeometryElement geo)
        {
            List<List<Curve>> curvesList = new List<List<Curve>>();

            // Null geometry yields an empty outer list, not null.
            if (null == geo) return curvesList;

            using (var elementEnumerator = geo.GetEnumerator())
            {
                while (elementEnumerator.MoveNext())
                {
                    // Anything that is not a Solid, such as instances or loose curves, is skipped.
                    Solid gSolid = elementEnumerator.Current as Solid;

                    if (null != gSolid)
                    {
                        List<Curve> curvesInPlane = new List<Curve>();

                        var subelementEnumerator = gSolid.Edges.GetEnumerator();
                        // The edge enumerator is released in finally so it is freed even if an
                        // edge fails to convert.
                        try
                        {
                            while (subelementEnumerator.MoveNext())
                            {
                                Edge face = (Edge)subelementEnumerator.Current;
                                // Every edge of the solid is taken, with no filtering by face or
                                // plane.
                                curvesInPlane.Add(face.AsCurve());
                            }
                        }
                        finally
                        {
                            (subelementEnumerator as IDisposable)?.Dispose();
                        }

                        // Each solid adds exactly one inner list, which is empty when the solid
                        // has no edges.
                        curvesList.Add(curvesInPlane);
                    }
                }
            }
            return curvesList;
        }
    }
}
