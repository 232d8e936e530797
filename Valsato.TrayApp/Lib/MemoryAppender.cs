/*
 * A log4net appender whose single instance is made by Initialize with the given threshold and kept
 * in Current; Append drops every event.
 */
using log4net.Appender;
using log4net.Core;

namespace Valsato.TrayApp.Lib
{
    internal class MemoryAppender : AppenderSkeleton
    {
        MemoryAppender()
        {
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
        }

        public static void Initialize(Level threshold)
        {
            MemoryAppender.Current = new MemoryAppender() { Threshold = threshold };
        }

        public static MemoryAppender Current {get; private set;}
    }
}
