using Telvonex.SearchAgents.Filters;
using System;
using System.Windows;
using System.Windows.Controls;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.UI
{
    /// <summary>
    /// Edits a sector filter's range with two sliders, one for the low and one for the high end, within the
    /// configuration's minimum, maximum and step size.
    /// </summary>
    public partial class SectorFilterWrapper : SearchFilterEditControl
    {
        /// <summary>
        /// True while the sliders and the filter value are brought in line, so neither change writes back.
        /// </summary>
        private bool isUpdating;

        public SectorFilterWrapper(SectorFilterConfiguration configuration)
        {
            InitializeComponent();
            foreach (Slider slider in new[] { lowSlider, highSlider })
            {
                slider.Minimum = configuration.Minimum;
                slider.Maximum = configuration.Maximum;
                slider.TickFrequency = configuration.StepSize;
                slider.SmallChange = configuration.StepSize;
            }
        }

        /// <summary>
        /// FilterValue is read here rather than in the constructor; the sliders follow it from then on.
        /// </summary>
        public override void Init()
        {
            SetSliders();
            lowSlider.ValueChanged += Slider_ValueChanged;
            highSlider.ValueChanged += Slider_ValueChanged;
            FilterValue.Changed += FilterValue_Changed;
        }

        public override void Close()
        {
            lowSlider.ValueChanged -= Slider_ValueChanged;
            highSlider.ValueChanged -= Slider_ValueChanged;
            FilterValue.Changed -= FilterValue_Changed;
        }

        private void SetSliders()
        {
            if (!(FilterValue is DoubleRangeFilterValue range))
                return;
            isUpdating = true;
            lowSlider.Value = range.Low;
            highSlider.Value = range.High;
            isUpdating = false;
            ShowRange();
        }

        /// <summary>
        /// The ends cannot cross: moving one past the other takes the other along.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isUpdating || !(FilterValue is DoubleRangeFilterValue range))
                return;
            isUpdating = true;
            if (highSlider.Value < lowSlider.Value)
            {
                if (sender == lowSlider)
                    highSlider.Value = lowSlider.Value;
                else
                    lowSlider.Value = highSlider.Value;
            }
            range.Low = lowSlider.Value;
            range.High = highSlider.Value;
            isUpdating = false;
            ShowRange();
        }

        private void FilterValue_Changed(object sender, EventArgs e)
        {
            if (!isUpdating)
                SetSliders();
        }

        private void ShowRange()
        {
            rangeText.Text = $"{lowSlider.Value:0.##} - {highSlider.Value:0.##}";
        }
    }
}
