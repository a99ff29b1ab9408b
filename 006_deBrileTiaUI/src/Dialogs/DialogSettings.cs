namespace de.BrileTia.UI.Dialogs
{
	using System.Collections.Generic;
	using System.Windows;

	/// <summary>
	/// Default implementation for
	/// </summary>
	/// <seealso cref="de.BrileTia.UI.Dialogs.IDialogSettings" />
	public sealed class DialogSettings : IDialogSettings
	{
		/// <summary>Initializes a new instance of the <see cref="DialogSettings"/> class.</summary>
		/// <param name="title">The title.</param>
		/// <param name="topmost">if set to <c>true</c> this instance is topmost.</param>
		/// <param name="saveWindowStates">if set to <c>true</c> the states should be saved.</param>
		/// <param name="startupLocation">The startup location.</param>
		/// <param name="keyActions">The key actions.</param>
		public DialogSettings(string title, bool topmost, bool saveWindowStates, WindowStartupLocation startupLocation, params KeyAction[] keyActions)
			: this(title, topmost, saveWindowStates, startupLocation, (IList<KeyAction>)keyActions, (object[])null)
		{ }

		/// <summary>Initializes a new instance of the <see cref="DialogSettings"/> class.</summary>
		/// <param name="title">The title.</param>
		/// <param name="topmost">if set to <c>true</c> this instance is topmost.</param>
		/// <param name="saveWindowStates">if set to <c>true</c> the states should be saved.</param>
		/// <param name="startupLocation">The startup location.</param>
		/// <param name="keyActions">The key actions.</param>
		/// <param name="saveWindowStatesFileNameAttibutes">The file name attibutes for saving the states of the dialog</param>
		public DialogSettings(string title, bool topmost, bool saveWindowStates, WindowStartupLocation startupLocation, IList<KeyAction> keyActions, params object[] saveWindowStatesFileNameAttibutes)
			: this(title, topmost, saveWindowStates, startupLocation, keyActions, saveWindowStatesFileNameAttibutes, null)
		{ }

		/// <summary>Initializes a new instance of the <see cref="DialogSettings"/> class.</summary>
		/// <param name="title">The title.</param>
		/// <param name="topmost">if set to <c>true</c> this instance is topmost.</param>
		/// <param name="saveWindowStates">if set to <c>true</c> the states should be saved.</param>
		/// <param name="startupLocation">The startup location.</param>
		/// <param name="keyActions">The key actions.</param>
		/// <param name="saveWindowStatesFileNameAttibutes">The file name attibutes for saving the states of the dialog</param>
		/// <param name="owner">The owner of the dialog.</param>
		public DialogSettings(string title, bool topmost, bool saveWindowStates, WindowStartupLocation startupLocation, IList<KeyAction> keyActions, object[] saveWindowStatesFileNameAttibutes, Window owner)
		{
			// All settings are stored as given; null arguments are kept and not replaced by
			// defaults.
			this.Title = title;
			this.Topmost = topmost;
			this.SaveWindowStates = saveWindowStates;
			this.WindowStartupLocation = startupLocation;
			// The list is kept by reference, so later changes by the caller to that list are seen
			// through KeyActions.
			this.KeyActions = keyActions;
			// The params constructor passes null through here when no attributes are given, so
			// callers must expect null as well as an empty array.
			this.SaveWindowStatesFileNameAttibute = saveWindowStatesFileNameAttibutes;
			// The two shorter constructors always pass a null owner.
			this.Owner = owner;
		}

		/// <summary>
		/// The key actions
		/// </summary>
		public IList<KeyAction> KeyActions { get; }

		/// <summary>Gets the owner of the dialog.</summary>
		/// <value>The owner.</value>
		public Window Owner { get; }

		/// <summary>
		/// Gets a value indicating whether the states of the dialog should be saved.
		/// </summary>
		/// <value><c>true</c> if the states of the dialog should be saved otherwise, <c>false</c>.</value>
		public bool SaveWindowStates { get; }

		/// <summary>The attibutes go use for saving the window states</summary>
		public object[] SaveWindowStatesFileNameAttibute { get; }

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is topmost.
		/// </summary>
		/// <value><c>true</c> if this instance is topmost; otherwise, <c>false</c>.</value>
		public bool Topmost { get; }

		/// <summary>
		/// Gets the window startup location.
		/// </summary>
		/// <value>The window startup location.</value>
		public WindowStartupLocation WindowStartupLocation { get; }

		/// <summary>Gets the save window states file name attibute.</summary>
		/// <returns>The attibutes go use for saving the window states</returns>
		public object[] GetSaveWindowStatesFileNameAttibute()
		{
			// Returns the same array instance as the property, so changes to its items are visible
			// to every caller.
			return this.SaveWindowStatesFileNameAttibute;
		}
	}
}
