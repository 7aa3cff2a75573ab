// Stand-in for the door station device (not the real device): an HTTP server on 127.0.0.1 that keeps call,
// I/O port and input gain state, answers the requests the plug-in's Vapix code sends, and writes call state
// events to its metadata device's live metadata in the host stand-in's site folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DoorStation
{
    public class DoorStationServer : IDisposable
    {
        public const string DefaultExtension = "1";
        public const string DefaultModel = "A8105-E";
        public const string CallStateTopic = "tnsaxis:Call/StateChange";

        // Port numbers of port.cgi (one-based, as the lock code counts them): 1 = lock output, 2 = door input.
        public const int LockPort = 1;
        public const int DoorPort = 2;

        private const string GainParameter = "AudioSource.A0.InputGain";
        private const string ModelParameter = "Device.Model";

        private static readonly XNamespace Tt = "http://www.onvif.org/ver10/schema";
        private static readonly XNamespace Wsnt = "http://docs.oasis-open.org/wsn/b-2";
        private static readonly XNamespace TnsAxis = "urn:doorstation-standin:event-topics";

        private readonly object sync = new object();
        private readonly List<StationCall> calls = new List<StationCall>();   // newest first
        private readonly string deviceUri;
        private HttpListener listener;
        private CancellationTokenSource stopSource;
        private bool lockOpen;
        private bool doorOpen;
        private string inputGain = "6";
        private int lockPulse;
        private DateTime lastEventTime;

        public DoorStationServer(int port, string siteFolder, Guid metadataDeviceId, string model = null)
        {
            Port = port;
            SiteFolder = siteFolder;
            MetadataDeviceId = metadataDeviceId;
            Model = model ?? ModelFromSite(siteFolder, port) ?? DefaultModel;
            deviceUri = $"sip:doorstation@127.0.0.1:{port}";
        }

        /// <summary>Each request and state change, as one line of text.</summary>
        public event Action<string> Logged;

        public int Port { get; }
        public string SiteFolder { get; }
        public Guid MetadataDeviceId { get; }
        public string Model { get; }

        /// <summary>A ringing call nobody answers ends after this time with reason NoAnswer.</summary>
        public TimeSpan RingTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>All calls, newest first (copies).</summary>
        public IReadOnlyList<StationCall> Calls
        {
            get { lock (sync) { return calls.Select(c => c.Copy()).ToList(); } }
        }

        /// <summary>The ringing or connected call (a copy), or null.</summary>
        public StationCall CurrentCall
        {
            get { lock (sync) { return FindOpenCall(null)?.Copy(); } }
        }

        /// <summary>Calling, Active, or Idle when no call is open.</summary>
        public string CurrentCallState => CurrentCall?.CallState ?? "Idle";

        public bool LockOpen { get { lock (sync) { return lockOpen; } } }
        public bool DoorOpen { get { lock (sync) { return doorOpen; } } }
        public string InputGain { get { lock (sync) { return inputGain; } } }

        public void Start()
        {
            stopSource = new CancellationTokenSource();
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();
            var thread = new Thread(Listen) { IsBackground = true, Name = "DoorStation" };
            thread.Start(listener);
            Log($"Door station {Model} listening on http://127.0.0.1:{Port}/, live metadata of {MetadataDeviceId} in {SiteFolder}");
        }

        public void Stop()
        {
            stopSource?.Cancel();
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// A visitor presses the call button: the station calls the VMS (CallType VMS, RemoteURI
        /// sip:VMS_CALL:&lt;extension&gt;). While a call is open no new one starts; its id is returned.
        /// </summary>
        public string Ring(string extension = DefaultExtension)
        {
            return Ring(extension, "Button");
        }

        /// <summary>The VMS accepts the ringing call (the given one, or the open one). False if there is none.</summary>
        public bool Answer(string callId = null)
        {
            lock (sync)
            {
                var call = FindOpenCall(callId);
                if (call == null || call.CallState != "Calling")
                {
                    return false;
                }

                Change(call, "Active", "AcceptedByRemote");
                return true;
            }
        }

        /// <summary>Sets the door input (the door sensor): open or closed.</summary>
        public void SetDoorOpen(bool open)
        {
            lock (sync)
            {
                doorOpen = open;
            }
            Log("Door " + (open ? "open" : "closed"));
        }

        private string Ring(string extension, string source)
        {
            lock (sync)
            {
                var open = FindOpenCall(null);
                if (open != null)
                {
                    Log($"Call button pressed ({source}) during call {open.CallId}: ignored");
                    return open.CallId;
                }

                var call = new StationCall
                {
                    CallId = Guid.NewGuid().ToString("N"),
                    Source = source,
                    StartTime = DateTime.UtcNow,
                    Direction = "Outgoing",
                    DeviceURI = deviceUri,
                    RemoteURI = "sip:VMS_CALL:" + extension,
                    CallType = "VMS"
                };
                calls.Insert(0, call);
                Change(call, "Calling", "Initiated");
                var token = stopSource?.Token ?? CancellationToken.None;
                var timeout = RingTimeout;
                Task.Delay(timeout, token).ContinueWith(t =>
                {
                    lock (sync)
                    {
                        if (!t.IsCanceled && call.CallState == "Calling")
                        {
                            Change(call, "Terminated", "NoAnswer");
                        }
                    }
                });
                return call.CallId;
            }
        }

        private StationCall FindOpenCall(string callId)
        {
            return calls.FirstOrDefault(c => !c.IsEnded && (callId == null || c.CallId == callId));
        }

        // Called under the lock.
        private void Change(StationCall call, string state, string reason)
        {
            call.CallState = state;
            call.CallStateReason = reason;
            if (state == "Terminated")
            {
                call.StopTime = DateTime.UtcNow;
            }

            Log("Call " + call);
            WriteCallEvent(call, reason);
        }

        /// <summary>
        /// Appends one call state event as a live metadata frame: live/&lt;device&gt;/&lt;yyyyMMddTHHmmssfff&gt;Z.xml.
        /// </summary>
        private void WriteCallEvent(StationCall call, string reason)
        {
            var time = DateTime.UtcNow;
            time = new DateTime(time.Ticks - time.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
            if (time <= lastEventTime)
            {
                time = lastEventTime.AddMilliseconds(1);
            }
            lastEventTime = time;

            var xml = new XElement(Tt + "MetadataStream",
                new XAttribute(XNamespace.Xmlns + "tt", Tt),
                new XAttribute(XNamespace.Xmlns + "wsnt", Wsnt),
                new XAttribute(XNamespace.Xmlns + "tnsaxis", TnsAxis),
                new XElement(Tt + "Event",
                    new XElement(Wsnt + "NotificationMessage",
                        new XElement(Wsnt + "Topic",
                            new XAttribute("Dialect", "http://docs.oasis-open.org/wsn/t-1/TopicExpression/Concrete"),
                            CallStateTopic),
                        new XElement(Wsnt + "Message",
                            new XElement(Tt + "Message",
                                new XAttribute("UtcTime", time.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)),
                                new XAttribute("PropertyOperation", "Changed"),
                                new XElement(Tt + "Source", Item("DeviceURI", call.DeviceURI)),
                                new XElement(Tt + "Data",
                                    Item("CallId", call.CallId),
                                    Item("CallType", call.CallType),
                                    Item("Reason", reason),
                                    Item("RemoteURI", call.RemoteURI),
                                    Item("CallDirection", call.Direction)))))));

            var folder = Path.Combine(SiteFolder, "live", MetadataDeviceId.ToString());
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, time.ToString("yyyyMMdd'T'HHmmssfff", CultureInfo.InvariantCulture) + "Z.xml");
            // Written beside the folder first and moved in, so a reader never sees half a frame.
            var temp = Path.Combine(SiteFolder, "live", "." + MetadataDeviceId + ".tmp");
            File.WriteAllText(temp, xml.ToString(), new UTF8Encoding(false));
            File.Move(temp, file);
            Log("Event " + reason + " -> " + file);
        }

        private static XElement Item(string name, string value)
        {
            return new XElement(Tt + "SimpleItem", new XAttribute("Name", name), new XAttribute("Value", value ?? string.Empty));
        }

        private void Listen(object state)
        {
            var httpListener = (HttpListener)state;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = httpListener.GetContext();
                }
                catch (Exception)
                {
                    return;   // stopped
                }

                Task.Run(() => Handle(context));
            }
        }

        /// <summary>
        /// Requests are answered without any credential check, while a VAPIX device by default asks
        /// for HTTP authentication first.
        /// </summary>
        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            string body;
            string contentType = "text/plain";
            string requestBody = string.Empty;
            try
            {
                if (request.HasEntityBody)
                {
                    using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                    {
                        requestBody = reader.ReadToEnd();
                    }
                }

                // The raw URL is split by hand: the code sends "vapix/axdsapi?" + "?" + query, so the query may
                // start with a second '?'.
                var raw = request.RawUrl ?? "/";
                var mark = raw.IndexOf('?');
                var path = (mark < 0 ? raw : raw.Substring(0, mark)).Trim('/').ToLowerInvariant();
                var query = ParseQuery(mark < 0 ? string.Empty : raw.Substring(mark + 1).TrimStart('?'));

                switch (path)
                {
                    case "vapix/call":
                        contentType = "application/json";
                        status = HandleCallApi(requestBody, out body);
                        break;
                    case "telvonex-cgi/io/virtualinput.cgi":
                        status = HandleVirtualInput(query, out body);
                        break;
                    case "vapix/axdsapi":
                        status = HandleKeySequence(query, requestBody, out body);
                        break;
                    case "telvonex-cgi/io/port.cgi":
                        status = HandlePort(query, out body);
                        break;
                    case "telvonex-cgi/param.cgi":
                        status = HandleParam(query, out body);
                        break;
                    case "standin/answer":
                        contentType = "application/json";
                        query.TryGetValue("CallId", out var answerId);
                        status = Answer(string.IsNullOrEmpty(answerId) ? null : answerId) ? 200 : 404;
                        body = status == 200 ? "{}" : Error("No ringing call to answer");
                        break;
                    default:
                        status = 404;
                        body = "Not found: " + path + "\n";
                        break;
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = "Error: " + e.Message + "\n";
            }

            Log($"{request.HttpMethod} {request.RawUrl}" + (requestBody.Length > 0 ? " " + requestBody : string.Empty) + $" -> {status} {body.TrimEnd()}");
            try
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType + "; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Log("Response failed: " + e.Message);
            }
        }

        /// <summary>
        /// POST vapix/call with {"axcall:GetCallStatuses":{}}, {"axcall:GetCallStatus":{"CallId":".."}} or
        /// {"axcall:TerminateCall":{"CallId":".."}}.
        /// </summary>
        private int HandleCallApi(string requestBody, out string body)
        {
            JObject root;
            try
            {
                root = JObject.Parse(requestBody);
            }
            catch (JsonException e)
            {
                body = Error("Invalid JSON: " + e.Message);
                return 400;
            }

            var method = root.Properties().FirstOrDefault();
            var callId = (method?.Value as JObject)?["CallId"]?.ToString();
            lock (sync)
            {
                switch (method?.Name)
                {
                    case "axcall:GetCallStatuses":
                        body = new JObject(new JProperty("CallStatus", new JArray(calls.Select(ToJson)))).ToString(Formatting.None);
                        return 200;
                    case "axcall:GetCallStatus":
                        var found = calls.FirstOrDefault(c => c.CallId == callId);
                        if (found == null)
                        {
                            body = Error("No call with id " + callId);
                            return 404;
                        }
                        body = new JObject(new JProperty("CallStatus", ToJson(found))).ToString(Formatting.None);
                        return 200;
                    case "axcall:TerminateCall":
                        var call = calls.FirstOrDefault(c => c.CallId == callId);
                        if (call == null)
                        {
                            body = Error("No call with id " + callId);
                            return 404;
                        }
                        if (!call.IsEnded)
                        {
                            // A call still ringing is declined: reason Denied.
                            Change(call, "Terminated", call.CallState == "Calling" ? "Denied" : "Terminated");
                        }
                        body = "{}";
                        return 200;
                    default:
                        body = Error("Unknown method " + method?.Name);
                        return 400;
                }
            }
        }

        private static JObject ToJson(StationCall call)
        {
            return new JObject(
                new JProperty("CallId", call.CallId),
                new JProperty("Source", call.Source),
                new JProperty("CallState", call.CallState),
                new JProperty("CallStateReason", call.CallStateReason),
                new JProperty("StartTime", Iso(call.StartTime)),
                new JProperty("StopTime", call.StopTime.HasValue ? Iso(call.StopTime.Value) : null),
                new JProperty("Direction", call.Direction),
                new JProperty("DeviceURI", call.DeviceURI),
                new JProperty("RemoteURI", call.RemoteURI),
                new JProperty("CallType", call.CallType));
        }

        private static string Iso(DateTime time)
        {
            return time.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        private static string Error(string message)
        {
            return new JObject(new JProperty("Error", new JObject(new JProperty("Message", message)))).ToString(Formatting.None);
        }

        /// <summary>GET virtualinput.cgi?action=1:/1000\ (input 1 active, 1000 ms, inactive): the call button.</summary>
        private int HandleVirtualInput(Dictionary<string, string> query, out string body)
        {
            if (query.TryGetValue("action", out var action) && Regex.IsMatch(action, @"^\d+:/"))
            {
                Ring(DefaultExtension, "VirtualInput");
                body = "OK\n";
                return 200;
            }

            body = "Error: expected action=<input>:/<ms>\\\n";
            return 400;
        }

        /// <summary>
        /// GET axdsapi?action=InjectKeySequence&amp;KeySequence="C" (quotes optional) or POST
        /// axdsapi?action=InjectKeySequence with {"KeySequence": "C"}: key C is the call button.
        /// </summary>
        private int HandleKeySequence(Dictionary<string, string> query, string requestBody, out string body)
        {
            if (!query.TryGetValue("action", out var action) || action != "InjectKeySequence")
            {
                body = "Error: unknown action\n";
                return 400;
            }

            if (!query.TryGetValue("KeySequence", out var keys) && requestBody.Length > 0)
            {
                try
                {
                    keys = JObject.Parse(requestBody)["KeySequence"]?.ToString();
                }
                catch (JsonException)
                {
                }
            }

            if (keys == null)
            {
                body = "Error: no KeySequence\n";
                return 400;
            }

            if (keys.Trim('"') == "C")
            {
                Ring(DefaultExtension, "KeySequence");
            }

            body = "OK\n";
            return 200;
        }

        /// <summary>
        /// GET port.cgi?check=N answers "portN=V" (lock output 1: 1 = active/open; door input 2: 1 = closed).
        /// GET port.cgi?pulse=1&amp;duration=5000 makes the lock output active for 5000 ms (the host's output trigger).
        /// </summary>
        private int HandlePort(Dictionary<string, string> query, out string body)
        {
            if (query.TryGetValue("check", out var check) && int.TryParse(check, out var port))
            {
                lock (sync)
                {
                    if (port == LockPort)
                    {
                        body = $"port{port}={(lockOpen ? 1 : 0)}\n";
                        return 200;
                    }
                    if (port == DoorPort)
                    {
                        body = $"port{port}={(doorOpen ? 0 : 1)}\n";
                        return 200;
                    }
                }
            }
            else if (query.TryGetValue("pulse", out var pulse) && pulse == LockPort.ToString()
                && query.TryGetValue("duration", out var duration) && int.TryParse(duration, out var milliseconds) && milliseconds >= 0)
            {
                Pulse(milliseconds);
                body = "OK\n";
                return 200;
            }

            body = "Error: expected check=<port> (1 or 2) or pulse=1&duration=<ms>\n";
            return 400;
        }

        private void Pulse(int milliseconds)
        {
            var pulse = Interlocked.Increment(ref lockPulse);
            SetLock(true);
            Task.Delay(milliseconds, stopSource?.Token ?? CancellationToken.None).ContinueWith(t =>
            {
                // A later pulse takes over the output: only the last one ends it.
                if (!t.IsCanceled && pulse == lockPulse)
                {
                    SetLock(false);
                }
            });
        }

        private void SetLock(bool open)
        {
            lock (sync)
            {
                lockOpen = open;
            }
            Log("Lock output " + (open ? "active (open)" : "inactive (locked)"));
        }

        /// <summary>
        /// GET param.cgi?action=list&amp;group=G: "Name=Value\n" for each parameter G or under G. (groups IOPort,
        /// AudioSource, Device). GET param.cgi?action=update&amp;AudioSource.A0.InputGain=V: V is "mute" or a number.
        /// </summary>
        private int HandleParam(Dictionary<string, string> query, out string body)
        {
            query.TryGetValue("action", out var action);
            if (action == "list" && query.TryGetValue("group", out var group))
            {
                // Names are listed here without a prefix, while a VAPIX device lists each
                // parameter as root. followed by its name.
                var lines = Parameters().Where(p => p.Key == group || p.Key.StartsWith(group + ".", StringComparison.Ordinal))
                    .Select(p => p.Key + "=" + p.Value + "\n").ToList();
                if (lines.Count == 0)
                {
                    body = "Error: no parameter group " + group + "\n";
                    return 400;
                }

                body = string.Concat(lines);
                return 200;
            }

            if (action == "update")
            {
                foreach (var pair in query.Where(p => p.Key != "action"))
                {
                    if (pair.Key != GainParameter || !(pair.Value == "mute" || int.TryParse(pair.Value, out _)))
                    {
                        body = "Error: cannot set " + pair.Key + "=" + pair.Value + "\n";
                        return 400;
                    }
                }

                foreach (var pair in query.Where(p => p.Key != "action"))
                {
                    lock (sync)
                    {
                        inputGain = pair.Value;
                    }
                    Log("Input gain " + pair.Value);
                }

                body = "OK\n";
                return 200;
            }

            body = "Error: expected action=list&group=<group> or action=update&<name>=<value>\n";
            return 400;
        }

        /// <summary>
        /// In this order: each port's Usage comes first, so the text between two "Usage=" holds one port's
        /// parameters (the lock code splits the list there).
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> Parameters()
        {
            yield return new KeyValuePair<string, string>("IOPort.I0.Usage", "Door");
            yield return new KeyValuePair<string, string>("IOPort.I0.Direction", "Output");
            yield return new KeyValuePair<string, string>("IOPort.I0.Name", "Door lock");
            yield return new KeyValuePair<string, string>("IOPort.I1.Usage", "Door");
            yield return new KeyValuePair<string, string>("IOPort.I1.Direction", "Input");
            yield return new KeyValuePair<string, string>("IOPort.I1.Name", "Door sensor");
            yield return new KeyValuePair<string, string>(GainParameter, InputGain);
            yield return new KeyValuePair<string, string>(ModelParameter, Model);
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var part in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = part.IndexOf('=');
                var name = WebUtility.UrlDecode(equals < 0 ? part : part.Substring(0, equals));
                result[name] = equals < 0 ? string.Empty : WebUtility.UrlDecode(part.Substring(equals + 1));
            }
            return result;
        }

        /// <summary>The model of the site file's Hardware item whose address has this port, if any.</summary>
        private static string ModelFromSite(string siteFolder, int port)
        {
            var siteFile = Path.Combine(siteFolder, "site.json");
            if (!File.Exists(siteFile))
            {
                return null;
            }

            var items = JObject.Parse(File.ReadAllText(siteFile))["items"] as JArray;
            var hardware = items?.OfType<JObject>().FirstOrDefault(i =>
                (string)i["kind"] == "Hardware"
                && Uri.TryCreate((string)i["address"], UriKind.Absolute, out var address)
                && address.Port == port);
            return (string)hardware?["model"];
        }

        private void Log(string line)
        {
            Logged?.Invoke(line);
        }
    }
}
