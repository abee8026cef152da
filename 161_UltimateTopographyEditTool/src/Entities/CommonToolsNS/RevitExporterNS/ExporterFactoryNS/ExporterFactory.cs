/*
 * Builds the exporter for a view, using the 3D variant only for a View3D, and limits both variants
 * to ImportInstance elements of the view's document.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS.ExporterFactoryNS
{
  internal class ExporterFactory : IExporterFactory
  {
    public ExporterInstance Get(View view)
    {
      var filter = new ElementClassFilter(typeof(ImportInstance));
      return view is View3D
        ? new Exporter3D(view.Document, filter)
        : new Exporter2D(view.Document, filter);
    }
  }
}
