/*
 * Tracks nested initialization with a counter: each BeginInit raises it and returns a scope whose
 * disposal lowers it again, and OnIsInitializingChanged fires only when the count moves from 0 to
 * 1 or from 1 to 0, so inner scopes stay silent.
 */
using System;
using System.Threading;

namespace de.BrileTia.Core.UI
{
    /// <summary>
    /// Counts nested <see cref="BeginInit"/> calls; <see cref="IsInitializing"/> is true until the
    /// last one has ended.
    /// </summary>
    [Serializable]
    public abstract class InitObject : IInit
    {
        /// <summary>
        /// Not serialized, so a deserialized object starts outside any initialization.
        /// </summary>
        [NonSerialized]
        private int initCount;

        public bool IsInitializing => initCount > 0;

        public IDisposable BeginInit()
        {
            if (Interlocked.Increment(ref initCount) == 1)
            {
                OnIsInitializingChanged(true);
            }
            return new InitScope(this);
        }

        public void EndInit()
        {
            if (Interlocked.Decrement(ref initCount) == 0)
            {
                OnIsInitializingChanged(false);
            }
        }

        protected virtual void OnIsInitializingChanged(bool isInitializing)
        {
        }

        private sealed class InitScope : IDisposable
        {
            private InitObject owner;

            public InitScope(InitObject owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                // Exchange clears the owner first, so a second Dispose does not end the init
                // twice.
                Interlocked.Exchange(ref owner, null)?.EndInit();
            }
        }
    }
}
