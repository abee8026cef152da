using Autodesk.Revit.DB;
using System.Collections.Generic;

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
