/*
 * A numeric range filter that returns its own SectorFilterConfiguration, built once in the
 * constructor from the same minimum, maximum and step size that go to the base range.
 */
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.Results;

namespace Telvonex.SearchAgents.Filters
{
    internal class SectorFilter : NumericRangeFilter
    {
        private readonly SectorFilterConfiguration filterConfiguration;

        public SectorFilter(double defaultLowValue, double defaultHighValue, double minimum = 0, double maximum = 100, double stepSize = 1) : base(defaultLowValue, defaultHighValue, minimum, maximum, stepSize)
        {
            filterConfiguration = new SectorFilterConfiguration
            {
                Minimum = minimum,
                Maximum = maximum,
                StepSize = stepSize
            };
        }

        /// <summary>
        /// Hands back the same configuration instance on every call; the default low and high
        /// values go only to the base class and are not part of it.
        /// </summary>
        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return filterConfiguration;
        }
    }
}
