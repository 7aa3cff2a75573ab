using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    /// <summary>
    /// An object id in an object tree list, such as a deleted object.
    /// </summary>
    public class ObjectId
    {
        [XmlAttribute(AttributeName = "ObjectId")]
        public int Id { get; set; }
    }
}
