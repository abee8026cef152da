using System;
using Autodesk.Revit.UI;

namespace PluginLib.ExtEvents
{
    public class GeneralExternalEvent : IExternalEventHandler
    {
        /// <summary>
        /// Only the latest function is kept; the bool it returns is ignored.
        /// </summary>
        private Func<UIDocument,bool> Function;
        public void RunFunc(Func<UIDocument,bool> function, ExternalEvent runningEvent)
        {
            Function = function;
            runningEvent.Raise();
        }

        public void Execute(UIApplication app)
        {
            // A missing active document makes uiDoc null; the function receives it as is.
            UIDocument uiDoc = app.ActiveUIDocument;
            Function?.Invoke(uiDoc);
        }

        public string GetName()
        {
            return "General External Event";
        }
    }
}
