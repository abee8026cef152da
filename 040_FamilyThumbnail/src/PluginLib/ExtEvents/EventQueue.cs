/*
 * Collects actions inside nestable scopes and runs each scope's actions together as one external
 * event. `StartEventCollect` pushes a new scope onto a static stack, and `AddAction` appends to
 * the innermost scope. Disposing a scope queues a run of all its actions through `ExtEventStorage`
 * and then pops it. Calling `AddAction` with no open scope makes `Stack.Peek` throw.
 */
using System;
using System.Collections.Generic;

namespace PluginLib.ExtEvents
{
    public class EventQueue : IDisposable
    {
        private readonly List<Action> _actions = new List<Action>();

        private EventQueue()
        {
        }

        private static Stack<EventQueue> _queue = new Stack<EventQueue>();

        public static IDisposable StartEventCollect()
        {
            var newCollect = new EventQueue();
            _queue.Push(newCollect);
            return newCollect;
        }

        public void Dispose()
        {
            // Only the run is queued here; the actions execute later, when Revit fires the
            // external event.
            Action runAllQueueAction = RunAllQueue;
            ExtEventStorage.RunEventWithParams(runAllQueueAction);
            _queue.Pop();
        }

        public List<Action> Actions => _actions;

        public static void AddAction(Action action)
        {
            _queue.Peek().Actions.Add(action);
        }

        private void RunAllQueue()
        {
            foreach (var action in Actions)
            {
                action();
            }
        }
    }
}
