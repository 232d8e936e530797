using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Valsato
{
    /// <summary>
    /// Runs long tasks off the user interface thread, one at a time and in the order they were
    /// pushed, on a worker thread of its own, and hands each task back to the thread of the owner
    /// control for its Completed step.
    /// </summary>
    internal class AsyncWorkPool
    {
        private readonly Control _owner;
        private readonly Queue<IAsyncWorkTask> _tasks = new Queue<IAsyncWorkTask>();
        private Thread _worker;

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
            lock (_tasks)
            {
                _tasks.Enqueue(task);
                if (_worker == null)
                {
                    _worker = new Thread(Work) { IsBackground = true, Name = "AsyncWorkPool" };
                    _worker.Start();
                }
                Monitor.Pulse(_tasks);
            }
        }

        private void Work()
        {
            while (true)
            {
                IAsyncWorkTask task;
                lock (_tasks)
                {
                    while (_tasks.Count == 0)
                        Monitor.Wait(_tasks);
                    task = _tasks.Dequeue();
                }
                Exception error = null;
                try
                {
                    task.Run(this);
                }
                catch (Exception ex)
                {
                    error = ex;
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
                    return;
                }
            }
        }
    }
}
