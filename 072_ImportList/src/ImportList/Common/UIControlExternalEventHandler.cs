using ImportList.Commands;
using ImportList.UI;
using ImportList.UI.Views.Windows;
using ImportList.UI.Views.WizardView;
using Autodesk.Revit.UI;

namespace ImportList.Common
{
    /// <summary>
    /// Instance handler for ImportLists.
    /// </summary>
    public class UIControlExternalEventHandler : IExternalEventHandler
    {
        /// <summary>
        /// External event instance.
        /// </summary>
        public static ExternalEvent Instance;

        /// <summary>
        /// Defines name for external event.
        /// </summary>
        /// <returns>Name of external event.</returns>
        string IExternalEventHandler.GetName()
        {
            return "IL_External_Command_UIControlExternalEventHandler";
        }

        /// <summary>
        /// Method execute after start external event from ImportListWindow.
        /// </summary>
        /// <param name="uiapp">UIApplication.</param>
        public void Execute(UIApplication uiapp)
        {
            // Does nothing when no runner exists. Otherwise it reopens the window in its initial
            // state with the wizard hidden.
            if (ImportRunner.Instance != null)
            {
                ImportRunner.Instance.ShowWizardView = false;
                ImportRunner.Instance.ActionType = UIAction.Initial;
                ImportRunner.Instance?.StartWindow();
            }
        }
    }
}
