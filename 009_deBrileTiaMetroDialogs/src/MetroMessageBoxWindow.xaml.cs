using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using de.BrileTia.UI.Dialogs;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// The message box: the text, the icon of the image and the buttons of the button set.
    /// </summary>
    internal partial class MetroMessageBoxWindow : DialogWindowBase
    {
        public MetroMessageBoxWindow(IDialogSettings settings, string message, MessageBoxButton button, MessageBoxImage messageImage,
            string okCaption, string cancelCaption, string noCaption, string yesCaption)
            : base(settings)
        {
            InitializeComponent();
            text.Text = message;

            var hasYesNo = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel;
            var hasCancel = button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel;
            Setup(yesButton, hasYesNo, yesCaption ?? Loader.FindString("yes"), MessageBoxResult.Yes);
            Setup(noButton, hasYesNo, noCaption ?? Loader.FindString("no"), MessageBoxResult.No);
            Setup(okButton, !hasYesNo, okCaption ?? Loader.FindString("ok"), MessageBoxResult.OK);
            Setup(cancelButton, hasCancel, cancelCaption ?? Loader.FindString("cancel"), MessageBoxResult.Cancel);
            (hasYesNo ? yesButton : okButton).IsDefault = true;
            cancelButton.IsCancel = hasCancel;

            // Closing without a button gives what the system message box gives.
            Result = hasCancel ? MessageBoxResult.Cancel : hasYesNo ? MessageBoxResult.No : MessageBoxResult.OK;

            var icon = GetIcon(messageImage);
            if (icon != null)
            {
                image.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            else
            {
                image.Visibility = Visibility.Collapsed;
            }
        }

        public MessageBoxResult Result { get; private set; }

        private static Icon GetIcon(MessageBoxImage messageImage)
        {
            switch (messageImage)
            {
                case MessageBoxImage.Error: return SystemIcons.Error;
                case MessageBoxImage.Question: return SystemIcons.Question;
                case MessageBoxImage.Warning: return SystemIcons.Warning;
                case MessageBoxImage.Information: return SystemIcons.Information;
                default: return null;
            }
        }

        private static void Setup(Button button, bool visible, string caption, MessageBoxResult result)
        {
            button.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            button.Content = caption;
            button.Tag = result;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Result = (MessageBoxResult)((Button)sender).Tag;
            SetDialogResultOrClose(true);
        }
    }
}
