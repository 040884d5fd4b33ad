// Stand-in for FreshMvvm's FreshAwaitCommand: a command that can't run again until its TaskCompletionSource completes.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FreshMvvm
{
    public partial class FreshAwaitCommand : ICommand
    {
        private readonly Action<object, TaskCompletionSource<bool>> _execute;
        private bool _running;

        public FreshAwaitCommand(Action<object, TaskCompletionSource<bool>> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Only a run in progress blocks execution here, while FreshMvvm's FreshAwaitCommand can
        /// also check an optional canExecute predicate.
        /// </summary>
        public bool CanExecute(object parameter) => !_running;

        public async void Execute(object parameter)
        {
            if (_running)
                return;
            SetRunning(true);
            try
            {
                var tcs = new TaskCompletionSource<bool>();
                _execute(parameter, tcs);
                await tcs.Task;
            }
            finally
            {
                SetRunning(false);
            }
        }

        private void SetRunning(bool running)
        {
            _running = running;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
