/*
 * Saves and restores a DateTimeRangePicker's selected start and end dates: Get copies both into a
 * new state element, and Restore writes them back.
 */
using de.BrileTia.UI.SaveWindowState.PredefinedElements;

namespace de.BrileTia.Metro.Controls
{
    class DateTimeRangePickerStateHandler : FrameworkElementHandlerBase<DateTimeRangePicker, DateTimeRangePickerStateElement>
    {
        protected override DateTimeRangePickerStateElement Get(DateTimeRangePicker obj)
        {
            return new DateTimeRangePickerStateElement()
            {
                StartDate = obj.SelectedStartDate,
                EndDate = obj.SelectedEndDate,
            };
        }

        protected override void Restore(DateTimeRangePicker obj, DateTimeRangePickerStateElement data)
        {
            // With no saved element the picker keeps its current dates; a saved element holding
            // null dates does clear them.
            if (data == null)
                return;
            obj.SelectedStartDate = data.StartDate;
            obj.SelectedEndDate = data.EndDate;
        }
    }
}
