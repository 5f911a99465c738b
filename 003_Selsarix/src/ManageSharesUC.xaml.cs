/*
 * A WPF user control that normalizes percentage text boxes when they lose focus, rewriting valid
 * numbers to four decimal places and resetting unparsable or over-100 entries to 100 in red.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Selsarix {
    /// <summary>
    /// Interaction logic for ManageSharesUC.xaml
    /// </summary>
    public partial class ManageSharesUC : UserControl {
        public ManageSharesUC() {
            // Must run before the handlers can fire, because it builds the named controls and
            // event wiring declared in the XAML.
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
        }

        private void btnSave_Click(object sender, RoutedEventArgs e) {
        }

        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        private void btnNew_Click(object sender, RoutedEventArgs e) {
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e) {
        }

        private void DataChanged(object sender, TextChangedEventArgs e) {
        }

        /// <summary>
        /// Reads the sender as a TextBox, so several percent fields can share this one handler.
        /// </summary>
        private void PercentField_LostFocus(object sender, RoutedEventArgs e) {
            TextBox control = sender as TextBox;

            // Stays 0 when parsing fails, so the later over-100 check never fires for unparsable
            // text.
            decimal p = 0;

            control.Text.Replace(",", "");

            if (!decimal.TryParse(control.Text, out p)) {
                control.Text = "100.00";
                control.Foreground = Brushes.Red;
            }
            else {
                // For example, "12.5" becomes "12.5000", and black replaces any earlier red.
                control.Text = p.ToString("F4");
                control.Foreground = Brushes.Black;
            }

            // For example, "150" first becomes "150.0000" in black, then is overwritten here with
            // "100.00" in red.
            if (p > 100) {
                control.Text = "100.00";
                control.ToolTip = "Percentage must not be greater than 100";
                control.Foreground = Brushes.Red;
            }
        }

    }
}
