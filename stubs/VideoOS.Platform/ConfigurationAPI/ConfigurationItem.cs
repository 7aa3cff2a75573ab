// Stand-in for the host SDK (not the real SDK): the configuration API's namespace (nothing of it is used).
namespace VideoOS.ConfigurationAPI
{
    /// <summary>
    /// A configuration item of the configuration API.
    /// </summary>
    public class ConfigurationItem
    {
    }
}
