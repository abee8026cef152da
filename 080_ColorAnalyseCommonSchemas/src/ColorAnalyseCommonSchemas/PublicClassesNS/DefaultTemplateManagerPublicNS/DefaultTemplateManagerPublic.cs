/*
 * A public wrapper that lets code outside the assembly get the default template id without seeing
 * the internal IDefaultTemplateProvider. The constructor resolves the provider once, which is a
 * new ViewPlanFilterProvider per wrapper. Each call is then forwarded to it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.IoCContainerNS;

namespace ColorAnalyseCommonSchemas.PublicClassesNS.DefaultTemplateManagerPublicNS {
    public class DefaultTemplateManagerPublic {
        private readonly IDefaultTemplateProvider _defaultTemplateProvider;

        public DefaultTemplateManagerPublic () {
            _defaultTemplateProvider = IoCContainer.ResolveMain<IDefaultTemplateProvider>();
        }

        public ElementId GetDefaultTemplateId(UIApplication uiApp) {
            return _defaultTemplateProvider.GetDefaultTemplateId(uiApp);       
        }
    }    
}
