/*
 * Saves a tab control's selected index and restores it into the valid range. When the control has
 * no tabs yet, the restore waits for the first Items.CurrentChanged event and then runs again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace de.BrileTia.UI.SaveWindowState.PredefinedElements
{
	[Serializable]
	public sealed class TabControlStateElement : StateElement
	{
		[XmlAttribute]
		public int SelectedTabIndex { get; set; }
	}

	public sealed class TabControlStateHandler : FrameworkElementHandlerBase<System.Windows.Controls.TabControl, TabControlStateElement>
	{
		internal TabControlStateHandler()
		{ }

		protected override TabControlStateElement Get(System.Windows.Controls.TabControl obj) => new TabControlStateElement
		{
			SelectedTabIndex = obj.SelectedIndex
		};

		protected override void Restore(System.Windows.Controls.TabControl obj, TabControlStateElement data)
		{
			// A negative index becomes 0; data itself is changed, so the corrected value is kept.
			if (0 > data.SelectedTabIndex)
			{
				data.SelectedTabIndex = 0;
			}
			// An index past the end becomes the last tab. With 3 tabs, a saved 5 becomes 2.
			if (data.SelectedTabIndex >= obj.Items.Count)
			{ // Called when the state if applied in the Loaded event, before the tabitems are added.
				// In this case, the elements have to be added first
				if (obj.Items.Count == 0)
				{
					// With no items there is nothing to select yet, so the restore is deferred.
					obj.Items.CurrentChanged -= Items_CurrentChanged;
					obj.Items.CurrentChanged += Items_CurrentChanged;
					return;
				}

				data.SelectedTabIndex = obj.Items.Count - 1;
			}

			obj.SelectedIndex = data.SelectedTabIndex;

			void Items_CurrentChanged(object s, EventArgs a)
			{
				// Detaches first so this handler runs once; the retry subscribes again if the
				// control is still empty.
				obj.Items.CurrentChanged -= Items_CurrentChanged;
				this.Restore(obj, data);
			}
		}
	}
}
