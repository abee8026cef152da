/*
 * Lazily creates one shared handler and Revit ExternalEvent, then lets any delegate be queued and
 * raised through them via extension overloads.
 */
using System;
using Autodesk.Revit.UI;

namespace PluginLib.ExtEvents
{
    public static class ExtEventStorage
    {
        private static GeneralEventWithParams _handler;
        private static ExternalEvent _externalEvent;

        public static bool Registered { get; set; }

        /// <summary>
        /// Creates the handler first because ExternalEvent.Create needs it; each call replaces both
        /// static fields.
        /// </summary>
        public static void Initiate()
        {
            _handler = new GeneralEventWithParams();
            _externalEvent = ExternalEvent.Create(_handler);
            Registered = true;
        }

        public static void RunEventWithParams(this Action<UIDocument, object[]> function, params object[] parameters)
        {
            if (_handler == null)
            {
                Initiate();
            }
            _handler?.RunFunc(function, _externalEvent, parameters);
        }

        public static void RunEventWithParams(this Action<UIApplication, object[]> function, params object[] parameters)
        {
            if (_handler == null)
            {
                Initiate();
            }
            _handler?.RunFunc(function, _externalEvent, parameters);
        }

        public static void RunEventWithParams(this Action function, params object[] parameters)
        {
            if (_handler == null || _externalEvent == null)
            {
                Initiate();
            }
            // Wraps the parameterless action in the UIDocument form, ignoring the document and
            // arguments, so it shares the queue and Raise path of the other overloads.
            _handler?.RunFunc(new Action<UIDocument, object[]>((uiDocument, args) => function()), _externalEvent, parameters);
        }
    }
}
