/*
 * Registers a search toolbar action for the licence plate, container and forensic search agents,
 * shown in the overflow menu. Init sets up which agents it applies to.
 * GenerateSearchToolbarPluginInstance then creates a new report instance each time it is called.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.ForensicSearch;
using Telvonex.SearchAgents.Lpv;
using System;
using System.Collections.Generic;
using VideoOS.Platform.Client;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents.Toolbar
{
    public class CreateReportToolbarPlugin : SearchToolbarPlugin
    {
        public override System.Guid Id { get; protected set; } = new System.Guid("C7D72C80-B4F2-4C8B-B0F9-8561DA135208");
        public override string Name { get; protected set; } = "CreateReportToolbarPlugin";

        public override void Init()
        {
            try
            {
                // Each agent plugin is created here only to read its Id, so each constructor runs
                // once during Init.
                SupportedSearchAgentPluginIds = new List<Guid>()
                {
                    new LpvSearchAgentPlugin().Id,
                    new ContainerSearchAgentPlugin().Id,
                    new ForensicSearchAgentPlugin().Id
                };

                // Always puts the action in the overflow menu instead of on the toolbar itself.
                ToolbarPluginOverflowMode = ToolbarPluginOverflowMode.Always;
            }
            catch (Exception ex)
            {
                // A failure here is tracked and swallowed, so the plugin may stay without
                // supported agents and without an overflow mode.
                Tracker.Instance.TrackException(ex);
            }
        }

        public override SearchToolbarPluginInstance GenerateSearchToolbarPluginInstance()
        {
            try
            {
                return new CreateReportToolbarPluginInstance();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                // The exception is tracked and then rethrown, so the caller never gets a half-made
                // instance.
                throw;
            }
        }
    }
}
