namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// Which kind of view ViewState saved: a 3D view keeps its orientation and zoom, any other view its zoom.
/// </summary>
internal enum ViewSettings
{
    View3D,
    ViewPlan
}
