using System.Collections.Generic;

using Autodesk.Revit.DB;

using Autodesk.Revit.UI;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleProcessor
{
    void Run(UIApplication uiApplication);

    /// <summary>
    /// Processes triangles in the context of one element id.
    /// </summary>
    IList<ITriangle> ProcessTriangles(IList<ITriangle> triangles, ElementId elementId);

    void Reset();
}
