using Autodesk.Revit.DB;

using System.Collections.Generic;

internal interface IElementCollector
{
    /// <summary>
    /// Collects elements based on both the selection and the result.
    /// </summary>
    IList<Element> CollectElements(SurfaceSelection selection, SelectionResult selectionResult);
}
