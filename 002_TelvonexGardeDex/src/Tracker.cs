/*
 * Keeps one static tracker shared by callers: the factory default until Init replaces it with a
 * tracker built for a prefix, configured, then given global properties.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;

namespace Telvonex.GardeDex

{
    [System.ComponentModel.Localizable(false)]
    class Tracker
    {
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        public static void Init(string prefix, bool throwOnError = true)
        {
            Instance = TrackerHelper.Init(prefix);
            TrackerHelper.Configure(Instance, throwOnError);
            TrackerHelper.AddGlobalProperties(Instance);
        }
    }
}
