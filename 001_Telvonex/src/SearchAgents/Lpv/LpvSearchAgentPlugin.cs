/*
 * Registers the license plate search agent with the VideoOS search framework. Init sets up
 * application tracking and builds the vehicle filter category, and CreateSearchDefinition gives
 * each search scope its own LpvAgentSearchDefinition. Failures in either step are tracked or
 * logged rather than thrown.
 */
using System;
using System.Linq;
using Telvonex.LoggerRegistryConfig;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Lpv
{
    public class LpvSearchAgentPlugin : VideoOS.Platform.Search.SearchAgentPlugin
    {
        private VideoOS.Platform.Search.SearchFilterCategory searchFilterCategory;

        /// <summary>
        /// Fixed identifier. The empty setter discards any assigned value, as do the setters of
        /// Name and SearchFilterCategory.
        /// </summary>
        public override Guid Id
        {
            get { return new Guid("99ACDCF6-547B-48B7-9E55-EB8E0736A4AD"); }
            protected set { }
        }

        public override string Name
        {
            get { return "TelvonexSearchAgentPlugin"; }
            protected set { }
        }

        public override VideoOS.Platform.Search.SearchFilterCategory SearchFilterCategory
        {
            // Null until Init has built the category successfully.
            get { return searchFilterCategory; }
            protected set { }
        }

        public override VideoOS.Platform.Search.SearchDefinition CreateSearchDefinition(VideoOS.Platform.Search.SearchScope searchScope)
        {
            try
            {
                return new LpvAgentSearchDefinition(searchScope);
            }
            catch (Exception exp)
            {
                OptimizerCommon.Tracking.Tracker.Instance.TrackException(exp);
                // Callers receive null when the definition could not be created.
                return null;
            }
        }

        public override void Init()
        {
            try
            {
                // Runs first, so that TrackException further down can report a failure to build
                // the category.
                OptimizerCommon.Tracking.Tracker.Init("LPV", true);
            }
            catch (Exception e)
            {
                Log.Error("Failed to init application tracking", e);
            }

            try
            {
                // With the feature flag off, customFilters is null and the category offers only
                // the standard license plate filter.
                var customFilters = OptimizerCommon.FeatureFlags.LpvSearch
                    ? CustomLpvSearchFilterList.GetList().ToArray()
                    : null;

                searchFilterCategory = new VideoOS.Platform.Search.FilterCategories.VehicleSearchFilterCategory("License plate",
                                                        Resources.Optimizer,
                                                        VideoOS.Platform.Search.FilterCategories.VehicleSearchFilterCategory.StandardSearchFilters.LicensePlate,
                                                        customFilters);
            }
            catch (Exception exp)
            {
                OptimizerCommon.Tracking.Tracker.Instance.TrackException(exp);
            }
        }
    }
}
