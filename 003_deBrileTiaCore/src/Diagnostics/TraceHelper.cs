/*
 * Writes method entry and exit lines and plain messages to Trace, which hands each one to its
 * listeners. The Enter, Exit and ExitReturn overloads take the method name from the caller through
 * CallerMemberName when none is passed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace de.BrileTia.Core.Diagnostics
{
    /// <summary>
    /// Method entry, exit and messages written to <see cref="Trace"/>.
    /// </summary>
    public static class TraceHelper
    {
        public static void Enter([CallerMemberName] string method = "")
        {
            Trace.WriteLine("Enter " + method);
        }

        public static void Enter(Dictionary<string, object> args, [CallerMemberName] string method = "")
        {
            // Each pair reads key=value, and pairs are joined by commas. A null value prints as
            // "null", so a=1 and b=null give "Enter M (a=1, b=null)".
            Trace.WriteLine("Enter " + method + " (" + string.Join(", ", args.Select(a => a.Key + "=" + (a.Value ?? "null"))) + ")");
        }

        public static void Enter(object[] args, [CallerMemberName] string method = "")
        {
            Trace.WriteLine("Enter " + method + " (" + string.Join(", ", args.Select(a => a ?? "null")) + ")");
        }

        public static void Exit([CallerMemberName] string method = "")
        {
            Trace.WriteLine("Exit " + method);
        }

        public static void ExitReturn(object result, [CallerMemberName] string method = "")
        {
            Trace.WriteLine("Exit " + method + " Return: " + (result ?? "null"));
        }

        /// <summary>
        /// These pass the message to Trace unchanged, without a method name.
        /// </summary>
        public static void TraceError(string message) => Trace.TraceError(message);
        public static void TraceInformation(string message) => Trace.TraceInformation(message);
        public static void TraceWarning(string message) => Trace.TraceWarning(message);
        public static void WriteLine(string message) => Trace.WriteLine(message);
    }
}
