using Autodesk.Revit.DB;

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
