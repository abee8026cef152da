/*
 * Revit external command that starts setting isogypsum elevations by cross line through the facade
 * in the IoC container, and allows itself only on plan views.
 */
using System.Reflection;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using CheckMulti;

using ML.IoC;

namespace ML;

/// <summary>
///     Команда установки отметок изогипс по поперечнику
/// </summary>
[Transaction(TransactionMode.Manual)]
public class SetElevationCrossLineCommand : IExternalCommand, IExternalCommandAvailability
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var uiApplication = commandData.Application;
        // A clCheck is built from the application and this assembly's file path before the facade
        // runs; the instance is not kept.
        new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
        IoCContainer.ApplicationFacade.SetIsogypsumsElevationByCrossLine(uiApplication);
        // Reached only if the facade call returns without throwing.
        return Result.Succeeded;
    }

    /// <summary>
    ///     Команда доступна только на виде в плане
    /// </summary>
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
        // With no open document ActiveUIDocument is null, the view becomes null, and the is-check
        // below yields false.
        var activeView = applicationData.ActiveUIDocument?.ActiveGraphicalView;
        return activeView is ViewPlan;
    }
}
