/*
 * Carries the options, watermark and drop-down setting for a tag-box style filter editor.
 */
using System.Collections.Generic;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    public class TagFilterConfiguration : FilterConfigurationBase
    {
        public List<FilterOption> Items { get; private set; } = new List<FilterOption>();

        public TagFilterConfiguration(List<FilterOption> items)
        {
            Items = items;

            // DisplayMode is set only when the runtime type exposes a property with that name,
            // which is checked through reflection.
            if (GetType().GetProperty(nameof(DisplayMode)) != null)
            {
                SetDisplayMode();
            }
        }

        public string Watermark { get; set; }

        public bool DropDownButtonEnabled { get; set; }

        private void SetDisplayMode()
        {
            DisplayMode = EditControlDisplayMode.TagBoxStyle;
        }
    }
}
