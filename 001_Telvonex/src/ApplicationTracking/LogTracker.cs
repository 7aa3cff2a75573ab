using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Usage tracking without a remote service: every tracked item is written as one log line.
    /// </summary>
    internal class LogTracker : ITracker
    {
        private readonly string prefix;

        public LogTracker(string prefix)
        {
            this.prefix = prefix;
        }

        /// <summary>
        /// When false, a failure while writing a tracked item is dropped instead of reaching the caller.
        /// </summary>
        public bool ThrowOnError { get; set; }

        /// <summary>
        /// Added to the properties of every tracked item.
        /// </summary>
        public IDictionary<string, string> GlobalProperties { get; } = new Dictionary<string, string>();

        public void TrackEvent(string eventName) => TrackEvent(eventName, null, null);

        public void TrackEvent(string eventName, string metricName, double metricValue) =>
            TrackEvent(eventName, null, new Dictionary<string, double> { { metricName, metricValue } });

        public void TrackEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> metrics) =>
            Write(() => Log.Info($"Track event: {Format(eventName, properties, metrics)}"));

        public void TrackError(string message, Exception exception = null) =>
            Write(() => Log.Error($"Track error: {Format(message, null, null)}", exception));

        public void TrackException(Exception exception, string message = null, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null) =>
            Write(() => Log.Error($"Track exception: {Format(message, properties, metrics)}", exception));

        private string Format(string name, IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            var values = GlobalProperties.Concat(properties ?? new Dictionary<string, string>()).Select(p => $"{p.Key}={p.Value}")
                .Concat((metrics ?? new Dictionary<string, double>()).Select(m => $"{m.Key}={m.Value}"));
            return $"[{prefix}] {name} {string.Join("; ", values)}".TrimEnd();
        }

        private void Write(Action write)
        {
            try
            {
                write();
            }
            catch (Exception) when (!ThrowOnError)
            {
            }
        }
    }
}
