// Shared by the server stand-ins in stubs/: a loopback HTTP listener that answers each request on
// a thread of its own through Answer.
using System;
using System.Net;
using System.Threading;

namespace Stubs
{
    public abstract class HttpStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <param name="prefix">Such as http://127.0.0.1:48151/</param>
        protected HttpStandIn(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = GetType().Name }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// Writes the answer into the context's response, which is closed afterwards.
        /// </summary>
        protected abstract void Answer(HttpListenerContext context);

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }
    }
}
