/*
 * Steps through a list of start/end curve-list pairs one pair at a time and exposes the two lists
 * of the current pair. An index of -1 marks the reset state, in which both getters return new
 * empty lists.
 */
using CurveDrawerNS.Utils;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurvePairEnumerator
{
    private int _index;
    private readonly IList<(IList<Curve>, IList<Curve>)> _pairs;

    public CurvePairEnumerator(IList<(IList<Curve>, IList<Curve>)> pairs)
    {
        _pairs = pairs;
        _index = -1;
    }

    public IList<Curve> GetCurrentStart()
    {
        if (_index < 0) return new List<Curve>();

        return _pairs[_index].Item1;
    }

    public IList<Curve> GetCurrentEnd()
    {
        if (_index < 0) return new List<Curve>();

        return _pairs[_index].Item2;
    }

    public void MoveNext()
    {
        _index++;

        // Stepping past the last pair wraps the index back to -1. With two pairs the index goes
        // -1, 0, 1, -1, and an empty list never leaves -1.
        if (_index > _pairs.Count - 1)
        {
            _index = -1;
        }
    }

    public bool IsReset() => _index == -1;

    public void Reset() => _index = -1;
}
