/*
 * Wrapper holding one analytics frame as its Frame child element.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class VideoAnalytics
    {
        public Frame Frame { get; set; }
    }
}
