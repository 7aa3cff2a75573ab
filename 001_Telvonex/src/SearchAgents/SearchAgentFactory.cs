/*
 * Creates the plugin instances offered to the platform search: search agents, filter edit controls
 * and a report toolbar action, fresh on each call.
 */
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.ForensicSearch;
using Telvonex.SearchAgents.Lpv;
using Telvonex.SearchAgents.UI;
using System.Collections.Generic;
using Telvonex.SearchAgents.Toolbar;
using Telvonex.OptimizerCommon;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{
    public class SearchAgentFactory
    {
        public static IEnumerable<SearchAgentPlugin> CreateSearchAgentPlugins()
        {
            var result = new List<SearchAgentPlugin>
            {
                new LpvSearchAgentPlugin(),
                new ContainerSearchAgentPlugin(),
            };
            // The forensic search agent is added only if its feature flag is on at call time,
            // after the two agents that are always present.
            if (FeatureFlags.ForensicSearch)
                result.Add(new ForensicSearchAgentPlugin());
            return result;
        }

        public static IEnumerable<SearchUserControlsPlugin> CreateSearchUserControlsPlugin()
        {
            return new List<SearchUserControlsPlugin> { new TagUserControlPlugin(), new SectorFilterUserControlPlugin() };
        }

        public static IEnumerable<SearchToolbarPlugin> CreateSearchToolbarPlugin()
        {
            return new List<SearchToolbarPlugin> { new CreateReportToolbarPlugin() };
        }
    }
}
