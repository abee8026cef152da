/*
 * Pairs one triangle with two lists of lines and returns them unchanged. The given list references
 * are kept, so changes made to those lists elsewhere show through the getters.
 */
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleWithLines
{
    private readonly ITriangle _triangle;
    private readonly IList<IRevitLine> _firstLines;
    private readonly IList<IRevitLine> _secondLines;

    /// <summary>
    /// No null checks are made, so any of the three values may be stored as null.
    /// </summary>
    public TriangleWithLines(ITriangle triangle, IList<IRevitLine> firstLines, IList<IRevitLine> secondLines)
    {
        _triangle = triangle;
        _firstLines = firstLines;
        _secondLines = secondLines;
    }

    public ITriangle GetTriangle()
    {
        return _triangle;
    }

    public IList<IRevitLine> GetFirstLines()
    {
        return _firstLines;
    }

    public IList<IRevitLine> GetSecondLines()
    {
        return _secondLines;
    }
}
