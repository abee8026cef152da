/*
 * Pairs a line with a direction and a place. It hands the line back either as stored or reversed,
 * so callers get it pointing the way its direction says.
 */
using System;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class OrientedLine
{
    private readonly IRevitLine line;
    private readonly Direction direction;
    private readonly Place place;

    public OrientedLine(IRevitLine line, Direction direction, Place place)
    {
        this.line = line;
        this.direction = direction;
        this.place = place;
    }

    public IRevitLine GetLine()
    {
        return this.line;
    }

    public Direction GetDirection()
    {
        return this.direction;
    }

    public Place GetPlace()
    {
        return this.place;
    }

    /// <summary>
    /// Any direction other than Straight gives a new line from CreateReversed. Straight gives back
    /// the stored line reference itself.
    /// </summary>
    public IRevitLine GetOrientedLine()
    {
        if (!this.GetDirection().Equals(Direction.Straight))
        {
            return this.GetLine().CreateReversed();
        }

        return this.GetLine();
    }
}
