using Autodesk.Revit.UI;
using prjAAWProperties.Common;

namespace prjAAWProperties
{
    /// <summary>
    /// The wall path tool's window: the selection manager raises the handler, which waits in a pick
    /// inside its transaction group, and opens the modeless window whose buttons end that pick.
    /// </summary>
    public class clAAWProperties
    {
        public void ShowForm(UIApplication uiApp)
        {
            // A choice left from an earlier run must not be read as this run's.
            ApplicationState.CurrentState = State.Unknown;
            SelectionManager.Initialize(uiApp, null);
            SelectionManager.ShowSelection();
        }
    }
}
