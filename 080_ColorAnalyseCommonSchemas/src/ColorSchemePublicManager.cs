/*
 * Gives outside callers access to the color range schemas stored in a document. The constructor
 * resolves three collaborators from the IoC container. Init must run before GetSchemas: it
 * collects elements, begins the palette provider and loads the ranges from the document. Dispose
 * then ends the palette provider.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.PublicClassesNS.ColorSchemePublicManagerProviderNS;

internal sealed class ColorSchemePublicManager : IColorSchemePublicManager
{
    private readonly IColorPaletteProvider _materialsManagerRepository;
    private readonly IEnvRangeRepository _envRangesSchemaRepository;
    private readonly IElementCollector _storagesCleaner;

    public ColorSchemePublicManager()
    {
        _storagesCleaner = IoCContainer.ResolveMain<IElementCollector>();
        _envRangesSchemaRepository = IoCContainer.ResolveMain<IEnvRangeRepository>();
        _materialsManagerRepository = IoCContainer.ResolveMain<IColorPaletteProvider>();
    }

    public void Init(Document doc)
    {
        // Order matters: elements are collected and the palette provider begun before the ranges
        // are loaded from the document.
        _storagesCleaner.Collect(doc);
        _materialsManagerRepository.Begin();
        _envRangesSchemaRepository.LoadEnvRanges(doc);
    }
    public void Dispose()
    {
        // Only the palette provider begun in Init is released here.
        _materialsManagerRepository.Dispose();
    }

    public IList<EnvRangeSchema> GetSchemas(Document doc)
    {
        // Uses the parameterless LoadEnvRanges overload, which relies on what the repository
        // loaded in Init.
        return _envRangesSchemaRepository.LoadEnvRanges();
    }
}
