using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Analyzes elements and returns a selection built from them.
/// </summary>
internal interface IElementAnalyzer
{
    /// <summary>
    /// The returned selection describes only the elements in the list.
    /// </summary>
    ElementSelection Analyze(Document document, IList<Element> elements);
}
