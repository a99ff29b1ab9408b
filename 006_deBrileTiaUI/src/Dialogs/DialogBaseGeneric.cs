namespace de.BrileTia.UI.Dialogs
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using de.BrileTia.Core;

	/// <summary>
	/// A dialog that creates its window, sets it up from its own settings, shows it and returns
	/// the result.
	/// </summary>
	/// <typeparam name="T">The window type.</typeparam>
	public abstract class DialogBase<T> : IDialogSettings
		where T : Window
	{
		public IList<KeyAction> KeyActions { get; } = new List<KeyAction>();

		public Window Owner { get; }

		public bool SaveWindowStates { get; set; }

		object[] IDialogSettings.SaveWindowStatesFileNameAttibute => this.GetSaveWindowStatesFileNameAttibute();

		public string Title { get; set; }

		public bool Topmost { get; }

		/// <summary>
		/// The window of the last ShowDialog, or null.
		/// </summary>
		public T Window { get; private set; }

		public WindowStartupLocation WindowStartupLocation { get; set; } = WindowStartupLocation.CenterOwner;

		protected abstract bool AllowShow { get; }

		protected abstract bool AllowShowDialog { get; }

		/// <summary>
		/// The dialog's type name with its type arguments but no assembly names, short enough for
		/// a file name; dialogs add what tells their state files apart.
		/// </summary>
		public virtual object[] GetSaveWindowStatesFileNameAttibute()
		{
			return this.GetType().ToString().ToOneElementArray<object>();
		}

		/// <summary>
		/// Shows the window modally: null or false when it was cancelled or closed, otherwise
		/// <see cref="GetShowResult"/>.
		/// </summary>
		public bool? ShowDialog()
		{
			if (!this.AllowShowDialog)
			{
				throw new InvalidOperationException($"{this.GetType()} can not be shown modal!");
			}
			// The window applies the dialog's settings to itself (StandaloneMetroWindow).
			var window = this.Window = this.GetDialogInstance();
			var result = window.ShowDialog();
			return result == true ? this.GetShowResult(window) : result;
		}

		protected abstract T GetDialogInstance();

		protected virtual bool GetShowResult(T window)
		{
			return true;
		}
	}
}
