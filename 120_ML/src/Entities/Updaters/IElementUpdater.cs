using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace ML.Entities.Updaters;

/// <summary>
/// Интерфейс приложения, которое следит за
/// изменением данных, в нашем случае - куска документа (Document)
/// </summary>
public interface IElementUpdater : IUpdater
{
    /// <summary>
    /// Вернёт отследиваемые работником типы изменяемых элементов
    /// </summary>
    ElementFilter GetFilter();

    /// <summary>
    /// Вернёт вид изменений, отслеживаемых работником
    /// </summary>
    ChangeType GetChangeType();

    /// <summary>
    /// Включает работника перед синхронизацией с серверной моделью
    /// </summary>
    void SynchronisationStarted(object sender, DocumentSynchronizingWithCentralEventArgs e);

    /// <summary>
    /// Отключает работника после синхронизации с серверной моделью
    /// </summary>
    void SynchronisationFinished(object sender, DocumentSynchronizedWithCentralEventArgs documentSynchronizedWithCentralEventArgs);
}
