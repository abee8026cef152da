using Autodesk.Revit.DB;
using RTree;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;
using System;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// A vertical face standing on a line between a bottom and a top height, in its own coordinates; triangles are cut by it.
/// </summary>
internal interface IVerticalBorder
{
    EnvTransform Transform { get; }
    double Left { get; }
    double Right { get; }
    double Top { get; }
    double Bottom { get; }
    EnvPoint Center { get; }
    uint Id { get; }
    EnvTransform TransformInversed { get; }
    IList<IRevitLine> Borders { get; }
    IRevitLine BottomLine { get; }
    IList<EnvPoint> Points { get; }
    ElementId HostElementId { get; set; }
    Rectangle Rectangle { get; }
    void Intersect(IVerticalBorder border);
    EnvPoint Intersect(IRevitLine verticalLine);
}
