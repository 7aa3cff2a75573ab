using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util
{
    internal class SiteFinder
    {
        /// <summary>
        /// The sites the client is logged in to: here the one site of the host's configuration.
        /// </summary>
        public IEnumerable<Site> FindAll()
        {
            return new[] { new Site(Configuration.Instance.ServerFQID.ServerId) };
        }
    }
}
