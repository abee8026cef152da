/*
 * Runs inside Revit's API context when the ExternalEvent stored in Instance is raised. If a
 * controller exists, it clears the controller's cancel flag, resets its action to Initial and runs
 * it again.
 */
using Autodesk.Revit.UI;

namespace ImportList.Common
{
    public class UIControlExternalEventHandler : IExternalEventHandler
    {
        public static ExternalEvent Instance;
        string IExternalEventHandler.GetName() => "UIControlExternalEventHandler";
        /// <summary>
        /// Обработчик события. Выполняет действия в контексте Api Revit
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            if (ImportListController.Instance != null)
            {
                ImportListController.Instance.isCancelled = false;

                ImportListController.Instance.uiAction = UIAction.Initial;
                ImportListController.Instance?.Run();
            }
        }
    }
}
