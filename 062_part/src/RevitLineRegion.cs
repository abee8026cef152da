using System.Collections.Generic;
using System.Linq;
using RTree;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

internal sealed partial class RevitLineRegion
{
    /// <summary>
    /// 줄로됨.
    /// </summary>
    private readonly IList<IRevitLine> lines;
    /// <summary>
    /// 방향
    /// </summary>
    private readonly WindingOrder winding;
    /// <summary>
    /// 직사각으로 둘러쌈.
    /// </summary>
    private readonly Rectangle bounds;
    /// <summary>
    /// 줄들
    /// </summary>
    private RTree<IRevitLine> lineTree;
    public RevitLineRegion(IList<IRevitLine> x)
    {
        // Lines must be assigned first because ComputeWinding reads them through GetLines.
        lines = bhl(x);
        winding = ComputeWinding();
        bounds = bhm();
    }
    /// <summary>
    /// 줄로됨.
    /// </summary>
    public IList<IRevitLine> GetLines() => lines;
    /// <summary>
    /// 방위.
    /// </summary>
    public WindingOrder GetWinding() => winding;
    /// <summary>
    /// 직사각으로 둘러쌈.
    /// </summary>
    public Rectangle GetBounds() => bounds;
    /// <summary>
    /// 방향 얻기
    /// </summary>
    /// <returns>방위</returns>
    private WindingOrder ComputeWinding()
    {
        var pts = GetLines().Select(z => z.bhr()).ToList();
        var sum = 0.0;
        for (var i = 0; i < pts.Count; i++)
        {
            // The last point pairs with the first so the closing edge is counted.
            var j = (i == pts.Count - 1) ? 0 : i + 1;
            var p0 = pts[i];
            var p1 = pts[j];
            // Shoelace-style edge sum (x1 - x0) * (y1 + y0). Square (0,0),(0,1),(1,1),(1,0) gives
            // 0 + 2 + 0 + 0 = 2, which is positive and so Clockwise with Y up. A zero sum from a
            // degenerate outline falls to CounterClockwise.
            sum += (p1.X - p0.X) * (p1.Y + p0.Y);
        }
        // https://stackoverflow.com/a/1165943
        return (sum > 0) ? WindingOrder.Clockwise : WindingOrder.CounterClockwise;
    }
    /// <summary>
    /// 어떤점이 다각형안에 있는가?
    /// </summary>
    /// <param name="x">점</param>
    /// <returns>어떤점이 다각형안에 있는가</returns>
    public bool ContainsPoint(EnvPoint x)
    {
        var tree = grq();
        return new LineCommitter().dwo(x, tree, 10);
    }
}
