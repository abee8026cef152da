using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ExportLandXmlIoC.Common;

namespace ExportLandXmlIoC.ExternalAppNS;

public class ExternalApplication : IExternalApplication
{
    /// <summary>
    ///     Add-In'in aktif olma fonksiyonu
    /// </summary>
    /// <param name="application">UIControlledApplication</param>
    /// <returns>Result</returns>
    public Result OnStartup(UIControlledApplication application)
    {
        // The export's services are built at Revit startup and its key hook reset; the export runs from its command.
        DependencyContainer.GetMasterHost().OnShutdown();
        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application) => Result.Succeeded;
}
