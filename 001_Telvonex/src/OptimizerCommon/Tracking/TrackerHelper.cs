using Telvonex.ApplicationTracking;

namespace Telvonex.OptimizerCommon.Tracking
{
    internal static class TrackerHelper
    {
        public static ITracker Init(string prefix) => new LogTracker(prefix);

        public static void Configure(ITracker tracker, bool throwOnError) => ((LogTracker)tracker).ThrowOnError = throwOnError;

        /// <summary>
        /// Every tracked item then carries the version of the plug-in that tracked it.
        /// </summary>
        public static void AddGlobalProperties(ITracker tracker) =>
            ((LogTracker)tracker).GlobalProperties["Version"] = typeof(TrackerHelper).Assembly.GetName().Version.ToString();
    }
}
