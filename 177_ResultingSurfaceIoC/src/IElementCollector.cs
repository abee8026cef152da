using Autodesk.Revit.DB;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IElementCollector
{
    /// <summary>
    /// Collects elements based on both the selection and the result.
    /// </summary>
    IList<Element> CollectElements(SurfaceSelection selection, SelectionResult selectionResult);
}
