/*
 * Test command that takes the container's IMultilangProvider, casts it to Translator and calls
 * ExportDefaults with a fixed text.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.IoCContainerNS;

namespace ColorAnalyseCommonSchemas.TestExternalCommands
{
    [Transaction(TransactionMode.Manual)]
    public class MultilangExportTestExternalCommand: IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The cast holds because IoCContainer maps IMultilangProvider to Translator as a
            // singleton, so this is the shared instance.
            Translator multilangManager = IoCContainer.ResolveMain<IMultilangProvider>() as Translator;
            multilangManager.ExportDefaults("MyExampleText");
            return Result.Succeeded;
        }
    }
}
