internal static partial class ApplicationState
{
    /// <summary>
    /// Nullable, so "not set yet" stays distinct from any real state value.
    /// </summary>
    private static int? state;

    /// <summary>
    /// The host's application that the ramp arrow started with.
    /// </summary>
    private static Autodesk.Revit.UI.UIControlledApplication application;

    internal static void SetApplication(Autodesk.Revit.UI.UIControlledApplication uiControlledApplication)
    {
        application = uiControlledApplication;
    }
}
