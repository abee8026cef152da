using System;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Refines triangles or lines. It is disposable, so its owner must dispose it.
/// </summary>
internal interface ITriangleRefiner : IDisposable
{
    IList<ITriangle> Refine(IList<ITriangle> triangles, double value, bool flag);

    IList<IRevitLine> Refine(IList<IRevitLine> lines);
}
