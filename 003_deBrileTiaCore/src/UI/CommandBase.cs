using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace de.BrileTia.Core.UI
{
    /// <summary>
    /// An <see cref="ICommand"/> that tells its bindings to ask <see cref="CanExecute"/> again when
    /// <see cref="UpdateCanExecute"/> is called, on the thread the command was created on.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public void UpdateCanExecute()
        {
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(UpdateCanExecute));
                return;
            }
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
