/*
 * Defines a single-value free-text filter whose values are StringFilterValue instances, edited in
 * a text box that shows Watermark.
 */
using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    public class TextSearchFilter : CustomSearchFilter
    {
        /// <summary>
        /// Text that a value gets when it is created or reset; it is empty rather than null by
        /// default.
        /// </summary>
        public string DefaultValue { get; set; } = string.Empty;

        public TextSearchFilter()
        {
            MultipleValuesAllowed = false;
        }

        public string Watermark { get; set; }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new StringFilterValue();
            ResetValue(value);

            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            if (!(value is StringFilterValue filterValue))
            {
                throw new ArgumentException(
                    @"Does not match expected type: " + typeof(StringFilterValue).Name,
                    nameof(value));
            }

            filterValue.Text = DefaultValue;
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            // Watermark is read when the configuration is built, so a later change only shows in a
            // new configuration.
            return new TextBoxFilterConfiguration { Watermark = Watermark };
        }
    }
}
