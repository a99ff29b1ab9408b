/*
 * Copies a toggle button's IsChecked into state and back, without changing the value.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace de.BrileTia.UI.SaveWindowState.PredefinedElements
{
	[System.Serializable]
	public sealed class ToggleButtonStateElement : StateElement
	{
		/// <summary>
		/// Nullable, so the indeterminate state of a three-state button is also stored.
		/// </summary>
		public bool? IsChecked { get; set; }
	}

	public class ToggleButtonStateHandler : FrameworkElementHandlerBase<ToggleButton, ToggleButtonStateElement>
	{
		internal ToggleButtonStateHandler()
		{ }

		protected override ToggleButtonStateElement Get(System.Windows.Controls.Primitives.ToggleButton obj) => new ToggleButtonStateElement
		{
			IsChecked = obj.IsChecked
		};

		protected override void Restore(System.Windows.Controls.Primitives.ToggleButton obj, ToggleButtonStateElement data) => obj.IsChecked = data.IsChecked;
	}

}
