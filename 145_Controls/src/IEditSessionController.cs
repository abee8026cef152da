using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// A session starts from either a document or a list of points, and ends with SaveSession or
/// DiscardSession.
/// </summary>
internal interface IEditSessionController
{
    void BeginSession(Document doc);

    void BeginSessionWithPoints(IList<XYZ> points);

    void UpdateSession();

    void SaveSession();

    void DiscardSession();
}
