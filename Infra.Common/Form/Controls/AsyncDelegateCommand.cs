/*
 * Wraps an asynchronous delegate as an ICommand, using one flag so a call made while an earlier
 * run is pending is dropped rather than queued.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Infra.Common.Form.Controls
{
    /// <summary>
    /// Command that runs an asynchronous action; a second execution is ignored while one runs.
    /// </summary>
    public class AsyncDelegateCommand : ICommand
    {
        private readonly Func<Task> _execute;
        /// <summary>
        /// Set from the start of Execute until the awaited action ends.
        /// </summary>
        private bool _running;

        public AsyncDelegateCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => !_running;

        public async void Execute(object parameter)
        {
            if (_running) return;
            _running = true;
            try
            {
                await _execute();
            }
            finally
            {
                // Cleared in finally so a throwing action does not block the command for good.
                _running = false;
            }
        }
    }
}
