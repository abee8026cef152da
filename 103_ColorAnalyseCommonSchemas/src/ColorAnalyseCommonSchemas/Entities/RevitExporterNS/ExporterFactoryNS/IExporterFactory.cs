using Autodesk.Revit.DB;

namespace ColorAnalyseCommonSchemas.Entities.RevitExporterNS.ExporterFactoryNS
{
    /// <summary>
    /// The export context that collects what a view draws.
    /// </summary>
    public interface IExporterFactory
    {
        ExporterInstance Get(View view);
    }
}
