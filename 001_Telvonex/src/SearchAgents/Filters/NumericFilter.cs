/*
 * Search filter holding one number. CreateValue makes a DoubleFilterValue and fills it through
 * ResetValue, so new and reset values both start at DefaultValue. GetFilterConfiguration hands out
 * the bounds and step size as a DoubleFilterConfiguration.
 */
using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Filter for one number between Minimum and Maximum; a new value holds the default.
    /// </summary>
    public class NumericFilter : CustomSearchFilter
    {
        /// <summary>
        /// Stores the values as given without comparing them, so the default lies between Minimum
        /// and Maximum only if the caller passes it so.
        /// </summary>
        public NumericFilter(double defaultValue, double minimum, double maximum, double stepSize)
        {
            DefaultValue = defaultValue;
            Minimum = minimum;
            Maximum = maximum;
            StepSize = stepSize;
        }

        public double DefaultValue { get; }

        public double Minimum { get; }

        public double Maximum { get; }

        public double StepSize { get; }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new DoubleFilterValue();
            ResetValue(value);

            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            // Null or any other value type fails the pattern and throws ArgumentException.
            if (!(value is DoubleFilterValue filterValue))
            {
                throw new ArgumentException(
                    @"Does not match expected type: " + typeof(DoubleFilterValue).Name,
                    nameof(value));
            }

            filterValue.Value = DefaultValue;
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return new DoubleFilterConfiguration { Minimum = Minimum, Maximum = Maximum, StepSize = StepSize };
        }
    }
}
