/*
 * Holds the splash texts in one shared instance and shows them in a window that runs on a separate
 * STA thread with its own dispatcher. Show starts that thread and waits until the window is up.
 * The text setters and Close reach the window only through its dispatcher, and the sync lock
 * guards just the shared window reference.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// The start window with a title, a subtitle and the current step. It runs on a thread of its
    /// own, so it keeps showing the steps while the program starts on the UI thread.
    /// </summary>
    public sealed class SplashScreen
    {
        private readonly object sync = new object();
        private string _InfoText;
        private string _MainText;
        private string _SecondaryText;
        /// <summary>
        /// Null while no window is shown; it is set on the splash thread and cleared by Close.
        /// </summary>
        private SplashScreenWindow window;

        private SplashScreen()
        {
        }

        public static SplashScreen Instance { get; } = new SplashScreen();

        public string InfoText
        {
            get => this._InfoText;
            set { this._InfoText = value; this.Update(); }
        }

        public string MainText
        {
            get => this._MainText;
            set { this._MainText = value; this.Update(); }
        }

        public string SecondaryText
        {
            get => this._SecondaryText;
            set { this._SecondaryText = value; this.Update(); }
        }

        public void Close()
        {
            SplashScreenWindow shown;
            lock (this.sync)
            {
                shown = this.window;
                this.window = null;
            }
            shown?.Dispatcher.BeginInvoke(new Action(() =>
            {
                shown.Close();
                // Ends Dispatcher.Run, so the splash thread finishes.
                shown.Dispatcher.InvokeShutdown();
            }));
        }

        /// <summary>
        /// Shows the window and returns once it is up.
        /// </summary>
        public void Show()
        {
            lock (this.sync)
            {
                if (this.window != null)
                {
                    // A second Show while a window is up does nothing.
                    return;
                }
            }
            var shown = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                var created = new SplashScreenWindow();
                lock (this.sync)
                {
                    this.window = created;
                }
                // Texts set before the window existed are applied here, because Update had no
                // window to send them to.
                created.SetTexts(this._MainText, this._SecondaryText, this._InfoText);
                created.Show();
                // Lets Show return before this thread blocks in its message loop.
                shown.Set();
                Dispatcher.Run();
            })
            {
                // A background thread does not keep the process running.
                IsBackground = true,
                Name = nameof(SplashScreen)
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            shown.Wait();
        }

        private void Update()
        {
            SplashScreenWindow shown;
            lock (this.sync)
            {
                shown = this.window;
            }
            shown?.Dispatcher.BeginInvoke(new Action(() => shown.SetTexts(this._MainText, this._SecondaryText, this._InfoText)));
        }
    }
}
