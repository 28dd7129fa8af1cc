using System;

namespace AquaMaster.Core.Logger
{
    /// <summary>
    /// A read-out of one logger for the time range From..To.
    /// </summary>
    public class LoggerRetrivalRequest
    {
        public LoggerRetrivalRequest(LoggerOption request, DateTime from, DateTime to, IntervalOptions interval)
        {
            Request = request;
            From = from;
            To = to;
            Interval = interval;
        }

        public LoggerOption Request { get; }

        public DateTime From { get; }

        public DateTime To { get; }

        public IntervalOptions Interval { get; }
    }
}
