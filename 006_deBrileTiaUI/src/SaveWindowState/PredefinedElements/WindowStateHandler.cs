namespace de.BrileTia.UI.SaveWindowState.PredefinedElements
{
	using System.Windows;

	/// <summary>
	/// Handles states of objects of type <see cref="System.Windows.Window"/>
	/// </summary>
	public sealed class WindowStateHandler : FrameworkElementHandlerBase<Window, WindowStateElement>
	{
		/// <summary>Initializes a new instance of the <see cref="WindowStateHandler" /> class.</summary>
		internal WindowStateHandler()
		{ }

		/// <summary>
		/// Gets a <see cref="WindowStateElement" /> with the states of <see cref="Window"/>
		/// </summary>
		/// <param name="obj">The <see cref="Window"/>.</param>
		/// <returns>
		///   <see cref="WindowStateElement" /> with the states of <paramref name="obj"/>
		/// </returns>
		protected override WindowStateElement Get(Window obj)
		{
			// Captures size, position and state as plain values, so restoring later does not need
			// the window instance that produced them.
			return new WindowStateElement
			{
				Height = obj.Height,
				Width = obj.Width,
				WindowState = obj.WindowState,
				Top = obj.Top,
				Left = obj.Left
			};
		}

		/// <summary>Gets empty string.</summary>
		/// <param name="item">The <see cref="Window" /> to be handled.</param>
		/// <returns>Empty string.</returns>
		protected override string GetID(Window item)
		{
			// Every window handled here reports the same empty ID, so nothing in the ID tells one
			// window from another.
			return string.Empty;
		}

		/// <summary>Restores the specified <paramref name="data" /> on the specified <paramref name="obj" />.</summary>
		/// <param name="obj">The object of the action.</param>
		/// <param name="data">The state data that should be restored.</param>
		protected override void Restore(Window obj, WindowStateElement data)
		{
			// Size is only restored when the user could have changed it; for CanMinimize and
			// NoResize windows the size from XAML stays.
			if (obj.ResizeMode == ResizeMode.CanResize || obj.ResizeMode == ResizeMode.CanResizeWithGrip)
			{
				obj.Height = data.Height;
				obj.Width = data.Width;
			}

			// CanMinimize still lets the window be minimized or maximized, so the state is
			// restored for every mode except NoResize.
			if (obj.ResizeMode != ResizeMode.NoResize)
				obj.WindowState = data.WindowState;

			obj.Top = data.Top;
			obj.Left = data.Left;
			// Runs after Top and Left are set, so it works on the restored position rather than
			// the old one.
			WindowExtension.MoveToValidScreenPosition(obj);
		}
	}
}
