/*
 * Moves a request out of the current Revit context through an external event that fires twice
 * before doing any work. Execute2 binds a new event to this handler, and ExecuteWithConfig stores
 * a BufferConfig and raises that event. Revit's first Execute call only raises the event again.
 * The second call clears the updater's transaction-guard suppression flag, reads a sketch element
 * id from the updater, and passes that id with the stored config to the scheduler.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class FloorUpdateRequestHandler : IExternalEventHandler, ICommandRunner
{
    readonly InternalFloorsUpdater _internalFloorsUpdater;
    readonly IActionScheduler _msTransactionFactory;

    /// <summary>
    /// Внешее событие, чтобы вырваться из updater
    /// </summary>
    private ExternalEvent _externalEvent;

    /// <summary>
    /// Pass counter that alternates between 0 and 1: at 0 Execute only re-raises the event, and at
    /// 1 it runs the body and returns to 0.
    /// </summary>
    private int _laps;

    private BufferConfig _result;

    public FloorUpdateRequestHandler(InternalFloorsUpdater internalFloorsUpdater, IActionScheduler msTransactionFactory)
    {
        _internalFloorsUpdater = internalFloorsUpdater;
        _msTransactionFactory = msTransactionFactory;
    }

    public void Execute(UIApplication app)
    {
        switch (_laps)
        {
            case 0:
                _laps = 1;

                _externalEvent.Raise();

                break;

            case 1:
                _laps = 0;

                ExecuteBody();

                break;
        }
    }

    private void ExecuteBody()
    {
        SuppressTransactionGuardFailureFalse();

        var elementId = ElementIdForDraftData();

        _msTransactionFactory.Schedule(elementId, _result);
    }

    private ElementId ElementIdForDraftData()
    {
        return _internalFloorsUpdater.GetSketchDataIdFromRevitDB();
    }

    private void SuppressTransactionGuardFailureFalse()
    {
        _internalFloorsUpdater.SetIfNeedSuppressTransactionGuardFailure(UpdaterKind.SketchIntermediateFloorCreationUpdater, false);
    }

    public string GetName()
    {
        return "Избавляемся от исключения при создании контура";
    }

    public void Execute2()
    {
        _externalEvent = ExternalEvent.Create(this);
        _laps = 0;
    }

    public void ExecuteWithConfig(BufferConfig result)
    {
        // Each new request restarts at the re-raise pass, even if an earlier cycle stopped after
        // its first pass.
        _laps = 0;

        _result = result;

        // Before Execute2 has run, the event is null, so the config is stored but nothing
        // executes.
        _externalEvent?.Raise();
    }
}
