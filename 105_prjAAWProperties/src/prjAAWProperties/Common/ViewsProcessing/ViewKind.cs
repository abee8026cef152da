namespace prjAAWProperties.Common.ViewsProcessing
{
    /// <summary>
    /// How ViewNavigator keeps a view: a 3D view with its orientation, any other by its zoom.
    /// </summary>
    internal enum ViewKind
    {
        View3D,
        View2D
    }
}
