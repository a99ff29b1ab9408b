using de.BrileTia.Core.UI;
using System;
using System.Windows.Input;

namespace de.BrileTia.Metro.Dialogs.ImportExport
{
    /// <summary>
    /// Represents an error occured in the Import/Export Dialog.
    /// </summary>
    public class ValidationError : ICSVValidationResult
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message</param>
        public ValidationError(ErrorType type = ErrorType.Information, String errorSource = null, String message = null, Action<ValidationError> doubleClickAction = null)
        {
            Type = type;
            ErrorSource = errorSource;
            Message = message;
            // Without an action no command is created, so DoubleClickCommand stays null and
            // double-click does nothing.
            if (doubleClickAction != null)
                DoubleClickCommand = new RelayICommand((p) => doubleClickAction(this));
        }

        /// <summary>
        /// Takes a ready command, for callers that need more than a plain action.
        /// </summary>
        public ValidationError(ErrorType type, String errorSource, String message, ICommand doubleClickCommand)
        {
            Type = type;
            ErrorSource = errorSource;
            Message = message;
            DoubleClickCommand = doubleClickCommand;
        }

        /// <summary>
        /// Gets the command which is executed when the item is double-clicked in message list.
        /// Bind an event here to the <see cref="DoubleClickCommand"/> property and execute an <see cref="Action"/> to solve the problem.
        /// </summary>
        public ICommand DoubleClickCommand { get; }

        /// <summary>
        /// Gets the error source e.g. Name of the <see cref="FieldAssignment"/>
        /// </summary>
        public String ErrorSource { get; }

        /// <summary>
        /// Gets the message to show.
        /// </summary>
        public String Message { get; }

        /// <summary>
        /// Gets the type of the error.
        /// </summary>
        public ErrorType Type { get; }
    }
}
