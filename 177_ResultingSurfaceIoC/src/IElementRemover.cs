using System.Collections.Generic;

using Autodesk.Revit.DB;

internal interface IElementRemover
{
    /// <summary>
    /// The deletions apply to the given document.
    /// </summary>
    void RemoveElements(Document document, IList<ElementId> elementIds);
}
