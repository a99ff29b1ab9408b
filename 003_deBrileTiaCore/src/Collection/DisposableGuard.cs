using System;
using System.Threading;

namespace de.BrileTia.Core.Collection
{
    /// <summary>
    /// Runs <see cref="Dispose(bool)"/> once, however often and from however many threads
    /// <see cref="Dispose()"/> is called.
    /// </summary>
    public abstract class DisposableGuard : IDisposable
    {
        private int isDisposed;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref isDisposed, 1) != 0)
            {
                return;
            }
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
