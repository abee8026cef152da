/*
 * Public entry point that lets outside code ask for the default view template id, delegating to
 * the container's IDefaultTemplateResolver.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.IoCContainerNS;

namespace ColorAnalyseCommonSchemas.PublicClassesNS.DefaultTemplateManagerPublicNS
{
    public class DefaultTemplateManagerPublic
    {
        private readonly IDefaultTemplateResolver _defaultTemplateResolver;

        public DefaultTemplateManagerPublic()
        {
            // Resolved once per wrapper; the mapping is transient, so each wrapper gets its own
            // TemplateViewImporter.
            _defaultTemplateResolver = IoCContainer.ResolveMain<IDefaultTemplateResolver>();
        } 
        public ElementId GetDefaultTemplateId(UIApplication uiApp)
        {
            return _defaultTemplateResolver.ResolveDefaultTemplateId(uiApp);
        }
    }
}
