/*
 * Abstract base for a store of fixed-size struct records T with a header THeader. Each public read
 * or write opens a fresh handle through the abstract InternalOpen, passes the call to it and
 * disposes it again, so a caller wanting several operations on one handle uses Open. Read paths
 * use FileAccess.Read and write paths ReadWrite, both sharing ReadWrite. An optional per-ident
 * cache, created only when CacheOptions is enabled, lives in a dictionary guarded by _CacheLock
 * and is filled and queried through the internal cache helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace de.BrileTia.Infoman.DBA
{
    public abstract class DatenbankBase<T, THeader> : IDBAccess<T, THeader>, IDatenbank, IEnumerable<KeyValuePair<int, T>>, ICloneable
        where T : struct
        where THeader : struct
    {
        #region Felder

        /// <summary>
        /// Unmanaged size of T as the marshaller lays it out; it serves as the record length and
        /// turns a byte limit into a cache capacity.
        /// </summary>
        protected readonly int _StructSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
        private readonly object _CacheLock;
        private Dictionary<int, CachedElement> _Cache;

        #endregion // Felder

        #region Konstruktoren

        public DatenbankBase(CacheOptions cacheOptions)
        {
            // Null options fall back to CacheOptions.GetEmptyLocked(); given options are replaced
            // by what their Lock() returns.
            if (cacheOptions != null)
                CacheOptions = cacheOptions.Lock();
            else
                CacheOptions = CacheOptions.GetEmptyLocked();

            if (CacheOptions.IsEnabled)
            {
                _CacheLock = new object();
                _Cache = new Dictionary<int, CachedElement>();


                if (CacheOptions.MemoryLimitByte != null)
                {
                    // Capacity counts the records that fit in the byte limit: 1000 bytes with a
                    // 48-byte T give 20. A limit smaller than one record gives 0, which is raised
                    // to 1. Without a limit the capacity stays null.
                    CacheElementCapacity = CacheOptions.MemoryLimitByte / _StructSize;
                    if (CacheElementCapacity <= 0)
                        CacheElementCapacity = 1;

                    if (CacheOptions.SetCacheCapacityAtInit)
                        _Cache = new Dictionary<int, CachedElement>(CacheElementCapacity.Value);
                }
            }

        }
        #endregion // Konstruktoren

        #region Methoden

        public void ClearCache()
        {
            // Without an enabled cache there is neither lock nor cache to clear.
            if (!CacheOptions.IsEnabled)
                return;

            lock (_CacheLock)
            {
                _Cache.Clear();
            }
        }

        public DatenbankBase<T, THeader> Clone()
        {
            // Hands the same CacheOptions object to the copy.
            return Clone(this.CacheOptions, false);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public abstract DatenbankBase<T, THeader> Clone(CacheOptions cacheOptions, bool useOriginalCacheOptions = false);

        public DatenbankBase<T, THeader> GetCloneOrOriginal(bool createClone, bool useSourceCacheoptions, CacheOptions cloneCacheOptions = null)
        {
            if (!createClone)
                return this;

            // With useSourceCacheoptions false and no cloneCacheOptions, Clone receives null.
            CacheOptions cacheOptions = useSourceCacheoptions ? this.CacheOptions : cloneCacheOptions;

            return Clone(cacheOptions);

        }

        public IEnumerator<KeyValuePair<int, T>> GetEnumerator()
        {
            // While enumerating, this path shares the file only for reading, unlike the other read
            // paths. Passing true makes the enumerator dispose this handle, so the enumerator
            // itself must be disposed, as foreach does.
            return InternalOpen(FileAccess.Read, FileShare.Read).GetEnumerator(true);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void LockEntry(int entry)
        {
            using (var fs = InternalOpenReadWrite())
            {
                fs.LockEntry(entry);
            }
        }

        public virtual void MitAllen(MitAllenMethode<T> mitAllen)
        {
            // Opened read-write because the callback may ask for records to be written back.
            using (var fs = InternalOpenReadWrite())
            {
                fs.MitAllen(mitAllen);
            }
        }

        public virtual void MitAllen(Func<int, T, bool> mitAllen)
        {
            using (var fs = InternalOpenReadWrite())
            {
                fs.MitAllen(mitAllen);
            }
        }

        public virtual DBHandleBase<T, THeader> Open()
        {
            return InternalOpenReadWrite();
        }

        public virtual DBHandleBase<T, THeader> Open(FileAccess access, FileShare share, bool ignoreCache = false)
        {
            return InternalOpen(access, share, ignoreCache);
        }

        public void ReadBlock(int startOffset, int count, ReadBlockCallback<T> callback)
        {
            using (var fs = InternalOpenReadOnly())
            {
                fs.ReadBlock(startOffset, count, callback);
            }
        }

        public void ReadBlock(int startOffset, int count, Func<int, T, bool> function)
        {
            using (var handle = InternalOpenReadOnly())
            {
                handle.ReadBlock(startOffset, count, function);
            }
        }

        public Dictionary<int, T> ReadBlock(int startOffset, int count)
        {
            using (var fs = InternalOpenReadOnly())
            {
                return fs.ReadBlock(startOffset, count);
            }
        }

        public virtual Dictionary<int, T> ReadComplete()
        {
            using (var fs = InternalOpenReadOnly())
            {
                return fs.ReadComplete();
            }
        }

        public virtual void ReadComplete(Func<int, T, bool> withEachElement)
        {
            using (var fs = InternalOpenReadOnly())
            {
                fs.ReadComplete(withEachElement);
            }
        }

        public void ReadComplete(int startOffset, Func<int, T, bool> withEachElement)
        {
            using (var fs = InternalOpenReadOnly())
            {
                fs.ReadComplete(startOffset, withEachElement);
            }
        }

        public virtual void ReadCompleteG(int startOffset, Func<int, object, bool> withEachElement)
        {
            using (var fs = InternalOpenReadOnly())
            {
                // Boxes each T to object for callers that handle records without knowing their
                // type.
                fs.ReadComplete(startOffset, (i, e) => {
                    return withEachElement(i, e);
                });
            }
        }

        public bool ReadHeader(out THeader header)
        {
            using (var fs = InternalOpenReadOnly())
            {
                return fs.ReadHeader(out header);
            }
        }

        public T ReadRecord(int index)
        {
            using (var fs = InternalOpenReadOnly())
            {
                return fs.ReadRecord(index);
            }
        }

        object IDatenbank.ReadRecordG(int index)
        {
            return ReadRecord(index);
        }

        public void RemoveInvalidItemsFromCache()
        {
            // Without a maximum age nothing ever expires.
            if (CacheOptions.MaxAge == null)
                return;

            lock (_CacheLock)
            {
                // Keys are collected first and removed afterwards because a Dictionary can't be
                // changed while it is being enumerated.
                List<int> remove = new List<int>();
                foreach (var v in _Cache)
                {
                    if (!(v.Value.CheckIsStillValid(CacheOptions.MaxAge.Value)))
                        remove.Add(v.Key);
                }

                foreach (var v in remove)
                {
                    _Cache.Remove(v);
                }
            }
        }

        public virtual Tuple<int, T> SucheEintrag(Func<int, T, bool> Suche)
        {
            Tuple<int, T> ret = null;

            // The callback returns false on the first match to stop the walk and true to go on; if
            // nothing matches, null comes back. This runs through MitAllen and so opens the store
            // read-write.
            MitAllen((i, t) =>
            {
                if (Suche(i, t))
                {
                    ret = new Tuple<int, T>(i, t);
                    return false;
                }

                return true;
            });

            return ret;
        }

        public void UnlockEntry(int entry)
        {
            using (var fs = InternalOpenReadWrite())
            {
                fs.UnlockEntry(entry);
            }
        }

        public void WriteBlock(int startOffset, IEnumerable<T> block)
        {
            using (var fs = InternalOpenReadWrite())
            {
                fs.WriteBlock(startOffset, block);
            }
        }

        public void WriteHeader(ref THeader header)
        {
            using (var fs = InternalOpenReadWrite())
            {
                fs.WriteHeader(ref header);
            }
        }

        public void WriteRecord(int index, T record)
        {
            using (var fs = InternalOpenReadWrite())
            {
                fs.WriteRecord(index, record);
            }
        }

        public void WriteRecordG(int index, object item)
        {
            // Rejects anything that isn't a boxed T, null included, before unboxing.
            if (!(item is T))
                throw new ArithmeticException("invalid Type");

            WriteRecord(index, (T)item);
        }

        #endregion // Methoden

        #region Eigenschaften

        public int? CacheElementCapacity { get; }

        public bool CacheIsFull
        {
            get
            {
                // A null capacity means no limit, so the cache never counts as full.
                if (CacheElementCapacity == null)
                    return false;
                else
                    return _Cache.Count >= CacheElementCapacity;
            }
        }

        public CacheOptions CacheOptions { get; }

        public virtual int MaxSize
        {
            get
            {
                using (var fs = InternalOpenReadOnly())
                {
                    return fs.MaxSize;
                }
            }
        }

        public virtual int StructSize { get { return _StructSize; } }

        #endregion // Eigenschaften

        #region Interne Methoden

        internal void InsertIntoCache(int ident, ref T item)
        {
            lock (_CacheLock)
            {
                CachedElement cE;
                // Only new idents are held to the capacity. When the cache is full, expired
                // entries are purged if the options allow; RemoveInvalidItemsFromCache re-enters
                // the same lock, which Monitor permits. If the cache is still full, the item is
                // simply not cached. An ident already present is always overwritten.
                if (!_Cache.ContainsKey(ident))
                {
                    if (CacheIsFull)
                    {
                        if (CacheOptions.RemoveInvalidItemsIfFull)
                        {
                            RemoveInvalidItemsFromCache();
                        }

                        if (CacheIsFull)
                            return;
                    }

                    cE = new CachedElement();
                    _Cache.Add(ident, cE);
                }
                else
                    cE = _Cache[ident];

                cE.Element = item;
                // This time stamp is what CheckIsStillValid later compares against MaxAge.
                cE.LastWriteTime = DateTime.Now;
            }
        }

        internal bool TryGetElementFromCache(int ident, ref T item)
        {
            lock (_CacheLock)
            {
                if (_Cache.ContainsKey(ident))
                {
                    CachedElement cE = _Cache[ident];
                    // An expired entry counts as a miss but stays in the dictionary; on any miss,
                    // item keeps the value it came in with.
                    if (CacheOptions.MaxAge == null || cE.CheckIsStillValid(CacheOptions.MaxAge.Value))
                    {
                        item = cE.Element;
                        return true;
                    }
                }
            }

            return false;
        }

        protected abstract DBHandleBase<T, THeader> InternalOpen(FileAccess access, FileShare share, bool ignoreCache = false);

        protected DBHandleBase<T, THeader> InternalOpenReadOnly(bool ignoreCache = false)
        {
            // Read access while other handles may keep the file open for writing.
            return InternalOpen(FileAccess.Read, FileShare.ReadWrite, ignoreCache);
        }

        protected DBHandleBase<T, THeader> InternalOpenReadWrite(bool ignoreCache = false)
        {
            return InternalOpen(FileAccess.ReadWrite, FileShare.ReadWrite, ignoreCache);
        }
        #endregion // Interne Methoden

        #region Hilfsklasen

        internal class CachedElement
        {
            internal bool CheckIsStillValid(TimeSpan maxAge)
            {
                // Entries must be strictly younger than maxAge: with a 5-second limit, an entry
                // written exactly 5 seconds ago is already invalid.
                return DateTime.Now - LastWriteTime < maxAge;
            }

            public T Element;
            public DateTime LastWriteTime;

        }

        #endregion // Hilfsklasse
    }
}
