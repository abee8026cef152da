/*
 * Keeps two dictionaries keyed by string: lists of triangles, and pairs of doubles.
 */
using System.Collections.Generic;

internal sealed class TriangleRangeStore : IViewSetup
{
    private Dictionary<string, IList<TrianglePoints>> _trianglesDict;
    private Dictionary<string, (double, double)> _rangesDict;
}
