using System;

namespace de.BrileTia.Core.Threading
{
    /// <summary>
    /// One change of an <see cref="AtomicState{T}"/>; its handlers read the new state.
    /// </summary>
    public class StateChangedEventArgs<T> : EventArgs
    {
        public StateChangedEventArgs(T oldStatus, T newStatus)
        {
            NewStatus = newStatus;
        }

        public T NewStatus { get; }
    }
}
