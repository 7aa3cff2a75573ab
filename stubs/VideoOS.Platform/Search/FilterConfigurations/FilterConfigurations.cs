// Stand-in for the host SDK (not the real SDK): how the host's editor shows a search filter.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Search.FilterConfigurations
{
    public enum EditControlDisplayMode
    {
        Default,
        RangeSlider_Dual,
        TagBoxStyle,
    }

    public abstract class FilterConfigurationBase
    {
        public EditControlDisplayMode DisplayMode { get; set; }
    }

    /// <summary>
    /// A list of choices: id and text.
    /// </summary>
    public class ListSelectionFilterConfiguration : FilterConfigurationBase
    {
        public Dictionary<Guid, string> Items { get; } = new Dictionary<Guid, string>();
    }

    public class TextBoxFilterConfiguration : FilterConfigurationBase
    {
        public string Watermark { get; set; }
    }

    public class DoubleFilterConfiguration : FilterConfigurationBase
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double StepSize { get; set; }
    }

    public class DoubleRangeFilterConfiguration : DoubleFilterConfiguration
    {
    }

    public class RegionSelectionFilterConfiguration : FilterConfigurationBase
    {
    }
}
