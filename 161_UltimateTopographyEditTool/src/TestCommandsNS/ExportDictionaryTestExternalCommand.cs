/*
 * Builds a MultiLangManager and calls Export, returning Succeeded without reading or changing the
 * active document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace UltimateTopographyEditTool.TestCommandsNS;

[Transaction(TransactionMode.Manual)]
public class ExportDictionaryTestExternalCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var multiLangManager = new MultiLangManager();
        multiLangManager.Export();
        return Result.Succeeded;
    }
}
