using Autodesk.Revit.DB;
using System.Collections.Generic;

/// <summary>
/// Splits elements into pieces.
/// </summary>
internal interface IElementSplitter
{
    (IList<Element>, IList<Element>) SplitElements(Element element);
    /// <summary>
    /// Splits at the point given in model coordinates.
    /// </summary>
    IList<Element> SplitElements(Document document, XYZ point);
}
