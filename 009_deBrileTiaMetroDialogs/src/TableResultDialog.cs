using System.Collections.Generic;
using MahApps.Metro.Controls;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// Shows a list of <typeparamref name="T"/> as a read-only table; the columns named in
    /// <see cref="EnableEditOnColumns"/> can be edited.
    /// </summary>
    public class TableResultDialog<T> : MetroDialogBase
    {
        public TableResultDialog(List<T> items)
        {
            Items = items;
        }

        public ICollection<string> EnableEditOnColumns { get; } = new HashSet<string>();

        public List<T> Items { get; }

        public bool ShowOkayCancelButtons { get; set; }

        protected override bool AllowShow => true;

        protected override bool AllowShowDialog => true;

        private IReadOnlyList<QuickViewColumn> GetColumns() => QuickViewColumn.For(typeof(T), EnableEditOnColumns);

        protected override MetroWindow GetDialogInstance()
        {
            return new TableResultDialogWindow(this, Items, GetColumns(), ShowOkayCancelButtons);
        }
    }
}
