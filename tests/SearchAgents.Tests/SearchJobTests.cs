/*
 * Runs the three search agents end to end through Host, on the sample site or on temporary sites
 * built from frames, checking titles, times and result properties. The licence plate cases cover
 * plate text, a country option and a camera without a metadata device. The container cases cover
 * code text and the validation option. The forensic cases cover filters, reuse of earlier results
 * after the frames are gone, packets holding several frames, newest-first ordering of a long-lived
 * object, and the older Search entry point. At, Analytics and Frame build the analytics XML the
 * temporary sites hold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Telvonex.SearchAgents.ForensicSearch;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;
using Xunit;

namespace SearchAgents.Tests
{
    /// <summary>
    /// The three searches, run through the plug-in definition as the host joins it, on the example's site folder.
    /// </summary>
    public class SearchJobTests
    {
        [Fact]
        public void LicencePlateSearch_ByPlateText_GivesOneResultPerCarWithItsProperties()
        {
            // Lower-case "abc" finds "ABC123", so the plate filter here ignores case.
            var host = new Host("LpvSearchAgentPlugin").Set("License plate", v => ((LicensePlateFilterValue)v).LicensePlate = "abc");

            var result = Assert.Single(host.Run("Gate"));

            Assert.Equal("ABC123", result.Title);
            Assert.Equal("Gate", result.Item.Name);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 1, DateTimeKind.Utc), result.TriggerTime);
            var properties = Host.Properties(result);
            // Properties are keyed by their display title, as Host.Properties builds them.
            Assert.Equal("SWE", properties["Country"]);
            Assert.Equal("Dark blue", properties["Vehicle color"]);
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void LicencePlateSearch_CountryFilter_UsesEachAppsOwnValue()
        {
            var host = new Host("LpvSearchAgentPlugin");
            // The option id comes from the filter's own configuration, as the edit control reads
            // it.
            host.SetOptions("Country", host.OptionId("Country", "Germany"));
            Assert.Equal(new[] { "DEF456" }, host.Run("Gate").Select(r => r.Title));

            // Setting the option again replaces the earlier value, since Set writes a single value
            // for the filter.
            host.SetOptions("Country", host.OptionId("Country", "Sweden"));
            Assert.Equal(new[] { "ABC123" }, host.Run("Gate").Select(r => r.Title));
        }

        [Fact]
        public void LicencePlateSearch_CameraWithoutMetadata_ShowsTheConfigurationWarning()
        {
            var host = new Host("LpvSearchAgentPlugin");

            // The Lobby camera yields no results; instead the agent shows the warning checked
            // below.
            Assert.Empty(host.Run("Lobby"));

            Assert.Contains(host.Notifications, n => n.Contains("None of the selected cameras has a metadata device"));
        }

        [Fact]
        public void ContainerSearch_ByCodeAndByValidation()
        {
            var host = new Host("ContainerSearchAgentPlugin");
            // With no filters set both containers at the Harbour camera are found.
            Assert.Equal(2, host.Run("Harbour").Count);

            host.Set("Container code", v => ((StringFilterValue)v).Text = "mscu");
            var result = Assert.Single(host.Run("Harbour"));
            Assert.Equal("Owner and control digit verified", Host.Properties(result)["Validation"]);

            // Passing null clears the code filter, so only the validation option narrows the next
            // run.
            host.Search.SearchCriteria.SetFilterValues(host.Filter("Container code"), null);
            host.SetOptions("Validation", host.OptionId("Validation", "Unverified"));
            Assert.Equal(new[] { "TGHU7654321" }, host.Run("Harbour").Select(r => r.Title));
        }

        [Fact]
        public void ForensicSearch_FindsObjectsAndEachFilterNarrowsThem()
        {
            var host = new Host("ForensicSearchAgentPlugin");
            var all = host.Run("Parking");
            Assert.Equal(new[] { "Human (#1)", "Vehicle (#2)" }, all.Select(r => r.Title).OrderBy(t => t));
            var human = Host.Properties(all.First(r => r.Title.StartsWith("Human")));
            Assert.Equal("Human (90%)", human["Object classification"]);
            Assert.Equal("5.0 x 25.0", human["Max size (%)"]);

            // Filtering on the left direction leaves only the vehicle.
            host.SetOptions("Object direction", ForensicSearchFilterList.DirectionLeftId);
            Assert.Equal(new[] { "Vehicle (#2)" }, host.Run("Parking").Select(r => r.Title));
        }

        [Fact]
        public void ForensicSearch_RepeatedOverTheSameCameras_UsesTheCache()
        {
            // With no frames the new site has an empty metadata folder for Parking; the sample's
            // frames for the same device id are copied into it.
            var site = Host.SiteWithFrames("Parking");
            var source = Path.Combine(Host.SampleSite, "metadata");
            var target = Directory.GetDirectories(Path.Combine(site, "metadata")).Single();
            foreach (var file in Directory.GetFiles(Path.Combine(source, Path.GetFileName(target))))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            var host = new Host("ForensicSearchAgentPlugin", site);
            Assert.Equal(2, host.Run("Parking").Count);

            // Once the frames are deleted, the second count of 2 can only come from what the first
            // run of the same host kept.
            Directory.Delete(target, true);

            Assert.Equal(2, host.Run("Parking").Count);
        }

        [Fact]
        public void ForensicSearch_ReadsEveryFrameOfAnAnalyticsPacket()
        {
            // Each non-empty packet carries two frames, one per object id; the first packet is
            // empty.
            var site = Host.SiteWithFrames("Parking",
                (At(0), Analytics()),
                (At(1), Analytics(Frame(1, "-0.9"), Frame(2, "0.5"))),
                (At(3), Analytics(Frame(1, "-0.7"), Frame(2, "0.3"))));
            var host = new Host("ForensicSearchAgentPlugin", site);

            // Both objects are found, so every frame of a packet is read, and the empty packet
            // raises no error.
            Assert.Equal(new[] { "Human (#1)", "Human (#2)" }, host.Run("Parking").Select(r => r.Title).OrderBy(t => t));
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void ForensicSearch_NewestFirst_KeepsAnObjectSeenOverMoreThanTenMinutes()
        {
            // One object, id 1, seen in four packets six minutes apart, 18 minutes in all.
            var site = Host.SiteWithFrames("Parking",
                (At(0), Analytics(Frame(1, "-0.9"))), (At(360), Analytics(Frame(1, "-0.7"))),
                (At(720), Analytics(Frame(1, "-0.5"))), (At(1080), Analytics(Frame(1, "-0.3"))));
            var host = new Host("ForensicSearchAgentPlugin", site) { SortOrder = SearchSortOrder.StartTimeDescending };

            // Searched newest first, the object still gives one result whose BeginTime is its
            // first sighting.
            var result = Assert.Single(host.Run("Parking"));
            Assert.Equal(At(0), result.BeginTime);
        }

        [Fact]
        public void ForensicSearch_ThroughTheOlderSearchForm()
        {
            SiteFolder.Open(Host.SampleSite);
            var search = new OlderFormSearch();
            var results = new List<SearchResultData>();
            search.SearchResultsReady += (s, e) => results.AddRange(e.Results);

            search.Run(Configuration.Instance.GetItemsByKind(Kind.Camera).Where(c => c.Name == "Parking"));

            Assert.Equal(2, results.Count);
        }

        /// <summary>
        /// Seconds after a fixed 10:00 UTC, used for the frame file names.
        /// </summary>
        private static DateTime At(int seconds) => new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);

        private static string Analytics(params string[] frames) =>
            "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\"><tt:VideoAnalytics>" + string.Concat(frames) + "</tt:VideoAnalytics></tt:MetadataStream>";

        /// <summary>
        /// Every frame carries the same UtcTime whatever file it lands in; only the file name times
        /// differ. Each object is a Human at likelihood 0.9.
        /// </summary>
        private static string Frame(int id, string left) =>
            $"<tt:Frame UtcTime=\"2026-12-01T10:00:00Z\"><tt:Object ObjectId=\"{id}\"><tt:Appearance><tt:Shape><tt:BoundingBox left=\"{left}\" top=\"0.2\" right=\"{left}\" bottom=\"-0.3\"/></tt:Shape>" +
            "<tt:Class><tt:ClassCandidate><tt:Type>Human</tt:Type><tt:Likelihood>0.9</tt:Likelihood></tt:ClassCandidate></tt:Class></tt:Appearance></tt:Object></tt:Frame>";

        /// <summary>
        /// A client that starts the search through the older Search(sessionId, from, to, items) form.
        /// </summary>
        private class OlderFormSearch : ForensicSearchDefinition
        {
            public OlderFormSearch() : base(new SearchScope())
            {
            }

            /// <summary>
            /// Calls the base class's Search overload with session id, time range and items, across
            /// the same century-wide range Host.Run uses.
            /// </summary>
            public void Run(IEnumerable<Item> items) => Search(Guid.NewGuid(), new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc), items, CancellationToken.None);
        }
    }
}
