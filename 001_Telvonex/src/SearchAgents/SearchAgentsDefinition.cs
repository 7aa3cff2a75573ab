using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{
    /// <summary>
    /// The start of the search plug-in: the host loads it and takes the search agents, filter
    /// edit controls and toolbar actions from it.
    /// </summary>
    public class SearchAgentsDefinition : PluginDefinition
    {
        private List<SearchAgentPlugin> searchAgentPlugins;
        private List<SearchUserControlsPlugin> searchUserControlsPlugins;
        private List<SearchToolbarPlugin> searchToolbarPlugins;

        public override Guid Id => new Guid("5B1E3C07-8F2D-4A6B-9C41-2D7E0F6A8B93");

        public override string Name => "Telvonex Search Agents";

        public override void Init()
        {
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Each list is created on first use and then kept, so the host always gets the same
        /// plug-in instances.
        /// </summary>
        public override List<SearchAgentPlugin> SearchAgentPlugins =>
            searchAgentPlugins ?? (searchAgentPlugins = SearchAgentFactory.CreateSearchAgentPlugins().ToList());

        public override List<SearchUserControlsPlugin> SearchUserControlsPlugins =>
            searchUserControlsPlugins ?? (searchUserControlsPlugins = SearchAgentFactory.CreateSearchUserControlsPlugin().ToList());

        public override List<SearchToolbarPlugin> SearchToolbarPlugins =>
            searchToolbarPlugins ?? (searchToolbarPlugins = SearchAgentFactory.CreateSearchToolbarPlugin().ToList());
    }
}
