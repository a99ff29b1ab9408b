using System;

namespace de.BrileTia.Metro.Dialogs.ImportExport
{
    /// <summary>
    /// Represents an import error.
    /// Information about the error can be put in here and use it to show it to the user.
    /// </summary>
    public class ImportError
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">The type of error occured.</param>
        /// <param name="message">A message describing the error.</param>
        public ImportError(ErrorType type, String message)
        {
            // The message is stored as given; null is not rejected.
            Type = type;
            Message = message;
        }

        /// <summary>
        /// Gets the type of error occured.
        /// </summary>
        public ErrorType Type { get; }

        /// <summary>
        /// Gets the message describing the error.
        /// </summary>
        public String Message { get; }
    }
}
