/*
 * Static helpers that look up platform configuration items: a metadata device by its GUID string,
 * and the first camera or metadata device related to a given item.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.SearchAgents
{
    public static class DeviceItem
    {
        public static Item GetMetaDataItem(string id)
        {
            // The Guid constructor throws on text that is not a GUID.
            var guid = new System.Guid(id);
            return Configuration.Instance.GetItem(guid, Kind.Metadata);
        }

        public static Item GetFirstRelatedCamera(Item metaData)
        {
            return metaData.GetRelated().FirstOrDefault(r => r.FQID.Kind == Kind.Camera);
        }

        public static Item GetFirstRelatedMetadataDevice(Item camera)
        {
            return camera.GetRelated().FirstOrDefault(r => r.FQID.Kind == Kind.Metadata);
        }

        public static List<Item> GetMetadataDevices(IEnumerable<Item> cameraItems)
        {
            var result = new List<Item>();
            // Cameras with no related metadata device are skipped, so the result may be shorter
            // than the input.
            foreach (var cameraItem in cameraItems)
            {
                var metaData = GetFirstRelatedMetadataDevice(cameraItem);
                if (metaData != null)
                {
                    result.Add(metaData);
                }
            }

            return result;
        }
    }
}
