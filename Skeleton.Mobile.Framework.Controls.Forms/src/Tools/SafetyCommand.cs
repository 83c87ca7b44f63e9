/*
 * Wraps an asynchronous delegate as an ICommand. Execute sets a busy flag, awaits the delegate and
 * clears the flag again. Each change of the flag raises CanExecuteChanged, so bound controls
 * disable and re-enable with it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Skeleton.Mobile.Framework.Controls.Forms.Tools
{
    /// <summary>
    /// Command running an asynchronous action, at most once at a time: a second tap while the
    /// action runs does nothing.
    /// </summary>
    public class SafetyCommand : ICommand
    {
        private readonly Func<object, Task> execute;

        private bool isExecuting;

        /// <summary>
        /// Adapts a parameterless delegate; the command parameter is dropped.
        /// </summary>
        public SafetyCommand(Func<Task> execute) : this(parameter => execute())
        {
        }

        public SafetyCommand(Func<object, Task> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return !isExecuting;
        }

        public async void Execute(object parameter)
        {
            if (isExecuting)
            {
                return;
            }

            SetExecuting(true);

            try
            {
                await execute(parameter);
            }
            finally
            {
                // Runs even when the delegate throws, so the command becomes executable again
                // after a failure.
                SetExecuting(false);
            }
        }

        private void SetExecuting(bool isExecuting)
        {
            this.isExecuting = isExecuting;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
