/*
 * Wraps a parameterless action as a WPF command that can always run. CanExecuteChanged hands its
 * handlers to CommandManager.RequerySuggested, so WPF can re-query it, although CanExecute never
 * changes its answer.
 */
using System;
using System.Windows.Input;

namespace SB_Setting_Tool
{
    /// <summary>
    /// ICommand that runs the given action; it is always executable.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;

        public RelayCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The command parameter is ignored. The action is run on the calling thread.
            execute();
        }
    }
}
