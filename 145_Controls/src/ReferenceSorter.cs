using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Orders references using the comparer it is given and styles elements with the styler.
/// </summary>
internal sealed class ReferenceSorter : IReferenceResolver2
{
    readonly UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS.IReferenceComparer referenceComparer;
    readonly IElementStyler elementStyler;
    IList<IPanelState> panelStates;
    Document document;

    public ReferenceSorter(UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS.IReferenceComparer comparer, IElementStyler styler) : base()
    {
        referenceComparer = comparer;
        elementStyler = styler;
    }
}
