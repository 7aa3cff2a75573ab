// Example that plays the host client's part (not the real client): the search workspace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;
using Telvonex.SearchAgents.Filters;

namespace SmartClient
{
    public static class Searches
    {
        /// <summary>
        /// Runs the chosen search agent as the client's search workspace does and prints each result, notification and
        /// error. Returns the results of the last run.
        /// </summary>
        public static List<SearchResultData> Run(PluginDefinition definition, Options options)
        {
            var agents = definition.SearchAgentPlugins;
            agents.ForEach(a => a.Init());
            var keyword = options.Positional.FirstOrDefault() ?? "lpv";
            var agent = agents.FirstOrDefault(a => a.GetType().Name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ArgumentException("no search agent " + keyword);
            Console.WriteLine($"Search agent: {agent.Name} ({agent.SearchFilterCategory.Name})");

            var search = agent.CreateSearchDefinition(new SearchScope());
                        var results = new List<SearchResultData>();
            search.SearchResultsReady += (s, e) => { results.AddRange(e.Results); e.Results.ToList().ForEach(Print); };
            search.ErrorOccurred += (s, e) => Console.WriteLine($"[search error] {e.Error.ErrorType}: {e.Error.Message}");

            var cameras = options.GetAll("camera").Select(n => Program.FindItem(n, Kind.Camera)).ToList();
            SetFilters(search, agent.SearchFilterCategory, options, cameras);
            var from = Program.ParseTime(options.Get("from") ?? "2000-01-01");
            var to = Program.ParseTime(options.Get("to") ?? "2100-01-01");
            int repeat = int.Parse(options.Get("repeat") ?? "1");
            for (int run = 1; run <= repeat; run++)
            {
                results.Clear();
                Console.WriteLine($"--- search {run}: {from:u} .. {to:u}, cameras: {string.Join(", ", cameras.Select(c => c.Name))}");
                search.StartSearch(new SearchInput(Guid.NewGuid(), from, to, cameras), CancellationToken.None);
                Console.WriteLine($"--- {results.Count} result(s)");
            }
            return results;
        }

        private static void SetFilters(SearchDefinition search, SearchFilterCategory category, Options options, List<Item> cameras)
        {
            var plate = options.Get("plate");
            if (plate != null)
            {
                var plateFilter = category.Filters.First(f => f.CreateValue() is LicensePlateFilterValue);
                search.SearchCriteria.SetFilterValues(plateFilter, new[] { new LicensePlateFilterValue { LicensePlate = plate } });
            }
            foreach (var setting in options.GetAll("filter"))
            {
                var parts = setting.Split(new[] { '=' }, 2);
                var filter = category.Filters.FirstOrDefault(f => string.Equals(Regex.Replace(f.Name, @"^\d+\. ", ""), parts[0], StringComparison.OrdinalIgnoreCase)
                                                               || string.Equals(f.Name, parts[0], StringComparison.OrdinalIgnoreCase))
                    ?? throw new ArgumentException("no filter " + parts[0] + "; filters: " + string.Join(", ", category.Filters.Select(f => f.Name)));
                search.SearchCriteria.SetFilterValues(filter, new[] { CreateValue(filter, parts[1], cameras.FirstOrDefault()) });
            }
        }

        /// <summary>
        /// Fills a filter value from text as the client's filter editors would: a text, option names separated by
        /// ';', a number, a range "low..high", or a region "left,top,right,bottom" (0 to 1) on the first camera.
        /// </summary>
        public static FilterValueBase CreateValue(SearchFilter filter, string text, Item camera)
        {
            var value = filter.CreateValue();
            switch (value)
            {
                case StringFilterValue s:
                    s.Text = text;
                    break;
                case SelectionFilterValue selection:
                    // The plug-in's own tag filter editor reads its options from its own configuration type.
                    var configuration = filter.GetFilterConfiguration();
                    var items = configuration is TagFilterConfiguration tags ? tags.Items.ToDictionary(o => o.Id, o => o.Description)
                        : ((ListSelectionFilterConfiguration)configuration).Items;
                    selection.SetSelectedIds(text.Split(';').Select(name => items.First(i => string.Equals(i.Value, name, StringComparison.OrdinalIgnoreCase)).Key));
                    break;
                case DoubleRangeFilterValue range:
                    var bounds = text.Split(new[] { ".." }, StringSplitOptions.None);
                    range.Low = double.Parse(bounds[0], CultureInfo.InvariantCulture);
                    range.High = double.Parse(bounds[1], CultureInfo.InvariantCulture);
                    break;
                case DoubleFilterValue number:
                    number.Value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case RegionSelectionFilterValue region:
                    var r = text.Split(',').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
                    var mask = new StringBuilder();
                    for (int y = 0; y < 32; y++)
                        for (int x = 0; x < 32; x++)
                            mask.Append(x >= r[0] * 32 && x < r[2] * 32 && y >= r[1] * 32 && y < r[3] * 32 ? '0' : '1');
                    region.Selections.Add(new RegionSelection { Item = camera, Mask = mask.ToString(), Size = new System.Drawing.Size(32, 32) });
                    break;
            }
            return value;
        }

        public static void Print(SearchResultData result)
        {
            Console.WriteLine($"Result \"{result.Title}\" camera {result.Item?.Name ?? "<none>"}: begin {result.BeginTime:o}, trigger {result.TriggerTime:o}, end {result.EndTime:o}");
            foreach (var property in result.GetCachedPropertiesAsync(CancellationToken.None).Result)
                Console.WriteLine($"    {property.Title}: {property.Value}");
            foreach (var shape in result.GetCachedBoundingShapesAsync(CancellationToken.None).Result ?? new List<VideoOS.Platform.Search.Results.BoundingShape>())
                Console.WriteLine($"    {shape.GetType().Name} x {shape.X:0.###} y {shape.Y:0.###} w {shape.Width:0.###} h {shape.Height:0.###}");
        }
    }
}
