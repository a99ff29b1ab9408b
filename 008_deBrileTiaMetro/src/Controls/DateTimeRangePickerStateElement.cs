/*
 * A serializable saved-state record for a date range picker that holds optional start and end
 * dates under the inherited Key.
 */
using System;
using System.Diagnostics;
using de.BrileTia.UI.SaveWindowState;

namespace de.BrileTia.Metro.Controls
{
    [Serializable]
    [DebuggerDisplay("{" + nameof(Key) + "}: {" + nameof(StartDate) + "} <-> {" + nameof(EndDate) + "}")]
    public class DateTimeRangePickerStateElement : StateElement
    {
        public DateTime? EndDate { get; set; }
        public DateTime? StartDate { get; set; }
    }
}
