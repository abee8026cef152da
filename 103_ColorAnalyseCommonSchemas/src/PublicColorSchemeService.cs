/*
 * Exposes colour schemes to outside callers through an exporter, a range service and a palette,
 * all resolved from the IoC container. Init loads the document into the exporter, loads palette
 * schemes and prepares ranges, and it must come before GetSchemas. GetSchemas returns the range
 * service's ranges without using its document argument. Dispose clears the loaded palette schemes.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.PublicClassesNS.ColorSchemePublicManagerProviderNS;

internal sealed class PublicColorSchemeService : IColorSchemePublicManager
{
    private readonly IColorPalette colorPalette;

    private readonly IRangeService rangeService;

    private readonly ITopoExporter topoExporter;

    public PublicColorSchemeService()
    {
        topoExporter = IoCContainer.ResolveMain<ITopoExporter>();
        rangeService = IoCContainer.ResolveMain<IRangeService>();
        colorPalette = IoCContainer.ResolveMain<IColorPalette>();
    }
    
    public void Init(Document doc)
    {
        topoExporter.Load(doc);
        colorPalette.LoadSchemes();
        rangeService.Prepare(doc);
    }

    public void Dispose()
    {
        colorPalette.ClearSchemes();
    }

    public IList<EnvRangeSchema> GetSchemas(Document doc)
    {
        return rangeService.GetRanges();
    }
}
