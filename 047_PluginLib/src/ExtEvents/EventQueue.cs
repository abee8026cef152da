/*
 * Gathers actions between StartEventCollect and disposal of the returned scope, then passes them
 * as one batch to ExtEventStorage to run later in a Revit external event; a static stack lets
 * scopes nest.
 */
using System;
using System.Collections.Generic;

namespace PluginLib.ExtEvents
{
    public class EventQueue : IDisposable
    {
        private static Stack<EventQueue> _queues = new Stack<EventQueue>();

        private EventQueue()
        {
        }

        public List<Action> Actions { get; } = new List<Action>();

        public static IDisposable StartEventCollect()
        {
            EventQueue queue = new EventQueue();
            _queues.Push(queue);
            return queue;
        }

        public static void AddAction(Action action)
        {
            // Adds to the innermost open scope; throws InvalidOperationException if no scope is
            // open.
            _queues.Peek().Actions.Add(action);
        }

        public void Dispose()
        {
            ExtEventStorage.RunEventWithParams(new Action(RunActions));
            _queues.Pop();
        }

        private void RunActions()
        {
            foreach (Action action in Actions)
            {
                action.Invoke();
            }
        }
    }
}
