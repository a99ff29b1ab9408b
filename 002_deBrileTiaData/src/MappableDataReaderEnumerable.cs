/*
 * Turns a data reader into a sequence of mapped objects: each MoveNext calls Read and, when a row
 * is present, creates a new T that maps itself from the reader's current row. As with the plain
 * reader wrapper, enumeration consumes the reader, Reset throws and disposal leaves the reader
 * open.
 */
namespace de.BrileTia.Data
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;

    using de.BrileTia.Core.Mapper;

    public class MappableDataReaderEnumerable<T> : IEnumerable<T>
      where T : IMappable, new()
    {
        private readonly DbDataReader reader;

        public MappableDataReaderEnumerable(DbDataReader reader)
        {
            this.reader = reader;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new MappableDataReaderEnumerator<T>(this.reader);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public static class MappableDataReaderEnumerableExtension
    {
        /// <summary>
        /// The extension requires MappableObject, a narrower constraint than the IMappable that the
        /// enumerable itself accepts.
        /// </summary>
        public static MappableDataReaderEnumerable<T> AsMappableEnumerable<T>(this DbDataReader reader)
          where T : MappableObject, new()
        {
            return new MappableDataReaderEnumerable<T>(reader);
        }
    }

    class MappableDataReaderEnumerator<T> : IEnumerator<T>
      where T : IMappable, new()
    {
        private readonly DbDataReader reader;
        private T _Current;

        public MappableDataReaderEnumerator(DbDataReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// Holds default before the first MoveNext and after the last row.
        /// </summary>
        public T Current => this._Current;

        object IEnumerator.Current => Current;

        public void Dispose()
        {

        }

        public bool MoveNext()
        {
            var result = this.reader.Read();
            if (result)
            {
                // A new object per row, so earlier results are not overwritten by later rows.
                this._Current = new T();

                this._Current.Map(this.reader);
            }
            else
            {
                // At the end of the rows Current goes back to default, which is null for class
                // types, so the last mapped row is not kept.
                this._Current = default(T);
            }


            return result;
        }

        public void Reset()
        {
            throw new System.NotSupportedException();
        }
    }
}
