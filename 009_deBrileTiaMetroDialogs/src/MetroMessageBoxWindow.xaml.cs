/*
 * Builds the message box from the text, the button set, the image and optional captions. Each
 * visible button carries its MessageBoxResult in Tag, and Button_Click copies that into Result.
 * Result starts with the value a close without a button should give.
 */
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
            this.InitializeComponent();
            this.text.Text = message;

            // OK shows only OK; OKCancel shows OK and Cancel; YesNo shows Yes and No; YesNoCancel
            // shows Yes, No and Cancel.
            var hasYesNo = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel;
            var hasCancel = button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel;
            Setup(this.yesButton, hasYesNo, yesCaption ?? this.Loader.FindString("yes"), MessageBoxResult.Yes);
            Setup(this.noButton, hasYesNo, noCaption ?? this.Loader.FindString("no"), MessageBoxResult.No);
            // OK is shown exactly when Yes and No are not, so every button set has a button that
            // ends the dialog.
            Setup(this.okButton, !hasYesNo, okCaption ?? this.Loader.FindString("ok"), MessageBoxResult.OK);
            Setup(this.cancelButton, hasCancel, cancelCaption ?? this.Loader.FindString("cancel"), MessageBoxResult.Cancel);
            (hasYesNo ? this.yesButton : this.okButton).IsDefault = true;
            // Escape triggers Cancel only when the set includes it.
            this.cancelButton.IsCancel = hasCancel;

            // Closing without a button gives what the system message box gives.
            this.Result = hasCancel ? MessageBoxResult.Cancel : hasYesNo ? MessageBoxResult.No : MessageBoxResult.OK;

            var icon = GetIcon(messageImage);
            if (icon != null)
            {
                // Int32Rect.Empty takes the whole icon when it is converted into a WPF bitmap.
                this.image.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            else
            {
                // None, or any value outside the four handled below, leaves no icon, so the image
                // takes no space.
                this.image.Visibility = Visibility.Collapsed;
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
            // Tag carries the answer the click handler returns.
            button.Tag = result;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Result = (MessageBoxResult)((Button)sender).Tag;
            // DialogResult is true even for No or Cancel; callers read Result to get the answer.
            this.SetDialogResultOrClose(true);
        }
    }
}
