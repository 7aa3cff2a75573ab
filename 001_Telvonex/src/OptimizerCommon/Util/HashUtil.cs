using System;
using System.Security.Cryptography;
using System.Text;

namespace Telvonex.OptimizerCommon.Util
{
    internal static class HashUtil
    {
        /// <summary>
        /// Name-based: the same text always gives the same Guid (the MD5 hash of its UTF-8 bytes).
        /// </summary>
        public static Guid GetGuid(string text)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
