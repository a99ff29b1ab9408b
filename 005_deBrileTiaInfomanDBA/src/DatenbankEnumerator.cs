/*
 * Generic enumerator that reads records one at a time through the handle's ReadRecord, from index
 * 1 up to the database's MaxSize, which is taken once at construction. It disposes the handle only
 * when asked to.
 */
using System.Collections;
using System.Collections.Generic;

namespace de.BrileTia.Infoman.DBA
{
    public class DatenbankEnumerator<T, THeader> : IDBEnumerator<T, THeader> where T : struct where THeader : struct
    {
        #region Konstruktoren

        public DatenbankEnumerator(DBHandleBase<T, THeader> dbHandle, bool disposeHandleAfterUse)
        {
            Handle = dbHandle;
            DisposeHandleAfterUse = disposeHandleAfterUse;
            MaxSize = dbHandle.Datenbank.MaxSize;
        }

        #endregion // Konstruktoren

        #region IDBEnumerator-Eigenschaften

        public KeyValuePair<int, T> Current
        {
            get; private set;
        }
        object IEnumerator.Current { get { return Current; } }

        public int CurrentIndex { get; private set; }
        public bool DisposeHandleAfterUse { get; }
        public DBHandleBase<T, THeader> Handle { get; }
        public int MaxSize { get; private set; }

        #endregion // IDBEnumerator-Eigenschaften

        #region IDBEnumerator-Methoden

        public void Dispose()
        {
            if (DisposeHandleAfterUse)
                Handle.Dispose();
        }

        public bool MoveNext()
        {

            // CurrentIndex starts at 0, so the first call reads record 1. With MaxSize 3 the calls
            // yield 1, 2 and 3, and the fourth returns false without reading.
            int j = CurrentIndex + 1;
            if (j > MaxSize)
                return false;

            CurrentIndex = j;

            T i = Handle.ReadRecord(j);
            Current = new KeyValuePair<int, T>(CurrentIndex, i);
            return true;
        }

        public void Reset()
        {
            Current = new KeyValuePair<int, T>();
            // Back to 0, so the next MoveNext starts at record 1 again.
            CurrentIndex = 0;
        }

        #endregion // IDBEnumerator-Methoden
    }
}
