using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IElementRemoval
{
    /// <summary>
    /// Returns whether removal succeeded.
    /// </summary>
    bool TryRemove(Document document, IList<ElementId> elementIds);

    void Clear();
}
