/*
 * A command that stays disabled from the moment it starts until its action completes the
 * TaskCompletionSource it was given, so repeated taps in that time are ignored.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WeldeRex.Shared.Service
{
    public class AwaitCommand : ICommand
    {
        private readonly Action<object, TaskCompletionSource<object>> _execute;
        private bool _running;

        public AwaitCommand(Action<object, TaskCompletionSource<object>> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => !_running;

        public async void Execute(object parameter)
        {
            if (_running)
                return;
            _running = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            var tcs = new TaskCompletionSource<object>();
            try
            {
                // The action must complete tcs; if it never does, the command stays disabled for
                // good. A fault in tcs is rethrown from the async void method after finally has
                // re-enabled the command.
                _execute(parameter, tcs);
                await tcs.Task;
            }
            finally
            {
                _running = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
