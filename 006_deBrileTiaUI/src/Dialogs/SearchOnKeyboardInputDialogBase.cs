namespace de.BrileTia.UI.Dialogs
{
	using System.Windows;

	/// <summary>
	/// Configuration for the <see cref="SearchOnKeyboardInputDialogBase{T}"/>
	/// </summary>
	public static class SearchOnKeyboardInputDialogBase
	{
		/// <summary>
		/// Gets or sets a value indicating whether the textbox is setted. The default value is true.
		/// </summary>
		/// <value>
		/// <c>true</c> if the search on keyboard input is enabled by default otherwise, <c>false</c>.
		/// </value>
		public static bool DefaultSearchOnKeyboardInput
		{
			// Static and shared by all dialogs; it is read once per instance when that dialog is
			// constructed.
			get;
			// Changing it later does not affect dialogs that already exist, only those created
			// afterwards.
			set;
		} = true;
	}

	/// <summary>
	/// A dialog for searching.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class SearchOnKeyboardInputDialogBase<T> : DialogBase<T>
		where T : Window
	{
		/// <summary>
		/// Gets or sets a value indicating whether the textbox should be always setted and no focus is on any other control.
		/// </summary>
		/// <value>
		/// <c>true</c> if the search on keyboard input is enabled otherwise, <c>false</c>.
		/// </value>
		public bool SearchOnKeyboardInput { get; set; } = SearchOnKeyboardInputDialogBase.DefaultSearchOnKeyboardInput;
	}
}
