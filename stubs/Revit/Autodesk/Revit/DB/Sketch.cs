// Stand-in for the host (Revit API): the sketch of a sketch-based element.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Sketch : Element
    {
        /// <summary>The elements drawn in the sketch (its model lines).</summary>
        public IList<ElementId> GetAllElements() => GetDependentElements(null);

        public CurveArrArray Profile { get; } = new CurveArrArray();

        public SketchPlane SketchPlane { get; set; }
    }
}
