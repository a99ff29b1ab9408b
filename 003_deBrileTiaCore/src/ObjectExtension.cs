using System;

namespace de.BrileTia.Core
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Disposes the object when it is <see cref="IDisposable"/>; returns whether it was.
        /// </summary>
        public static bool TryDispose(this object obj)
        {
            if (obj is IDisposable disposable)
            {
                disposable.Dispose();
                return true;
            }
            return false;
        }
    }
}
