/*
 * Holds a list of indexes with a start and end parameter, all fixed at construction and exposed
 * read-only; nothing checks that the indexes or the parameter range are consistent.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;

namespace CurbRampCreator.Main.Selection.Highlight
{
    public class TemporarySet
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly IList<int> _indexes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly double _startParam;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly double _endParam;


        public TemporarySet(IList<int> indexes, double startParam, double endParam)
        {
            _indexes = indexes;
            _startParam = startParam;
            _endParam = endParam;
        }

        public IList<int> Indexes => _indexes;

        public double StartParam => _startParam;

        public double EndParam => _endParam;
    }
}
