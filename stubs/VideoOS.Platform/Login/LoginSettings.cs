// Stand-in for the host SDK (not the real SDK): the logged-in user's settings per server.
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.Login
{
    public static class LoginSettingsCache
    {
        /// <summary>
        /// One entry per server of the site; null while no site is open.
        /// </summary>
        public static List<LoginSettings> LoginSettings => SiteFolder.IsOpen ? SiteFolder.Current.Logins.ToList() : null;

        /// <summary>
        /// The login for the server of that item, or null.
        /// </summary>
        public static LoginSettings GetLoginSettings(FQID fqid)
        {
            return SiteFolder.Current.Logins.FirstOrDefault(l => fqid?.ServerId != null && l.ServerId.Equals(fqid.ServerId));
        }
    }

    public class LoginSettings
    {
        internal LoginSettings(ServerId serverId, string fullyQualifiedUserName, string token)
        {
            ServerId = serverId;
            FullyQualifiedUserName = fullyQualifiedUserName;
            Token = token;
        }

        public ServerId ServerId { get; }

        public string FullyQualifiedUserName { get; }

        /// <summary>
        /// The token the servers accept for this login (valid while the site is open).
        /// </summary>
        public string Token { get; }
    }
}
