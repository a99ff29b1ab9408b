/*
 * Displays the three splash texts; SetTexts must run on the window's own thread, which
 * SplashScreen ensures through its dispatcher.
 */
using System.Windows;

namespace de.BrileTia.Metro.Dialogs
{
    internal partial class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            this.InitializeComponent();
        }

        public void SetTexts(string main, string secondary, string info)
        {
            this.mainText.Text = main;
            this.secondaryText.Text = secondary;
            this.infoText.Text = info;
        }
    }
}
