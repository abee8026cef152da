/*
 * Holds the Revit application and a keyboard hook manager built around a chain elements collector.
 * Init must run before Register or Unregister, which only forward to that manager.
 */
using Autodesk.Revit.UI;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    public class HookOrganiser
    {
        private UIApplication uiApplication;
        private KeyboardHookManager keyboardHookManager;

        public void Register()
        {
            keyboardHookManager.Register();
        }

        public void Unregister()
        {
            keyboardHookManager.Unregister();
        }

        public void Init(UIApplication uiapp, ML.NewPickObjectAndOptionsBar.MLSelection.RevitChainElementsCollector revitChainElementsCollector)
        {
            uiApplication = uiapp;
            keyboardHookManager = new KeyboardHookManager(revitChainElementsCollector);
        }
    }
}
