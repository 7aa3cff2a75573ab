using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    /// <summary>
    /// A tag box: typing lists the matching options, picking one adds it as a tag, and each tag has a button that
    /// removes it again.
    /// </summary>
    public partial class TagUserControl : UserControl
    {
        private ObservableCollection<string> selectedItems = new ObservableCollection<string>();

        public TagUserControl()
        {
            InitializeComponent();
            tagList.ItemsSource = selectedItems;
        }

        /// <summary>
        /// Occurs when the user adds or removes a tag; assigning SelectedItems does not raise it
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Gets or sets the options that can be picked
        /// </summary>
        public ObservableCollection<string> Items { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Gets or sets the picked options, shown as tags
        /// </summary>
        public ObservableCollection<string> SelectedItems
        {
            get => selectedItems;
            set
            {
                selectedItems = value;
                tagList.ItemsSource = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the button that lists all options is shown
        /// </summary>
        public bool IsDropDownButtonEnabled
        {
            get => dropDownButton.Visibility == Visibility.Visible;
            set => dropDownButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Gets or sets the watermark shown while the search box is empty
        /// </summary>
        public string TagSearchBoxText
        {
            get => watermark.Text;
            set => watermark.Text = value;
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            watermark.Visibility = searchBox.Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
            if (searchBox.Text.Length == 0)
                dropDown.IsOpen = false;
            else
                ShowOptions();
        }

        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            ShowOptions();
        }

        /// <summary>
        /// Lists the options not picked yet that contain the search text, ignoring case
        /// </summary>
        private void ShowOptions()
        {
            optionList.ItemsSource = Items.Where(i => !selectedItems.Contains(i) && i.IndexOf(searchBox.Text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            dropDown.IsOpen = optionList.Items.Count > 0;
        }

        private void OptionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new list of options clears the selection, which raises this event without an item.
            if (!(optionList.SelectedItem is string item))
                return;
            selectedItems.Add(item);
            dropDown.IsOpen = false;
            searchBox.Clear();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            selectedItems.Remove((string)((Button)sender).Tag);
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
