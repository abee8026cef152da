/*
 * Chooses the export context for a view: a View3D gets Exporter3D, any other view gets Exporter2D,
 * both built on the view's document with a filter that passes only ImportInstance elements.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS.ExporterFactoryNS
{
    internal class ExporterFactory : IExporterFactory
    {
        public ExporterInstance Get(View view)
        {
            // check element
            ElementClassFilter elementFilter = new ElementClassFilter(typeof(ImportInstance));

            // check if current view is 3D
            if (view is View3D)
                return new Exporter3D(view.Document, elementFilter);

            return new Exporter2D(view.Document, elementFilter);
        }
    }
}
