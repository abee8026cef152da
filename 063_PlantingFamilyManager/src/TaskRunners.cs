/*
 * Three int-producing task classes that share TaskBase<int> and the same interfaces. Each keeps
 * the state value passed to its constructor, a step, an index, and the managed id of the thread
 * that created it. IntTaskRunner adds a limit and a source link. IntTaskWaiter adds first, last,
 * position and a source link. IntTaskLite carries only the common fields.
 */
using System.Diagnostics;
using System.Threading;

internal static class TaskRunners
{ 
    internal sealed partial class IntTaskRunner : TaskBase<int>, ICompletable, ITaskLink<int>, IRunnable, ITaskHandle
    {
        private int state;
        private int step;
        private int initialThreadId;
        private int index;

        public int resultValue;
        private int limit;
        private ITaskLink<int> source;

        [DebuggerHidden]
        public IntTaskRunner (int state)
        {
            this.state = state;
            // The constructing thread's id is stored alongside state.
            initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }
    internal sealed partial class IntTaskWaiter : TaskBase<int>, ICompletable, ITaskLink<int>, IRunnable, ITaskHandle
    {
        private int state;
        private int step;
        private int initialThreadId;
        private int index;

        public int resultValue;
        private int first;
        private int last;
        private ITaskLink<int> source;
        private int position;

        [DebuggerHidden]
        public IntTaskWaiter (int state)
        {
            this.state = state;
            initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }
    internal sealed partial class IntTaskLite : TaskBase<int>, ICompletable, ITaskLink<int>, IRunnable, ITaskHandle
    {
        private int state;
        private int step;
        private int initialThreadId;
        private int index;

        [DebuggerHidden]
        public IntTaskLite (int state)
        {
            this.state = state;
            initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }
}
