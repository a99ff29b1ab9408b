/*
 * Writes method entry and exit as Verbose events with id 0 to the given TraceSource, so they
 * appear only where its switch lets Verbose events through.
 */
using System.Diagnostics;
using System.Linq;

namespace de.BrileTia.Core.Diagnostics
{
    /// <summary>
    /// Method entry and exit as verbose events of a <see cref="TraceSource"/>.
    /// </summary>
    public static class TraceSourceExtension
    {
        public static void EnterArg(this TraceSource source, params object[] args)
        {
            // Null arguments print as "null"; unlike TraceHelper.Enter, no method name is written.
            source.TraceEvent(TraceEventType.Verbose, 0, "Enter (" + string.Join(", ", args.Select(a => a ?? "null")) + ")");
        }

        public static void Exit(this TraceSource source, string method)
        {
            source.TraceEvent(TraceEventType.Verbose, 0, "Exit " + method);
        }

        public static void ExitReturn(this TraceSource source, object result, string message)
        {
            source.TraceEvent(TraceEventType.Verbose, 0, "Exit: " + message + " Return: " + (result ?? "null"));
        }
    }
}
