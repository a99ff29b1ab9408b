/*
 * Code-behind for the about dialog, which binds to the AboutDialog. It keeps the library tab
 * control's selection in step with the loading state of the dialog's library list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using de.BrileTia.Core;
using de.BrileTia.Core.UI;
using de.BrileTia.UI;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutDialogWindow.xaml
    /// </summary>
    internal sealed partial class AboutDialogWindow : DialogWindowBase
    {
        public AboutDialogWindow(AboutDialog dlg) : base(dlg)
        {
            InitializeComponent();

            dlg.Libraries.IsLoadingChanged += Libraries_IsLoadingChanged;

            // Called once by hand so the tabs match the current state, even if loading finished
            // before the handler was attached. The event-args value is ignored by the handler.
            Libraries_IsLoadingChanged(dlg.Libraries, dlg.Libraries.ItemIsLoaded);

            this.DataContext = dlg;
        }

        private void Libraries_IsLoadingChanged(IIsLoading source, LSGenericEventArgs<bool> e)
        {
            // The state is read from the source instead of the event args, so the direct call and
            // real events take the same path.
            var libList = (AsyncLazy<IEnumerable<IAboutAssembly>>)source;

            if (libList.IsLoading || libList.Item.IsEmpty())
            {
                // SelectedIndex is assigned through the dispatcher, so the handler also works when
                // the event is raised off the UI thread. An index of -1 clears the tab selection
                // while loading or when there are no libraries.
                this.libsTabControl.Dispatcher.Invoke<int>(() => this.libsTabControl.SelectedIndex = -1);
            }
            else
            {
                this.libsTabControl.Dispatcher.Invoke<int>(() => this.libsTabControl.SelectedIndex = 0);
            }
        }
    }
}
