using System;
using System.Windows.Input;

namespace de.BrileTia.Core.UI
{
    /// <summary>
    /// A command made of a delegate and an optional predicate; bindings ask the predicate again
    /// whenever WPF requeries commands.
    /// </summary>
    public class RelayICommand<T> : ICommand
    {
        private readonly Predicate<T> canExecute;
        private readonly Action<T> execute;

        public RelayICommand(Action<T> execute) : this(null, execute)
        {
        }

        public RelayICommand(Predicate<T> canExecute, Action<T> execute)
        {
            this.canExecute = canExecute;
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            execute(Cast(parameter));
        }

        /// <summary>
        /// A parameter of another type, null included, arrives as the default value.
        /// </summary>
        private static T Cast(object parameter) => parameter is T value ? value : default(T);
    }

    public class RelayICommand : RelayICommand<object>
    {
        public RelayICommand(Action<object> execute) : base(execute)
        {
        }
    }
}
