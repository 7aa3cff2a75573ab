// Stand-in for the host SDK (not the real SDK): live metadata of a metadata device (live/<device id>/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VideoOS.Platform.Data;

namespace VideoOS.Platform.Live
{
    /// <summary>
    /// Delivers the frames of one metadata device whose time is after Start, as they appear, until Close.
    /// </summary>
    public class MetadataLiveSource : IDisposable
    {
        private readonly Item item;
        private readonly HashSet<string> delivered = new HashSet<string>();
        private readonly ManualResetEvent stopped = new ManualResetEvent(false);
        private Thread thread;
        private DateTime startTime;

        public MetadataLiveSource(Item item)
        {
            this.item = item;
        }

        /// <summary>
        /// Raised on the source's own thread, one frame at a time, in time order.
        /// </summary>
        public event EventHandler<MetadataLiveContent> LiveContentEvent;

        /// <summary>
        /// MIPException if the item is not a metadata device of the site.
        /// </summary>
        public void Init()
        {
            FrameFile.CheckDevice(item, Kind.Metadata, "metadata device");
        }

        public void Start()
        {
            if (thread != null)
            {
                return;
            }

            startTime = DateTime.UtcNow;
            stopped.Reset();
            thread = new Thread(Run) { IsBackground = true, Name = "MetadataLiveSource " + item.Name };
            thread.Start();
        }

        public void Close()
        {
            var running = thread;
            thread = null;
            stopped.Set();
            if (running != null && running != Thread.CurrentThread)
            {
                running.Join();
            }
        }

        public void Dispose()
        {
            Close();
        }

        private void Run()
        {
            var folder = SiteFolder.Current.SubFolder("live", item.FQID.ObjectId);
            while (!stopped.WaitOne(100))
            {
                foreach (var frame in FrameFile.List(folder, ".xml").Where(f => f.DateTime > startTime && !delivered.Contains(f.Path)))
                {
                    string xml;
                    try
                    {
                        xml = File.ReadAllText(frame.Path);
                    }
                    catch (IOException)
                    {
                        // Still being written: read again at the next poll.
                        break;
                    }

                    delivered.Add(frame.Path);
                    if (stopped.WaitOne(0))
                    {
                        return;
                    }

                    LiveContentEvent?.Invoke(this, new MetadataLiveContent(frame.DateTime, new MetadataContent(xml)));
                }
            }
        }
    }

    public class MetadataLiveContent : EventArgs
    {
        internal MetadataLiveContent(DateTime dateTime, MetadataContent content)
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
}
