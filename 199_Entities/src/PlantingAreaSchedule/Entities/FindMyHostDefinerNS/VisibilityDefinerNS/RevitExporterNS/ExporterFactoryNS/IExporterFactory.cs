/*
 * Declares a factory that builds an ExporterInstance from a view and an element filter.
 */
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS.ExporterFactoryNS
{
    public interface IExporterFactory
    {
        ExporterInstance Get(Autodesk.Revit.DB.View view, ElementFilter filter);
    }
}
