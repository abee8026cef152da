/*
 * Two choices: Edge is 0 and therefore the default, Point is 1.
 */
namespace Controls;

internal enum PointOrEdge
{
    Edge = 0,
    Point = 1,
}
