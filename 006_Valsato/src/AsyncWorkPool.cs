using System;
using System.Threading;
using System.Windows.Forms;

namespace Valsato
{
    /// <summary>
    /// Runs long tasks off the user interface thread, one at a time, and hands each task back to
    /// the thread of the owner control for its Completed step.
    /// </summary>
    internal class AsyncWorkPool
    {
        private readonly Control _owner;
        private readonly object _runLock = new object();

        public AsyncWorkPool(Control owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Queues a task. A task whose Run throws still completes, with whatever Run had set; the
        /// error is shown to the user.
        /// </summary>
        public void Push(IAsyncWorkTask task)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                Exception error = null;
                lock (_runLock)
                {
                    try
                    {
                        task.Run(this);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                // Once the owner window is closed, there is nothing left to complete.
                if (_owner.IsDisposed || !_owner.IsHandleCreated)
                    return;
                try
                {
                    _owner.BeginInvoke((MethodInvoker)delegate
                    {
                        if (error != null)
                            Program.MainForm.ShowMessage(Core.ContextMessageType.Error, Core.ContextMessageLevel.Normal, error.Message);
                        task.Completed(this);
                    });
                }
                catch (InvalidOperationException)
                {
                }
            });
        }
    }
}
