/*
 * Contract for a triangle: its points and an integer index.
 */
using System;
using System.Collections.Generic;

namespace AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;

public interface ITriangle
{
    IEnumerable<IPoint> Points { get; }

    int Index { get; }
}
