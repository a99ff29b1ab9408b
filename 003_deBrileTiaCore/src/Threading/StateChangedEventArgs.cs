using System;

namespace de.BrileTia.Core.Threading
{
    /// <summary>
    /// The state before and after one change of an <see cref="AtomicState{T}"/>.
    /// </summary>
    public class StateChangedEventArgs<T> : EventArgs
    {
        public StateChangedEventArgs(T oldStatus, T newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }

        public T NewStatus { get; }
        public T OldStatus { get; }
    }
}
