using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IElementRemover
{
    /// <summary>
    /// The deletions apply to the given document.
    /// </summary>
    void Remove(Document document, IList<ElementId> elementIds);
}
