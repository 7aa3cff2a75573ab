/*
 * Plugs the forensic search into the VideoOS search framework. Init builds the filter category
 * once from the fixed filter list, and CreateSearchDefinition hands out a new
 * ForensicSearchDefinition for each search scope. Exceptions in both are reported to the tracker
 * and swallowed rather than rethrown.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using System;
using System.Linq;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;

namespace Telvonex.SearchAgents.ForensicSearch
{
    public class ForensicSearchAgentPlugin : SearchAgentPlugin
    {
        private SearchFilterCategory searchFilterCategory;

        /// <summary>
        /// The Id is a constant and the empty setter discards any assignment, so the plugin reports
        /// the same identity every time.
        /// </summary>
        public override Guid Id 
        { 
            get { return new Guid("1FB0CCF8-BBC1-4AE2-93E3-9E0B34CE57F9"); } 
            protected set { } 
        }
        
        public override string Name 
        { 
            get { return "TelvonexForensicSearchAgentPlugin"; } 
            protected set { } 
        }

        public override SearchFilterCategory SearchFilterCategory 
        { 
            // Stays null until Init completes without an exception.
            get { return searchFilterCategory; }
            protected set { }
        }

        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
        {
            try
            {
                return new ForensicSearchDefinition(searchScope);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                // The failure reaches the framework only as a null definition.
                return null;
            }
        }

        public override void Init()
        {
            try
            {
                CustomSearchFilter[] searchFilters = ForensicSearchFilterList.GetList().ToArray();
                searchFilterCategory = new OtherSearchFilterCategory("Forensic search", Resources.Optimizer, searchFilters);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
