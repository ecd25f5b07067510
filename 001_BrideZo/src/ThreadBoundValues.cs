/*
 * Holds an int value box bound to a thread. The constructor records the managed id of the creating
 * thread together with the initial state it was given.
 */
using System.Diagnostics;
using System.Threading;

internal static class ThreadBoundValues
{
    internal sealed class ThreadBoundValue : ValueBox<int>, IResultProvider, IValueSource<int>, IFlushable, IResult
    {
        private int initialState;

        private int current;

        private int threadId;

        private int state;

        public int Marker;

        [DebuggerHidden]
        public ThreadBoundValue(int initialState)
        {
            this.initialState = initialState;
            this.threadId = Thread.CurrentThread.ManagedThreadId;
        }
    }
}
