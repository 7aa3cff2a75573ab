namespace Telvonex.OptimizerCommon
{
    /// <summary>
    /// Both values are fixed when the class is first used. Neither has a setter.
    /// </summary>
    internal static class FeatureFlags
    {
        public static bool LpvSearch { get; } = true;

        public static bool ForensicSearch { get; } = true;
    }
}
