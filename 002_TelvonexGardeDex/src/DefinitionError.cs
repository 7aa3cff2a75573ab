namespace Telvonex.GardeDex
{
    /// <summary>
    /// The state of the plug-in's start: NotInitialized before Init, ConfigurationUnavailable when
    /// the host's configuration could not be read.
    /// </summary>
    public enum DefinitionError
    {
        NoError,
        NotInitialized,
        ConfigurationUnavailable,
    }
}
