/*
 * Delegate types for running a command and checking whether it may run.
 */
namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    public delegate void ExecuteCommand(object parameter);
    public delegate bool CanExecuteCommand(object parameter);
}
