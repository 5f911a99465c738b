/*
 * Hosts a set of income tabs for one profile, each tab holding a child control that loads and
 * saves its own section. WPActivate runs its body once: it takes the profile ID from the parent's
 * Tag, loads the profile, license and personalisation, passes the ID to the tabs through their
 * Tag, and shows or hides tabs from two personalisation flags. Child controls are enabled and
 * activated lazily, on load or when their tab gets focus. SaveData then asks every child to save
 * in a fixed order.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for IncomeOSUC.xaml
    /// </summary>
    public partial class IncomeOSUC : System.Windows.Controls.UserControl
    {
        #region "New Wpf Form Code"
        /// <summary>
        /// Loaded in WPActivate for the profile named by _ProfileID.
        /// </summary>
        private Profile _Profile;
        private ProfilePersonalisation pers;
        private TaxstarLicense lic;
        /// <summary>
        /// Set to true even when loading fails, so WPActivate's body runs at most once per instance
        /// and a failed load is not retried.
        /// </summary>
        private bool hasInitialised;

        public string ProfileID
        {
            get 
            {
                return _ProfileID;
            }
        }
        /// <summary>
        /// Empty until a constructor or WPActivate sets it; WPActivate replaces any value given to
        /// the constructor with the parent's Tag.
        /// </summary>
        private string _ProfileID = "";

        public IncomeOSUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The ID stored here is replaced once WPActivate reads the parent's Tag.
        /// </summary>
        public IncomeOSUC(string strProfileID)
        {
            InitializeComponent();
            _ProfileID = strProfileID;
        }

        public void WPActivate()
        {
            if (!hasInitialised)
            {
                try
                {
                    // Needs a parent whose Tag is set; a null parent or Tag throws, and the outer
                    // handler shows its message with every tab left as the markup set it.
                    _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString();
                    _Profile = new Profile(_ProfileID);

                    lic = new TaxstarLicense();
                    lic.ReadLicense();

                    tabControlEmploymentOS.SetValue(FrameworkElement.TagProperty, _ProfileID);

                    // If this fails, pers keeps its prior value, null on the first call, and the
                    // flag checks below then throw into the outer handler, which shows a second
                    // message.
                    try
                    {
                        pers = new ProfilePersonalisation(_ProfileID);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred while retrieving the profile personalisation data. Taxstar is unable to open the Profile. Message: " + ex.Message, "Error opening Profile", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // Each tab gets the ID as its Tag before its visibility is chosen; tabWages
                    // only gets the Tag and stays as the markup set it.
                    tabWages.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    tabOSEmployment.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    // The payment-summary flag decides both the employment and allowances tabs;
                    // the foreign-income flag decides the other-income and expenses tabs.
                    if (pers.hasPaymentSummary)
                    {
                        tabOSEmployment.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabOSEmployment.Visibility = Visibility.Collapsed;
                    }
                    tabAllowancesOS.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasPaymentSummary)
                    {
                        tabAllowancesOS.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabAllowancesOS.Visibility = Visibility.Collapsed;
                    }
                    tabOtherIncomeOS.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasForeignIncome)
                    {
                        tabOtherIncomeOS.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabOtherIncomeOS.Visibility = Visibility.Collapsed;
                    }
                    tabEmploymentRelatedExpensesOS.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasForeignIncome)
                    {
                        tabEmploymentRelatedExpensesOS.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabEmploymentRelatedExpensesOS.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                hasInitialised = true;
            }
        }

        /// <summary>
        /// On load the employment child is activated without waiting for its tab to take focus; the
        /// other children wait for their GotFocus handlers.
        /// </summary>
        private void formIncomeOS_Loaded(object sender, RoutedEventArgs e)
        {
            if (!profEmploymentIncomeOS.IsEnabled)
            {
                profEmploymentIncomeOS.IsEnabled = true;
            }
            profEmploymentIncomeOS.WPActivate();
        }
        /// <summary>
        /// GotFocus can fire many times, so WPActivate is called again on each focus and repeat
        /// calls depend on the child's own handling.
        /// </summary>
        private void tabOSEmployment_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profEmploymentIncomeOS.IsEnabled)
            {
                profEmploymentIncomeOS.IsEnabled = true;
            }
            profEmploymentIncomeOS.WPActivate();
        }

        private void tabOtherIncomeOS_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profOtherIncomeOS.IsEnabled)
            {
                profOtherIncomeOS.IsEnabled = true;
            }
            profOtherIncomeOS.WPActivate();
        }

        /// <summary>
        /// Calls every child's SaveData, including children whose tab is collapsed or was never
        /// activated.
        /// </summary>
        public void SaveData()
        {
            // Any exception stops the remaining saves and is passed to the caller, so a section
            // later in this order is skipped when an earlier one fails.
            profOtherIncomeOS.SaveData();
            profEmploymentIncomeOS.SaveData();
            profAllowancesOSOS.SaveData();
            profEmploymentRelatedExpensesOS.SaveData();
        }

        private void tabAllowancesOS_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profAllowancesOSOS.IsEnabled)
            {
                profAllowancesOSOS.IsEnabled = true;
            }
            profAllowancesOSOS.WPActivate();
        }

        /// <summary>
        /// Same pattern as the other focus handlers: enable the child if needed, then activate it.
        /// </summary>
        private void tabEmploymentRelatedExpensesOS_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profEmploymentRelatedExpensesOS.IsEnabled)
            {
                profEmploymentRelatedExpensesOS.IsEnabled = true;
            }
            profEmploymentRelatedExpensesOS.WPActivate();
        }
        #endregion
    }
}
