/*
 * Drives a search agent the way the host client would, for the tests. The constructor opens a site
 * folder, builds the plug-in definition and picks one agent by class name. It then routes the
 * search's results, its errors and the messages shown to the user into three lists. Set,
 * SetOptions and OptionId write filter values into the search criteria. Run clears Results, starts
 * a search over named cameras and returns a copy of what the events gathered. SiteWithFrames and
 * Event build throwaway site folders and metadata XML, so a test decides exactly which frames a
 * search reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Telvonex.SearchAgents;
using Telvonex.SearchAgents.Filters;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace SearchAgents.Tests
{
    /// <summary>
    /// Plays the host's part in the tests: opens a site folder, loads the plug-in definition and runs a search agent
    /// the way the client does.
    /// </summary>
    internal class Host
    {
        public static readonly string RepositoryRoot = FindRoot();

        public static string SampleSite => Path.Combine(RepositoryRoot, "stubs", "SmartClient", "site");

        /// <summary>
        /// Filled by the SearchResultsReady handler hooked in the constructor and emptied at the
        /// start of every Run.
        /// </summary>
        public List<SearchResultData> Results { get; } = new List<SearchResultData>();

        public List<string> Errors { get; } = new List<string>();

        public List<string> Notifications { get; } = new List<string>();

        public SearchAgentPlugin Agent { get; }

        public SearchDefinition Search { get; }

        /// <summary>
        /// Copied into each SearchInput that Run builds; if never set, the enum's default value is
        /// used.
        /// </summary>
        public SearchSortOrder SortOrder { get; set; }

        public Host(string agentTypeName, string site = null)
        {
            // Run later finds cameras through Configuration.Instance, so the site opened here must
            // hold every camera name the test passes.
            SiteFolder.Open(site ?? SampleSite);
            var definition = new SearchAgentsDefinition();
            definition.Init();
            // Matches the exact runtime class name; First throws if no agent of that name exists.
            Agent = definition.SearchAgentPlugins.First(a => a.GetType().Name == agentTypeName);
            Agent.Init();
            Search = Agent.CreateSearchDefinition(new SearchScope());
            Search.SearchResultsReady += (s, e) => Results.AddRange(e.Results);
            Search.ErrorOccurred += (s, e) => Errors.Add(e.Error.Message);
            // Messages the agent shows to the user, such as configuration warnings, are collected
            // here for tests to match by text.
            SmartClientMessages.Shown += (s, m) => Notifications.Add(m.Text);
        }

        /// <summary>
        /// Matches on the end of the filter name, so a short name like "Country" finds a longer
        /// full name; the first match wins and none throws.
        /// </summary>
        public SearchFilter Filter(string name) => Agent.SearchFilterCategory.Filters.First(f => f.Name.EndsWith(name));

        /// <summary>
        /// Creates a fresh value, lets the caller fill it, then replaces whatever the criteria held
        /// for that filter with this one value; returning this allows chaining after the
        /// constructor.
        /// </summary>
        public Host Set(string filterName, Action<FilterValueBase> fill)
        {
            var filter = Filter(filterName);
            var value = filter.CreateValue();
            fill(value);
            Search.SearchCriteria.SetFilterValues(filter, new[] { value });
            return this;
        }

        /// <summary>
        /// The id of a selection filter's option, read as the filter's edit control reads it.
        /// </summary>
        public Guid OptionId(string filterName, string description)
        {
            var configuration = Filter(filterName).GetFilterConfiguration();
            // Tag filters are matched on Description and yield the option's Id; any other
            // configuration is cast to a list selection, matched on Value and yields its Key, so a
            // third configuration type throws InvalidCastException.
            return configuration is TagFilterConfiguration tags ? tags.Items.First(o => o.Description == description).Id
                : ((ListSelectionFilterConfiguration)configuration).Items.First(i => i.Value == description).Key;
        }

        public Host SetOptions(string filterName, params Guid[] ids) => Set(filterName, v => ((SelectionFilterValue)v).SetSelectedIds(ids));

        public List<SearchResultData> Run(params string[] cameraNames)
        {
            Results.Clear();
            // The Select is lazy, so names are resolved only when StartSearch enumerates the
            // cameras; an unknown name throws then.
            var cameras = cameraNames.Select(n => Configuration.Instance.GetItemsByKind(Kind.Camera).First(c => c.Name == n));
            // The search spans a century of UTC time, so every frame the test sites hold falls
            // inside it.
            Search.StartSearch(new SearchInput(Guid.NewGuid(), new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc), cameras) { SortOrder = SortOrder }, CancellationToken.None);
            // Copied right after StartSearch returns, so only results raised before it returns are
            // counted, and a later Run's Clear cannot change this list.
            return Results.ToList();
        }

        /// <summary>
        /// Blocks on the async call and keys by property title; two properties with the same title
        /// would make ToDictionary throw.
        /// </summary>
        public static Dictionary<string, string> Properties(SearchResultData result) =>
            result.GetCachedPropertiesAsync(CancellationToken.None).Result.ToDictionary(p => p.Title, p => p.Value);

        /// <summary>
        /// A copy of the sample site whose metadata device of the given camera holds only the frames given.
        /// </summary>
        public static string SiteWithFrames(string cameraName, params (DateTime time, string xml)[] frames)
        {
            // A new GUID in "N" form gives each call its own folder, so tests never share frame
            // files.
            var site = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(site);
            // Only site.json is copied, so the new site has no recorded metadata apart from the
            // frames written below.
            File.Copy(Path.Combine(SampleSite, "site.json"), Path.Combine(site, "site.json"));
            SiteFolder.Open(site);
            var camera = Configuration.Instance.GetItemsByKind(Kind.Camera).First(c => c.Name == cameraName);
            // Frames are read from a folder named after the object id of the camera's first
            // related metadata device.
            var folder = Path.Combine(site, "metadata", DeviceItem.GetFirstRelatedMetadataDevice(camera).FQID.ObjectId.ToString());
            Directory.CreateDirectory(folder);
            foreach (var (time, xml) in frames)
                File.WriteAllText(Path.Combine(folder, time.ToString("yyyyMMdd'T'HHmmssfff") + "Z.xml"), xml);
            return site;
        }

        /// <summary>
        /// Builds a one-event metadata stream with the topic placed under a fixed prefix, the time
        /// in round-trip "o" form and one SimpleItem per name/value pair; values are inserted
        /// unescaped, so they must already be valid attribute text.
        /// </summary>
        public static string Event(string topic, DateTime time, params (string name, string value)[] data) =>
            "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\"><tt:Event><wsnt:NotificationMessage>" +
            $"<wsnt:Topic>tnsaxis:CameraApplicationPlatform/{topic}</wsnt:Topic><wsnt:Message><tt:Message UtcTime=\"{time:o}\" PropertyOperation=\"Changed\">" +
            "<tt:Source><tt:SimpleItem Name=\"channel\" Value=\"1\"/></tt:Source><tt:Data>" +
            string.Concat(data.Select(d => $"<tt:SimpleItem Name=\"{d.name}\" Value=\"{d.value}\"/>")) +
            "</tt:Data></tt:Message></wsnt:Message></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>";

        /// <summary>
        /// Runs once when the class loads; First throws if the test assembly carries no
        /// "RepositoryRoot" metadata attribute.
        /// </summary>
        private static string FindRoot() => Path.GetFullPath(typeof(Host).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
            .Cast<System.Reflection.AssemblyMetadataAttribute>().First(a => a.Key == "RepositoryRoot").Value);
    }
}
