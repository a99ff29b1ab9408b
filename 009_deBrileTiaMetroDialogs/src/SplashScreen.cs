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
        private string infoText;
        private string mainText;
        private string secondaryText;
        private SplashScreenWindow window;

        private SplashScreen()
        {
        }

        public static SplashScreen Instance { get; } = new SplashScreen();

        public string InfoText
        {
            get => infoText;
            set { infoText = value; Update(); }
        }

        public string MainText
        {
            get => mainText;
            set { mainText = value; Update(); }
        }

        public string SecondaryText
        {
            get => secondaryText;
            set { secondaryText = value; Update(); }
        }

        public void Close()
        {
            SplashScreenWindow shown;
            lock (sync)
            {
                shown = window;
                window = null;
            }
            shown?.Dispatcher.BeginInvoke(new Action(() =>
            {
                shown.Close();
                shown.Dispatcher.InvokeShutdown();
            }));
        }

        /// <summary>
        /// Shows the window and returns once it is up.
        /// </summary>
        public void Show()
        {
            lock (sync)
            {
                if (window != null)
                {
                    return;
                }
            }
            var shown = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                var created = new SplashScreenWindow();
                lock (sync)
                {
                    window = created;
                }
                created.SetTexts(mainText, secondaryText, infoText);
                created.Show();
                shown.Set();
                Dispatcher.Run();
            })
            {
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
            lock (sync)
            {
                shown = window;
            }
            shown?.Dispatcher.BeginInvoke(new Action(() => shown.SetTexts(mainText, secondaryText, infoText)));
        }
    }
}
