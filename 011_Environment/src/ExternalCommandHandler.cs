using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Manual transaction mode means any model change in RunCommand must open its own transaction.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
internal sealed class ExternalCommandHandler : IExternalCommand
{
    public ExternalCommandHandler()
    {
    }

    /// <summary>
    /// Throws if no document is open, because ActiveUIDocument is then null.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Сведения нужны для доступа к элементам текущей модели
        Document document = commandData.Application.ActiveUIDocument.Document;
        RunCommand(commandData.Application, document);
        // Succeeded is returned whatever RunCommand does, since any exception escapes instead.
        return Result.Succeeded;
    }

    public void RunCommand(UIApplication uiApp, Document document)
    {
    }
}
