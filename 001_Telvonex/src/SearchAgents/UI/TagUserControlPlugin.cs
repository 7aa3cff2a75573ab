/*
 * Supplies the edit control for TagFilterConfiguration filters. It builds a TagControlWrapper from
 * the configuration's items, watermark and dropdown setting. Any other configuration is passed on
 * to the base class.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.SearchAgents.Filters;
using System;
using System.Collections.Generic;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.UI
{
    public class TagUserControlPlugin : SearchUserControlsPlugin
    {
        public override System.Guid Id { get; protected set; } = new System.Guid("76D4D91D-0675-4557-AEF9-76F8799C3F19");
        public override string Name { get; protected set; } = "TagUserControlPlugin";
        /// <summary>
        /// Never assigned here, so it keeps its default value.
        /// </summary>
        public override IEnumerable<Guid> SearchResultUserControlTypes { get; protected set; }

        /// <summary>
        /// Only this configuration type is declared as handled by this plugin.
        /// </summary>
        public override IEnumerable<Type> SearchFilterConfigurationTypes { get; protected set; } =
        new Type[] { typeof(TagFilterConfiguration) };

        public override SearchFilterEditControl CreateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            // The object initializer runs after the constructor, so the configuration's dropdown
            // setting overrides the constructor's default of disabled.
            if (filterConfiguration is TagFilterConfiguration config)
                return new TagControlWrapper(config.Items) {
                    Watermark = config.Watermark,
                    DropDownButtonEnabled = config.DropDownButtonEnabled,
                };

            // Configurations that are not tag filters go to the base implementation.
            return base.CreateSearchFilterEditControl(filterConfiguration);
        }
    }
}
