using Autodesk.Revit.DB;

/// <summary>
/// Creates a view at the given elevation.
/// </summary>
internal interface IViewFactory
{
    View CreateView(Document document, double elevation);
}
