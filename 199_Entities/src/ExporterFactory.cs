using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS.ExporterFactoryNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
///     Returns the export context that fits the given view.
/// </summary>
internal sealed class ExporterFactory : IExporterFactory
{
    /// <summary>
    /// Any view that is not a 3D view gets the 2D export context, and 3D views get the model
    /// context. Both share the element filter.
    /// </summary>
    public ExporterInstance Get(View view, ElementFilter filter)
    {
        if (!(view is View3D))
            return new FlatViewExporter(view.Document, filter);

        return new ModelExportContext(view.Document, filter);
    }
}
