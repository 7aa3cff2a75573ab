/*
 * Shows a list of FilterOptions as tags and keeps the tag selection in step with a
 * SelectionFilterValue both ways. A change made by the user writes the Ids of the matching options
 * to the filter value. A change to the filter value writes the matching descriptions back to the
 * control. The two sides match on Description, so options that share a description are selected
 * together. The filter value is followed only between Init and Close.
 */
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.SearchAgents.Filters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.UI
{
    /// <summary>
    /// Interaction logic for TagControlWrapper.xaml
    /// </summary>
    public partial class TagControlWrapper : SearchFilterEditControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the option objects, while innerControl only ever sees their Description strings.
        /// </summary>
        private ObservableCollection<FilterOption> items = new ObservableCollection<FilterOption>();

        public TagControlWrapper(List<FilterOption> items)
        {
            InitializeComponent();

            // Goes through the setter so that innerControl's string items are built from the
            // descriptions.
            Items = new ObservableCollection<FilterOption>(items);

            innerControl.SelectionChanged += ChangeFilterValue;

            // The dropdown starts disabled, but setting DropDownButtonEnabled after construction
            // (as TagUserControlPlugin does) overrides it.
            innerControl.IsDropDownButtonEnabled = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public string Watermark
        {
            get
            {
                return innerControl.TagSearchBoxText;
            }
            set
            {
                innerControl.TagSearchBoxText = value;
            }
        }

        public bool DropDownButtonEnabled
        {
            get
            {
                return innerControl.IsDropDownButtonEnabled;
            }
            set
            {
                innerControl.IsDropDownButtonEnabled = value;
            }
        }

        public int Count
        {
            get
            {
                return innerControl.SelectedItems.Count;
            }
        }

        public ObservableCollection<FilterOption> Items
        {
            get { return items; }
            set {
                items = value;
                // Replacing Items rebuilds the shown strings but does not change the current
                // selection or the filter value.
                innerControl.Items = new ObservableCollection<string>(Items.Select(i => i.Description).ToList());
            }
        }

        public override void Init()
        {
            // Loads the filter value's current selection into the control before listening, so the
            // first display matches it.
            SetSelection();

            FilterValue.Changed += FilterValue_Changed;
        }

        public override void Close()
        {
            // Detaches the handler attached in Init, so Init and Close must be called as a pair.
            FilterValue.Changed -= FilterValue_Changed;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Does nothing unless FilterValue is a SelectionFilterValue. For example, if "A" is
        /// selected and options A and B both have the description "A", both of their Ids are
        /// written.
        /// </summary>
        private void ChangeFilterValue(object sender, EventArgs e)
        {
            (FilterValue as SelectionFilterValue)
                ?.SetSelectedIds(Items.Where(i => innerControl.SelectedItems.Contains(i.Description)).Select(i => i.Id));
        }

        private void SetSelection()
        {
            // Ids that match no option are left out of the shown tags, and any other filter value
            // type leaves the control as it is.
            if (FilterValue is SelectionFilterValue selectionValue)
                innerControl.SelectedItems = new ObservableCollection<string>(Items.Where(i => selectionValue.SelectedIds.Contains(i.Id)).Select(f => f.Description).ToList());
        }

        private void FilterValue_Changed(object sender, EventArgs e)
        {
            SetSelection();
        }
    }
}
