using Autodesk.Revit.DB;

/// <summary>
/// Turns a view so that it faces the given plane.
/// </summary>
internal interface IViewPlaneAligner
{
    /// <summary>
    /// This changes the view's orientation, which may need a transaction.
    /// </summary>
    void AlignToPlane(View view, Plane plane);
}
