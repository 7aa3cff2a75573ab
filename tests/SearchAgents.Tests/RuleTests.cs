/*
 * Checks the rules underneath the searches in isolation: TimeRange arithmetic, Condition and
 * EventRule matching, grouping of licence plate reads by car, which apps a set of active filters
 * allows, and the motion mask. Most tests build their inputs in memory. The grouping test writes
 * frames to a temporary site and runs both the agent through Host and the event searcher directly.
 * It checks the result list as well as the times the searcher reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.SearchAgents;
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Lpv;
using Telvonex.SearchAgents.Metadata;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;
using Xunit;

namespace SearchAgents.Tests
{
    /// <summary>
    /// The rules the searches rest on: time ranges, event conditions and rules, best-read grouping, filter/app
    /// compatibility and region masks.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Every time is UTC on one fixed day, because TimeRange rejects mixed kinds.
        /// </summary>
        private static DateTime At(int hour, int minute = 0, int second = 0) => new DateTime(2026, 12, 1, hour, minute, second, DateTimeKind.Utc);

        [Fact]
        public void TimeRange_SubtractsOnlyAtEitherEndAndMergesOnlyTouchingRanges()
        {
            var range = new TimeRange(At(10), At(12));

            // Subtracting a range that overlaps the start keeps the later part, 11:00 to 12:00.
            Assert.Equal(new TimeRange(At(11), At(12)), range - new TimeRange(At(9), At(11)));
            Assert.Equal(new TimeRange(At(10), At(11)), range - new TimeRange(At(11), At(13)));
            // A range covering both ends leaves an empty range rather than throwing.
            Assert.True((range - new TimeRange(At(9), At(13))).IsEmpty);
            // Cutting 10:30 to 11:00 out of the middle would leave two pieces, so it throws.
            Assert.Throws<ArgumentException>(() => range - new TimeRange(At(10, 30), At(11)));
            // Ranges that share an end point join; a one-second gap makes the addition throw.
            Assert.Equal(new TimeRange(At(10), At(13)), range + new TimeRange(At(12), At(13)));
            Assert.Throws<ArgumentException>(() => range + new TimeRange(At(12, 0, 1), At(13)));
            // Reversed ends give an empty range, not an exception.
            Assert.True(new TimeRange(At(12), At(10)).IsEmpty);
            Assert.Throws<ArgumentException>(() => new TimeRange(At(10), DateTime.SpecifyKind(At(12), DateTimeKind.Local)));
        }

        [Fact]
        public void Condition_MatchesAtTheStartOrAnywhereWhenPartial()
        {
            var data = new SimpleItemList { Items = new List<SimpleItem> { new SimpleItem { Name = "text", Value = "XABC123" } } };

            // Together the cases pin both flags on "XABC123". With neither flag, "abc" and "ABC"
            // both fail, because matching starts at the value's first character and is
            // case-sensitive. The third argument lets "ABC" match anywhere, and the fourth ignores
            // case. A list matches when any of its values does; here "xab" matches at the start,
            // ignoring case.
            Assert.False(new Condition("text", "abc").MatchAny(data));
            Assert.False(new Condition("text", "ABC").MatchAny(data));
            Assert.True(new Condition("text", "ABC", true).MatchAny(data));
            Assert.True(new Condition("text", "abc", true, true).MatchAny(data));
            Assert.True(new Condition("text", new List<string> { "Y", "xab" }, false, true).MatchAny(data));
            // A condition on an item name the data lacks does not match.
            Assert.False(new Condition("plate", "X").MatchAny(data));
        }

        [Fact]
        public void EventRule_MatchesTheTopicAndAllConditionsButNoInitialState()
        {
            var rule = new EventRule("LPR", "topic/A", null, new[] { new Condition("text", "AB") });
            SimpleEvent Event(string topic, string operation, string text) => new SimpleEvent
            {
                Topic = topic,
                PropertyOperation = operation,
                Data = new SimpleItemList { Items = new List<SimpleItem> { new SimpleItem { Name = "text", Value = text } } }
            };

            Assert.True(rule.Match(Event("topic/A", "Changed", "AB1")));
            // An "Initialized" event is rejected even with the right topic and data, so initial
            // state never counts as a match.
            Assert.False(rule.Match(Event("topic/A", "Initialized", "AB1")));
            Assert.False(rule.Match(Event("topic/B", "Changed", "AB1")));
            Assert.False(rule.Match(Event("topic/A", "Changed", "CD1")));
            // A rule with null conditions matches any data on its topic.
            Assert.True(new EventRule("any", "topic/A", null, null).Match(Event("topic/A", "Changed", "CD1")));
        }

        [Fact]
        public async Task LicencePlateSearch_GroupsReadsOfOneCarIntoItsBestRead()
        {
            // Car 5 is read three times with growing text and car 6 once; two reads come from a
            // topic without a carID; the last frame holds an event with an empty message.
            var site = Host.SiteWithFrames("Gate",
                (At(8, 0, 1), Host.Event("VMMCR", At(8, 0, 1), ("carID", "5"), ("text", "AB1"))),
                (At(8, 0, 2), Host.Event("VMMCR", At(8, 0, 2), ("carID", "5"), ("text", "AB12"))),
                (At(8, 0, 3), Host.Event("VMMCR", At(8, 0, 3), ("carID", "5"), ("text", "AB123"))),
                (At(8, 0, 4), Host.Event("VMMCR", At(8, 0, 4), ("carID", "6"), ("text", "CD456"))),
                (At(8, 0, 5), Host.Event("ALPV.AllPlates", At(8, 0, 5), ("text", "EF789"))),
                (At(8, 0, 6), Host.Event("ALPV.AllPlates", At(8, 0, 6), ("text", "EF789"))),
                (At(8, 0, 7), "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\">" +
                    "<tt:Event><wsnt:NotificationMessage><wsnt:Message/></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>"));

            var host = new Host("LpvSearchAgentPlugin", site);
            var results = host.Run("Gate").OrderBy(r => r.TriggerTime).ToList();

            // The three reads of car 5 become one result, "AB123"; the two reads without a carID
            // stay separate even with the same text, and the empty event adds nothing.
            Assert.Equal(new[] { "AB123", "CD456", "EF789", "EF789" }, results.Select(r => r.Title));
            // The grouped result keeps the time of the car's first read.
            Assert.Equal(At(8, 0, 1), results[0].TriggerTime);
            // The empty event frame is skipped without raising an error.
            Assert.Empty(host.Errors);

            // Read oldest first, the best read of a car also keeps the time the car was first seen.
            var searcher = new LpvEventSearcher(LpvAcapList.GetList()) { EventRules = LpvAcapList.GetList().Select(a => new EventRule("LPR", a.EventTopic, null, null)).ToList() };
            var matches = new List<(string text, DateTime time)>();
            searcher.OnMatch += (s, e) => matches.Add((e.SimpleItems.First(i => i.Name == "text").Value, e.Timestamp));
            // Host already opened the temporary site, so this lookup finds the metadata device
            // holding the frames written above.
            var gate = DeviceItem.GetFirstRelatedMetadataDevice(Configuration.Instance.GetItemsByKind(Kind.Camera).First(c => c.Name == "Gate"));
            await searcher.StartAsync(new SearchParameters(new List<Item> { gate }, new TimeRange(At(0), At(23)), true));
            Assert.Equal(At(8, 0, 1), matches.Single(m => m.text == "AB123").time);
        }

        [Fact]
        public void FilterService_LeavesOutAppsThatCannotExpressAnActiveFilter()
        {
            var service = new FilterService();
            var lpvFilters = CustomLpvSearchFilterList.GetList();
            var color = lpvFilters.Where(f => f.FilterType == SearchFilterType.Color).ToList();
            var country = lpvFilters.Where(f => f.FilterType == SearchFilterType.Country).ToList();

            // Only the first app can express a color filter; a country filter is accepted by two
            // apps, listed in this order.
            Assert.Equal(new[] { "VMMCR" }, LpvAcapList.GetList().Where(a => service.IsAcapCompatible(a, color)).Select(a => a.EventTopic.Split('/').Last()));
            Assert.Equal(new[] { "VMMCR", "ALPRv2" }, LpvAcapList.GetList().Where(a => service.IsAcapCompatible(a, country)).Select(a => a.EventTopic.Split('/').Last()));
            // With no active filters every app is compatible.
            Assert.All(LpvAcapList.GetList(), a => Assert.True(service.IsAcapCompatible(a, new List<CustomSearchFilter>())));
            Assert.Equal("Validation", service.GetMetadataKey(ContainerAcapList.GetList().Single(), SearchFilterType.Validation));
            // With no value set in the criteria the country filter yields no strings for that app
            // type.
            Assert.Empty(service.GetFilterStringValues(new SearchCriteria(), country[0], AcapType.Vaxtor));

            // Filters are equal by their Id alone, in hashed collections too.
            Assert.Contains(new TextSearchFilter { Id = country[0].Id, FilterType = SearchFilterType.Color }, new HashSet<CustomSearchFilter>(country));
        }

        [Fact]
        public void MotionMask_MatchesOnlySelectedCellsAndChecksTheSelectionSize()
        {
            // One motion area in the top-left corner of the normalised frame.
            var mask = new MotionMask();
            mask.AddMotionArea(new Rectangle(0.0, 0.0, 0.25, 0.25));
            // Builds a 32 by 32 mask text in which cells whose column index is below right × 32
            // get '0' and the rest '1'; right 0.5 gives '0' in columns 0 to 15.
            RegionSelection Region(double right, int width = 32, int height = 32)
            {
                var text = new StringBuilder();
                for (int i = 0; i < 32 * 32; i++)
                    text.Append(i % 32 < right * 32 ? '0' : '1');
                return new RegionSelection { Mask = text.ToString(), Size = new System.Drawing.Size(width, height) };
            }

            // The top-left area matches when the left half holds '0', but not when every cell is
            // '1', so '0' marks the cells that count.
            Assert.True(mask.IsMatchingRegionSelection(Region(0.5)));
            Assert.False(mask.IsMatchingRegionSelection(Region(0)));
            // The mask text is always 1024 characters, so a Size other than 32 by 32 disagrees
            // with it and throws.
            Assert.Throws<ArgumentException>(() => mask.IsMatchingRegionSelection(Region(0.5, 32, 16)));
            Assert.Throws<ArgumentException>(() => mask.IsMatchingRegionSelection(Region(0.5, 16, 32)));
            Assert.Throws<ArgumentException>(() => mask.IsMatchingRegionSelection(Region(0.5, 16, 16)));
        }
    }
}
