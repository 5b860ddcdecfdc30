using System;
using System.Windows.Input;

namespace MileDex
{
    // generic delegate command helper
    public class DelegateCommand : ICommand
    {
        // delegate for command execution
        public Action CommandAction { get; set; }

        // delegate for command CanExecute
        public Func<bool> CanExecuteFunc { get; set; }

        // called when command needs to be executed
        public void Execute(object parameter)
        {
            // Throws if CommandAction was never assigned.
            CommandAction();
        }

        // called to check whether the command can be executed
        public bool CanExecute(object parameter)
        {
            // A null CanExecuteFunc means the command is always enabled.
            return CanExecuteFunc == null || CanExecuteFunc();
        }

        // raised when the ability of the command to execute may have changed
        public event EventHandler CanExecuteChanged
        {
            // Hooking CommandManager.RequerySuggested lets WPF re-query CanExecute on input
            // changes, so callers never raise this event themselves.
            add { CommandManager.RequerySuggested += value; }

            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
