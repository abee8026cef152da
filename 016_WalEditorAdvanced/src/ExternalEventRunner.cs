using Autodesk.Revit.UI;

public static class ExternalEventRunner
{
    private static ExternalEvent _eventToRun;
    private static readonly object _lock = new object();

    // Метод для обращения к внешнему событию externalEvent
    public static void Run(ExternalEvent eventToRun)
    {
        // The lock keeps a pending event from being replaced mid-raise when calls overlap. A
        // previous event that is no longer pending is disposed before the new one takes its
        // place.
        lock (_lock)
        {
            if (_eventToRun != null && !_eventToRun.IsPending)
            {
                _eventToRun.Dispose();
            }

            _eventToRun = eventToRun;
            _eventToRun.Raise();
        }
    }
}
