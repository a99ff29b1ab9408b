using System;
using System.Windows.Input;

namespace de.BrileTia.Core.UI
{
    /// <summary>
    /// An <see cref="ICommand"/> that tells its bindings to ask <see cref="CanExecute"/> again when
    /// <see cref="UpdateCanExecute"/> is called.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public void UpdateCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
