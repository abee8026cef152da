/*
 * Contract for a Voronoi cell: its point array and an index.
 */
using System;

namespace AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;

public interface IVoronoiCell
{
    IPoint[] Points { get; }

    int Index { get; }
}
