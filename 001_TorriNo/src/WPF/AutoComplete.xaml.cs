/*
 * A dropdown picker built as a button that shows the selected item or a placeholder. Clicking the
 * button opens a popup holding a filter box and a list fed from ItemsSource. Typing narrows the
 * list with a case-insensitive regex built from the typed words. Enter, a left click or Enter in
 * the list picks an item: the popup closes, SelectedItem is set and SelectionChanged fires. The
 * clear button resets the selection to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace TorriNo.WPF
{
    /// <summary>
    /// Interaction logic for AutoComplete.xaml
    /// </summary>
    public partial class AutoComplete : UserControl
    {
        public bool DisableClearValue
        {
            get { return (bool)GetValue(DisableClearValueProperty); }
            set { SetValue(DisableClearValueProperty, value); }
        }

        /// <summary>
        /// Read only inside UpdateUi, so changing this does not hide or show the clear button until
        /// the next selection change.
        /// </summary>
        public static readonly DependencyProperty DisableClearValueProperty =
            DependencyProperty.Register("DisableClearValue", typeof(bool), typeof(AutoComplete), new PropertyMetadata());

        private string placeholder;
        private object selectedItem;

        public string Placeholder
        {
            get { return placeholder; }
            // Writes to the button only while nothing is selected; otherwise the selection's text
            // stays visible.
            set
            {
                placeholder = value;
                if (selectedItem == null)
                    cButton.Content = value;
            }
        }

        public IEnumerable<object> ItemsSource { get; set; }

        public object SelectedItem
        {
            get { return selectedItem; }
            // Every assignment, including the same value or null, refreshes the UI and raises
            // SelectionChanged with null event args.
            set
            {
                selectedItem = value;
                UpdateUi();
                if (SelectionChanged != null)
                    SelectionChanged(this, null);
            }
        }

        private void UpdateUi()
        {
            // Underscores are doubled because button content treats a single underscore as an
            // access-key marker and would hide it.
            if (SelectedItem != null)
                cButton.Content = SelectedItem.ToString().Replace("_", "__");
            else
                cButton.Content = Placeholder;
            if (SelectedItem != null && !DisableClearValue)
            {
                // The 26-unit right margin leaves room for the clear button; the caret copies the
                // margin so it stays beside the button's edge.
                cButton.Margin = new Thickness(0, 0, 26, 0);
                cClear.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                cClear.Visibility = System.Windows.Visibility.Hidden;
                cButton.Margin = new Thickness();
            }
            cCarretDown.Margin = cButton.Margin;
        }

        public event SelectionChangedEventHandler SelectionChanged;

        public FrameworkElement ListPanel { get { return this.cListPanel; } }

        public AutoComplete()
        {
            this.InitializeComponent();
            Canvas.SetTop(cListPanel, 0);
            // Placeholder is set after InitializeComponent because its setter writes to cButton.
            Placeholder = "...";
            UpdateUi();
        }

        public void Open()
        {
            // Acts as a toggle: if the list is already showing, the call only closes the popup.
            if (cListPanel.IsVisible)
            { cPopup.IsOpen = false; return; }

            // Width only ever grows, and is never narrower than the button.
            cListPanel.Width = Math.Max(cListPanel.Width, cButton.ActualWidth);
            cList.ItemsSource = ItemsSource;
            // Clearing the list selection keeps the previous highlight from being reused.
            cList.SelectedItem = null;
            cPopup.IsOpen = true;
            cInput.Text = "";
            cInput.Focus();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Open();
        }


        private void cInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (cInput.Text == "")
            {
                // Empty filter text shows every item; ItemsSource must be non-null here and below.
                cList.ItemsSource = ItemsSource.ToList();
                return;
            }

            // Words are split on whitespace, escaped, and joined by ".*". For example, "foo bar"
            // becomes "foo.*bar", which matches "Foo x Bar" under IgnoreCase, and "c++" is matched
            // literally.
            var pattern = string.Join(".*", Regex.Split(cInput.Text, @"\s+")
                                                 .Select(p => Regex.Escape(p))
                                                 .ToArray());
            var reg = new Regex(pattern, RegexOptions.IgnoreCase);

            cList.ItemsSource = ItemsSource.Where(i => reg.IsMatch(i.ToString())).ToList();
        }

        private void cInput_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter picks the first filtered item; Down moves focus into the list and highlights
            // its first entry for keyboard choice.
            if (e.Key == Key.Return && cList.Items.Count > 0)
                DoSelectItem(cList.Items[0]);
            if (e.Key == Key.Escape)
                cPopup.IsOpen = false;
            if (e.Key == Key.Down && cList.Items.Count > 0)
            {
                cList.Focus();
                cList.SelectedIndex = 0;
            }
        }

        private void DoSelectItem(object item)
        {
            // The popup is closed before SelectedItem is assigned, so SelectionChanged handlers
            // run with the popup already shut; focus then returns to the button.
            cPopup.IsOpen = false;
            this.SelectedItem = item;
            cButton.Focus();
        }

        private void cList_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Takes whatever the list has selected at the moment the left button is released.
            if (e.ChangedButton == MouseButton.Left)
                DoSelectItem(cList.SelectedItem);
        }

        private void cList_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                DoSelectItem(cList.SelectedItem);
        }

        private void cClear_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedItem = null;
        }
    }
}
