using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using PluginLib.Utils;

namespace PluginLib.ExtEvents
{
    public class GeneralEventWithParams : IExternalEventHandler
    {
        private readonly List<Action<UIApplication>> _requests = new List<Action<UIApplication>>();

        private Action<UIDocument, object[]> Function { get; set; }

        public Action<UIApplication, object[]> Function2 { get; set; }

        public object[] Params { get; set; }

        /// <summary>
        /// Runs every function asked for since the last run, once each and in order.
        /// </summary>
        public void Execute(UIApplication app)
        {
            var requests = _requests.ToArray();
            _requests.Clear();
            foreach (var request in requests)
            {
                try
                {
                    request(app);
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed so they never reach the host application.
                    Log.LogError(ex, string.Empty);
                }
            }
        }

        public string GetName()
        {
            return ResourceStrings.Get(-217866985);
        }

        /// <summary>
        /// The fields hold the latest function and parameters; each call is also queued, so calls
        /// made before Execute runs all run.
        /// </summary>
        public void RunFunc(Action<UIDocument, object[]> function, ExternalEvent runningEvent, params object[] parameters)
        {
            Function = function;
            Function2 = null;
            Params = parameters;
            // ActiveUIDocument can be null when no document is open; the function receives it as
            // is.
            _requests.Add(app => function?.Invoke(app.ActiveUIDocument, parameters));
            runningEvent.Raise();
        }

        public void RunFunc(Action<UIApplication, object[]> function, ExternalEvent runningEvent, params object[] parameters)
        {
            Function2 = function;
            Function = null;
            Params = parameters;
            _requests.Add(app => function?.Invoke(app, parameters));
            runningEvent.Raise();
        }
    }
}
