/*
 * Reads the item just below the top of the stack, leaving the stack unchanged.
 */
using System.Collections.Generic;
using System.Windows;

namespace MeshProcessing.Algorithms.GrahamScanNS;

public static class StackExtensions
{
    public static Point NextToTop(this Stack<Point> source)
    {
        // Pop, peek and push back; the stack must hold at least two items or Peek throws.
        Point top = source.Pop();
        Point nextToTop = source.Peek();
        source.Push(top);
        return nextToTop;
    }
}
