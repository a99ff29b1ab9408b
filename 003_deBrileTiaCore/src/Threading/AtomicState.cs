/*
 * Holds an enum value as an int that threads update through Interlocked operations, and raises
 * StateChanged after each exchange that actually changes the value. WaitForStateAsync hooks that
 * event, so a caller can await a later transition; BackgroundQueue and its workers use it to await
 * Running or Stopped.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace de.BrileTia.Core.Threading
{
    [DebuggerDisplay("{State,nq}")]
    public class AtomicState<T>
        where T : struct, Enum
    {
        public AtomicState(T initialState)
        {
            // Only int-backed enums are accepted, because the value is stored as an int and
            // unboxed through (int)(object), which would fail for an enum backed by any other
            // type.
            if (Enum.GetUnderlyingType(typeof(T)) != typeof(int)) { throw new InvalidOperationException($"Underlying Enum-Type is not {typeof(int)}!"); }
            state = (int)(object)initialState;
        }
        public AtomicState() : this(default(T)) { }
        public delegate void StateChangedEventHandler(AtomicState<T> sender, StateChangedEventArgs<T> e);
        private volatile int state;

        public event StateChangedEventHandler StateChanged;
        public T State => (T)(object)state;

        public static implicit operator T(AtomicState<T> state) => state.State;

        /// <summary>
        /// The compare value is also passed as the new value, so the state never changes; this only
        /// gives an atomic read that is checked against compare.
        /// </summary>
        public bool Compare(T compare) => Interlocked.CompareExchange(ref state, (int)(object)compare, (int)(object)compare) == (int)(object)compare;
        public bool Compare(AtomicState<T> other) => Compare(other.State);
        public bool CompareExchange(T compare, T newState)
        {
            // Interlocked returns the value held before the call, so the exchange took place
            // exactly when that value equals compare; writing the value already held raises no
            // event.
            var prev = (T)(object)Interlocked.CompareExchange(ref state, (int)(object)newState, (int)(object)compare);
            bool weDidExchange = prev.Equals(compare);
            if (weDidExchange && !prev.Equals(newState)) { RaiseStateChanged(prev, newState); }
            return weDidExchange;
        }
        public T Exchange(T newState)
        {
            var prev = (T)(object)Interlocked.Exchange(ref state, (int)(object)newState);
            if (!prev.Equals(newState)) { RaiseStateChanged(prev, newState); }
            return prev;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool ExchangeCompare(T newState, T compareToOld) => Exchange(newState).Equals(compareToOld);
        /// <summary>
        /// Only transitions after this call complete the task, so if the state already equals
        /// wantedState the task waits for the next change into it; callers register before starting
        /// the thread for this reason, and the handler removes itself once it fires.
        /// </summary>
        public Task WaitForStateAsync(T wantedState)
        {
            var tcs = new TaskCompletionSource<T>();
            StateChangedEventHandler handler = null;
            handler = (sender, e) =>
            {
                if (e.NewStatus.Equals(wantedState))
                {
                    tcs.TrySetResult(wantedState);
                    sender.StateChanged -= handler;
                }
            };
            StateChanged += handler;
            return tcs.Task;
        }

        private void RaiseStateChanged(T oldSatate, T newState)
        {
            StateChanged?.Invoke(this, new StateChangedEventArgs<T>(oldSatate, newState));
        }
    }
}
