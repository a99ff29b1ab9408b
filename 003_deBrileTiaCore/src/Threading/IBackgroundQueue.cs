namespace de.BrileTia.Core.Threading
{
    /// <summary>
    /// Interface for the BackgroundQueue itself
    /// </summary>
    internal interface IBackgroundQueue
    {
        /// <summary>
        /// Callback for the <see cref="BackgroundWorkerFactory{TSenderClass}.BackgroundWorkerHandle"/> Disposed Event
        /// </summary>
        void OnBackgroundWorkerHandleReleased();
    }
}
