namespace PlantingFamilyManager; // the tool's own window placement: other parts hold global classes of the same name

/// <summary>
/// The other half of the view rectangle cache: the selector it hands out reads each open view's
/// window rectangle.
/// </summary>
internal static partial class WindowPlacement
{
    private sealed partial class ViewRectangleCache
    {
        internal Autodesk.Revit.DB.Rectangle SelectRectangle(Autodesk.Revit.UI.UIView view)
        {
            return view.GetWindowRectangle();
        }
    }
}
