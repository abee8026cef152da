using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementWriter
{
    /// <summary>
    /// Writes alignments into the document.
    /// </summary>
    void WriteElements(Document p0, IList<SketchAlignment> p1);
}
