/*
 * Dialog settings that hold the changelog sources and create a ChangeLogViewWindow bound to these
 * settings when shown.
 */
using de.BrileTia.Metro.Dialogs;
using MahApps.Metro.Controls;
using System.Collections.Generic;

namespace de.BrileTia.Updater.Net45.Dialogs
{
    public class ChangeLogViewDialog : MetroDialogBase
    {


        public ChangeLogViewDialog(IEnumerable<IChangeLogSource> sources)
        {
            this.Sources = new ChangeLogSourceCollection(sources);
        }

        /// <summary>
        /// The cast sends the array to the IEnumerable constructor rather than back to this one.
        /// </summary>
        public ChangeLogViewDialog(params IChangeLogSource[] sources) : this((IEnumerable<IChangeLogSource>)sources)
        {
        }

        public ChangeLogSourceCollection Sources { get; }


        protected override bool AllowShow => true;

        protected override bool AllowShowDialog => true;

        protected override MetroWindow GetDialogInstance()
        {
            return new ChangeLogViewWindow(this);
        }
    }
}
