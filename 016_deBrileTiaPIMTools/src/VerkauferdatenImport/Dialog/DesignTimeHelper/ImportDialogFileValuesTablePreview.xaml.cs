/*
 * Code-behind for an internal WPF user control whose constructor only loads its XAML, keeping no
 * state or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace de.BrileTia.PIM.Tools.VerkauferdatenImport.Dialog.DesignTimeHelper
{
    /// <summary>
    /// Interaction logic for ImportDialogFileValuesTablePreview.xaml
    /// </summary>
    partial class ImportDialogFileValuesTablePreview : UserControl
    {
        public ImportDialogFileValuesTablePreview()
        {
            // Loads the markup-declared content into this control.
            InitializeComponent();
        }
    }
}
