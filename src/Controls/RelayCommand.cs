using System.Windows.Input;

namespace MelsaBex.Controls
{
    /// <summary>
    /// An ICommand that runs an action, enabled while the optional predicate allows it. It raises
    /// its own CanExecuteChanged rather than going through WPF's CommandManager, so the model that
    /// owns it also runs where WPF does not.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool>? _canExecute;

        public RelayCommand(Action execute, Func<bool>? canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter) => _canExecute?.Invoke() ?? true;

        public void Execute(object? parameter) => _execute();

        /// <summary>
        /// Tells bound controls to ask CanExecute again, e.g. once a file name is known.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
