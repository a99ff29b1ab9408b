/*
 * Selection dialog that shows items described by an AuswahlInfos in a window and returns the
 * chosen item or items. The generic subclass creates its AuswahlInfos by default construction. The
 * base class builds the window, reads the selection back from it, and counts the dialog as
 * successful only when an item is selected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using de.BrileTia.UI.Dialogs;
using MahApps.Metro.Controls;

namespace de.BrileTia.Metro.Dialogs
{
    public class AuswahlDialog<T, TAuswahlInfo> : AuswahlDialog<T>
        where TAuswahlInfo: AuswahlInfos, new()
    {
        public AuswahlDialog(string title, bool isMultiSelect = false, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner, bool saveWindowStates = true) : base(title, isMultiSelect, startupLocation, saveWindowStates)
        {
            this.AuswahlInfos = new TAuswahlInfo();
        }
        /// <summary>
        /// Assigned in the subclass constructor after the base constructor has run, so the base
        /// constructor must not read AuswahlInfos.
        /// </summary>
        public sealed override AuswahlInfos AuswahlInfos { get; }
    }

    public abstract class AuswahlDialog<T> : SearchOnKeyboardInputDialogBase<MetroWindow>
    {
        public abstract AuswahlInfos AuswahlInfos { get; }

        public AuswahlDialog(string title, bool isMultiSelect = false, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner, bool saveWindowStates = true)
        {
            this.Title = title;
            this.IsMultiSelect = isMultiSelect;
            this.WindowStartupLocation = startupLocation;
            this.SaveWindowStates = saveWindowStates;
        }

        public bool IsMultiSelect { get; }
        /// <summary>
        /// Reads the view model's selected item through the window. Without a window it returns
        /// default(T).
        /// </summary>
        public T SelectedItem
        {
            get
            {
                if (this.Window != null)
                {
                    return (T)(this.Window as AuswahlDialogWindow).SelectedObject;
                }
                return default(T);
            }
        }
        public IList SelectedItems
        {
            get
            {
                // Returns null when no window exists.
                return (this.Window as AuswahlDialogWindow)?.SelectedObjects;
            }
        }

        protected override bool AllowShow => true;
        protected override bool AllowShowDialog => true;

        public override object[] GetSaveWindowStatesFileNameAttibute()
        {
            // Adds the infos object and the item type to the base values, so selection dialogs for
            // different infos or item types get separate saved window states.
            return base.GetSaveWindowStatesFileNameAttibute().Add(this.AuswahlInfos, typeof(T));
        }

        public T ShowAndGetResult()
        {
            // A false or null result from ShowDialog gives default(T).
            if (this.ShowDialog() != true)
            {
                return default(T);
            }
            return this.SelectedItem;
        }

        protected override MetroWindow GetDialogInstance()
        {
            return new AuswahlDialogWindow(this, this.AuswahlInfos, this.IsMultiSelect, this.SearchOnKeyboardInput);
        }

        protected override bool GetShowResult(MetroWindow window)
        {
            // The dialog counts as confirmed only when the view model has a selected item.
            return (window as AuswahlDialogWindow).SelectedObject != null;
        }
    }
}
