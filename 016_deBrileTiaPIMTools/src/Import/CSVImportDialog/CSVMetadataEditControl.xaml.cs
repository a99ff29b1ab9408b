/*
 * Code-behind for a WPF user control that adds no behavior beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace de.BrileTia.PIM.Tools.Import.CSVImportDialog
{
	/// <summary>
	/// Interaktionslogik für CSVMetadataEditControl.xaml
	/// </summary>
	public partial class CSVImportMetadataEditControl : UserControl
	{
		public CSVImportMetadataEditControl()
		{
			// Builds the child elements declared in the XAML; skipping it leaves the control
			// empty.
			this.InitializeComponent();
		}
	}
}
