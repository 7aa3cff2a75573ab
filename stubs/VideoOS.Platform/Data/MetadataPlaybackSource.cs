// Stand-in for the host SDK (not the real SDK): recorded metadata of a metadata device (metadata/<device id>/).
using System;
using System.IO;

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// Walks the recorded frames of one metadata device in time order; null at either end.
    /// </summary>
    public class MetadataPlaybackSource
    {
        private readonly Item item;
        private FrameCursor cursor;

        public MetadataPlaybackSource(Item item)
        {
            this.item = item;
        }

        /// <summary>
        /// Reads the list of recorded frames; MIPException if the item is not a metadata device of the site.
        /// </summary>
        public void Init()
        {
            FrameFile.CheckDevice(item, Kind.Metadata, "metadata device");
            cursor = new FrameCursor(FrameFile.List(SiteFolder.Current.SubFolder("metadata", item.FQID.ObjectId), ".xml"));
        }

        /// <summary>
        /// The first frame at or after the time.
        /// </summary>
        public MetadataPlaybackData GetNext(DateTime dateTime)
        {
            return Read(Cursor.Next(dateTime));
        }

        /// <summary>
        /// The frame after the current one.
        /// </summary>
        public MetadataPlaybackData GetNext()
        {
            return Read(Cursor.Next());
        }

        /// <summary>
        /// The last frame at or before the time.
        /// </summary>
        public MetadataPlaybackData GetAtOrBefore(DateTime dateTime)
        {
            return Read(Cursor.AtOrBefore(dateTime));
        }

        /// <summary>
        /// The frame before the current one.
        /// </summary>
        public MetadataPlaybackData GetPrevious()
        {
            return Read(Cursor.Previous());
        }

        public void Close()
        {
            cursor = null;
        }

        private FrameCursor Cursor => cursor ?? throw new MIPException("MetadataPlaybackSource is not initialized");

        private static MetadataPlaybackData Read(FrameFile frame)
        {
            return frame == null ? null : new MetadataPlaybackData(frame.DateTime, new MetadataContent(File.ReadAllText(frame.Path)));
        }
    }

    public class MetadataPlaybackData
    {
        internal MetadataPlaybackData(DateTime dateTime, MetadataContent content)
        {
            DateTime = dateTime;
            Content = content;
        }

        /// <summary>
        /// The time of the frame (UTC).
        /// </summary>
        public DateTime DateTime { get; }

        public MetadataContent Content { get; }
    }

    /// <summary>
    /// The XML of one metadata frame.
    /// </summary>
    public class MetadataContent
    {
        private readonly string xml;

        internal MetadataContent(string xml)
        {
            this.xml = xml;
        }

        public string GetMetadataString()
        {
            return xml;
        }
    }
}
