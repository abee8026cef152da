/*
 * Get returns an ExporterInstance for a given Revit View.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS.ExporterFactoryNS
{
    internal interface IExporterFactory
    {
        ExporterInstance Get(View view);
    }
}
