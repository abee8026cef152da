using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISegmentWriter
{
    /// <summary>
    /// Writes the anchor list into the given document.
    /// </summary>
    void WriteSegments(Document p0, IList<CurveAnchor> p1);
}
