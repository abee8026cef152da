using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IFaceMatcher
{
    /// <summary>
    /// Takes two faces and a transform.
    /// </summary>
    IList<IGeometryMatcher> MatchFaces(Document p0, Face p1, Transform p2, Face p3);
}
