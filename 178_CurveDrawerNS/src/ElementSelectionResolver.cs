using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Classifies a selection as Empty, Accepted or Rejected for the given document.
/// </summary>
class ElementSelectionResolver : IElementEvaluator
{
    private readonly IElementAnalyzer analyzer;
    private Document document;
    public ElementSelectionResolver(IElementAnalyzer analyzer)
    {
        this.analyzer = analyzer;
    }
    public ElementResult Evaluate(Document doc, IList<Element> elements)
    {
        // The document is stored before analysis because AnalyzeElements reads it from the field.
        SetDocument(doc);
        var selection = AnalyzeElements(elements);
        // No owner classification means Empty regardless of the check; otherwise HasElementsIn decides
        // between Accepted and Rejected.
        return selection.GetOwner().Equals(ClassificationKind.None) ? ElementResult.Empty : selection.HasElementsIn(doc) ? ElementResult.Accepted : ElementResult.Rejected;
    }
    private ElementSelection AnalyzeElements(IList<Element> elements)
    {
        var selection = analyzer.Analyze(document, elements);
        return selection;
    }
    private void SetDocument(Document doc)
    {
        document = doc;
    }
}
