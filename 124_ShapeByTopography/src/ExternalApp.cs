/*
 * Revit application entry point that loads the language data and registers the lift warning
 * definition at startup; shutdown does nothing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using ShapeByTopography.Common.MultilangManagerNS;
using ShapeByTopography.Entitites.StructuralLayerLiftMessageNS;
using ShapeByTopography.Entitites.VersionCheckerNS;

namespace ShapeByTopography;

public class ExternalApp: IExternalApplication
{
    public ExternalApp() {}

    public Result OnStartup(UIControlledApplication application)
    {
        // Runs first because StructuralLayerLiftMessage.Init reads its message text through
        // MultiLangManager.
        MultiLangManager.Init();
        StructuralLayerLiftMessage sLayerMsg = new();
        sLayerMsg.Init(application);

        return Result.Succeeded;
    }
    public Result OnShutdown(UIControlledApplication application)
    {
        return Result.Succeeded;
    }

}
