/*
 * File-backed handle that opens a FileStream on the database file. It reads and writes records by
 * marshalling T through byte buffers at FileBaseAdress + StructSize * index, with indices starting
 * at 1. For record and block operations, streamLock serializes positioning and I/O on the shared
 * stream. The block, record and MitAllen write paths then stamp the header's LastWriteTime when
 * THeader implements ILastWriteTimeHeader. FileDBEnumerator walks the file in order on the same
 * stream instead of seeking for every record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using de.BrileTia.Infoman.Native.WinApi;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace de.BrileTia.Infoman.DBA
{
    public class FileDBHandle<T, THeader> : DBHandleBase<T, THeader>
        where T : struct
        where THeader : struct
    {

        protected FileDatenbank<T, THeader> datenbankAsDatenbank;
        protected FileStream fileStream;
        /// <summary>
        /// Keeps seeking and the following read or write together, since they are separate steps on
        /// one stream position.
        /// </summary>
        protected object streamLock = new object();
        #region Konstruktoren

        internal FileDBHandle(FileDatenbank<T, THeader> datenbank, FileAccess access, FileShare share, bool ignoreCache)
            : base(datenbank, ignoreCache)
        {
            datenbankAsDatenbank = datenbank;
            Access = access;
            Share = share;
        }



        #endregion // Konstruktoren

        #region Eigenschaften

        public FileAccess Access { get; }

        public virtual IntPtr FileHandle
        {
            get
            {
                return fileStream.SafeFileHandle.DangerousGetHandle();
            }
        }

        public virtual SafeFileHandle SafeFileHandle
        {
            get
            {
                return fileStream.SafeFileHandle;
            }
        }

        public FileShare Share
        {
            get; private set;
        }
        #endregion

        #region Methoden
        public override void Close()
        {
            fileStream?.Dispose();
        }

        public override IDBEnumerator<T, THeader> GetEnumerator(bool disposeHandleAfterUse)
        {
            // The database setting picks between the sequential FileDBEnumerator and the base
            // enumerator.
            if (datenbankAsDatenbank.UseFileDBEnumerator)
            {
                return new FileDBEnumerator(this, disposeHandleAfterUse);
            }
            else
            {
                return base.GetEnumerator(disposeHandleAfterUse);
            }
        }

        protected virtual long GetFilePosition(int index)
        {
            // Index 1 lands one record past the header, so the slot directly after the header is
            // never addressed. With a 16-byte header and 32-byte records, index 3 starts at 16 +
            // 96 = 112. CalculateMaxFileEntrys subtracts that unused slot.
            return datenbankAsDatenbank.FileBaseAdress + (datenbankAsDatenbank.StructSize * index);
        }

        protected override int InternalGetMaxSize()
        {
            return datenbankAsDatenbank.MaxSize;
        }

        protected override void InternalLockEntry(int entry)
        {
            long position = GetFilePosition(entry);
            // Locks exactly one record's byte range; InternalUnlockEntry must release the same
            // range and computes it the same way.
            fileStream.Lock(position, _Datenbank.StructSize);
        }

        protected override void InternalMitAllen(MitAllenMethode<T> mitAllen)
        {
            lock (streamLock)
            {
                int capacity = datenbankAsDatenbank.MaxSize;

                // An empty store returns before any positioning.
                if (capacity == 0)
                    return;

                SetFileStreamPosition(1, false);
                var wu = false;

                for (int i = 1; i < capacity + 1; i++)
                {
                    T buffer;
                    // Reading in order advances the stream one record at a time, so no seek is
                    // needed for each index.
                    ReadFromCurrentPositionToStruct(out buffer);

                    bool update, further;
                    mitAllen(i, ref buffer, out update, out further);

                    if (update)
                    {
                        // Steps back over the record just read so the update overwrites it; after
                        // the write the stream again points at the next record.
                        fileStream.Position = fileStream.Position - datenbankAsDatenbank.StructSize;
                        WriteToCurrentPositionFromStruct(ref buffer);
                        wu = true;
                    }

                    // A false further still lets the current record's update be written before the
                    // loop stops.
                    if (!further)
                        break;
                }
                if (wu)
                    WriteLastWriteTimeToHeader();
            }
        }

        protected override void InternalOpen()
        {
            // FileMode.Open needs the file to exist already. The buffer is one record long, and
            // WriteThrough asks the OS to pass writes straight to disk.
            fileStream = new FileStream(datenbankAsDatenbank.FileName, FileMode.Open, Access, Share, datenbankAsDatenbank.StructSize, FileOptions.WriteThrough);
        }

        protected override void InternalReadBlock(int startOffset, int count, ReadBlockCallback<T> callback)
        {
            lock (streamLock)
            {
                if (count <= 0)
                    throw new ArgumentOutOfRangeException("count", "value must be at least 1");

                // Only startOffset is range-checked; a block reaching past the end of the file
                // shows up as a short read below.
                SetFileStreamPosition(startOffset, true);

                int buffsize = count * datenbankAsDatenbank.StructSize;
                var pBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(buffsize);
                try
                {
                    // A single native ReadFile fills the unmanaged buffer with all count records,
                    // starting at the position set above.
                    int readed = 0;

                    //found no managed way :(
                    if (!(Kernel32dll.NativeMethods.ReadFile(fileStream.SafeFileHandle, pBuffer, buffsize, ref readed, 0)))
                        throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());

                    // A short read, for example when fewer bytes are left in the file than the
                    // block needs, is an error rather than a partial result.
                    if (readed != buffsize)
                        throw new IOException("actualy read dit not match buffer size");


                    for (int i = 0; i < count; i++)
                    {
                        // Element i sits at i * StructSize in the buffer and reaches the callback
                        // as index startOffset + i. Returning false ends the read early, and the
                        // finally block still frees the buffer.
                        T elem = (T)Marshal.PtrToStructure(pBuffer + (i * datenbankAsDatenbank.StructSize), typeof(T));

                        if (!(callback(i + startOffset, ref elem)))
                            return;
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(pBuffer);
                }
            }
        }

        protected unsafe override bool InternalReadHeader(out THeader header)
        {

            // HeaderSize is the marshalled THeader size alone, without any additional header
            // bytes; the result is always true.
            int hsize = datenbankAsDatenbank.HeaderSize;
            byte[] readBuf = new byte[hsize];
            fileStream.Position = 0;
            fileStream.Read(readBuf, 0, readBuf.Length);


            fixed (byte* rets = readBuf)
            {
                header = (THeader)System.Runtime.InteropServices.Marshal.PtrToStructure(new System.IntPtr(rets), typeof(THeader));
            }

            return true;
        }

        protected override T InternalReadRecord(int index)
        {
            lock (streamLock)
            {
                SetFileStreamPosition(index, true);

                T rt;
                ReadFromCurrentPositionToStruct(out rt);
                return rt;
            }
        }
        protected override void InternalUnlockEntry(int entry)
        {
            long position = GetFilePosition(entry);
            fileStream.Unlock(position, _Datenbank.StructSize);
        }

        protected override void InternalWriteBlock(int startOffset, IEnumerable<T> block)
        {
            using (IEnumerator<T> enu = block.GetEnumerator())
            {
                lock (streamLock)
                {
                    // Writes are bound-checked only for fixed-size databases, so a variable-size
                    // file grows as the block is written past its end.
                    SetFileStreamPosition(startOffset, false);

                    while (enu.MoveNext())
                    {
                        T itm = enu.Current;
                        WriteToCurrentPositionFromStruct(ref itm);
                    }

                    // The header is stamped once per block, even when the block was empty.
                    WriteLastWriteTimeToHeader();
                }
            }
        }

        protected unsafe override void InternalWriteHeader(ref THeader header)
        {
            // The buffer matches the marshalled header and is written at offset 0, leaving any
            // additional header bytes after it untouched.
            byte[] buf = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(THeader))];
            fileStream.Position = 0;

            fixed (byte* wrs = buf)
            {
                System.Runtime.InteropServices.Marshal.StructureToPtr(header, new System.IntPtr(wrs), true);
            }

            fileStream.Write(buf, 0, buf.Length);
            fileStream.Flush();
        }

        protected override void InternalWriteRecord(int index, T record)
        {
            lock (streamLock)
            {
                SetFileStreamPosition(index, false);

                WriteToCurrentPositionFromStruct(ref record);

                // Each single-record write also rewrites the header when it carries a
                // LastWriteTime.
                WriteLastWriteTimeToHeader();
            }
        }

        protected virtual unsafe void ReadFromCurrentPositionToStruct(out T struc)
        {
            byte[] buf = new byte[datenbankAsDatenbank.StructSize];

            // Reads exactly one record and advances the stream by that length, which
            // FileDBEnumerator depends on; fewer bytes raise an InfomanException.
            int x = fileStream.Read(buf, 0, buf.Length);

            if (buf.Length != x)
                throw new InfomanException(InfomanToolBox.GetResourceString("eintragNichtGelesen"));

            fixed (byte* rets = buf)
            {
                struc = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(new System.IntPtr(rets), typeof(T));
            }
        }

        protected virtual void SetFileStreamPosition(int index, bool isReadOperation)
        {
            // Indices start at 1, so 0 and negative values are rejected.
            if (index <= 0)
                throw new ArgumentOutOfRangeException(InfomanToolBox.GetResourceString("positionNichtGueltigGrund", "index<=0"));

            // Reads, and any access to a fixed-size database, may not go past MaxSize. Writes to a
            // variable-size database may, which extends the file.
            if (datenbankAsDatenbank.IsFixedSize || isReadOperation)
            {
                if (index > datenbankAsDatenbank.MaxSize)
                    throw new ArgumentOutOfRangeException(InfomanToolBox.GetResourceString("positionNichtGueltigGrund", "index>MaxSize"));
            }

            fileStream.Position = GetFilePosition(index);
        }

        protected virtual void WriteLastWriteTimeToHeader()
        {
            // There is nothing to stamp unless THeader implements ILastWriteTimeHeader.
            if (!typeof(ILastWriteTimeHeader).IsAssignableFrom(typeof(THeader)))
                //Header ist kein Lastwritetime
                return;

            THeader h;
            if (ReadHeader(out h))
            {
                // THeader has no interface constraint, so the struct is boxed to set the property
                // and unboxed again. The new time lives in the box until the cast copies it back
                // into h.
                var hw = h as ILastWriteTimeHeader;
                hw.LastWriteTime = DateTime.Now;
                h = (THeader)hw;
                WriteHeader(ref h);
            }
        }

        protected virtual unsafe void WriteToCurrentPositionFromStruct(ref T struc)
        {
            byte[] buf = new byte[datenbankAsDatenbank.StructSize];

            fixed (byte* wrs = buf)
            {
                System.Runtime.InteropServices.Marshal.StructureToPtr(struc, new System.IntPtr(wrs), true);
            }

            fileStream.Write(buf, 0, buf.Length);
            // Flushed after every record so each write reaches the file before the call returns.
            fileStream.Flush();
        }
        #endregion // Methoden

        #region Hilfsklassen

        /// <summary>
        /// Reads records in file order on the handle's own stream. It relies on each read advancing
        /// the position by one record and on nothing else moving the stream between MoveNext calls.
        /// </summary>
        public class FileDBEnumerator : IDBEnumerator<T, THeader>
        {
            #region Konstruktoren

            internal FileDBEnumerator(FileDBHandle<T, THeader> handle, bool disposeHandleAfterUse)
            {
                _Handle = handle;
                DisposeHandleAfterUse = disposeHandleAfterUse;
                Reset();
            }
            #endregion // Konstruktoren

            #region Felder

            private FileDBHandle<T, THeader> _Handle;

            #endregion // Felder

            #region IDBEnumerator-Eigenschaften

            public KeyValuePair<int, T> Current
            {
                get; private set;
            }

            object System.Collections.IEnumerator.Current { get { return Current; } }

            public int CurrentIndex { get; private set; }
            public bool DisposeHandleAfterUse { get; }
            public DBHandleBase<T, THeader> Handle { get { return this._Handle; } }

            #endregion // IDBEnumerator-Eigenschaften

            #region IDBEnumerator-Methoden

            public void Dispose()
            {
                if (DisposeHandleAfterUse)
                    _Handle.Dispose();
            }

            public bool MoveNext()
            {
                // CurrentIndex is the next record to read, and MaxSize is asked for again on every
                // call. With MaxSize 2 the calls yield 1 and 2, then the third sees 3 > 2 and
                // returns false.
                if (CurrentIndex > _Handle._Datenbank.MaxSize)
                {
                    Current = new KeyValuePair<int, T>();
                    return false;
                 }
                 else
                 {
                     T rec;
                     _Handle.ReadFromCurrentPositionToStruct(out rec);
                     Current = new KeyValuePair<int, T>(CurrentIndex, rec);
                     CurrentIndex++;
                     return true;
                 }
            }

            public void Reset()
            {
                CurrentIndex = 1;
                Current = new KeyValuePair<int, T>();

                // Positioning is skipped for an empty store because index 1 would fail the read
                // range check.
                if(this._Handle.MaxSize>0)
                     _Handle.SetFileStreamPosition(1, true);
            }

            #endregion // IDBEnumerator-Methoden
        }
        #endregion // Hilfsklassen


    }
}
