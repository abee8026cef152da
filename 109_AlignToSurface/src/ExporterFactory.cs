/*
 * Picks the export context for a view: 3D views get a ViewExportContext and all other views get a
 * PlanExportContext, both using the factory's host element filter.
 */
using Autodesk.Revit.DB;
using AlignToSurface.Entities.Filters;
using AlignToSurface.Entities.RevitExporterNS;
using AlignToSurface.Entities.RevitExporterNS.ExporterFactoryNS;
internal sealed class ExporterFactory : IExporterFactory {private readonly IFilterFactory filterFactory;public ExporterFactory(IFilterFactory factory){filterFactory=factory;}public ExporterInstance Get(View view){var ElementFilter=filterFactory.HostElementFilter;if(view is View3D)return new ViewExportContext(view.Document,ElementFilter);return new PlanExportContext(view.Document,ElementFilter);}}
