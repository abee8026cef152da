/*
 * Contract for an edge: start and end points plus an integer index.
 */
using System;

namespace AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;

public interface IEdge
{
    IPoint Start { get; }

    IPoint End { get; }

    int Index { get; }
}
