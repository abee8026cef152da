using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal interface ISegmentWriter
{
    /// <summary>
    /// Writes the anchor list into the given document.
    /// </summary>
    void WriteSegments(Document p0, IList<CurveAnchor> p1);
}
