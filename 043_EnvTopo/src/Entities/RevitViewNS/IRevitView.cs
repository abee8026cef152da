using Autodesk.Revit.UI;

namespace EnvTopo.Entities.RevitViewNS
{
    /// <summary>
    /// A view that is shown inside a running Revit session.
    /// </summary>
    public interface IRevitView
    {
        void Show(UIApplication uiApplication);
        /// <summary>
        /// Lets callers check whether the view is already open before they show it.
        /// </summary>
        bool IsShown();
        /// <summary>
        /// Whether the view was closed through Finish, not through Cancel or its close button.
        /// </summary>
        bool IsFinished();
    }
}
