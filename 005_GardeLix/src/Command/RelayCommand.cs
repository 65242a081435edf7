/*
 * Wraps delegates as a WPF ICommand: Execute runs an optional pre-play action, then the required
 * execute function, then passes its bool result to an optional follow-up, while CanExecute uses an
 * optional predicate and allows execution when none is given. CommandWrapper pairs a command with
 * a label to display.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace GardeLix.Command
{
    public class CommandWrapper
    {
        public ICommand Command { get; set; }

        public String DisplayName { get; set; }
    }

    // Provides constructors that take an execute function, optional follow-up and pre-play actions and a conditional
    // that determines when the action can be invoked.
    class RelayCommand : ICommand
    {
        // no vestiage of the command pattern here. This is straight closure.
        readonly Func<bool> _execute = null;
        readonly Func<bool> _canExecute = null;
        readonly Action<bool> _followUp = null;
        readonly Action _prePlay = null;
        readonly String _name = String.Empty;

        public RelayCommand(String name, Func<bool> execute) : this (name, execute, null)
        {
        }

        public RelayCommand(String name, Func<bool> execute, Func<bool> canExecute) : this(name, execute, canExecute, null)
        {
        }

        public RelayCommand(String name, Func<bool> execute, Func<bool> canExecute, Action<bool> followUp) : this(name, execute, canExecute, followUp, null)
        {
        }

        public RelayCommand(String name, Func<bool> execute, Func<bool> canExecute, Action<bool> followUp, Action prePlay)
        {
            // A null name keeps the empty-string default, and a null execute throws here rather
            // than at the first Execute.
            if (name != null)
            {
                _name = name;
            }
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
            _followUp = followUp;
            _prePlay = prePlay;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            bool canBeExecuted = _canExecute == null ? true : _canExecute();
            return canBeExecuted;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers join CommandManager.RequerySuggested only when a predicate exists, since
            // without one CanExecute stays true; add and remove test the same field so
            // subscriptions stay balanced.
            add { if (_canExecute != null) CommandManager.RequerySuggested += value;}
            remove { if (_canExecute != null) CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if(_prePlay != null)
            {
                _prePlay();
            }
            // CanExecute is not rechecked here and the parameter is unused; a false return still
            // reaches the follow-up, e.g. as followUp(false).
            bool success = _execute();
            if (_followUp != null)
            {
                _followUp(success);
            }
        }
    }
}
