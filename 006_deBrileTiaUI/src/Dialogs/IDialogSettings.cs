namespace de.BrileTia.UI.Dialogs
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using de.BrileTia.UI.SaveWindowState;

	/// <summary>
	/// How a dialog's window is set up.
	/// </summary>
	public interface IDialogSettings
	{
		IList<KeyAction> KeyActions { get; }

		Window Owner { get; }

		bool SaveWindowStates { get; }

		object[] SaveWindowStatesFileNameAttibute { get; }

		string Title { get; }

		bool Topmost { get; }

		WindowStartupLocation WindowStartupLocation { get; }

		object[] GetSaveWindowStatesFileNameAttibute();
	}

	public static class DialogSettingsExtension
	{
		/// <summary>
		/// Gives <paramref name="window"/> the title (when set), topmost flag, start location,
		/// owner, key actions and saved states of <paramref name="settings"/>.
		/// </summary>
		public static void ApplyTo(this IDialogSettings settings, Window window)
		{
			if (settings.Title != null)
			{
				window.Title = settings.Title;
			}
			window.Topmost = settings.Topmost;
			window.WindowStartupLocation = settings.WindowStartupLocation;
			if (settings.Owner != null && settings.Owner != window)
			{
				window.Owner = settings.Owner;
			}
			if (settings.KeyActions != null && settings.KeyActions.Count > 0)
			{
				AttachKeyActions(window, settings.KeyActions);
			}
			if (settings.SaveWindowStates)
			{
				SaveWindowState.SaveWindowStates.GetSaveWindowStates(window, true).FileNameAttributes = settings.GetSaveWindowStatesFileNameAttibute();
			}
		}

		/// <summary>
		/// An action with a press count runs when its key was pressed that often in a row.
		/// </summary>
		private static void AttachKeyActions(Window window, IList<KeyAction> keyActions)
		{
			var pressCounts = new Dictionary<KeyAction, int>();
			window.PreviewKeyDown += (s, e) =>
			{
				foreach (var action in keyActions.ToList())
				{
					if (!action.IsKey(e.Key, e.KeyboardDevice))
					{
						pressCounts.Remove(action);
						continue;
					}
					pressCounts.TryGetValue(action, out var count);
					pressCounts[action] = ++count;
					if (action.PressCount != null && count < action.PressCount)
					{
						continue;
					}
					pressCounts.Remove(action);
					e.Handled = true;
					action.Execute();
					if (action.CloseAfterExecution)
					{
						window.Close();
						return;
					}
				}
			};
		}
	}
}
