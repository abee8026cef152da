/*
 * A Revit command that resolves the translator from the container and passes a fixed string to
 * CatchLog. The as-cast succeeds because MultiLangManager is the registered, shared
 * implementation.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.IoCContainerNS;

namespace ColorAnalyseCommonSchemas.TestExternalCommands {
    [Transaction(TransactionMode.Manual)]
    public class MultilangExportTestExternalCommand : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            var logCatcher = IoCContainer.ResolveMain<IMultilangTranslator>() as MultiLangManager;
            logCatcher.CatchLog("useless_smell");
            return Result.Succeeded;
        }
    }
}
