using Autodesk.Revit.UI;
namespace ML.Entities.Updaters;

/// <summary>
/// Интерфейс регистрации пользовательских работников
/// за изменением данных в контроллере
/// </summary>
public interface IUpdaterRegistrator
{
    /// <summary>
    /// Needs UIControlledApplication, which Revit gives only at application startup.
    /// </summary>
    void RegisterUpdater(UIControlledApplication application, IElementUpdater updater);
}
