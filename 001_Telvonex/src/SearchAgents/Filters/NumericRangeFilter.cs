/*
 * Search filter holding a range of numbers, built like the single-number filter. CreateValue makes
 * a DoubleRangeFilterValue and resets it to DefaultLow–DefaultHigh, and GetFilterConfiguration
 * hands out the bounds and step size.
 */
using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Filter for a range of numbers between Minimum and Maximum; a new value holds the default range.
    /// </summary>
    public class NumericRangeFilter : CustomSearchFilter
    {
        /// <summary>
        /// Only the defaults are required: new NumericRangeFilter(20, 80) gives bounds 0–100, step
        /// 1, and 20–80 preselected.
        /// </summary>
        public NumericRangeFilter(double defaultLow, double defaultHigh, double minimum = 0, double maximum = 100, double stepSize = 1)
        {
            DefaultLow = defaultLow;
            DefaultHigh = defaultHigh;
            Minimum = minimum;
            Maximum = maximum;
            StepSize = stepSize;
        }

        public double DefaultLow { get; }

        public double DefaultHigh { get; }

        public double Minimum { get; }

        public double Maximum { get; }

        public double StepSize { get; }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new DoubleRangeFilterValue();
            ResetValue(value);

            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            // Null or a value of another type throws ArgumentException.
            if (!(value is DoubleRangeFilterValue filterValue))
            {
                throw new ArgumentException(
                    @"Does not match expected type: " + typeof(DoubleRangeFilterValue).Name,
                    nameof(value));
            }

            // Low and High are set without comparing them, so passing defaultLow above defaultHigh
            // yields that order unchanged.
            filterValue.Low = DefaultLow;
            filterValue.High = DefaultHigh;
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return new DoubleRangeFilterConfiguration { Minimum = Minimum, Maximum = Maximum, StepSize = StepSize };
        }
    }
}
