using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS.ExporterFactoryNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ExporterFactory : IExporterFactory
{
    public ExporterInstance Get(View view, ElementFilter filter)
    {
        // A 3D view gets a context that skips point export; every other view type gets the element
        // context. Both share the document and filter.
        return view is View3D ? new SkipPointExportContext(view.Document, filter) : new ElementExportContext(view.Document, filter);
    }
}
