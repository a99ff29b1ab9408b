/*
 * File-based database. The constructor requires an existing file and works out where records
 * start: after the header plus any extra size the header declares. It then either fixes the record
 * count or stores -1, which marks a variable size that MaxSize recomputes from the file length on
 * each access. CreateDB prepares the directory and the file length before constructing, and
 * InternalOpen hands out FileDBHandle instances on this file.
 */
using System;
using System.IO;

namespace de.BrileTia.Infoman.DBA
{
    public class FileDatenbank<T, THeader> : DatenbankBase<T, THeader>
        where T : struct
        where THeader : struct

    {
        #region Felder

        private readonly string _FileName;

        #endregion // Felder

        #region Konstruktoren

        public FileDatenbank(string fileName, int? fixedSize = null, bool calcFileSize = false, CacheOptions cacheOptions = null, bool useFileDBEnumerator = true)
            : base(cacheOptions)
        {
            if (!System.IO.File.Exists(fileName))
                throw new FileNotFoundException(InfomanToolBox.GetResourceString("dateiNichtGefunden"), fileName);

            // Set before the header is read below, because CalculateFileBaseAdresse opens the file
            // by this name.
            _FileName = fileName;

            FileBaseAdress = CalculateFileBaseAdresse();

            // -1 must be stored before CalculateMaxFileEntrys runs, because that method returns
            // _FixedSize unchanged unless it is -1.
            _FixedSize = fixedSize ?? -1;

            if (fixedSize == null && calcFileSize)
            {
                // calcFileSize freezes the file's current record count as a fixed size.
                _FixedSize = CalculateMaxFileEntrys();
            }

            UseFileDBEnumerator = useFileDBEnumerator;
        }
        #endregion // Konstruktoren

        #region Eigenschaften

        public virtual bool ContainsHeader { get { return FileBaseAdress != 0; } }

        public int FileBaseAdress
        {
            get;
            private set;
        }

        public virtual string FileName { get { return _FileName; } }

        public int HeaderSize { get; private set; }

        public virtual bool IsFixedSize { get { return !(_FixedSize == -1); } }

        public override int MaxSize
        {
            get
            {
                // A variable size is measured from the file length on every access, so growth by
                // other writers shows up at once.
                if (!IsFixedSize)
                    return CalculateMaxFileEntrys();
                else
                    return _FixedSize;
            }
        }

        public bool UseFileDBEnumerator { get; set; }

        #endregion // Eigenschaften

        #region Methoden

        public static FileDatenbank<T, THeader> CreateDB(string filename, int? fixedSize = null, bool calcFileSize = false, CacheOptions cacheOptions = null)
        {
            if (!File.Exists(filename))
            {
                string dir = Path.GetDirectoryName(filename);
                if (!(string.IsNullOrEmpty(dir)))
                {
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }
            }


            using (var fstr = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {

                var a = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
                // A 16-byte header, a 32-byte T and fixedSize 10 give 16 + 320 = 336 bytes;
                // without fixedSize, room for one T is reserved. The file is only ever extended,
                // never shrunk.
                if (fixedSize != null)
                    a *= fixedSize.Value;

                // NOHEADER takes no bytes in the file, as CalculateFileBaseAdresse counts it.
                int initLen = (typeof(THeader) == typeof(NOHEADER) ? 0 : System.Runtime.InteropServices.Marshal.SizeOf(typeof(THeader))) + a;

                if (initLen > fstr.Length)
                    fstr.SetLength(initLen);
            }

            return new FileDatenbank<T, THeader>(filename, fixedSize, calcFileSize, cacheOptions, true);

        }

        public override DatenbankBase<T, THeader> Clone(CacheOptions cacheOptions, bool useOriginalCacheOptions = false)
        {
            // _FixedSize is passed on as it is, so -1 keeps the clone variable-sized and a frozen
            // count stays fixed; calcFileSize is therefore not needed.
            return new FileDatenbank<T, THeader>(FileName, _FixedSize, false, useOriginalCacheOptions ? this.CacheOptions : cacheOptions, UseFileDBEnumerator);
        }

        public DBHandleBase<T, THeader> OpenRead(bool ignoreCache = false)
        {
            return InternalOpen(FileAccess.Read, FileShare.ReadWrite, ignoreCache);
        }

        public DBHandleBase<T, THeader> OpenReadWrite(bool ignoreCache = false)
        {
            return InternalOpen(FileAccess.ReadWrite, FileShare.ReadWrite, ignoreCache);
        }

        protected int CalculateFileBaseAdresse()
        {
            if (typeof(THeader) == typeof(NOHEADER))
            {
                HeaderSize = 0;
                return 0;
            }

            var vv = System.Runtime.InteropServices.Marshal.SizeOf(typeof(THeader));
            HeaderSize = vv;

            if (typeof(IAdditionalHeaderSize).IsAssignableFrom(typeof(THeader)))
            {
                // The declared AdditionalSize is read from the file's own header and added to the
                // offset, while HeaderSize stays the marshalled size alone.
                using (var can = this.OpenRead())
                {
                    THeader header;
                    if (can.ReadHeader(out header))
                    {
                        var adas = (IAdditionalHeaderSize)header;
                        vv += adas.AdditionalSize;
                    }
                }
            }

            return vv;
        }

        protected int CalculateMaxFileEntrys()
        {
            if (_FixedSize != -1)
                return _FixedSize;

            // With a 16-byte header, a 32-byte T and a 144-byte file, (144 - 16) / 32 = 4 slots,
            // returned as 3 because the first slot is never addressed. A length that doesn't
            // divide evenly throws.
            long fileSize = new System.IO.FileInfo(_FileName).Length;
            fileSize -= FileBaseAdress;
            long remainder;
            fileSize = Math.DivRem(fileSize, System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)), out remainder);
            if (remainder != 0)
                throw new ArithmeticException(InfomanToolBox.GetResourceString("berechnungUngueltig"));


            // A file holding only the header gives 0 rather than -1.
            if (fileSize == 0)
                return 0;

            return (int)fileSize - 1;
        }

        protected override DBHandleBase<T, THeader> InternalOpen(FileAccess access, FileShare share, bool ignoreCache)
        {
            return new FileDBHandle<T, THeader>(this, access, share, ignoreCache);
        }

        #endregion // Methoden

        #region Felder

        private readonly int _FixedSize;

        #endregion // Felder
    }
}
