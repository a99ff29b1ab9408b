using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace de.BrileTia.Core.Threading
{
    /// <summary>
    /// Application-wide/system-wide <see href="https://en.wikipedia.org/wiki/Mutual_exclusion">Mutual exclusion</see>
    /// </summary>
    public class AppMutex : IDisposable
    {
        public event EventHandler<string> OpenRequest;
        /// <summary>
        /// whether the mutex already existed, i.e. this instance is a client of the first/original instance
        /// </summary>
        public bool Exists { get; }

        public string Name { get; }

        private readonly Mutex mutex;
        private readonly NamedPipeServerStream pipeServer;

        /// <summary>
        /// The mutex did not exist, so this instance becomes the server: it owns the mutex and
        /// listens on a pipe of the same name.
        /// </summary>
        internal AppMutex(string name)
        {
            Exists = false;
            mutex = new Mutex(true, name);
            Name = name;

            pipeServer = new NamedPipeServerStream(
                name,
                PipeDirection.In,
                1,
                PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous
            );

            // Dispose closes the pipe, which ends this pending wait for a connection.
            pipeWaitforConnectionResult = pipeServer.BeginWaitForConnection(pipe_Connected, null);
        }

        /// <summary>
        /// The mutex already existed, so this instance is a client. It creates no pipe server and
        /// can only send commands.
        /// </summary>
        internal AppMutex(string name, Mutex m)
        {
            Exists = true;
            this.mutex = m;
            this.Name = name;
        }

        /// <summary>
        /// Creates a ne AppMutex with specified name and global availability
        /// </summary>
        /// <param name="systemwide">true=system-wide main litmit instance;false=app instance</param>
        /// <returns></returns>
        public static AppMutex Get(string name, bool systemwide)
        {
            // The Global prefix makes the mutex and pipe name visible across all sessions on the
            // machine, not only the current one.
            if (systemwide) { name = @"Global\" + name; }
            Mutex mutex;
            // The mutex already exists, so another instance is running and this one becomes a
            // client.
            if (Mutex.TryOpenExisting(name, out mutex)) { return new AppMutex(name, mutex); }
            return new AppMutex(name);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public void SendOpenCommand(string command)
        {
            // Only a client can send, because the server instance has no client pipe to the other
            // process.
            if (Exists == false) { throw new InvalidOperationException("This Mutex acts as server!"); }

            using (var client = new NamedPipeClientStream(
                        ".",
                        Name,
                        PipeDirection.Out,
                        PipeOptions.Asynchronous,
                        TokenImpersonationLevel.None))
            {
                // Connect throws a TimeoutException when the server does not accept within 500 ms.
                client.Connect(500); // 500ms

                var bytes = Encoding.UTF8.GetBytes(command);
                client.Write(bytes, 0, bytes.Length);
                // The receiver treats a trailing zero byte as the end of the message and strips
                // it.
                client.WriteByte(0); // C-String terminator 
            }
        }
        private bool disposedValue = false;

        private IAsyncResult pipeWaitforConnectionResult;
        private IAsyncResult pipeReadResult;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
                if (disposing)
                {
                    mutex.Dispose();
                    // Closing the pipe ends a pending wait or read; their callbacks see
                    // disposedValue and stop.
                    pipeServer?.Dispose();
                }
            }
        }

        private void pipe_Connected(IAsyncResult ar)
        {
            if (disposedValue) { return; }
            pipeServer.EndWaitForConnection(ar);
            pipeWaitforConnectionResult = null;
            var state = new ReadState { buffer = new byte[0xFF9], message = new MemoryStream() };
            // The read state carries the buffer and the growing message through each asynchronous
            // read callback.
            pipeReadResult = pipeServer.BeginRead(state.buffer, 0, state.buffer.Length, pipe_Receive, state);
        }

        private struct ReadState
        {
            public byte[] buffer;
            public MemoryStream message;
        }

        private void pipe_Receive(IAsyncResult ar)
        {
            if (disposedValue) { return; }
            var state = (ReadState)ar.AsyncState;
            var c = pipeServer.EndRead(ar);
            bool msgend = false;
            // Zero bytes read means the client closed the pipe, which also ends the message.
            if (c == 0) { msgend = true; }
            else if (c > 0)
            {
                // A message can arrive across several reads. Only a zero in the last byte of a
                // read ends it, and that byte is not stored.
                if (state.buffer[c - 1] == 0) { msgend = true; c--; } /* C-String terminator */
                state.message.Write(state.buffer, 0, c);
            }
            else { throw new InvalidOperationException(); }

            if (msgend)
            {
                var messageBytes = state.message.ToArray();
                var messageText = Encoding.UTF8.GetString(messageBytes);
                OpenRequest?.Invoke(this, messageText);
                // The server disconnects and waits again, so each later launch can deliver one
                // message per connection.
                if (pipeServer.IsConnected) { pipeServer.Disconnect(); }
                pipeWaitforConnectionResult = pipeServer.BeginWaitForConnection(pipe_Connected, null);
            }

            // Reading continues while the client stays connected, so a message split over several
            // writes is assembled in the same MemoryStream. After the end of a message the next
            // client's reads start in pipe_Connected.
            if (!msgend && pipeServer.IsConnected) { pipeReadResult = pipeServer.BeginRead(state.buffer, 0, state.buffer.Length, pipe_Receive, state); }
        }
    }
}
