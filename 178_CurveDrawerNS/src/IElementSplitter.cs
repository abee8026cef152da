using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Splits elements into pieces.
/// </summary>
internal interface IElementSplitter
{
    (IList<Element> headMember, IList<Element> endMember) SplitElements(Element element);
    /// <summary>
    /// Splits at the point given in model coordinates.
    /// </summary>
    IList<Element> SplitElements(Document document, XYZ point);
}
