/*
 * An initialization phase: BeginInit returns an IDisposable, and IsInitializing reports the phase.
 */
using System;

namespace de.BrileTia.Core
{
    public interface IInit
    {
        System.IDisposable BeginInit();
        void EndInit();
        bool IsInitializing { get; }
    }
}
