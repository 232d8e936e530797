namespace Valsato.UI.Core
{
    /// <summary>
    /// Outcome of one run of an AsyncRelayCommand: handed to the work, which may set Result, and
    /// then to the completion handler.
    /// </summary>
    /// <typeparam name="TResult">Type of the value the work produces.</typeparam>
    public class AsyncCommandResult<TResult>
    {
        /// <summary>
        /// Gets whether the work ran to its end; false when it threw.
        /// </summary>
        public bool Completed { get; internal set; }

        /// <summary>
        /// Gets or sets the value the work produced.
        /// </summary>
        public TResult Result { get; set; }
    }
}
