// Stand-in for the host SDK (not the real SDK): a request of the host to a device's hardware.
using System;
using System.Net;

namespace VideoOS.Platform
{
    internal static class HardwareRequest
    {
        /// <summary>
        /// GET &lt;address&gt;&lt;pathAndQuery&gt; with the hardware's user name and password as credentials; a failure is a
        /// MIPException "&lt;failure&gt;: &lt;reason&gt;".
        /// </summary>
        public static void Get(Item hardware, string address, string pathAndQuery, string failure)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(address), pathAndQuery));
            request.Timeout = 10000;
            hardware.Properties.TryGetValue("UserName", out var user);
            hardware.Properties.TryGetValue("Password", out var password);
            if (user != null)
            {
                request.Credentials = new NetworkCredential(user, password);
            }

            try
            {
                using (request.GetResponse())
                {
                }
            }
            catch (WebException e)
            {
                throw new MIPException(failure + ": " + e.Message, e);
            }
        }
    }
}
