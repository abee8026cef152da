/*
 * Holds one shared `GeneralEventWithParams` handler and its `ExternalEvent`, both created on first
 * use. Three overloads pass an action, by signature, to the matching `RunFunc` of the handler.
 */
using System;
using Autodesk.Revit.UI;


namespace PluginLib.ExtEvents
{
    public static class ExtEventStorage
    {
        public static bool Registered { get; set; }

        private static GeneralEventWithParams _mEventW;
        private static ExternalEvent _mEvent;

        public static void Initiate()
        {
            _mEventW = new GeneralEventWithParams();
            _mEvent = ExternalEvent.Create(_mEventW);
            Registered = true;
        }

        /// <summary>
        /// Document-level actions are added to the handler's queue, so several calls before the
        /// event fires all run.
        /// </summary>
        public static void RunEventWithParams(this Action<UIDocument, object[]> function, params object[] parameters)
        {
            if (_mEventW == null)
            {
                Initiate();
            }

            _mEventW?.RunFunc(function, _mEvent, parameters);
        }

        /// <summary>
        /// Application-level actions take the handler's single slot, so a later call replaces one
        /// that has not run yet.
        /// </summary>
        public static void RunEventWithParams(this Action<UIApplication, object[]> function, params object[] parameters)
        {
            if (_mEventW == null)
            {
                Initiate();
            }

            _mEventW?.RunFunc(function, _mEvent, parameters);
        }

        public static void RunEventWithParams(this Action function, params object[] parameters)
        {
            if (_mEventW == null || _mEvent == null)
            {
                Initiate();
            }

            // Wrapping the parameterless action as a document action puts it on the queue; the
            // wrapper ignores its arguments.
            _mEventW?.RunFunc((UIDocument uiDoc, object[] args) => function(), _mEvent, parameters);
        }
    }
}
