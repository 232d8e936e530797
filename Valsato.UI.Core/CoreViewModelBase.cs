using System;
using System.Linq.Expressions;
using System.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using log4net;

namespace Valsato.UI.Core
{
    /// <summary>
    /// Base of the view models: an MVVM Light view model that raises its change notifications on
    /// the UI thread and runs long work off it.
    /// </summary>
    public class CoreViewModelBase : ViewModelBase
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(CoreViewModelBase));

        /// <summary>
        /// Initializes a new instance of the CoreViewModelBase class.
        /// </summary>
        public CoreViewModelBase()
        {
        }

        /// <summary>
        /// Raises PropertyChanged for the property named by the expression, on the UI thread: at
        /// once when called there, queued to the dispatcher when called from a worker thread.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="property">Expression naming the property, as in () => Name.</param>
        protected void RaisePropertyChangedSafe<T>(Expression<Func<T>> property)
        {
            ProcessOnUIThread(() => RaisePropertyChanged(property));
        }

        /// <summary>
        /// Runs the action on a thread-pool thread and returns at once. An exception of the action
        /// is logged and goes no further.
        /// </summary>
        /// <param name="action">Work to do off the UI thread.</param>
        protected void ProcessAsync(Action action)
        {
            ProcessAsync(action, null);
        }

        /// <summary>
        /// Runs the action on a thread-pool thread; when it has ended, calls finished on the UI
        /// thread with true if the action ran to its end, false if it threw (the exception is
        /// logged).
        /// </summary>
        /// <param name="action">Work to do off the UI thread.</param>
        /// <param name="finished">Called on the UI thread afterwards; may be null.</param>
        internal void ProcessAsync(Action action, Action<bool> finished)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action", "action is null.");
            }

            ThreadPool.QueueUserWorkItem(state =>
            {
                bool completed = false;
                try
                {
                    action();
                    completed = true;
                }
                catch (Exception ex)
                {
                    _log.Error("Error in a background action", ex);
                }

                if (finished != null)
                {
                    ProcessOnUIThread(() => finished(completed));
                }
            });
        }

        /// <summary>
        /// Runs the action on the UI thread: at once when called there, otherwise queued to the
        /// dispatcher given to DispatcherHelper.Initialize. Without that dispatcher (no WPF
        /// application) the action runs at once on the calling thread.
        /// </summary>
        /// <param name="action">Work that touches bound data or controls.</param>
        protected void ProcessOnUIThread(Action action)
        {
            if (action == null)
            {
                return;
            }

            if (DispatcherHelper.UIDispatcher == null)
            {
                action();
                return;
            }

            DispatcherHelper.CheckBeginInvokeOnUI(action);
        }
    }
}
