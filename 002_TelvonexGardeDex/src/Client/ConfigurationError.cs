namespace Telvonex.GardeDex.Client
{
    /// <summary>
    /// What keeps a door station from working in the plug-in; NoErrorsFound when nothing does.
    /// </summary>
    public enum ConfigurationError
    {
        Unknown,
        Camera1Disabled,
        CallTriggerNotConfigured,
        ConnectionBroken,
        NoErrorsFound,
    }
}
