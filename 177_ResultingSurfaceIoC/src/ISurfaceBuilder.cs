using System.Collections.Generic;

using Autodesk.Revit.DB;

using Autodesk.Revit.UI;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ISurfaceBuilder
{
    /// <summary>
    /// Each inner list of triangleGroups is one group of triangles; the returned elements are what
    /// was created from those groups.
    /// </summary>
    IList<Element> BuildSurfaceElements(UIApplication uiApplication, IList<IList<ITriangle>> triangleGroups, double offset, SelectionResult selectionResult, SurfaceSelection selection);

    /// <summary>
    /// Supplies the SelectionResult that BuildSurfaceElements expects.
    /// </summary>
    SelectionResult GetSurfaceContext(UIApplication uiApplication);
}
