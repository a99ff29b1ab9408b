using System;

namespace de.BrileTia.Core.Exceptions
{
    /// <summary>
    /// The <see cref="EventArgs"/> for the <see cref="CommandLineArgumentException.CommandLineArgumentException_CausedByCommand"/>
    /// </summary>
    public class CommandLineArgumentExceptionArgs : EventArgs
    {
        /// <summary>
        /// Creates a new <see cref="CommandLineArgumentExceptionArgs"/> using the given parameter
        /// </summary>
        /// <param name="sourceCommand">The <see cref="CommandLineArgument"/> that caused the exception</param>
        /// <param name="exception">The actual <see cref="Exception"/></param>
        public CommandLineArgumentExceptionArgs(CommandLineArgument sourceCommand, Exception exception)
        {
            // Both values are stored as given with no null check, so handlers must allow for a
            // null command or exception.
            SourceCommand = sourceCommand;
            // The setters are private, so these values stay fixed once the args are built and
            // every handler sees the same pair.
            Exception = exception;
        }

        /// <summary>
        /// Gets the <see cref="Exception"/> itself
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Gets the <see cref="CommandLineArgument"/> that caused the give <see cref="Exception"/>
        /// </summary>
        public CommandLineArgument SourceCommand { get; private set; }
    }
}
