/*
 * Immutable record of a list of indexes plus a start and end parameter; the list is kept by
 * reference, so later changes by the caller show through.
 */
using System.Collections.Generic;

namespace PasteCurb.Common.DTOClasses
{
    public class TemporarySet
    {
        private readonly IList<int> _indexes;
        private readonly double _startParam;
        private readonly double _endParam;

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
