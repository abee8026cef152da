using System;
using Autodesk.Revit.UI;
using PluginLib.Utils;

namespace PluginLib.ExtEvents
{
    public class GeneralEventWithParams : IExternalEventHandler
    {
        private Action<UIDocument, object[]> Function { get; set; }

        public Action<UIApplication, object[]> Function2 { get; set; }

        public object[] Params { get; set; }

        /// <summary>
        /// Runs whichever function was set last; RunFunc clears the other, so only one runs per
        /// raise.
        /// </summary>
        public void Execute(UIApplication app)
        {
            try
            {
                // ActiveUIDocument can be null when no document is open; the function receives it
                // as is.
                UIDocument uiDocument = app.ActiveUIDocument;
                if (Function != null)
                {
                    Function?.Invoke(uiDocument, Params);
                }
                if (Function2 != null)
                {
                    Function2?.Invoke(app, Params);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so they never reach the host application.
                Log.LogError(ex, string.Empty);
            }
        }

        public string GetName()
        {
            return ResourceStrings.Get(-217866985);
        }

        /// <summary>
        /// Fields are overwritten before raising, so calls made before Execute runs keep only the
        /// latest function and parameters.
        /// </summary>
        public void RunFunc(Action<UIDocument, object[]> function, ExternalEvent runningEvent, params object[] parameters)
        {
            Function = function;
            Function2 = null;
            Params = parameters;
            runningEvent.Raise();
        }

        public void RunFunc(Action<UIApplication, object[]> function, ExternalEvent runningEvent, params object[] parameters)
        {
            Function2 = function;
            Function = null;
            Params = parameters;
            runningEvent.Raise();
        }
    }
}
