/*
 * Extension method that maps each ConfigurationError value to its localized text from the resource
 * table, so callers can write error.AsDisplayString().
 */
using Telvonex.GardeDex.Properties;

namespace Telvonex.GardeDex.Client
{
    internal static class ConfigurationErrorDescription
    {
        public static string AsDisplayString(this ConfigurationError error)
        {
            switch (error)
            {
                case ConfigurationError.Unknown:
                    return Resources.ConfigErrorUnknown;
                case ConfigurationError.Camera1Disabled:
                    return Resources.ConfigErrorCam1;
                case ConfigurationError.CallTriggerNotConfigured:
                    return Resources.ConfigErrorCallTrigger;
                case ConfigurationError.ConnectionBroken:
                    return Resources.ConfigErrorConnection;
                // NoErrorsFound shares its branch with default, so any value not listed, including
                // an undefined cast integer, shows the no-error text.
                case ConfigurationError.NoErrorsFound:
                default:
                    return Resources.ConfigErrorNoError;
            }
        }
    }
}
