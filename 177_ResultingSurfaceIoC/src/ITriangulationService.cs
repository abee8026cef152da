/*
 * Declares nine HealSourceTree overloads, each taking a Document plus triangles, surface loops or
 * lines. They return grouped triangle lists, a flat triangle list or surface loops. Argument types
 * and order alone choose the overload, so callers set the result shape by what they pass.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangulationService
{
    IList<IList<ITriangle>> HealSourceTree(Document document, IList<SurfaceLoop> faces, IList<IRevitLine> lines);

    IList<IList<ITriangle>> HealSourceTree(Document document, IList<ITriangle> triangles);

    IList<IList<ITriangle>> HealSourceTree(Document document, IList<ITriangle> triangles, IList<EnvLine> lines, IList<ITriangle> otherTriangles, bool firstFlag, bool secondFlag, bool thirdFlag);

    IList<ITriangle> HealSourceTree(Document document, ITriangle triangle);

    IList<SurfaceLoop> HealSourceTree(Document document, IList<SurfaceLoop> loops, IList<SurfaceLoop> otherLoops);

    IList<SurfaceLoop> HealSourceTree(Document document, IList<SurfaceLoop> loops);

    IList<ITriangle> HealSourceTree(Document document, IList<ITriangle> triangles, IList<ITriangle> otherTriangles, bool flag, ElementId elementId);

    /// <summary>
    /// Has the same parameter kinds as the seven-argument overload above, but with lines and
    /// otherTriangles swapped. Swapping those two arguments at a call site selects the other
    /// overload.
    /// </summary>
    IList<IList<ITriangle>> HealSourceTree(Document document, IList<ITriangle> triangles, IList<ITriangle> otherTriangles, IList<EnvLine> lines, bool firstFlag, bool secondFlag, bool thirdFlag);

    IList<IList<ITriangle>> HealSourceTree(Document document, IList<ITriangle> triangles, IList<ITriangle> otherTriangles, bool flag);
}
