/*
 * A WPF control that groups the US income tabs of one profile and starts them on demand.
 * WPActivate runs its setup once: it takes the profile ID from the parent's Tag, loads the
 * profile, licence and personalisation, stores the ID in each tab's Tag, and shows the W-2 and
 * other-income tabs only when the personalisation flags allow. Tab focus handlers then enable and
 * activate the matching child controls, and SaveData saves the children in a fixed order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for incomeusauc.xaml
    /// </summary>
    public partial class IncomeUSAUC : System.Windows.Controls.UserControl
    {
        private Profile _Profile;
        private ProfilePersonalisation pers;
        private TaxstarLicense lic;
        private bool hasInitialised = false;
        private string _ProfileID = "";

        public string ProfileID
        {
            get
            {
                return _ProfileID;
            }
        }

        public IncomeUSAUC()
        {
            InitializeComponent();
        }
        /// <summary>
        /// WPActivate replaces the ID given here with the value from the parent's Tag.
        /// </summary>
        public IncomeUSAUC(string strProfileID)
        {
            this.InitializeComponent();
            _ProfileID = strProfileID;
        }

        public void WPActivate()
        {
            if (!hasInitialised)
            {
                try
                {
                    // Needs a parent whose Tag is set; a missing parent or Tag throws, and the
                    // outer catch shows the message.
                    _ProfileID = this.Parent.GetValue(TagProperty).ToString();
                    _Profile = new Profile(_ProfileID);
                    lic = new TaxstarLicense();
                    lic.ReadLicense();
                    tabControlEmployment.SetValue(TagProperty, _ProfileID);

                    // A failure here shows its own message, and execution then continues with the
                    // tab setup below.
                    try
                    {
                        pers = new ProfilePersonalisation(_ProfileID);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred while retrieving the profile personalisation data. Taxstar is unable to open the Profile. Message: " + ex.Message,
                            "Error opening Profile", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    tabWages.SetValue(TagProperty, _ProfileID);
                    tabFormW2.SetValue(TagProperty, _ProfileID);
                    // The W-2 tab is collapsed unless the personalisation has hasPaymentSummary
                    // set.
                    if (pers.hasPaymentSummary)
                        tabFormW2.Visibility= System.Windows.Visibility.Visible;
                    else
                        tabFormW2.Visibility = System.Windows.Visibility.Collapsed;


                    tabPensionsUSA.SetValue(TagProperty, _ProfileID);

                    tabOtherIncomeUSA.SetValue(TagProperty, _ProfileID);
                    // The other-income tab is shown only when hasUnion is set.
                    if (pers.hasUnion)
                        tabOtherIncomeUSA.Visibility = System.Windows.Visibility.Visible;
                    else
                        tabOtherIncomeUSA.Visibility = System.Windows.Visibility.Collapsed;

                    tabDistUS.SetValue(TagProperty, _ProfileID);
                    tabDistributionsUS.SetValue(TagProperty, _ProfileID);
                    tabDistributionsUS.Visibility = System.Windows.Visibility.Visible;

                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Set even after an error, so later calls skip the setup whether or not it
                // succeeded.
                hasInitialised = true;
            }
        }

        private void formIncomeUSA_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Every focus of the W-2 tab enables profWagesUSA if needed and calls its WPActivate
        /// again, leaving repeat calls for that control to handle.
        /// </summary>
        private void tabFormW2_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profWagesUSA.IsEnabled)
                profWagesUSA.IsEnabled = true;
            profWagesUSA.WPActivate();
        }

        private void tabPensionsUSA_GotFocus(object sender, RoutedEventArgs e)
        {
            
        }

        private void tabOtherIncomeUSA_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profOtherIncomeUSA.IsEnabled)
                profOtherIncomeUSA.IsEnabled = true;
            profOtherIncomeUSA.WPActivate();
        }

        private void tabDistributionsUS_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profDistributionsUS.IsEnabled)
                profDistributionsUS.IsEnabled = true;
            profDistributionsUS.WPActivate();
        }

        /// <summary>
        /// Saves each child in a fixed order; an exception from one skips the children after it and
        /// is passed on to the caller, which reports it.
        /// </summary>
        public void SaveData()
        {
            profWagesUSA.SaveData();
            profPensionsUSA.SaveData();
            profOtherIncomeUSA.SaveData();
            profDistributionsUS.SaveData();
        }
    }
}
