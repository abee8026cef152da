/*
 * At Revit startup, resolves the multilanguage manager and the public points aligner message from
 * the main container and initializes them in that order. Every call returns Succeeded, and
 * shutdown does no work.
 */
using Autodesk.Revit.UI;
using Newtonsoft.Json.Serialization;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.ExternalApp
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    public class PublicAlignerApp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            var multilangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            var publicPointsAlignerMessage = IoCContainer.ResolveMain<IPublicPointsAlignerMessage>();

            // The language manager is initialized before the message object.
            multilangManager.Init();           
            publicPointsAlignerMessage.Init();
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
      

}
