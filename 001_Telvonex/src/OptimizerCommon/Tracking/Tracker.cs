using Telvonex.ApplicationTracking;

namespace Telvonex.OptimizerCommon.Tracking
{
    [System.ComponentModel.Localizable(false)]
    internal static class Tracker
    {
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        /// <summary>
        /// Replaces the default factory tracker, so events sent before this call go to the factory
        /// instance.
        /// </summary>
        public static void Init(string prefix, bool throwOnError = true)
        {
            Instance = TrackerHelper.Init(prefix);
            TrackerHelper.Configure(Instance, throwOnError);
            TrackerHelper.AddGlobalProperties(Instance);
        }
    }
}
