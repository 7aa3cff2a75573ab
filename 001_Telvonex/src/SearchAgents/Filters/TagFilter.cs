using System.Collections.Generic;

using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Controll to define custom tags on XProtectSmartSearch search results
    /// </summary>
    public class TagFilter : SelectionFilter
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="options">Options wich are displayed in the combobox</param>
        public TagFilter(List<FilterOption> options)
            : base(options)
        {
        }

        /// <summary>
        /// Watermark of the Tag filter
        /// </summary>
        public string Watermark { get; set; }

        /// <summary>
        /// True if the Filter has a DropDownButton
        /// </summary>
        public bool DropDownButtonEnabled { get; set; }

        /// <summary>
        /// Builds a new configuration on each call from the current Options, Watermark and
        /// DropDownButtonEnabled. Changes made to the filter afterwards are not seen by
        /// configurations that were built earlier.
        /// </summary>
        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return new TagFilterConfiguration(Options)
            {
                Watermark = Watermark,
                DropDownButtonEnabled = DropDownButtonEnabled
            };
        }
    }
}
