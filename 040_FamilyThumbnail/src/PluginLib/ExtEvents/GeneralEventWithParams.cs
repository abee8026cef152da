/*
 * Runs actions on Revit's API thread through one reusable external event handler. Document-level
 * actions build up in a queue, each with its own arguments. Application-level actions take a
 * single slot that a newer call overwrites. `Execute` swaps the queue out, clears the slots, runs
 * the queued actions in order, and then runs the slot action with `Params`.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using PluginLib.Utils;

namespace PluginLib.ExtEvents
{
    public class GeneralEventWithParams : IExternalEventHandler
    {
        /// <summary>
        /// Each entry pairs an action with the arguments it was queued with.
        /// </summary>
        private List<Tuple<Action<UIDocument, object[]>, object[]>> mActionToExecute = new List<Tuple<Action<UIDocument, object[]>, object[]>>();
        private Action<UIApplication, object[]> function2;
        private Action<UIDocument, object[]> _function;
        /// <summary>
        /// Shared by both `RunFunc` overloads, so the slot action receives whatever arguments were
        /// passed to the most recent call of either one.
        /// </summary>
        private object[] param = null;

        /// <summary>
        /// Each queued function and Function2 run once; an exception is logged so the event loop
        /// continues.
        /// </summary>
        public void Execute(UIApplication app)
        {
            try
            {
                UIDocument uiDoc = app.ActiveUIDocument;
                // Queued functions are taken off the queue before they run, so a later raise
                // does not run them again.
                var pending = mActionToExecute;
                mActionToExecute = new List<Tuple<Action<UIDocument, object[]>, object[]>>();
                Function = null;
                var function2 = Function2;
                Function2 = null;
                // If one queued action throws, the rest of `pending` and the slot action are
                // skipped. They have already been removed, so they do not run on a later raise.
                foreach (var item in pending)
                {
                    item.Item1?.Invoke(uiDoc, item.Item2);
                }
                if (function2 != null)
                {
                    function2?.Invoke(app, Params);
                }
            }
            catch (Exception e)
            {
                e.LogError();
            }
        }

        public string GetName()
        {
            return "General Event";
        }

        public Action<UIApplication, object[]> Function2
        {
            get => function2;
            set => function2 = value;
        }

        private Action<UIDocument, object[]> Function
        {
            get => _function;
            set => _function = value;
        }

        public object[] Params
        {
            get => param;
            set => param = value;
        }

        /// <summary>
        /// Each call queues its action and raises; calls made before the event fires add up and run
        /// together.
        /// </summary>
        public void RunFunc(Action<UIDocument, object[]> function, ExternalEvent runningEvent, params object[] parameters)
        {
            Function = function;
            Params = parameters;
            mActionToExecute.Add(Tuple.Create(function, parameters));
            runningEvent.Raise();
        }

        /// <summary>
        /// Replaces any slot action that has not run yet, but leaves the queue untouched.
        /// </summary>
        public void RunFunc(Action<UIApplication, object[]> function, ExternalEvent runningEvent, params object[] parameters)
        {
            Function2 = function;
            Params = parameters;
            runningEvent.Raise();
        }
    }
}
