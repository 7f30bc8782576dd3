namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Diagnostics;
    using System.Windows.Input;

    /// <summary>
    /// Defines handling of command states and execution
    /// </summary>
    public class DeviceAccessManagerCommand : ICommand
    {
        /// <summary>
        /// ICommand built from two delegates. Both are required, so CanExecute and Execute never
        /// have to check for null.
        /// </summary>
        private CanExecuteCommand canExecuteCommand;
        private ExecuteCommand executeCommand;

        /// <summary>
        /// Initializes a new instance of the DeviceAccessManagerCommand class.
        /// </summary>
        /// <param name="executeCommandToUse">delegate for execute method</param>
        /// <param name="canExecuteCommandToUse">delegate for can execute method</param>
        public DeviceAccessManagerCommand(ExecuteCommand executeCommandToUse, CanExecuteCommand canExecuteCommandToUse)
        {
            if (executeCommandToUse == null)
            {
                throw new ArgumentNullException("executeCommandToUse");
            }

            if (canExecuteCommandToUse == null)
            {
                throw new ArgumentNullException("canExecuteCommandToUse");
            }

            this.executeCommand = executeCommandToUse;
            this.canExecuteCommand = canExecuteCommandToUse;
        }

        /// <summary>
        /// Prevents a default instance of the DeviceAccessManagerCommand class from being created.
        /// </summary>
        [DebuggerNonUserCode]
        private DeviceAccessManagerCommand()
        {
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Ties re-evaluation to WPF's CommandManager, which requeries on input and focus
                // changes. Code that changes state from elsewhere may need to call
                // CommandManager.InvalidateRequerySuggested.
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.  If the command does not require data to be passed, this object can be set to null.
        /// </param>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        public bool CanExecute(object parameter)
        {
            return this.canExecuteCommand(parameter);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command. If the command does not require data to be passed, this object can be set to null.
        /// </param>
        public void Execute(object parameter)
        {
            // Execute does not check CanExecute first. A caller invoking it directly skips that
            // check.
            this.executeCommand(parameter);
        }
    }
}
