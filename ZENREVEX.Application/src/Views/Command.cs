/*
 * Wraps a parameterless action as an ICommand and ignores the command parameter in both CanExecute
 * and Execute. Without a predicate CanExecute always returns true. CanExecuteChanged fires only
 * when RaiseCanExecuteChanged is called, so bound controls re-query only then.
 */
using System;
using System.Windows.Input;

namespace ZENREVEX.Application.Views
{
    public class Command : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public Command(Action execute)
        {
            _execute = execute;
        }

        // The third argument is given by one caller only and nothing reads it.
        public Command(Action execute, Func<bool> canExecute, int count)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
