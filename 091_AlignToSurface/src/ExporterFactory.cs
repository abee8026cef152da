using Autodesk.Revit.DB;
using AlignToSurface.Entities.Filters;
using AlignToSurface.Entities.RevitExporterNS;
using AlignToSurface.Entities.RevitExporterNS.ExporterFactoryNS;

namespace AlignToSurface; // the alignment tool's own factory: other parts hold global classes of the same name

/// <inheritdoc/>
internal sealed class ExporterFactory : IExporterFactory
{
    private readonly IFilterFactory _filterFactory;

    public ExporterFactory(IFilterFactory filterFactory)
    {
        _filterFactory = filterFactory;
    }

    /// <inheritdoc/>
    public ExporterInstance Get(View currentView)
    {
        var views = _filterFactory.HostElementFilter;

        // 3D views get the model export context. Every other view type falls back to the 2D
        // context.
        if (currentView is View3D)
            return new ModelExportContext(currentView.Document, views);

        return new TwoDExportContext(currentView.Document, views);
    }

}
