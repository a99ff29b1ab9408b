using System;

namespace de.BrileTia.Core
{
    /// <summary>
    /// Progress with range Min..Max, an indeterminate mode and optional cancellation.
    /// </summary>
    public interface IProgress
    {
        bool CanCancel { get; set; }
        void Cancel();
        bool IsCanceled { get; }
         bool IsIndeterminate { get; set; }
        /// <summary>
        /// Incrementes Value by 1 and returns it if value is within Min and Max
        /// </summary>
        long Increment();
        long Max { get; set; }
        string Message { get; set; }
        long Min { get; set; }
        long Value { get; set; }
    }
}
