using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Filtering is on by default, and the default predicate accepts every point.
/// </summary>
internal sealed class FilterSettings
{
    private bool _filterMeshes = true;

    private Func<PointGraphicControl, bool> DefaultFilter = (x) => true;

    public bool GetEnabled()
    {
        return _filterMeshes;
    }

    public void SetEnabled(bool value)
    {
        _filterMeshes = value;
    }

    public Func<PointGraphicControl, bool> GetFilter()
    {
        return DefaultFilter;
    }

    public void SetFilter(Func<PointGraphicControl, bool> value)
    {
        DefaultFilter = value;
    }
}
