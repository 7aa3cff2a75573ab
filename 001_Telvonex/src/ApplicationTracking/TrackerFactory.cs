namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Supplies the tracker used before a plug-in sets up its own.
    /// </summary>
    internal static class TrackerFactory
    {
        public static ITracker Instance { get; } = new LogTracker(null);
    }
}
