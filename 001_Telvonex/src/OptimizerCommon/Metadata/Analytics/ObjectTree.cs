/*
 * ONVIF object tree changes: ids of deleted objects plus lists of splits and merges, each written
 * as repeated elements with no wrapping element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    [XmlRoot("ObjectTree", Namespace = "http://www.onvif.org/ver10/schema")]
    public class ObjectTree
    {
        /// <summary>
        /// All three lists start empty, so code can add entries or enumerate them without null
        /// checks.
        /// </summary>
        public ObjectTree()
        {
            DeleteList = new List<ObjectId>();
            SplitList = new List<MergeSplitInfo>();
            MergeList = new List<MergeSplitInfo>();
        }

        [XmlElement("Delete")]
        public List<ObjectId> DeleteList { get; set; }

        [XmlElement("Split")]
        public List<MergeSplitInfo> SplitList { get; set; }

        [XmlElement("Merge")]
        public List<MergeSplitInfo> MergeList { get; set; }
    }
}
