using System.Collections.Generic;

using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Represents an object on a specific device and source
    /// </summary>
    internal class SourceObjectId
    {
        /// <summary>
        /// Constructs a new SourceObjectId
        /// </summary>
        /// <param name="device">The device</param>
        /// <param name="objectId">The object id</param>
        /// <param name="source">The source</param>
        /// <remarks>
        /// Often, the source is implict and can be left to null
        /// </remarks>
        public SourceObjectId(Item device, int objectId, string source = null)
        {
            // A null device is allowed by the equality and hash code, but ToString would then
            // throw.
            Device = device;
            ObjectId = objectId;
            // A null source and an empty source are different keys, yet both print without the
            // source part.
            Source = source;
        }

        /// <summary>
        /// Gets the device containing the object
        /// </summary>
        public Item Device { get; }
        /// <summary>
        /// Gets the source containing the object
        /// </summary>
        public string Source { get; }
        /// <summary>
        /// Gets the id of the object according to the device and source
        /// </summary>
        public int ObjectId { get; }

        /// <summary>
        /// Specifies whether this instance and obj have the same value
        /// </summary>
        /// <param name="obj">The object to compare with</param>
        /// <returns>True if the two object values are equal</returns>
        public override bool Equals(object obj)
        {
            var id = obj as SourceObjectId;
            // Identity is device plus source plus id, because object ids are only unique within
            // one device and source.
            return id != null &&
                   EqualityComparer<Item>.Default.Equals(Device, id.Device) &&
                   Source == id.Source &&
                   ObjectId == id.ObjectId;
        }

        /// <summary>
        /// Returns the hash code of this instance 
        /// </summary>
        /// <returns>The hash code of this instance</returns>
        public override int GetHashCode()
        {
            // Hashes exactly the fields that Equals compares, so FrameCache lookups stay
            // consistent.
            var hashCode = -2105534734;
            hashCode = hashCode * -1521134295 + EqualityComparer<Item>.Default.GetHashCode(Device);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Source);
            hashCode = hashCode * -1521134295 + ObjectId.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Returns the string representation of this instance 
        /// </summary>
        /// <returns>The string representation of this instance</returns>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Source))
            {
                // Printed as device object id and object id, adding the source only when it is
                // set.
                return $"{Device.FQID.ObjectId}:{ObjectId}";
            }
            return $"{Device.FQID.ObjectId}:{Source}:{ObjectId}";
        }
    }
}
