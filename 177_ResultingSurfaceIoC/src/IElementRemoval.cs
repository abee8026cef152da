using System.Collections.Generic;

using Autodesk.Revit.DB;

internal interface IElementRemoval
{
    /// <summary>
    /// Returns whether removal succeeded.
    /// </summary>
    bool TryRemove(Document document, IList<ElementId> elementIds);

    void Clear();
}
