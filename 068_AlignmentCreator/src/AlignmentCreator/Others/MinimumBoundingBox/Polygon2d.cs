/*
 * Polygon stored as an ordered list of 2D vertices, empty by default.
 */
using System.Collections.Generic;

namespace AlignmentCreator.Others.MinimumBoundingBox;

public class Polygon2d
{
    public List<Vector2d> Points { get; set; } = new();
}
