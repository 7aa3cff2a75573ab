// Stand-in for the host SDK (not the real SDK): recorded video of a camera as bitmaps (video/<camera id>/).
using System;
using System.Drawing;
using System.IO;

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// Returns the recorded images of one camera; null at either end.
    /// </summary>
    public class BitmapVideoSource
    {
        private readonly Item camera;
        private FrameCursor cursor;

        public BitmapVideoSource(Item camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// Reads the list of recorded frames; MIPException if the item is not a camera of the site.
        /// </summary>
        public void Init()
        {
            FrameFile.CheckDevice(camera, Kind.Camera, "camera");
            cursor = new FrameCursor(FrameFile.List(SiteFolder.Current.SubFolder("video", camera.FQID.ObjectId), ".png", ".jpg", ".jpeg"));
        }

        /// <summary>
        /// The last frame at or before the time.
        /// </summary>
        public BitmapVideoData GetAtOrBefore(DateTime dateTime)
        {
            return Read(Cursor.AtOrBefore(dateTime));
        }

        /// <summary>
        /// The frame after the current one.
        /// </summary>
        public BitmapVideoData GetNext()
        {
            return Read(Cursor.Next());
        }

        /// <summary>
        /// The frame before the current one.
        /// </summary>
        public BitmapVideoData GetPrevious()
        {
            return Read(Cursor.Previous());
        }

        public void Close()
        {
            cursor = null;
        }

        private FrameCursor Cursor => cursor ?? throw new MIPException("BitmapVideoSource is not initialized");

        private static BitmapVideoData Read(FrameFile frame)
        {
            if (frame == null)
            {
                return null;
            }

            // Copied out of the stream, so the file is not kept open.
            using (var stream = new MemoryStream(File.ReadAllBytes(frame.Path)))
            using (var image = Image.FromStream(stream))
            {
                return new BitmapVideoData(frame.DateTime, new Bitmap(image));
            }
        }
    }

    public class BitmapVideoData
    {
        internal BitmapVideoData(DateTime dateTime, Bitmap bitmap)
        {
            DateTime = dateTime;
            Bitmap = bitmap;
        }

        /// <summary>
        /// The time of the frame (UTC).
        /// </summary>
        public DateTime DateTime { get; }

        /// <summary>
        /// The image; the caller owns (disposes) it.
        /// </summary>
        public Bitmap Bitmap { get; }
    }
}
