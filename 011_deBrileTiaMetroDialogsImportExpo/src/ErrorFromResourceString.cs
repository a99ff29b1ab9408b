/*
 * Builds a validation result whose message comes from a string resource key, formatted with
 * optional arguments. The shorter constructors pass a null field and null arguments to the full
 * one. All SetDoubleClickAction overloads end in the ICommand overload and return the same
 * instance, so calls can be chained right after construction. ErrorSource always returns null.
 */
using System;
using System.Windows.Input;

namespace de.BrileTia.Metro.Dialogs.ImportExport
{
    internal sealed class ErrorFromResourceString : ICSVValidationResult
    {
        public ErrorFromResourceString(ErrorType type, string key, params object[] formatArgs) : this(null, type, key, formatArgs)
        {        }

        public ErrorFromResourceString(ErrorType type, string key) : this(null, type, key, null)
        {   }

        public ErrorFromResourceString(Sources.FieldSourceBase field, ErrorType type, string key) : this(field, type, key, null)
        {   }

        public ErrorFromResourceString(Sources.FieldSourceBase field, ErrorType type, string key, params object[] formatArgs)
        {
            Field = field;
            Type = type;
            // The message is looked up once here and then kept in a read-only property, so it does
            // not change later.
            Message = StringResourceLoader.Instance.FindString(key, formatArgs);
        }

        public Sources.FieldSourceBase Field { get; }

        public ErrorType Type { get; }

        public string Message { get; }

        public ICommand DoubleClickCommand { get; private set; }

        public string ErrorSource
        {
            get
            {
                return null;
            }
        }

        public ErrorFromResourceString SetDoubleClickAction(Action<Sources.FieldSourceBase> action)
        {
            return SetDoubleClickAction((f, e) => action(f));
        }

        public ErrorFromResourceString SetDoubleClickAction(Action action)
        {
            return SetDoubleClickAction((f, e) => action());
        }

        public ErrorFromResourceString SetDoubleClickAction(ICommand command)
        {
            DoubleClickCommand = command;
            return this;
        }

        public ErrorFromResourceString SetDoubleClickAction(Action<Sources.FieldSourceBase, ErrorFromResourceString> action)
        {
            // A null action clears the command. Otherwise the command ignores its parameter and
            // passes the current Field and this result to the action.
            return SetDoubleClickAction(action == null ? null : new Core.UI.RelayICommand((p) => action.Invoke(Field, this)));
        }
    }
}
