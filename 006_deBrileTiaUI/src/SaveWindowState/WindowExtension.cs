using System;
using System.Windows;

namespace de.BrileTia.UI.SaveWindowState
{
	public static class WindowExtension
	{
		/// <summary>
		/// Moves the window into the virtual screen when its position lies outside, e.g. after a
		/// monitor was removed; a window larger than the screen keeps its top left corner on it.
		/// </summary>
		public static void MoveToValidScreenPosition(Window window)
		{
			var width = double.IsNaN(window.Width) ? window.ActualWidth : window.Width;
			var height = double.IsNaN(window.Height) ? window.ActualHeight : window.Height;

			window.Left = Clamp(window.Left, SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenWidth, width);
			window.Top = Clamp(window.Top, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenHeight, height);
		}

		private static double Clamp(double position, double screenStart, double screenLength, double size)
		{
			if (double.IsNaN(position))
			{
				return position;
			}
			var max = screenStart + Math.Max(0, screenLength - size);
			return Math.Max(screenStart, Math.Min(max, position));
		}
	}
}
