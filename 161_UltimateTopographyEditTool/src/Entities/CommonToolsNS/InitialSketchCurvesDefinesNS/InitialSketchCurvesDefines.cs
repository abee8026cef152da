/*
 * Picks the definer that supplies an element's initial sketch curves based on the element's
 * runtime type: one for Toposolid and one for TopographySurface. Get rejects an invalid id and a
 * missing or invalid element, then asks GetDefiner for a definer and forwards the call to it. Any
 * case that cannot be handled returns a pair of empty lists, not null. Both injected definers are
 * returned as IInitialSketchCurvesDefines, so each must also implement that interface.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using IToposolidIniSketchCurveDefiner = UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.ToposolidIniSketchCurveDefiner.IToposolidIniSketchCurveDefiner;
using ITopographysurfaceInitialSketchDefiner = UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.TopographysurfaceInitialSketchDefinerNS.ITopographysurfaceInitialSketchDefiner;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS
{
    internal class InitialSketchCurvesDefines : IInitialSketchCurvesDefines
    {
        private readonly IToposolidIniSketchCurveDefiner _toposolidIniSketchCurveDefiner;
        private readonly ITopographysurfaceInitialSketchDefiner _topographysurfaceInitialSketchDefiner;

        public InitialSketchCurvesDefines(IToposolidIniSketchCurveDefiner toposolidIniSketchCurveDefiner,
                                          ITopographysurfaceInitialSketchDefiner topographysurfaceInitialSketchDefiner)
        {
            _toposolidIniSketchCurveDefiner = toposolidIniSketchCurveDefiner;
            _topographysurfaceInitialSketchDefiner = topographysurfaceInitialSketchDefiner;
        }

        /// <summary>
        /// Callers always get two non-null lists, so they can iterate the result without null
        /// checks.
        /// </summary>
        public (IList<Curve>, IList<IList<Curve>>) Get(Document doc, ElementId elemId)
        {
            // Validation runs before GetDefiner so that GetDefiner never sees an invalid id or a
            // null element.
            if (!IsElemValid(doc, elemId)) return (new List<Curve>(), new List<IList<Curve>>());
            var def = GetDefiner(doc, elemId);
            if (def is null) return (new List<Curve>(), new List<IList<Curve>>());
            return def.Get(doc, elemId);
        }

        private IInitialSketchCurvesDefines? GetDefiner(Document doc, ElementId elemId)
        {
            // The type pattern tests Toposolid first. Any other element type falls through to
            // null.
            switch (doc.GetElement(elemId))
            {
                case Toposolid _:
                    return _toposolidIniSketchCurveDefiner;
                case Autodesk.Revit.DB.Architecture.TopographySurface _:
                    return _topographysurfaceInitialSketchDefiner;
                default:
                    return null;
            }
        }

        private bool IsElemValid(Document doc, ElementId elemId)
        {
            // An invalid id is rejected before the document lookup is attempted.
            if (elemId.Equals(ElementId.InvalidElementId)) return false;
            var elem = doc.GetElement(elemId);
            if (elem is null) return false;
            // A stale element reference, such as one for a deleted element, reports IsValidObject
            // as false.
            return elem.IsValidObject;
        }
    }
}
