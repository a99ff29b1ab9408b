/*
 * Routes property change notifications to the application's UI thread, queueing them
 * asynchronously when they are raised from another thread.
 */
using System;
using System.Windows;
using de.BrileTia.Core.UI;

namespace de.BrileTia.UI
{
    /// <summary>
    /// Raises its change notifications on the UI thread, so worker threads may set its properties.
    /// </summary>
    [Serializable]
    public abstract class DispatchableNotifyBase : NotifyBase
    {
        public override void RaisePropertyChanged(string name = "")
        {
            var dispatcher = Application.Current?.Dispatcher;
            // Without an application, or when already on its thread, notifies directly.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                base.RaisePropertyChanged(name);
            }
            else
            {
                // BeginInvoke does not wait, so a worker thread's setter returns before the
                // handlers run.
                dispatcher.BeginInvoke(new Action(() => base.RaisePropertyChanged(name)));
            }
        }

        public void RaisePropertiesChanged(params string[] names)
        {
            foreach (var name in names)
            {
                RaisePropertyChanged(name);
            }
        }
    }
}
