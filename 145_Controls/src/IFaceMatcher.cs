using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IFaceMatcher
{
    /// <summary>
    /// Takes two faces and a transform.
    /// </summary>
    IList<IGeometryMatcher> MatchFaces(Document p0, Face p1, Transform p2, Face p3);
}
