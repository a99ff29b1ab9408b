/*
 * Reads a delimited file into memory in one pass. Each row whose first field is PRICAT is kept as
 * a list of field strings, and a BTEPRI row supplies the receiver and sender GLN. Field names
 * start from PricatFieldCollection.Keys and get generated names added when some PRICAT row is
 * wider than that list. Callers then enumerate the stored rows through IDataSourceReader, and
 * Dispose empties them.
 */
using de.BrileTia.Core.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using de.BrileTia.Core;
using de.BrileTia.Core.Data;

namespace de.BrileTia.Metro.Dialogs.ImportExport.DataSource.EDI
{
    public class PricatDataSourceReader : IDataSourceReader
    {
        private readonly List<List<string>> internalList;

        internal PricatDataSourceReader(PricatDataSource src, string filePath, char separator, Encoding encoding)
        {
            DataSource = src;

            internalList = new List<List<string>>();
            int numMaxFields = 0;

            // read file
            using (var sr = new StreamReader(File.OpenRead(filePath), encoding, false))
            {
                List<string> line;
                while ((line = CSVUtility.ReadNextCSVLine(sr, separator)) != null)
                {
                    // Rows with no fields are skipped, so line[0] below is always readable.
                    if (line.Count < 1) continue;

                    if ("PRICAT".Equals(line[0], StringComparison.OrdinalIgnoreCase))
                    {
                        // Only PRICAT rows count toward numMaxFields, so BTEPRI rows and unknown
                        // rows never widen the field list.
                        if (line.Count > numMaxFields) numMaxFields = line.Count;
                        internalList.Add(line);
                    }
                    else if ("BTEPRI".Equals(line[0], StringComparison.OrdinalIgnoreCase))
                    {
                        // A later BTEPRI row overwrites values taken from an earlier one, and if
                        // no BTEPRI row is read both properties stay null.
                        if (line.TryGet(2, out string receiverGLN)) ReceiverGLN = receiverGLN;
                        if (line.TryGet(3, out string senderGLN)) SenderGLN = senderGLN;
                    }
                }
            }

            var fieldNames = new List<string>(PricatFieldCollection.Keys);
            bool mustGenerateFields = false;
            // Example: with 114 known keys and a widest PRICAT row of 116 fields, two names are
            // added for indices 114 and 115. Each is the ExcelColumnFromArrayIndex result for that
            // index followed by the index in parentheses, and the FieldNamesAreGenerated flag is
            // then set.
            while (fieldNames.Count < numMaxFields)
            {
                // generate field
                var fieldName = $"{Excel.ExcelColumnFromArrayIndex(fieldNames.Count)} ({fieldNames.Count})";
                fieldNames.Add(fieldName);
                mustGenerateFields = true;
            }
            if (mustGenerateFields) Flags |= DataSourceReaderFlags.FieldNamesAreGenerated;

            FieldNames = fieldNames.AsReadOnly();
        }

        public DataSourceBase DataSource { get; }

        public System.Collections.ObjectModel.ReadOnlyCollection<string> FieldNames { get; }

        public DataSourceReaderFlags Flags { get; }

        public int NumberOfDateSets => internalList.Count;

        public string ReceiverGLN { get; }
        public string SenderGLN { get; }

        public void Dispose() => internalList.Clear();
        public IEnumerator<List<string>> GetEnumerator() => internalList.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => internalList.GetEnumerator();
    }
}
