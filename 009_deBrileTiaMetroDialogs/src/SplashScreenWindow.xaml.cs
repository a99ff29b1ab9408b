using System.Windows;

namespace de.BrileTia.Metro.Dialogs
{
    internal partial class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            InitializeComponent();
        }

        public void SetTexts(string main, string secondary, string info)
        {
            mainText.Text = main;
            secondaryText.Text = secondary;
            infoText.Text = info;
        }
    }
}
