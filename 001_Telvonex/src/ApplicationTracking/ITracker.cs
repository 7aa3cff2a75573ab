using System;
using System.Collections.Generic;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Records usage events, errors and exceptions of the application.
    /// </summary>
    internal interface ITracker
    {
        /// <summary>
        /// Records the event by name alone, with no properties or metrics.
        /// </summary>
        void TrackEvent(string eventName);

        /// <summary>
        /// Records the event with a single named metric.
        /// </summary>
        void TrackEvent(string eventName, string metricName, double metricValue);

        void TrackEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> metrics);

        /// <summary>
        /// The exception is optional, so an error can be recorded from a message alone.
        /// </summary>
        void TrackError(string message, Exception exception = null);

        /// <summary>
        /// Only the exception is required. The message, properties and metrics may be left out.
        /// </summary>
        void TrackException(Exception exception, string message = null, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null);
    }
}
