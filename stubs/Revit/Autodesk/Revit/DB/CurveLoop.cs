// Stand-in for the host (Revit API): a chain of curves.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves;

        private CurveLoop(IEnumerable<Curve> curves)
        {
            _curves = curves.ToList();
        }

        public static CurveLoop Create(IList<Curve> curves) => new CurveLoop(curves);

        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
