using System;
using System.Windows.Input;

namespace Valsato.UI.Core
{
    /// <summary>
    /// Command whose work runs off the UI thread through its owner's ProcessAsync; the completion
    /// handler runs afterwards on the UI thread. The command cannot be executed again while a run
    /// is under way.
    /// </summary>
    /// <typeparam name="TParameter">Type of the command parameter.</typeparam>
    /// <typeparam name="TResult">Type of the value the work produces.</typeparam>
    public class AsyncRelayCommand<TParameter, TResult> : ICommand
    {
        private AsyncViewModelBase _owner;
        private Action<TParameter, AsyncCommandResult<TResult>> _execute;
        private Func<TParameter, bool> _canExecute;
        private Action<AsyncCommandResult<TResult>, TParameter> _completed;
        private bool _isRunning;

        /// <summary>
        /// Initializes a new instance of the AsyncRelayCommand class.
        /// </summary>
        /// <param name="owner">View model that runs the work.</param>
        /// <param name="execute">The work, run on a worker thread with the parameter and the outcome
        /// it may fill.</param>
        /// <param name="canExecute">Whether the command can run for a parameter; null means always.</param>
        /// <param name="completed">Called on the UI thread after the work with the outcome and the
        /// parameter; may be null.</param>
        public AsyncRelayCommand(AsyncViewModelBase owner,
            Action<TParameter, AsyncCommandResult<TResult>> execute,
            Func<TParameter, bool> canExecute,
            Action<AsyncCommandResult<TResult>, TParameter> completed)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner", "owner is null.");
            }

            if (execute == null)
            {
                throw new ArgumentNullException("execute", "execute is null.");
            }

            _owner = owner;
            _execute = execute;
            _canExecute = canExecute;
            _completed = completed;
        }

        /// <summary>
        /// Occurs when WPF should ask CanExecute again.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// False while a run is under way, otherwise the answer of canExecute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (_isRunning)
            {
                return false;
            }

            if (_canExecute == null)
            {
                return true;
            }

            return _canExecute(ToParameter(parameter));
        }

        /// <summary>
        /// Starts the work on a worker thread; called from the UI thread.
        /// </summary>
        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            TParameter typedParameter = ToParameter(parameter);
            AsyncCommandResult<TResult> result = new AsyncCommandResult<TResult>();

            _isRunning = true;
            CommandManager.InvalidateRequerySuggested();

            _owner.ProcessAsync(() => _execute(typedParameter, result), completed =>
            {
                result.Completed = completed;
                _isRunning = false;
                CommandManager.InvalidateRequerySuggested();

                if (_completed != null)
                {
                    _completed(result, typedParameter);
                }
            });
        }

        /// <summary>
        /// A parameter of another type (or null) becomes the default of TParameter.
        /// </summary>
        private static TParameter ToParameter(object parameter)
        {
            if (parameter is TParameter)
            {
                return (TParameter)parameter;
            }

            return default(TParameter);
        }
    }
}
