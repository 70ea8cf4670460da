/*
 * Executes a command only when its CanExecute accepts the same parameter; otherwise the call
 * silently does nothing.
 */
using System.Windows.Input;

namespace VmsInstaller
{
    public static class CommandExtensions
    {
        public static void Invoke(this ICommand command, object commandParameter = null)
        {
            if (command.CanExecute(commandParameter))
                command.Execute(commandParameter);
        }
    }
}
