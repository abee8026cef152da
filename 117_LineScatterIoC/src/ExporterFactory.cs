/*
 * Chooses the exporter for a view: a View3D gets a View3DExporterInstance and any other view an
 * ExportContextCollector, each built from the view's document and the element filter.
 */
using LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterFactoryNS;
using LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class ExporterFactory : IExporterFactory
{
    private readonly ExportFilterSource _ExportableElementFilterSetsManager;

    #region Ctor
    public ExporterFactory(ExportFilterSource ExportableElementFilterSetsManager)
    {
        this._ExportableElementFilterSetsManager = ExportableElementFilterSetsManager;
    }
    #endregion

    /// <summary>
    /// The filter is fetched from the source on every call, so each new exporter sees its current
    /// state.
    /// </summary>
    public ExporterInstance Get(View VwOrSh)
    {
        var filter = _ExportableElementFilterSetsManager.GetElementFilter();

        if (!(VwOrSh is View3D))
            return new ExportContextCollector(VwOrSh.Document, filter);
        else
            return new View3DExporterInstance(VwOrSh.Document, filter);
    }
}
