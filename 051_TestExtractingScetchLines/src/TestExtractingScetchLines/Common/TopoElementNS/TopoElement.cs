/*
 * Wraps the two Revit terrain element kinds behind one abstract type that exposes the element and
 * its boundary curves grouped per loop. The factory chooses the wrapper by runtime type and
 * returns null for any other element, so callers must check the result.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Autodesk.Revit.DB.Architecture;

namespace TestExtractingScetchLines.Common.TopoElementNS
{
    public abstract class TopoElement
    {
        private readonly ElementId topoId;

        public ElementId Id => topoId ?? GetElement()?.Id;
        /// <summary>
        /// Revit Element
        /// </summary>
        public abstract Element GetElement();

        /// <summary>
        /// 테두리 Curves를 각 루프기준으로 반환합니다.
        /// </summary>
        public abstract List<List<Curve>> GetTopLoops(Options opt);
    }

    public class TopoElementFactory
    {
        public TopoElement Get(Element element)
        {
            if (element is TopographySurface topoSurface)
            {
                return new TopographySurfcaeElement(topoSurface);
            }
            if (element is Toposolid toposolid)
            {
                return new ToposolidElement(toposolid);
            }

            return null;
        }
    }
}
