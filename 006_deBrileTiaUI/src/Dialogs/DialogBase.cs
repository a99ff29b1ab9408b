namespace de.BrileTia.UI.Dialogs
{
	using System.Windows;

	/// <summary>
	/// Base class for a all dialogs in this application.
	/// </summary>
	public abstract class DialogBase : DialogBase<Window>
	{ }
}
