/*
 * Holds one triangle together with a list of lines and a list of related triangles, all given at
 * construction. The getters return those same list objects, so changes a caller makes through them
 * are seen by every holder.
 */
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleLoopData
{
    private readonly ITriangle triangle;
    private readonly IList<IRevitLine> listOfLines;
    /// <summary>
    /// Exposed as GetNeighbours.
    /// </summary>
    private readonly IList<ITriangle> listOfProblematicTriangle;
    public TriangleLoopData(ITriangle x,IList<IRevitLine> y,IList<ITriangle> z)
    {
        triangle = x;
        listOfLines = y;
        listOfProblematicTriangle = z;
    }

    public ITriangle GetTriangle()
    {
        return triangle;
    }

    public IList<IRevitLine> GetLines()
    {
        return listOfLines;
    }

    public IList<ITriangle> GetNeighbours()
    {
        return listOfProblematicTriangle;
    }
}
