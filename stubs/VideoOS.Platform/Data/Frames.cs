// Stand-in for the host SDK (not the real SDK): reading the timestamped frame files of the site folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// A frame file: "yyyyMMddTHHmmssfffZ.ext", the UTC time of the frame.
    /// </summary>
    internal class FrameFile
    {
        public DateTime DateTime { get; private set; }

        public string Path { get; private set; }

        public static List<FrameFile> List(string folder, params string[] extensions)
        {
            if (!Directory.Exists(folder))
            {
                return new List<FrameFile>();
            }

            var frames = new List<FrameFile>();
            foreach (var path in Directory.GetFiles(folder))
            {
                if (extensions.Contains(System.IO.Path.GetExtension(path), StringComparer.OrdinalIgnoreCase)
                    && DateTime.TryParseExact(System.IO.Path.GetFileNameWithoutExtension(path), "yyyyMMdd'T'HHmmssfff'Z'", CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time))
                {
                    frames.Add(new FrameFile { DateTime = time, Path = path });
                }
            }

            return frames.OrderBy(f => f.DateTime).ToList();
        }

        /// <summary>
        /// The device item of the site with that kind, else MIPException.
        /// </summary>
        public static Item CheckDevice(Item item, Guid kind, string what)
        {
            if (item == null || Configuration.Instance.GetItem(item.FQID.ObjectId, kind) == null)
            {
                throw new MIPException("Not a " + what + " of the site: " + (item?.Name ?? "null"));
            }

            return item;
        }
    }

    /// <summary>
    /// A position in a list of frames in time order: -1 before the first, Count after the last.
    /// </summary>
    internal class FrameCursor
    {
        private readonly List<FrameFile> frames;
        private int index = -1;

        public FrameCursor(List<FrameFile> frames)
        {
            this.frames = frames;
        }

        /// <summary>
        /// The first frame at or after the time.
        /// </summary>
        public FrameFile Next(DateTime dateTime)
        {
            var time = dateTime.ToUniversalTime();
            index = frames.FindIndex(f => f.DateTime >= time);
            if (index < 0)
            {
                index = frames.Count;
            }

            return Current();
        }

        public FrameFile Next()
        {
            index = Math.Min(index + 1, frames.Count);
            return Current();
        }

        /// <summary>
        /// The last frame at or before the time.
        /// </summary>
        public FrameFile AtOrBefore(DateTime dateTime)
        {
            var time = dateTime.ToUniversalTime();
            index = frames.FindLastIndex(f => f.DateTime <= time);
            return Current();
        }

        public FrameFile Previous()
        {
            index = Math.Max(index - 1, -1);
            return Current();
        }

        private FrameFile Current()
        {
            return index >= 0 && index < frames.Count ? frames[index] : null;
        }
    }
}
