/*
 * Tests the simulate call handler through its non-WPF members. The cases are a call on a live
 * site, a site with no event server, and the case-insensitive filter helper. LogOutputEvent and
 * EventServerEvent are captured into locals so that the tests can assert on what the handler
 * reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.GardeDex;
using Telvonex.GardeDex.Properties;
using Telvonex.GardeDex.SimulateCall;
using VideoOS.Platform;
using Xunit;

namespace GardeDex.Tests
{
    /// <summary>
    /// The simulate call window's handler, through its parts that hold no WPF types.
    /// </summary>
    public class SimulateCallTests
    {
        [Fact]
        public async Task CallRingsTheDoorStationAndReportsEachStep()
        {
            using (var site = new DoorStationSite())
            {
                GardeDexDefinition.GetDoorStationInfo(true);
                var handler = new SimulateCallHandler();
                var log = new List<string>();
                var eventServerDown = false;
                // Each log message is carried as the event sender; ToString gives its text.
                handler.LogOutputEvent += (sender, e) => log.Add(sender.ToString());
                handler.EventServerEvent += (sender, e) => eventServerDown = true;

                var station = Assert.Single(handler.GetDoorStations());
                // The call is placed through the virtual input, as CallControlService does.
                await handler.CallAsync(station);
                Assert.False(eventServerDown);
                Assert.Equal("Calling", site.Station.CurrentCallState);
                Assert.Equal("VirtualInput", site.Station.CurrentCall.Source);
                Assert.Equal(Resources.TestCallOk, log.Last());

                // The station no longer answers: the failure is reported in the log, not thrown.
                site.Station.Stop();
                await handler.CallAsync(station);
                // Formatting TestCallErrorInfo with an empty argument gives its fixed leading
                // text, which the failure message must start with.
                Assert.StartsWith(string.Format(Resources.TestCallErrorInfo, ""), log.Last());
            }
        }

        [Fact]
        public void EventServerEventWhenTheHostsEventServerCannotBeReached()
        {
            var folder = Path.Combine(Path.GetTempPath(), "gardedex-noserver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // A site with no servers gives the handler no event server to reach.
            File.WriteAllText(Path.Combine(folder, "site.json"), @"{ ""user"": ""OFFICE\\operator"", ""servers"": [], ""items"": [] }");
            try
            {
                SiteFolder.Open(folder);
                var handler = new SimulateCallHandler();
                var eventServerDown = false;
                handler.EventServerEvent += (sender, e) => eventServerDown = true;
                // The flag is already set when GetDoorStations returns, so the event is raised
                // during that call.
                handler.GetDoorStations();
                Assert.True(eventServerDown);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FilterMatchesAnyCase()
        {
            var handler = new SimulateCallHandler();
            // The comparison argument makes the match ignore case, so TRAN is found in Entrance.
            Assert.True(handler.CaseInsensitiveContains("Entrance", "TRAN", StringComparison.CurrentCultureIgnoreCase));
            Assert.False(handler.CaseInsensitiveContains("Entrance", "exit", StringComparison.CurrentCultureIgnoreCase));
            // A null source gives false rather than an exception.
            Assert.False(handler.CaseInsensitiveContains(null, "a", StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
