/*
 * Registers the container search with the host search framework. Init builds the filter category,
 * and CreateSearchDefinition makes a new ContainerAgentSearchDefinition for each search scope.
 * Both catch exceptions and send them to Tracker. A failure therefore leaves the category null or
 * returns a null definition instead of propagating.
 */
namespace Telvonex.SearchAgents.Container
{
    using Telvonex.OptimizerCommon;
    using Telvonex.OptimizerCommon.Tracking;
    using Telvonex.SearchAgents.Filters;
    using Telvonex.SearchAgents.Properties;
    using System;
    using System.Linq;
    using VideoOS.Platform.Search;
    using VideoOS.Platform.Search.FilterCategories;
    using VideoOS.Platform.Search.FilterValues;

    public class ContainerSearchAgentPlugin : SearchAgentPlugin
    {
        private SearchFilterCategory searchFilterCategory;

        /// <summary>
        /// A fixed Guid and name identify the plugin; the setters ignore any value given to them.
        /// </summary>
        public override Guid Id { get { return new Guid("A66A01B9-4E32-4C25-A5F9-1B213D4E00DF"); } protected set { } }

        public override string Name { get { return "TelvonexContainerSearchAgentPlugin"; } protected set { } }

        public override SearchFilterCategory SearchFilterCategory { get { return searchFilterCategory; } protected set { } }

        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
        {
            try
            {
                return new ContainerAgentSearchDefinition(searchScope);
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
            return null;
        }

        public override void Init()
        {
            try
            {
                // Container filters are offered only when FeatureFlags.LpvSearch is set; otherwise
                // the category receives null.
                var customFilters = FeatureFlags.LpvSearch ? ContainerSearchFilterList.GetList().ToArray() : null;
                searchFilterCategory = new OtherSearchFilterCategory("Containers", Resources.Container, customFilters);
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }
    }
}
