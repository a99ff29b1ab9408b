namespace de.BrileTia.UI.Dialogs
{
	using System;
	using System.Windows.Input;

	/// <summary>
	/// Class for key actions.
	/// </summary>
	/// <seealso cref="de.BrileTia.UI.Dialogs.KeyAction" />
	public class SingleKeyAction : KeyAction
	{
		/// <summary>Initializes a new instance of the <see cref="SingleKeyAction" /> class.</summary>
		/// <param name="key">The key checking.</param>
		/// <param name="closeAfterExecution">if set to <c>true</c> the dialog is closed after execution.</param>
		/// <param name="callback">The callback that is called when the key is pressed.</param>
		public SingleKeyAction(Key key, bool closeAfterExecution, Action<SingleKeyAction> callback) : this(key, null, closeAfterExecution, callback)
		{
		}

		/// <summary>Initializes a new instance of the <see cref="SingleKeyAction" /> class.</summary>
		/// <param name="key">The key checking.</param>
		/// <param name="count">The count of the key pressing. Can be null.</param>
		/// <param name="closeAfterExecution">if set to <c>true</c> the dialog is closed after execution.</param>
		/// <param name="callback">The callback that is called when the key is pressed.</param>
		public SingleKeyAction(Key key, int? count, bool closeAfterExecution, Action<SingleKeyAction> callback)
		{
			// The first constructor passes a null count, so PressCount is null unless set here.
			this.Key = key;
			this.PressCount = count;
			// A null callback is accepted here but makes Execute throw when the key is pressed.
			this.Callback = callback;
			this.CloseAfterExecution = closeAfterExecution;
		}

		/// <summary>
		/// Gets the callback.
		/// </summary>
		/// <value>
		/// The callback.
		/// </value>
		public Action<SingleKeyAction> Callback { get; }

		/// <summary>Gets a value indicating whether to close after execution.</summary>
		/// <value><c>true</c> if close after execution; otherwise, <c>false</c>.</value>
		public override bool CloseAfterExecution { get; }

		/// <summary>Gets the key checking.</summary>
		/// <value>The key.</value>
		public Key Key { get; }

		/// <summary>Gets the count of key pressing.</summary>
		/// <value>The press count.</value>
		public override int? PressCount { get; }

		/// <summary>Executes the action.</summary>
		public override void Execute()
		{
			// The action passes itself, so one callback can serve several actions and read Key or
			// PressCount from its argument.
			this.Callback(this);
		}

		/// <summary>
		/// Checks if the <paramref name="key" /> demands the key action.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="keyboardDevice">The keyboard device.</param>
		/// <returns><c>true</c> if key demands the key action, otherwise <c>false</c>.</returns>
		public override bool IsKey(Key key, KeyboardDevice keyboardDevice)
		{
			// Only the key itself is compared; modifiers on keyboardDevice are ignored, so Ctrl+A
			// and A both match an action for A.
			return key == Key;
		}
	}
}
