/*
 * Lets a data reader be walked with foreach: each step calls Read and yields the reader itself,
 * positioned on the current row, rather than a copy. Enumeration consumes the reader, so a second
 * enumeration continues where the first stopped. Reset is not supported, and disposing the
 * enumerator leaves the reader open.
 */
namespace de.BrileTia.Data
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;

    public class DataReaderEnumerable<T> : IEnumerable<DbDataReader>
      where T : DbDataReader
    {
        private readonly T reader;

        public DataReaderEnumerable(T reader)
        {
            this.reader = reader;
        }

        public IEnumerator<DbDataReader> GetEnumerator()
        {
            return new DataReaderEnumerator<T>(this.reader);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    class DataReaderEnumerator<T> : IEnumerator<DbDataReader>
      where T : DbDataReader
    {
        private readonly T reader;

        public DataReaderEnumerator(T reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// The same reader object every time; values read from it change with each MoveNext.
        /// </summary>
        public DbDataReader Current => this.reader;

        object IEnumerator.Current => this.Current;

        public void Dispose()
        {

        }

        public bool MoveNext()
        {
            return this.reader.Read();
        }

        public void Reset()
        {
            throw new System.NotSupportedException();
        }
    }
}
