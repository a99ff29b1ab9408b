namespace de.BrileTia.UI.Dialogs
{
	using System.Windows.Input;

	/// <summary>
	/// Base class for all key actions.
	/// </summary>
	public abstract class KeyAction
	{
		/// <summary>
		/// Executes the action.
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// Checks if the <paramref name="key"/> demands the key action.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="keyboardDevice">The keyboard device.</param>
		/// <returns><c>true</c> if key demands the key action, otherwise <c>false</c>.</returns>
		public abstract bool IsKey(Key key, KeyboardDevice keyboardDevice);

		/// <summary>
		/// Gets a value indicating whether this action should close the dialog after it was executed.
		/// </summary>
		/// <value>
		///   <c>true</c> if [close after execution]; otherwise, <c>false</c>.
		/// </value>
		public virtual bool CloseAfterExecution => false;

		/// <summary>
		/// Gets the press count.
		/// </summary>
		/// <value>
		/// The press count.
		/// </value>
		public virtual int? PressCount => null;
	}
}
