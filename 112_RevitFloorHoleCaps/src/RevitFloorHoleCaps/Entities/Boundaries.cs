using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities
{
    /// <summary>
    /// The outline loops of a floor's top (its edge and the edges of its openings).
    /// </summary>
    public class Boundaries : IEnumerable<CurveLoop>
    {
        private readonly List<CurveLoop> _curveLoops;

        public Boundaries(IEnumerable<CurveLoop> curveLoops)
        {
            _curveLoops = curveLoops.ToList();
        }

        public IEnumerator<CurveLoop> GetEnumerator() => _curveLoops.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
