using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IProfileSampler
{
    /// <summary>
    /// The two integers come after the element id.
    /// </summary>
    IList<PointSample> SampleProfiles(Document p0, ElementId p1, int p2, int p3);
}
