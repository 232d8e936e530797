using System;
using log4net.Core;

namespace Valsato.TrayApp.ViewModel.Debug
{
    /// <summary>
    /// The LoggingEventViewModel class.
    /// </summary>
    public class LoggingEventViewModel
    {
        /// <summary>
        /// Gets the LoggingEvent property.
        /// </summary>
        public LoggingEvent LoggingEvent { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingEventViewModel" /> class.
        /// </summary>
        /// <param name="loggingEvent">
        /// The logging event.
        /// </param> 
        public LoggingEventViewModel(LoggingEvent loggingEvent)
        {
            if (loggingEvent == null)
            {
                throw new ArgumentNullException("loggingEvent", "loggingEvent is null.");
            }

            this.LoggingEvent = loggingEvent;
        }
    }
}
