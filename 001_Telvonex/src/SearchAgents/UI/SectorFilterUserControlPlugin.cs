/*
 * Search UI plugin, with a fixed GUID and name, that supplies the edit control for sector filter
 * configurations.
 */
using Telvonex.SearchAgents.Filters;
using System;
using System.Collections.Generic;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.UI
{
    public class SectorFilterUserControlPlugin : SearchUserControlsPlugin
    {
        public override Guid Id { get; protected set; } = new Guid("E20B109C-32DD-4B73-9515-0915BECA7F5A");
        public override string Name { get; protected set; } = "SectorFilterUserControlPlugin";
        /// <summary>
        /// SectorFilterConfiguration is the only filter configuration type this plugin declares.
        /// </summary>
        public override IEnumerable<Type> SearchFilterConfigurationTypes { get; protected set; } = new[] { typeof(SectorFilterConfiguration) };
        public override IEnumerable<Guid> SearchResultUserControlTypes { get; protected set; }
        public override SearchFilterEditControl CreateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            // A sector configuration gets a SectorFilterWrapper; any other configuration falls
            // back to the base implementation.
            if (filterConfiguration is SectorFilterConfiguration config)
            {
                return new SectorFilterWrapper(config);
            }

            return base.CreateSearchFilterEditControl(filterConfiguration);
        }
    }
}
