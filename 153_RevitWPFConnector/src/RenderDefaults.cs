/// <summary>
/// Default colors and visual creation for rendered geometry.
/// </summary>
internal static class RenderDefaults
{
    public static System.Windows.Media.Color DefaultColor = System.Windows.Media.Colors.Black;

    public static System.Windows.Media.Brush DefaultBrush = System.Windows.Media.Brushes.Black;

    public static System.Windows.Media.Media3D.Visual3D CreateVisual(Autodesk.Revit.DB.GeometryObject geometryObject)
    {
        // Always returns null; callers must handle a missing visual.
        return null;
    }
}
