using System;
using System.Windows;
using System.Windows.Controls;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for OtherExpensesAllUC.xaml
    /// The expense sections of a profile, one tab each, as on the Expenses tab of ProfileMain.
    /// </summary>
    public partial class OtherExpensesAllUC : UserControl
    {
        public string ProfileID
        {
            get
            {
                return _ProfileID;
            }
        }
        private string _ProfileID = "";
        private Profile _Profile;
        private ProfilePersonalisation pers;
        private TaxstarLicense lic;
        /// <summary>
        /// Guards WPActivate so the profile, licence and personalisation are read only once per
        /// instance.
        /// </summary>
        private bool hasInitialised = false;


        //****************************************************
        //****************** Constructors ********************
        //****************************************************

        public OtherExpensesAllUC()
        {
            InitializeComponent();
        }


        //****************************************************
        //****************** Public Functions ****************
        //****************************************************

        /// <summary>
        /// Reads the profile ID from the parent's Tag and passes it down through the Tag of each
        /// tab, where the section controls read it when their tab is first focused.
        /// </summary>
        public void WPActivate()
        {
            if (!hasInitialised)
            {
                try
                {
                    _ProfileID = Parent.GetValue(FrameworkElement.TagProperty).ToString();
                    _Profile = new Profile(_ProfileID);
                    lic = new TaxstarLicense();
                    lic.ReadLicense();

                    tabControlExpenses.SetValue(FrameworkElement.TagProperty, _ProfileID);

                    // Attempt to retrieve personalisation data
                    try
                    {
                        pers = new ProfilePersonalisation(_ProfileID);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred while retrieving the profile personalisation data. Taxstar is unable to open the Profile. Message: " + ex.Message, "Error opening Profile", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // Each section is shown or collapsed according to its personalisation flag.
                    // Tax related has no flag of its own and is always shown.
                    tabEmploymentRelated.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasEmpRelated) { tabEmploymentRelated.Visibility = Visibility.Visible; } else { tabEmploymentRelated.Visibility = Visibility.Collapsed; }
                    tabCapitalDepreciable.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasCapDeprec) { tabCapitalDepreciable.Visibility = Visibility.Visible; } else { tabCapitalDepreciable.Visibility = Visibility.Collapsed; }
                    tabGiftsDonations.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasGifts) { tabGiftsDonations.Visibility = Visibility.Visible; } else { tabGiftsDonations.Visibility = Visibility.Collapsed; }
                    tabTaxRelated.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    tabEducationExpenses.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasEducation) { tabEducationExpenses.Visibility = Visibility.Visible; } else { tabEducationExpenses.Visibility = Visibility.Collapsed; }
                    tabOtherExpenses.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasOtherExpenses) { tabOtherExpenses.Visibility = Visibility.Visible; } else { tabOtherExpenses.Visibility = Visibility.Collapsed; }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                hasInitialised = true;
            }
        }


        //****************************************************
        //****************** Tab Functions *****************
        //****************************************************

        private void TabEmploymentRelated_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profEmploymentRelated.IsEnabled)
            {
                profEmploymentRelated.IsEnabled = true;
            }
            profEmploymentRelated.WPActivate();
        }

        private void TabCapitalDepreciable_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profCapDeprecItems.IsEnabled)
            {
                profCapDeprecItems.IsEnabled = true;
            }
            profCapDeprecItems.WPActivate();
        }

        private void TabGiftsDonations_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profGiftsDonations.IsEnabled)
            {
                profGiftsDonations.IsEnabled = true;
            }
            profGiftsDonations.WPActivate();
        }

        private void TabTaxRelated_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profTaxRelated.IsEnabled)
            {
                profTaxRelated.IsEnabled = true;
            }
            profTaxRelated.WPActivate();
        }

        private void TabEducationExpenses_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profEducationExpenses.IsEnabled)
            {
                profEducationExpenses.IsEnabled = true;
            }
            profEducationExpenses.WPActivate();
        }

        private void TabOtherExpenses_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profOtherExpenses.IsEnabled)
            {
                profOtherExpenses.IsEnabled = true;
            }
            profOtherExpenses.WPActivate();
        }

        /// <summary>
        /// Saves every section, including ones whose tab was never opened or is hidden. If one save
        /// throws, the remaining sections are not saved, and the exception is passed to the caller.
        /// </summary>
        public void SaveData()
        {
            profEmploymentRelated.SaveData();
            profCapDeprecItems.SaveData();
            profGiftsDonations.SaveData();
            profTaxRelated.SaveData();
            profEducationExpenses.SaveData();
            profOtherExpenses.SaveData();
        }


    }
}
