using Autodesk.Revit.UI;

namespace prjAAWProperties.Events
{
    /// <summary>
    /// External event handler that is also given the callback to run after the selection.
    /// </summary>
    public interface IExtendedExtrenalEventHandler : IExternalEventHandler
    {
        void SetPostCommand(PostCommand postCommand);
    }
}
