// Stand-in for the host SDK (not the real SDK): the class through which the host starts a plug-in.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform
{
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract void Init();

        public abstract void Close();

        public virtual List<Search.SearchAgentPlugin> SearchAgentPlugins => null;

        public virtual List<Search.SearchUserControlsPlugin> SearchUserControlsPlugins => null;

        public virtual List<Search.SearchToolbarPlugin> SearchToolbarPlugins => null;

        public virtual List<Client.WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins => null;

        public virtual List<Client.SettingsPanelPlugin> SettingsPanelPlugins => null;
    }
}
