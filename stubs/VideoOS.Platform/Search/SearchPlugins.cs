// Stand-in for the host SDK (not the real SDK): bases of the search agent, search user-control and search toolbar plug-ins.
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform.Client;
using VideoOS.Platform.Search.FilterConfigurations;

namespace VideoOS.Platform.Search
{
    public abstract class SearchAgentPlugin
    {
        public abstract Guid Id { get; protected set; }

        public abstract string Name { get; protected set; }

        public abstract SearchFilterCategory SearchFilterCategory { get; protected set; }

        public abstract void Init();

        public abstract SearchDefinition CreateSearchDefinition(SearchScope searchScope);
    }

    /// <summary>
    /// Supplies the edit controls (WPF) for filter configurations of its own types.
    /// </summary>
    public abstract class SearchUserControlsPlugin
    {
        public abstract Guid Id { get; protected set; }

        public abstract string Name { get; protected set; }

        public virtual IEnumerable<Type> SearchFilterConfigurationTypes { get; protected set; }

        public virtual IEnumerable<Guid> SearchResultUserControlTypes { get; protected set; }

        /// <summary>
        /// By default no control: the host uses its own editor.
        /// </summary>
        public virtual SearchFilterEditControl CreateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            return null;
        }
    }

    public enum ActivateResult
    {
        Default,
    }

    public abstract class SearchToolbarPlugin
    {
        public abstract Guid Id { get; protected set; }

        public abstract string Name { get; protected set; }

        /// <summary>
        /// The search agents whose results the toolbar action takes.
        /// </summary>
        public IEnumerable<Guid> SupportedSearchAgentPluginIds { get; protected set; }

        public ToolbarPluginOverflowMode ToolbarPluginOverflowMode { get; protected set; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public abstract SearchToolbarPluginInstance GenerateSearchToolbarPluginInstance();
    }

    public abstract class SearchToolbarPluginInstance
    {
        public string Title { get; set; }

        public string Tooltip { get; set; }

        public Image Icon { get; set; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        /// <summary>
        /// The user pressed the toolbar button with these results selected.
        /// </summary>
        public abstract ActivateResult Activate(IEnumerable<SearchResultData> searchResults);
    }
}
