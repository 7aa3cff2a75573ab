// Stand-in for the host SDK (not the real SDK): the recording server's commands (output trigger).
using System;
using System.Linq;
using VideoOS.Platform.Login;

namespace VideoOS.Platform.SDK.Proxy.RecorderServices
{
    public class TimeDuration
    {
        public long MicroSeconds { get; set; }
    }

    /// <summary>
    /// Commands to the recording server at Url.
    /// </summary>
    public class RecorderCommandService : IDisposable
    {
        public string Url { get; set; }

        /// <summary>
        /// Pulses the output for the duration: asks its hardware over HTTP (see STUB-API.md, "Output trigger"),
        /// then writes "Output Activated" for the output to the event log.
        /// </summary>
        public void OutputTrigger(string token, Guid deviceId, TimeDuration duration)
        {
            var site = SiteFolder.Current;
            if (token == null || !site.Logins.Any(l => l.Token == token))
            {
                throw new MIPException("Invalid token");
            }

            var output = Configuration.Instance.GetItem(deviceId, Kind.Output) ?? throw new MIPException("No output " + deviceId);
            var serverUri = output.FQID.ServerId?.Uri;
            if (Url == null || (serverUri != null && !Url.StartsWith(serverUri.ToString(), StringComparison.OrdinalIgnoreCase)))
            {
                throw new MIPException("The output " + output.Name + " is not on the recording server " + Url);
            }

            var hardware = output.GetParent();
            if (hardware == null || hardware.FQID.Kind != Kind.Hardware || !hardware.Properties.TryGetValue("Address", out var address))
            {
                throw new MIPException("The output " + output.Name + " has no hardware address");
            }

            if (!output.Properties.TryGetValue("Channel", out var channel) || !int.TryParse(channel, out var channelNumber))
            {
                throw new MIPException("The output " + output.Name + " has no channel");
            }

            var milliseconds = (duration?.MicroSeconds ?? 0) / 1000;
            HardwareRequest.Get(hardware, address, "telvonex-cgi/io/port.cgi?pulse=" + (channelNumber + 1) + "&duration=" + milliseconds,
                "Output " + output.Name + " could not be triggered");
            EventLog.Append(output, "Output Activated");
        }

        public void Dispose()
        {
        }
    }
}
