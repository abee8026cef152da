using Autodesk.Revit.DB;

/// <summary>
/// This is shared static preview state. The shapes stay null until something assigns them.
/// </summary>
internal static class PreviewShapes
{
    public static DirectShape FirstPreview;
    public static DirectShape SecondPreview;
    private static int _transparency = 80;
    public static bool IsPreviewing = false;
}
