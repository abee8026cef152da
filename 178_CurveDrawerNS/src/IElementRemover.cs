using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Deletes elements from a document.
/// </summary>
internal interface IElementRemover
{
    void RemoveElements();
    /// <summary>
    /// Deletes the listed ids; this must run inside an open transaction.
    /// </summary>
    void RemoveElements(Document document, IList<ElementId> elementIds);
}
