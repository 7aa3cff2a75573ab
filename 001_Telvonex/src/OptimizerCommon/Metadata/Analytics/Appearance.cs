/*
 * Groups an object's shape, class and extension data for XML serialisation, the extension under an
 * Extension element.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Appearance
    {
        public Shape Shape { get; set; }

        public Class Class { get; set; }

        [XmlElement("Extension")]
        public AppearanceExtension AppearanceExtension { get; set; }
    }
}
