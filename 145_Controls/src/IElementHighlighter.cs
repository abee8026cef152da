using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Highlight is overloaded for panel states, references or a whole document.
/// </summary>
internal interface IElementHighlighter
{
    void Highlight(IList<IPanelState> states, HighlightAction action);

    void Highlight(IList<Reference> references, HighlightAction action);

    void Highlight(Document doc);

    void Highlight(IList<IPanelState> states);
}
