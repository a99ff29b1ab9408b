/*
 * Holds one processed row: its raw cells, its optional index, any import error and the converted
 * value. ValueWasSet is stored apart from Value, so a null Value alone does not show whether a
 * value was set.
 */
using de.BrileTia.Core.Collection;
using System;
using System.Collections.Generic;

namespace de.BrileTia.Metro.Dialogs.ImportExport
{
    public class RowResult
    {
        internal RowResult(int? rowIndex, List<String> row, ImportError error, Object val, Boolean valueWasSet)
        {
            RowIndex = rowIndex;
            // A null row throws here, so Row is never null once the object exists.
            Row = row ?? throw new ArgumentNullException();
            RowAsCountEnumerable = Row?.ToCountEnumerable();
            Error = error;
            Value = val;
            ValueWasSet = valueWasSet;
        }

        public ImportError Error { get; }

        /// <summary>
        /// This is null when there is no error.
        /// </summary>
        public ErrorType? ErrorType { get => Error?.Type; }

        public List<String> Row { get; }

        public CountEnumerable<String> RowAsCountEnumerable { get; }

        public int? RowIndex { get; }

        public Object Value { get; }

        public Boolean ValueWasSet { get; }
    }
}
