/*
 * Writes a temporary site.json describing one recording server, a door station hardware with its
 * devices and a second hardware with one camera. It then opens that file as the host configuration
 * and starts a DoorStationServer on the door station's port. Camera, OtherCamera and Metadata look
 * items up in Configuration.Instance on every access, so they work only while this site is the one
 * opened. Dispose stops the server and deletes the folder, ignoring an IOException from the
 * deletion.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DoorStation;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;

namespace GardeDex.Tests
{
    /// <summary>
    /// A temporary host site with one door station (hardware, camera, metadata device, microphone, door lock output,
    /// door sensor input) whose hardware is the door station stand-in, run in-process on a free port. The site also
    /// holds "Other hardware" (port <see cref="OtherPort"/>, nothing listens there unless a test does; its password
    /// is "wrong") with one camera.
    /// </summary>
    internal sealed class DoorStationSite : IDisposable
    {
        /// <summary>
        /// Fixed ids let tests find items by constant; stored settings such as the microphone gain
        /// are keyed by CameraId.
        /// </summary>
        public static readonly Guid ServerId = new Guid("e0000000-0000-4000-8000-000000000001");
        public static readonly Guid HardwareId = new Guid("e0000000-0000-4000-8000-000000000010");
        public static readonly Guid CameraId = new Guid("e0000000-0000-4000-8000-000000000011");
        public static readonly Guid MetadataId = new Guid("e0000000-0000-4000-8000-000000000012");
        public static readonly Guid OutputId = new Guid("e0000000-0000-4000-8000-000000000016");
        public static readonly Guid OtherCameraId = new Guid("e0000000-0000-4000-8000-000000000021");

        public DoorStationSite()
        {
            // Both ports are picked up front; OtherPort stays unbound until a test listens on it.
            Port = FreePort();
            OtherPort = FreePort();
            // A GUID in the folder name keeps each site's files apart from any other.
            Folder = Path.Combine(Path.GetTempPath(), "gardedex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // The door station hardware has password pass and the other hardware wrong. The
            // Channel values tie the door sensor to input 1 and the lock to output 0.
            var site = new JObject(
                new JProperty("user", "OFFICE\\operator"),
                new JProperty("servers", new JArray(new JObject(new JProperty("id", ServerId), new JProperty("name", "Recording Server 1"),
                    new JProperty("uri", "http://127.0.0.1:7563/")))),
                new JProperty("items", new JArray(
                    Hardware(HardwareId, "Door station", Port, "A8105-E", "pass"),
                    Device(CameraId, "Camera", "Entrance", HardwareId),
                    Device(MetadataId, "Metadata", "Entrance metadata", HardwareId),
                    Device(new Guid("e0000000-0000-4000-8000-000000000013"), "Microphone", "Entrance microphone", HardwareId),
                    Device(new Guid("e0000000-0000-4000-8000-000000000015"), "InputEvent", "Door sensor", HardwareId, "1"),
                    Device(OutputId, "Output", "Door lock", HardwareId, "0"),
                    Hardware(new Guid("e0000000-0000-4000-8000-000000000020"), "Other hardware", OtherPort, "Q1615-LE", "wrong"),
                    Device(OtherCameraId, "Camera", "Other camera", new Guid("e0000000-0000-4000-8000-000000000020")))));
            File.WriteAllText(Path.Combine(Folder, "site.json"), site.ToString());
            // This must run after site.json is written and before any Configuration.Instance
            // lookup.
            SiteFolder.Open(Folder);
            // The server gets the metadata device id; MetadataLiveTests relies on call changes
            // reaching that device's live metadata.
            Station = new DoorStationServer(Port, Folder, MetadataId);
            Station.Start();
        }

        public int Port { get; }

        public int OtherPort { get; }

        public string Folder { get; }

        public DoorStationServer Station { get; }

        /// <summary>
        /// Resolved on each access, so this needs the site to be open in Configuration.Instance.
        /// </summary>
        public FQID Camera => Configuration.Instance.GetItem(CameraId, Kind.Camera).FQID;

        public FQID OtherCamera => Configuration.Instance.GetItem(OtherCameraId, Kind.Camera).FQID;

        public Item Metadata => Configuration.Instance.GetItem(MetadataId, Kind.Metadata);

        /// <summary>
        /// Binding to port 0 lets the operating system pick a free loopback port, which is read and
        /// then released for the caller to use.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Only an IOException from the deletion is swallowed, so a folder still in use does not
        /// fail the test.
        /// </summary>
        public void Dispose()
        {
            Station.Dispose();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Every hardware belongs to the single server and uses user root; its address is a
        /// loopback URL on the given port.
        /// </summary>
        private static JObject Hardware(Guid id, string name, int port, string model, string password)
        {
            return new JObject(new JProperty("id", id), new JProperty("kind", "Hardware"), new JProperty("name", name),
                new JProperty("server", ServerId), new JProperty("address", $"http://127.0.0.1:{port}/"),
                new JProperty("model", model), new JProperty("user", "root"), new JProperty("password", password));
        }

        /// <summary>
        /// A properties object holding Channel is added only when a channel is given, so camera,
        /// metadata and microphone items have none.
        /// </summary>
        private static JObject Device(Guid id, string kind, string name, Guid parent, string channel = null)
        {
            var device = new JObject(new JProperty("id", id), new JProperty("kind", kind), new JProperty("name", name),
                new JProperty("parent", parent));
            if (channel != null)
            {
                device.Add("properties", new JObject(new JProperty("Channel", channel)));
            }
            return device;
        }
    }
}
