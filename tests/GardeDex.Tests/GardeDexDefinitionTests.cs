/*
 * Checks that Init on the plug-in definition finds exactly one door station in a site that also
 * holds a plain camera. The test then checks the station's model and devices, that call monitoring
 * started on its metadata item, and that a Call History toolbar item was added.
 */
using System;
using System.IO;
using System.Linq;
using Telvonex.GardeDex;
using Telvonex.GardeDex.Client;
using Telvonex.GardeDex.Vapix;
using VideoOS.Platform;
using Xunit;

namespace GardeDex.Tests
{
    public class GardeDexDefinitionTests
    {
        /// <summary>
        /// A door station (hardware of a door station model with its camera and devices) and a plain camera.
        /// </summary>
        private const string Site = @"{
  ""user"": ""OFFICE\\operator"",
  ""servers"": [ { ""id"": ""e0000000-0000-4000-8000-000000000001"", ""name"": ""Recording Server 1"", ""uri"": ""http://127.0.0.1:7563/"" } ],
  ""items"": [
    { ""id"": ""e0000000-0000-4000-8000-000000000010"", ""kind"": ""Hardware"", ""name"": ""Door station"", ""address"": ""http://127.0.0.1:18095/"", ""model"": ""A8004-VE"" },
    { ""id"": ""e0000000-0000-4000-8000-000000000011"", ""kind"": ""Camera"", ""name"": ""Entrance"", ""parent"": ""e0000000-0000-4000-8000-000000000010"" },
    { ""id"": ""e0000000-0000-4000-8000-000000000012"", ""kind"": ""Metadata"", ""name"": ""Entrance metadata"", ""parent"": ""e0000000-0000-4000-8000-000000000010"" },
    { ""id"": ""e0000000-0000-4000-8000-000000000013"", ""kind"": ""Speaker"", ""name"": ""Entrance speaker"", ""parent"": ""e0000000-0000-4000-8000-000000000010"" },
    { ""id"": ""e0000000-0000-4000-8000-000000000014"", ""kind"": ""Output"", ""name"": ""Door lock"", ""parent"": ""e0000000-0000-4000-8000-000000000010"", ""properties"": { ""Channel"": ""0"" } },
    { ""id"": ""e0000000-0000-4000-8000-000000000020"", ""kind"": ""Hardware"", ""name"": ""Parking camera"", ""address"": ""http://127.0.0.1:18096/"", ""model"": ""Q1615-LE"" },
    { ""id"": ""e0000000-0000-4000-8000-000000000021"", ""kind"": ""Camera"", ""name"": ""Parking"", ""parent"": ""e0000000-0000-4000-8000-000000000020"" }
  ]
}";

        [Fact]
        public void InitFindsTheDoorStationAndStartsItsCallMonitoring()
        {
            // Each run uses its own folder, which the finally block deletes.
            var folder = Path.Combine(Path.GetTempPath(), "gardedex-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "site.json"), Site);
            // The site must be open before Init, which finds the door stations in it.
            SiteFolder.Open(folder);
            var definition = new GardeDexDefinition();
            definition.Init();
            try
            {
                // Only the Door station hardware is listed; the Parking hardware beside it is left
                // out.
                var station = Assert.Single(GardeDexDefinition.GetDoorStationInfo(false));
                Assert.Equal(DefinitionError.NoError, GardeDexDefinition.GetError());
                Assert.True(GardeDexDefinition.GetEnableDoorStationSupport());
                // The model string A8004-VE maps to CameraModel.A8004.
                Assert.Equal(CameraModel.A8004, station.Model);
                Assert.Equal("Entrance", Assert.Single(station.Cameras).Name);
                Assert.Equal("Entrance metadata", station.Metadata.Name);
                Assert.Equal("Door lock", Assert.Single(station.Outputs).Name);
                // The site has a speaker but no microphone item, so Microphone is null while
                // ConfigurationError still reads NoErrorsFound.
                Assert.Null(station.Microphone);
                Assert.Equal(ConfigurationError.NoErrorsFound, station.ConfigurationError);
                // Init has already registered a call state service for the station's metadata
                // item.
                Assert.True(MetadataCallStateMonitor.TryGetCallStateService(station.Metadata, out _));
                Assert.Equal("Call History", definition.WorkSpaceToolbarPlugins.Single().Name);
            }
            finally
            {
                // Close runs even when an assertion fails, so monitoring started by Init is shut
                // down before the folder is deleted.
                definition.Close();
                Directory.Delete(folder, true);
            }
        }
    }
}
