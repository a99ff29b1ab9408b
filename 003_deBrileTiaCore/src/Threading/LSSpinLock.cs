/*
 * Busy-wait lock whose Lock returns a guard struct, so a using block releases the lock when the
 * block exits.
 */
using System;
using System.Threading;

namespace de.BrileTia.Core.Threading
{
    public struct LSSpinLockGuard : IDisposable
    {
        internal LSSpinLockGuard(LSSpinLock spinLock)
        {
            this.spinLock = spinLock;
        }

        private LSSpinLock spinLock;
        /// <summary>
        /// Unlocks the spinloclk
        /// </summary>
        public void Dispose() 
        {
            // The reference is cleared so a second Dispose on the same guard copy does not unlock
            // again.
            spinLock?.Unlock();
            spinLock = null;
        }
    }

    public class LSSpinLock : IDisposable
    {
        private volatile int isLocked;

        public void Dispose()
        {
            Unlock();
        }
        public LSSpinLockGuard Lock()
        {
            SpinWait spin = new SpinWait();
            // Swaps 0 to 1 only while unlocked; a holder on any thread keeps this loop spinning,
            // and there is no owner tracking, so locking twice on one thread never returns.
            while (Interlocked.CompareExchange(ref isLocked, 1, 0) != 0)
            {
                spin.SpinOnce();
            }

            return new LSSpinLockGuard(this);
        }
        internal void Unlock()
        {
            Interlocked.Exchange(ref isLocked, 0);
        }
    }
}
