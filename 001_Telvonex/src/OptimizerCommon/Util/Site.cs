using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// A site of the host the client is logged in to.
    /// </summary>
    internal class Site
    {
        public Site(ServerId siteId)
        {
            SiteId = siteId;
        }

        public ServerId SiteId { get; }
    }
}
