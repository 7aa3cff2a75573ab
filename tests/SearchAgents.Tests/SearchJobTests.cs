using System;
using System.IO;
using System.Linq;
using Telvonex.SearchAgents.ForensicSearch;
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
            var host = new Host("LpvSearchAgentPlugin").Set("License plate", v => ((LicensePlateFilterValue)v).LicensePlate = "abc");

            var result = Assert.Single(host.Run("Gate"));

            Assert.Equal("ABC123", result.Title);
            Assert.Equal("Gate", result.Item.Name);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 1, DateTimeKind.Utc), result.TriggerTime);
            var properties = Host.Properties(result);
            Assert.Equal("SWE", properties["Country"]);
            Assert.Equal("Dark blue", properties["Vehicle color"]);
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void LicencePlateSearch_CountryFilter_UsesEachAppsOwnValue()
        {
            var host = new Host("LpvSearchAgentPlugin");
            host.SetOptions("Country", host.OptionId("Country", "Germany"));
            Assert.Equal(new[] { "DEF456" }, host.Run("Gate").Select(r => r.Title));

            host.SetOptions("Country", host.OptionId("Country", "Sweden"));
            Assert.Equal(new[] { "ABC123" }, host.Run("Gate").Select(r => r.Title));
        }

        [Fact]
        public void LicencePlateSearch_CameraWithoutMetadata_ShowsTheConfigurationWarning()
        {
            var host = new Host("LpvSearchAgentPlugin");

            Assert.Empty(host.Run("Lobby"));

            Assert.Contains(host.Notifications, n => n.Contains("None of the selected cameras has a metadata device"));
        }

        [Fact]
        public void ContainerSearch_ByCodeAndByValidation()
        {
            var host = new Host("ContainerSearchAgentPlugin");
            Assert.Equal(2, host.Run("Harbour").Count);

            host.Set("Container code", v => ((StringFilterValue)v).Text = "mscu");
            var result = Assert.Single(host.Run("Harbour"));
            Assert.Equal("Owner and control digit verified", Host.Properties(result)["Validation"]);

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

            host.SetOptions("Object direction", ForensicSearchFilterList.DirectionLeftId);
            Assert.Equal(new[] { "Vehicle (#2)" }, host.Run("Parking").Select(r => r.Title));
        }

        [Fact]
        public void ForensicSearch_RepeatedOverTheSameCameras_UsesTheCache()
        {
            var site = Host.SiteWithFrames("Parking");
            var source = Path.Combine(Host.SampleSite, "metadata");
            var target = Directory.GetDirectories(Path.Combine(site, "metadata")).Single();
            foreach (var file in Directory.GetFiles(Path.Combine(source, Path.GetFileName(target))))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            var host = new Host("ForensicSearchAgentPlugin", site);
            Assert.Equal(2, host.Run("Parking").Count);

            Directory.Delete(target, true);

            Assert.Equal(2, host.Run("Parking").Count);
        }
    }
}
