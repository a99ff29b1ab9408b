/*
 * Commands that export an items list to CSV through CSVExportDialog. The shared base class enables
 * the command only while the list is not loading and has items. It passes the items to Export as
 * an ICollection along with the separator character. One subclass uses the plain export and the
 * other uses the mappable export.
 */
using de.BrileTia.Core;
using de.BrileTia.Core.Mapper;
using de.BrileTia.Core.UI;
using de.BrileTia.Core.UI.Dialogs;
using System.Collections.Generic;

namespace de.BrileTia.Metro.Dialogs
{
    public abstract class CSVExportCommandBase<T, TSelectedValue> : CommandBase
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can derive from this class.
        /// When the list reports loading changes, CanExecute is re-evaluated on each change, so the
        /// command is disabled during loads.
        /// </summary>
        internal CSVExportCommandBase(IItemsList<T, TSelectedValue> itemList, char seperator)
        {
            this.ItemsList = itemList;
            this.Seperator = seperator;

            if (this.ItemsList is IIsLoading loading)
            {
                loading.IsLoadingChanged += (s, e) => { this.UpdateCanExecute(); };
            }
        }

        public IItemsList<T, TSelectedValue> ItemsList { get; }

        public char Seperator { get; }

        public override bool CanExecute(object parameter)
        {
            if (this.ItemsList is IIsLoading loading && loading.IsLoading)
            {
                return false;
            }

            return !this.ItemsList.Items.IsEmpty();
        }
        public override void Execute(object parameter)
        {
            var items = this.ItemsList.Items;

            if (items.IsEmpty()) { return; }

            // A collection is passed on as is. Any other sequence is first copied into a List<T>.
            if (!(items is System.Collections.Generic.ICollection<T> coll))
            {
                coll = new List<T>(items);
            }

            this.Export(coll, this.Seperator);
        }
        protected abstract void Export(System.Collections.Generic.ICollection<T> collection, char seperator);
    }
    public sealed class CSVExportCommand<T, TSelectedValue> : CSVExportCommandBase<T, TSelectedValue>
    {
        /// <summary>
        /// The separator, '\0' by default, is passed to CSVExportDialog unchanged.
        /// </summary>
        public CSVExportCommand(IItemsList<T, TSelectedValue> itemList, char seperator = '\0') : base(itemList, seperator)
        {
        }

        protected override void Export(System.Collections.Generic.ICollection<T> collection, char seperator)
        {
            CSVExportDialog.Export(collection, seperator);
        }
    }
    /// <summary>
    /// Limited to IMappable items, which are exported through CSVExportDialog.ExportMappable.
    /// </summary>
    public sealed class CSVExportCommandMappable<T, TSelectedValue> : CSVExportCommandBase<T, TSelectedValue>
        where T : IMappable
    {
        public CSVExportCommandMappable(IItemsList<T, TSelectedValue> itemList, char seperator = '\0') : base(itemList, seperator)
        {
        }

        protected override void Export(System.Collections.Generic.ICollection<T> collection, char seperator)
        {
            CSVExportDialog.ExportMappable(collection, seperator);
        }
    }
}
