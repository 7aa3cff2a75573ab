using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    public class SectorFilterConfiguration : FilterConfigurationBase
    {
        public SectorFilterConfiguration()
        {
            // DisplayMode is looked up by reflection, so the constructor runs even when the loaded
            // base type has no such property.
            if (GetType().GetProperty("DisplayMode") != null)
            {
                SetDisplayMode();
            }
        }

        /// <summary>
        /// Minimum value for the range 
        /// </summary>
        public double Minimum { get; set; }

        /// <summary>
        /// Maximum value for the range
        /// </summary>
        public double Maximum { get; set; }

        /// <summary>
        /// Lower value of the range, must be between the minimum and maximum
        /// </summary>
        public double Low { get; set; }

        /// <summary>
        /// Higher value of the range, must be between the minimum and maximum
        /// </summary>
        public double High { get; set; }
        /// <summary>
        /// Jump from one position of the yaw slider to another
        /// </summary>
        public double StepSize { get; set; }

        /// <summary>
        /// This is kept in its own method so the reference to DisplayMode is only compiled when it
        /// is called. That way a missing member cannot break the constructor.
        /// </summary>
        private void SetDisplayMode()
        {
            DisplayMode = EditControlDisplayMode.RangeSlider_Dual;
        }
    }
}
