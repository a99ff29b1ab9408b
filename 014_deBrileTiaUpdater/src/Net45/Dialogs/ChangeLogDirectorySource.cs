/*
 * Finds changelog text files in a directory tree and exposes each one as a named, readable stream
 * whose text loads on demand. ChangeLogDirectorySource opens the matching files once, on first
 * access to Files, and keeps them open until it is disposed. ChangeLogSourceCollection holds the
 * sources shown by a viewer and raises Changed after every insert, replace, remove or clear.
 * ChangeLogStream owns its stream, rejects streams that cannot read or seek, and reads the full
 * text into Content when that is requested.
 */
using de.BrileTia.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace de.BrileTia.Updater.Net45.Dialogs
{
    public class ChangeLogDirectorySource : IChangeLogSource, IDisposable
    {
        public ChangeLogDirectorySource(string searchDirectory, SearchOption searchOption = SearchOption.AllDirectories)
        {
            this.SearchDirectory = searchDirectory;
            this.SearchOption = searchOption;
        }

        private IEnumerable<ChangeLogStream> _Files;

        public IEnumerable<ChangeLogStream> Files
        {
            get
            {
                // Files are opened only once; later reads, HasFiles and GetChangeLogs all return
                // these same open streams.
                if (_Files == null)
                {
                    List<ChangeLogStream> files = new List<ChangeLogStream>();
                    try
                    {
                        foreach (var file in Directory.EnumerateFiles(this.SearchDirectory, "*", this.SearchOption))
                        {
                            string name;
                            if (IsChangeLogFile(file, out name))
                                files.Add(new ChangeLogStream(name, File.OpenRead(file)));
                        }
                    }
                    catch
                    {
                        // A file that cannot be opened closes the ones opened before it.
                        foreach (var opened in files)
                        {
                            opened.Dispose();
                        }
                        // _Files stays null after a failure, so the next access searches and opens
                        // the files again.
                        throw;
                    }

                    _Files = files.ToReadOnlyCollection();
                }
                return _Files;
            }
        }

        /// <summary>
        /// Reading HasFiles opens every matching file.
        /// </summary>
        public bool HasFiles => !Files.IsEmpty();

        public string SearchDirectory { get; }
        public SearchOption SearchOption { get; }


        /// <summary>
        /// Compared case-insensitively against the end of the full path, in this order.
        /// </summary>
        private static readonly string[] changeLogFileEndings = new string[] { "changes.txt",  "changelog.txt" };

        /// <summary>
        /// Closes every opened changelog stream; if Files was never read, nothing was opened.
        /// </summary>
        public void Dispose()
        {
            if (_Files != null)
            {
                foreach (var file in _Files)
                {
                    file.Dispose();
                }
            }
        }

        public IEnumerable<IChangeLog> GetChangeLogs()
        {
            return Files;
        }

        /// <summary>
        /// Example: "Version 2 changes.txt" gives the name "Version 2", because the ending is cut
        /// off and the trailing space is trimmed. A file named exactly "changelog.txt" gives
        /// "changelog". Files matching neither ending return false with a null name.
        /// </summary>
        protected virtual bool IsChangeLogFile(string file, out string name)
        {
            foreach (var ending in changeLogFileEndings)
            {
                if (file.EndsWith(ending, StringComparison.OrdinalIgnoreCase))
                {
                    var fname = Path.GetFileName(file);
                    if (fname.Length == ending.Length)
                        name = Path.GetFileNameWithoutExtension(file);
                    else
                        name = fname.Substring(0, fname.Length - ending.Length).TrimEnd();

                    return true;
                }
            }
            name = null;
            return false;
        }
    }

    public sealed class ChangeLogSourceCollection : Collection<IChangeLogSource>
    {
        /// <summary>
        /// No handler can be attached during construction, so the initial sources raise nothing; a
        /// null argument leaves the collection empty.
        /// </summary>
        internal ChangeLogSourceCollection(IEnumerable<IChangeLogSource> sources)
        {
            if (sources != null)
            {
                this.AddRange(sources);
            }
        }

        /// <summary>
        /// Each override lets the base change the list first, so Changed handlers see the new
        /// contents.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            this.RaiseChangedEvent();
        }

        protected override void InsertItem(int index, IChangeLogSource item)
        {
            base.InsertItem(index, item);
            this.RaiseChangedEvent();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.RaiseChangedEvent();
        }

        protected override void SetItem(int index, IChangeLogSource item)
        {
            base.SetItem(index, item);
            this.RaiseChangedEvent();
        }

        internal event EventHandler<EventArgs> Changed;

        private void RaiseChangedEvent()
        {
            this.Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class ChangeLogStream : Core.UI.NotifyBase, IChangeLog, IDisposable
    {
        private bool disposedValue = false;

        public ChangeLogStream(string name, Stream stream)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (!stream.CanRead)
                throw new ArgumentException("Stream can not read!", nameof(stream));
            if (!stream.CanSeek)
                throw new ArgumentException("Stream can not seek!", nameof(stream));
            Stream = stream;

            // Content wraps LoadContent, so the text is read only when Content is requested.
            this.Content = new UI.AsyncLazy<string>(this.LoadContent);
        }

        public UI.AsyncLazy<string> Content { get; }
        Core.UI.IAsyncLazy<string> IChangeLog.Content => this.Content;

        public string Name { get; }

        public Stream Stream { get; }

        /// <summary>
        /// Calls after the first one, which closes the stream, are ignored.
        /// </summary>
        public void Dispose()
        {
            if (disposedValue)
                return;

            this.Stream.Dispose();

            this.disposedValue = true;
            GC.SuppressFinalize(this);
        }

        private string LoadContent()
        {
            // leaveOpen keeps the stream open so that Dispose closes it. The encoding comes from a
            // byte order mark when there is one and from Encoding.Default otherwise. Reading
            // starts at the stream's current position.
            using (var reader = new StreamReader(this.Stream, Encoding.Default, detectEncodingFromByteOrderMarks: true, bufferSize: 16384, leaveOpen: true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
