// Stand-in for the host SDK (not the real SDK): the values of search filters.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VideoOS.Platform.Search.FilterValues
{
    public abstract class FilterValueBase
    {
        /// <summary>
        /// Raised when the value changes.
        /// </summary>
        public event EventHandler Changed;

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class StringFilterValue : FilterValueBase
    {
        private string text;

        public string Text
        {
            get => text;
            set { text = value; OnChanged(); }
        }

        public override string ToString() => text ?? "";
    }

    public class SelectionFilterValue : FilterValueBase
    {
        private List<Guid> selectedIds = new List<Guid>();

        public IReadOnlyCollection<Guid> SelectedIds => selectedIds.AsReadOnly();

        public void SetSelectedIds(IEnumerable<Guid> ids)
        {
            selectedIds = ids?.Distinct().ToList() ?? new List<Guid>();
            OnChanged();
        }
    }

    public class DoubleFilterValue : FilterValueBase
    {
        private double value;

        public double Value
        {
            get => value;
            set { this.value = value; OnChanged(); }
        }

        public override string ToString() => value.ToString();
    }

    public class DoubleRangeFilterValue : FilterValueBase
    {
        private double low;
        private double high;

        public double Low
        {
            get => low;
            set { low = value; OnChanged(); }
        }

        public double High
        {
            get => high;
            set { high = value; OnChanged(); }
        }

        public override string ToString() => low + " - " + high;
    }

    /// <summary>
    /// Regions the user marked, one per camera.
    /// </summary>
    public class RegionSelectionFilterValue : FilterValueBase
    {
        public List<RegionSelection> Selections { get; } = new List<RegionSelection>();
    }

    /// <summary>
    /// A region of a camera's image: a grid of Size cells, Mask holds one '0' or '1' per cell, row by row.
    /// </summary>
    public class RegionSelection
    {
        public Item Item { get; set; }

        public string Mask { get; set; }

        public Size Size { get; set; }
    }

    /// <summary>
    /// The value of the standard licence plate filter.
    /// </summary>
    public class LicensePlateFilterValue : FilterValueBase
    {
        private string licensePlate;

        public string LicensePlate
        {
            get => licensePlate;
            set { licensePlate = value; OnChanged(); }
        }

        public override string ToString() => licensePlate ?? "";
    }
}
