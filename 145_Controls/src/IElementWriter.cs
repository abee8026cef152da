using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementWriter
{
    /// <summary>
    /// Writes alignments into the document.
    /// </summary>
    void WriteElements(Document p0, IList<SketchAlignment> p1);
}
