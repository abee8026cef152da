/*
 * Runs one Func<UIDocument, bool> through a Revit external event: RunFunc stores it and raises the
 * event, and Execute later calls it with the active UIDocument.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PluginLib.ExtEvents
{
    public class GeneralExternalEvent : IExternalEventHandler
    {
        private Func<UIDocument, bool> Function { get; set; }

        /// <summary>
        /// Only the latest function is kept, so calling again before Execute replaces the earlier
        /// one.
        /// </summary>
        public void RunFunc(Func<UIDocument, bool> function, ExternalEvent runningEvent)
        {
            Function = function;
            runningEvent.Raise();
        }

        public void Execute(UIApplication app)
        {
            UIDocument uiDocument = app.ActiveUIDocument;
            if (Function != null)
            {
                Function?.Invoke(uiDocument);
            }
        }

        public string GetName()
        {
            return ResourceStrings.Get(-217866950);
        }
    }
}
