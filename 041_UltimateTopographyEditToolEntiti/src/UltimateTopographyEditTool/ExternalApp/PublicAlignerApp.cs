/*
 * Revit entry point that, on startup, resolves the multilanguage manager and then the public
 * points aligner message from the IoC container and initializes each in that order; shutdown does
 * nothing, and both callbacks always report success.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.ExternalApp;

public class PublicAlignerApp : IExternalApplication
{
    public Result OnStartup(UIControlledApplication application)
    {
        var multlang = IoCContainer.ResolveMain<IMultiLangManager>();
        multlang.Init();

        var msg = IoCContainer.ResolveMain<IPublicPointsAlignerMessage>();
        msg.Init();

        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        return Result.Succeeded;
    }
}
