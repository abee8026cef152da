using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Evaluates elements and returns a summary result.
/// </summary>
internal interface IElementEvaluator
{
    /// <summary>
    /// The result describes the whole list, not each element separately.
    /// </summary>
    ElementResult Evaluate(Document document, IList<Element> elements);
}
