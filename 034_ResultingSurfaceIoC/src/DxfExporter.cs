namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

/// <summary>
/// Formats view names through the injected name provider; the DXF export options are not set at
/// construction.
/// </summary>
internal sealed class DxfExporter : IViewNameFormatter
{
    private readonly INameProvider _nameProvider;
    private DXFExportOptions _exportOptions;

    public DxfExporter(INameProvider nameProvider)
    {
        _nameProvider = nameProvider;
    }
}
