/*
 * Hosts one tax profile in a window with a tab per section, keyed by the profile ID given to the
 * constructor. On Loaded it reads the profile, the license and the personalisation flags in that
 * order, tags each section with the ID and shows or collapses tabs by the flags. Section controls
 * are enabled and activated only as their tabs take focus. The personalise button, gated by the
 * license, re-reads the flags, saves every section and reapplies visibility; other handlers open
 * the calculator, help, about and print dialogs, reporting failures in message boxes.
 */
using System;
using System.IO; 
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PdfSharpCore;
using TaxstarException = Selsarix;

namespace Selsarix
{ 
    /// <summary>
    /// Interaction logic for ProfileMain.xaml
    /// </summary>
    public partial class ProfileMain : Window
    {
        /// <summary>
        /// Filled in Window_Loaded from the profile ID. It stays null when the ID is empty or the
        /// read throws, and after loading it is read only for the name and year labels.
        /// </summary>
        private Profile _Profile = null;
        /// <summary>
        /// Personalisation flags that decide which section tabs are shown. They are first read in
        /// Window_Loaded and replaced by a fresh read in btnPersonalise_Click whenever the dialog
        /// reports an update; SetPersonalisation always uses whichever object is current.
        /// </summary>
        private ProfilePersonalisation pers;
        /// <summary>
        /// Set by GetLicense during Window_Loaded, and only when the profile read before it
        /// succeeded. With an empty profile ID it is never assigned, yet btnPersonalise_Click reads
        /// PersonalLevel and Expires from it.
        /// </summary>
        private TaxstarLicense lic;

        /// <summary>
        /// An empty string means no profile: Window_Loaded compares against "" to decide whether to
        /// load anything.
        /// </summary>
        private string _ProfileID = "";

        /// <summary>
        /// Read-only from outside; only the constructor that takes an ID ever changes the backing
        /// field.
        /// </summary>
        public string ProfileID
        {
            get { return _ProfileID; }
        }

        /// <summary>
        /// Leaves the profile ID empty, so Window_Loaded skips all loading and the tabs keep their
        /// XAML defaults.
        /// </summary>
        public ProfileMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only a non-empty argument is stored. An empty string leaves the ID as "", the same as
        /// the parameterless constructor. A null argument is not equal to "" and so is stored, and
        /// Window_Loaded then treats it as a real ID.
        /// </summary>
        public ProfileMain(string strProfileID)
        {
            InitializeComponent();
            if (strProfileID != "")
            {
                _ProfileID = strProfileID;
                
            }
        }
        
        /// <summary>
        /// Loading runs in a fixed order: profile, license, personalisation, then UI set-up. Each
        /// of the three reads has its own catch that shows the failing step, closes the window and
        /// returns, so no later step runs once one read has failed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_ProfileID != "")
            {
                try
                {
                    // Reading the profile comes first because its name and year fill the header
                    // labels, and an empty name decides whether the tabs are configured at all.
                    _Profile = new Profile(_ProfileID);
                }
                catch (TaxstarException.TXDataException ex)
                {
                    System.Windows.MessageBox.Show(
                        "An error occurred while retrieving the profile data. Taxstar is unable to open the Profile. Message: "
                        + ex.Message, "Error opening Profile", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    // Close does not end this method, so the return after it is what keeps the
                    // license and personalisation reads from running against a profile that failed
                    // to load.
                    this.Close();
                    return;
                }
                try
                {
                    // GetLicense wraps its own read failure in a TXDataException labelled
                    // "Retrieve license", which this catch turns into the same close-and-return
                    // path as the profile read.
                    GetLicense();
                }
                catch (TaxstarException.TXDataException ex)
                {
                    System.Windows.MessageBox.Show("An error occurred while retrieving the license data. Taxstar is unable to open the Profile. Message: "
                        + ex.Message, "Error opening Profile", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    this.Close();
                    return;
                }
                try
                {
                    // Must succeed before the set-up block, which reads many flags from this
                    // object with no null check.
                    pers = new ProfilePersonalisation(this._ProfileID);
                }
                catch (TaxstarException.TXDataException ex)
                {
                    System.Windows.MessageBox.Show("An error occurred while retrieving the profile personalisation data. Taxstar is unable to open the Profile. Message: "
                        + ex.Message, "Error opening Profile", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    this.Close();
                    return;
                }

                try
                {
                    // Puts the profile ID on the window's Tag, the same value each section element
                    // receives below.
                    this.SetValue(Window.TagProperty, this._ProfileID);

                    TaxstarConfig cnfg = new TaxstarConfig();
                    txtCopyright.Text = cnfg.GetCopyright();
                    if (_Profile.ProfileName != "")
                    {
                        this.lblProfileName.Content = _Profile.ProfileName;
                        this.lblYearValue.Content = _Profile.ProfileYear;

                        // Set property
                        this.tabPersonalDetails.SetValue(TabItem.TagProperty, _ProfileID);
                        // The spouse tab belongs to the personal details control rather than to
                        // this window, so it is reached through profPersonalDetails.
                        if (pers.hasSpouse == true)
                        {
                            this.profPersonalDetails.tabSpouse.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.profPersonalDetails.tabSpouse.Visibility = Visibility.Collapsed;
                        }

                        // Set property
                        this.tabFileAttachments.SetValue(DockPanel.TagProperty, _ProfileID);
                        // Set property
                        this.tabFiles.SetValue(TabItem.TagProperty, _ProfileID);
                        // Set property
                        this.tabNotes.SetValue(TabItem.TagProperty, _ProfileID);
                        // Set property
                        this.tabNoteAttachments.SetValue(DockPanel.TagProperty, _ProfileID);
                        // Set property
                        this.tabEmploymentIncome.SetValue(TabItem.TagProperty, _ProfileID);
                        // Set property
                        this.tabPaymentSummaries.SetValue(DockPanel.TagProperty, _ProfileID);
                        // tabPaymentSummaries got its Tag through DockPanel.TagProperty and
                        // tabEmploymentIncome through TabItem.TagProperty. Both names resolve to
                        // the inherited FrameworkElement.TagProperty, so the choice of owner type
                        // makes no difference to the value stored.
                        if (pers.hasPaymentSummary == true)
                        {
                            this.tabPaymentSummaries.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabPaymentSummaries.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabAllowances.SetValue(TabItem.TagProperty, _ProfileID);
                        // Each flag below follows the same pattern: true shows the element and
                        // anything else collapses it. Collapsed removes the element from layout,
                        // whereas Hidden would keep its space.
                        if (pers.hasAllowances == true)
                        {
                            this.tabAllowances.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabAllowances.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabUnion.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasUnion == true)
                        {
                            this.tabUnion.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabUnion.Visibility = Visibility.Collapsed;
                        }

                        // Set property
                        this.tabETP.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasETP == true)
                        {
                            this.tabETP.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabETP.Visibility = Visibility.Collapsed;
                        }

                        // Set property
                        this.tabAUGovPensions.SetValue(TabItem.TagProperty, _ProfileID);
                        // The government and other pension sections each have their own flag and
                        // their own tab.
                        if (pers.hasAUGovPension == true)
                        {
                            this.tabAUGovPensions.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabAUGovPensions.Visibility = Visibility.Collapsed;
                        }

                        // Set property
                        this.tabAUOtherPensions.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasAUOtherPension == true)
                        {
                            this.tabAUOtherPensions.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabAUOtherPensions.Visibility = Visibility.Collapsed;
                        }

                        // Set property
                        this.tabPersonalServices.SetValue(TabItem.TagProperty, _ProfileID);
                        // hasPersServ drives the personal services tab; the flag names are used
                        // exactly as the personalisation object defines them.
                        if (pers.hasPersServ == true)
                        {
                            this.tabPersonalServices.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabPersonalServices.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabInterest.SetValue(DockPanel.TagProperty, _ProfileID);
                        // From here through vehicles, the Tag goes on one element (tabInterest)
                        // while visibility is set on a second one (tabitemInterest). Shares,
                        // property, partnership, fund, business, other assets and vehicle follow
                        // the same split.
                        if (pers.hasInterest == true)
                        {
                            this.tabitemInterest.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabitemInterest.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabShares.SetValue(DockPanel.TagProperty, _ProfileID);
                        if (pers.hasShares == true)
                        {
                            this.tabitemShares.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabitemShares.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabProperty.SetValue(DockPanel.TagProperty, _ProfileID);
                        if (pers.hasProperty == true)
                        {
                            this.tabitemProperty.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabitemProperty.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabPartnership.SetValue(DockPanel.TagProperty, _ProfileID);
                        if (pers.hasPartnership == true)
                        {
                            this.tabitemPartnership.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabitemPartnership.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabFund.SetValue(DockPanel.TagProperty, _ProfileID);
                        if (pers.hasFund == true)
                        {
                            this.tabitemFund.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabitemFund.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabBusiness.SetValue(DockPanel.TagProperty, _ProfileID);
                        if (pers.hasBusiness == true)
                        {
                            this.tabitemBusiness.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabitemBusiness.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabOtherAsset.SetValue(DockPanel.TagProperty, _ProfileID);
                        // The other-assets section is driven by the flag named hasOther.
                        if (pers.hasOther == true)
                        {
                            this.tabitemOtherAssets.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabitemOtherAssets.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabVehicle.SetValue(DockPanel.TagProperty, _ProfileID);
                        if (pers.hasVehicle == true)
                        {
                            this.tabitemVehicle.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabitemVehicle.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabEmploymentRelated.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasEmpRelated == true)
                        {
                            this.tabEmploymentRelated.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabEmploymentRelated.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabCapitalDepreciable.SetValue(TabItem.TagProperty, _ProfileID);
                        // Capital depreciable items are driven by hasCapDeprec; the matching
                        // control is profCapDeprecItems.
                        if (pers.hasCapDeprec == true)
                        {
                            this.tabCapitalDepreciable.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabCapitalDepreciable.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabGiftsDonations.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasGifts == true)
                        {
                            this.tabGiftsDonations.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabGiftsDonations.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabTaxRelated.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasEmpRelated == true)
                        {
                            this.tabEmploymentRelated.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabEmploymentRelated.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabChildCare.SetValue(TabItem.TagProperty, _ProfileID);
                        // The child care, education, other expenses, foreign income, other income
                        // and student loan tabs each carry their own Tag and their own flag.
                        if (pers.hasChildCare == true)
                        {
                            this.tabChildCare.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabChildCare.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabEducationExpenses.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasEducation == true)
                        {
                            this.tabEducationExpenses.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabEducationExpenses.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabOtherExpenses.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasOtherExpenses == true)
                        {
                            this.tabOtherExpenses.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabOtherExpenses.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabForeignIncome.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasForeignIncome == true)
                        {
                            this.tabForeignIncome.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabForeignIncome.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabOtherIncome.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasOtherIncome == true)
                        {
                            this.tabOtherIncome.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabOtherIncome.Visibility = Visibility.Collapsed;
                        }
                        // Set property
                        this.tabStudentLoan.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasStudentLoan == true)
                        {
                            this.tabStudentLoan.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabStudentLoan.Visibility = Visibility.Collapsed;
                        }
                        // The medical tab is tagged and toggled in the same way as the others, and
                        // it is the last section configured.
                        this.tabMedical.SetValue(TabItem.TagProperty, _ProfileID);
                        if (pers.hasMedical == true)
                        {
                            this.tabMedical.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tabMedical.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                catch (InvalidOperationException iox)
                {
                    // InvalidOperationException and ArgumentException raised during set-up are
                    // rethrown as a TXDataException with Medium severity, keeping the original
                    // Source and Message. Unlike the three reads above, no message box is shown
                    // and the window is not closed. Because this runs inside the Loaded event, the
                    // exception leaves this class uncaught.
                    throw new TaxstarException.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Medium, iox.Source,
                        "ProfileImport interest error", iox.Message);
                }
                catch (ArgumentException aex)
                {
                    throw new TaxstarException.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Medium, aex.Source,
                            "ProfileImport interest error", aex.Message);
                }
                catch (TaxstarException.TXDataException iex)
                {
                    // A TXDataException from set-up is wrapped again with Medium severity, which
                    // replaces whatever severity it carried.
                    throw new TaxstarException.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Medium, iex.Source,
                        "ProfileImport Interest error", iex.Message);
                }
            }
        }
        
        /// <summary>
        /// Closing the window runs OnClosed, which does not save anything.
        /// </summary>
        private void fileExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #region tabitems gotfocus

        /// <summary>
        /// Every tab handler in this region works the same way. The section control is enabled if
        /// it is still disabled, then WPActivate is called on every focus, not just the first.
        /// GotFocus is a bubbling routed event, so if the handler sits on an element that contains
        /// the control, focus moving inside the section raises it again.
        /// </summary>
        private void tabFiles_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profFiles.IsEnabled == false)
            {
                profFiles.IsEnabled = true;
            }
            // WPActivate runs even when the control was already enabled, so a repeat call must be
            // harmless for the control.
            profFiles.WPActivate();
        }
        /// <summary>
        /// The notes section follows the same pattern: enable if needed, then activate on every
        /// focus.
        /// </summary>
        private void tabNotes_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profNotes.IsEnabled == false)
            {
                profNotes.IsEnabled = true;
            }
            profNotes.WPActivate();
        }
        /// <summary>
        /// Tab handler names do not always match control names: this handler drives
        /// profPaymentSummary, TabShare drives profShares, and TabPartnerships drives
        /// profPartnership.
        /// </summary>
        private void TabPaymentSummary_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profPaymentSummary.IsEnabled == false) { profPaymentSummary.IsEnabled = true; }
            this.profPaymentSummary.WPActivate();
        }
        private void TabAllowances_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profAllowances.IsEnabled == false) { profAllowances.IsEnabled = true; } 
            this.profAllowances.WPActivate();
        }
        private void TabUnion_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profUnion.IsEnabled == false) { profUnion.IsEnabled = true; }
            this.profUnion.WPActivate();
        }
        private void TabETP_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profETP.IsEnabled == false) { profETP.IsEnabled = true; }
            this.profETP.WPActivate();
        }
        /// <summary>
        /// The pension handlers drive the profAUGovPensions and profAUOtherPensions controls named
        /// to match their tabs.
        /// </summary>
        private void TabAUGovPensions_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profAUGovPensions.IsEnabled == false) { profAUGovPensions.IsEnabled = true; }
            this.profAUGovPensions.WPActivate();
        }

        private void TabAUOtherPensions_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profAUOtherPensions.IsEnabled == false) { profAUOtherPensions.IsEnabled = true; } 
            this.profAUOtherPensions.WPActivate();
        }
        private void TabPersonalServices_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profPersonalServices.IsEnabled == false) { profPersonalServices.IsEnabled = true; }
            this.profPersonalServices.WPActivate();
        }

        /// <summary>
        /// The interest handler activates profInterest, the control that SaveData also saves.
        /// </summary>
        private void TabInterest_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profInterest.IsEnabled == false) { profInterest.IsEnabled = true; }
            this.profInterest.WPActivate();
        }
        /// <summary>
        /// The shares handler activates profShares; the enable check and the activate call are
        /// split across lines, but the pattern is the same.
        /// </summary>
        private void TabShare_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profShares.IsEnabled == false)
            {
                profShares.IsEnabled = true;
            }
            this.profShares.WPActivate();

        }
        private void TabProperty_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profProperty.IsEnabled == false)
            {
                profProperty.IsEnabled = true;
            }
            this.profProperty.WPActivate();
        }
        private void TabPartnerships_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profPartnership.IsEnabled == false) { profPartnership.IsEnabled = true; }
            this.profPartnership.WPActivate();
        }
        private void TabFund_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profFund.IsEnabled == false) { profFund.IsEnabled = true; } 
            this.profFund.WPActivate();
        }

        private void TabBusiness_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profBusiness.IsEnabled == false) { profBusiness.IsEnabled = true; } 
            this.profBusiness.WPActivate();
        }
        /// <summary>
        /// TabOtherAssets drives profOtherAsset, the singular name that SaveData also uses.
        /// </summary>
        private void TabOtherAssets_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profOtherAsset.IsEnabled == false) { profOtherAsset.IsEnabled = true; }
            this.profOtherAsset.WPActivate();
        }

        private void TabVehicle_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profVehicle.IsEnabled == false) { profVehicle.IsEnabled = true; }
            this.profVehicle.WPActivate();
        }

        private void TabEmploymentRelated_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profEmploymentRelated.IsEnabled == false) { profEmploymentRelated.IsEnabled = true; }
            this.profEmploymentRelated.WPActivate();
            
        }

        /// <summary>
        /// TabCapitalDepreciable drives profCapDeprecItems, not a control named after the tab.
        /// </summary>
        private void TabCapitalDepreciable_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profCapDeprecItems.IsEnabled == false) { profCapDeprecItems.IsEnabled = true; }
            this.profCapDeprecItems.WPActivate();
        }

        private void TabGiftsDonations_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profGiftsDonations.IsEnabled == false) { profGiftsDonations.IsEnabled = true; }
            this.profGiftsDonations.WPActivate();
        }

        /// <summary>
        /// The tax related tab has its own control, profTaxRelated, which SaveData also includes.
        /// </summary>
        private void TabTaxRelated_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profTaxRelated.IsEnabled == false) { profTaxRelated.IsEnabled = true; }
            this.profTaxRelated.WPActivate();
        }
        private void TabOtherExpenses_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profOtherExpenses.IsEnabled == false) { profOtherExpenses.IsEnabled = true; }
            this.profOtherExpenses.WPActivate();
        }
        private void TabForeignIncome_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profForeignIncome.IsEnabled == false) { profForeignIncome.IsEnabled = true; }
            this.profForeignIncome.WPActivate();
        }
        private void TabOtherIncome_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profOtherIncome.IsEnabled == false) { profOtherIncome.IsEnabled = true; }
            this.profOtherIncome.WPActivate();
        }
        /// <summary>
        /// TabMedical drives profMedicalExpenses; its tab element is tabMedical.
        /// </summary>
        private void TabMedical_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profMedicalExpenses.IsEnabled == false) { profMedicalExpenses.IsEnabled = true; }
            this.profMedicalExpenses.WPActivate();
        }
        private void TabChildCare_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profChildCare.IsEnabled == false) { profChildCare.IsEnabled = true; }
            this.profChildCare.WPActivate();
        }

        /// <summary>
        /// This handler name starts with a lowercase letter, unlike its neighbours, and the XAML
        /// must reference it exactly as written.
        /// </summary>
        private void tabEducationExpenses_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profEducationExpenses.IsEnabled == false) { profEducationExpenses.IsEnabled = true; }
            this.profEducationExpenses.WPActivate();
        }

        private void TabStudentLoan_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profStudentLoan.IsEnabled == false) { profStudentLoan.IsEnabled = true; }
            this.profStudentLoan.WPActivate();
        }


        #endregion



        /// <summary>
        /// Focusing the employment income tab passes keyboard focus straight to
        /// tabPaymentSummariesA. The bool that Focus returns is not checked, so if that element
        /// cannot take focus nothing else happens.
        /// </summary>
        private void tabEmploymentIncome_GotFocus(object sender, RoutedEventArgs e)
        {
            tabPaymentSummariesA.Focus();
        }

        /// <summary>
        /// Only the base behaviour runs on close. Section data is not saved here; the one call to
        /// SaveData is after a personalisation update.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

        }

        /// <summary>
        /// Command handler that closes only this window, whatever the command's name suggests.
        /// </summary>
        private void OnCloseApplication(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Starts the system calculator by name. Any exception is discarded without a message,
        /// while the calculator image handler reports a failure.
        /// </summary>
        private void OnShowCalculator(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                Process.Start("calc.exe");
            }
            catch
            { }
        }

        /// <summary>
        /// GetData must run before ShowDialog so the dialog has its content. Only TXDataException
        /// and InvalidOperationException are reported; any other exception leaves the handler.
        /// </summary>
        private void OnHelpAbout(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            HelpAbout ha = new HelpAbout();
            try
            {
                ha.GetData();
                ha.ShowDialog();
            }
            catch (TaxstarException.TXDataException iox)
            {
                System.Windows.MessageBox.Show("Taxstar is unable to display Help About. Message is: "
                    + iox.Message, "Error opening Help About", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (InvalidOperationException iox)
            {
                System.Windows.MessageBox.Show("Taxstar is unable to display Help About. Message is: "
                + iox.Message, "Error opening Help About", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Always enabled: nothing in this window ever disables the Help About command.
        /// </summary>
        private void OnHelpAbout_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Scans all running processes for a main window titled exactly "taxstar Help". The string
        /// comparison is ordinal and case-sensitive, so a window titled "Taxstar Help" does not
        /// count.
        /// </summary>
        private void OnHelp(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process[] pp;
                pp = Process.GetProcesses();
                int pCntr = 0;
                string strProcTitle;
                // The counter is declared outside the loop so that its final value can be read
                // afterwards.
                for (pCntr = 0; pCntr < pp.Length; pCntr++)
                {
                    if (pp[pCntr].MainWindowTitle == "taxstar Help")
                    {
                        strProcTitle = pp[pCntr].MainWindowTitle;
                        break;
                    }
                }
                // The counter equals the array length only when the loop found no match. For
                // example, with three processes and a match at index 1 the loop breaks with the
                // counter at 1, so nothing is started; with no match it ends at 3 and the help
                // file is launched.
                if (pCntr == pp.Length)
                {
                    // The help path is the application folder from DataHelper followed by
                    // "\Help\selsarix.chm", launched through Process.Start.
                    System.Diagnostics.Process.Start(DataHelper.GetAppFolder() + "\\Help\\selsarix.chm");
                }


            }
            catch (FileNotFoundException fnfex)
            {
                MessageBox.Show("Taxstar is unable to display the Help file. Message is: "
                    + fnfex.Message, "Error displaying Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (ObjectDisposedException odex)
            {
                System.Windows.MessageBox.Show("Taxstar encountered an error trying to open the Help file. Message is: "
                    + odex.Message, "Error displaying Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (System.ComponentModel.Win32Exception wex)
            {
                System.Windows.MessageBox.Show("Taxstar encountered an error trying to open the Help file. Message is: "
                    + wex.Message, "Error displaying Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Taxstar has encountered an error and is unable to display Taxstar Help. Message is: "
                    + ex.Message, "Error displaying Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Always enabled, like Help About.
        /// </summary>
        private void OnHelp_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same launch as OnShowCalculator, except that any failure here is reported to the user.
        /// </summary>
        private void imgCalc_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("calc.exe");
            }
            catch
            {
                MessageBox.Show("Taxstar encountered an error starting Calculator", "Error in Calculator", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Unlike OnHelp, this handler does not look for an open help window first, so each click
        /// launches the file again.
        /// </summary>
        private void imgHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(DataHelper.GetAppFolder() + "\\Help\\selsarix.chm");
            }
            catch (FileNotFoundException fnfex)
            {
                MessageBox.Show("Taxstar is unable to display the Help file. Message is: "
                    + fnfex.Message, "Error displaying Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (ObjectDisposedException odex)
            {
                System.Windows.MessageBox.Show("Taxstar encountered an error opening the Help file. Message is: "
                    + odex.Message, "Error displaying Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (System.ComponentModel.Win32Exception wex)
            {
                System.Windows.MessageBox.Show("Taxstar encountered an error opening the Help file. Message is: "
                    + wex.Message, "Error displaying Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Taxstar is unable to display Taxstar Help. Message is: "
                    + ex.Message, "Error displaying Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow as OnHelpAbout: load the data, show the dialog modally, and report only the
        /// two caught exception types.
        /// </summary>
        private void imgHelpAbout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HelpAbout ha = new HelpAbout();
            try
            {
                ha.GetData();
                ha.ShowDialog();
            }
            catch (TaxstarException.TXDataException iox)
            {
                System.Windows.MessageBox.Show("Taxstar is unable to display Help About. Message is: "
                    + iox.Message, "Error opening Help About", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (InvalidOperationException iox)
            {
                System.Windows.MessageBox.Show("Taxstar is unable to display Help About. Message is: "
                    + iox.Message, "Error opening Help About", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Personalisation needs PersonalLevel to be exactly "Standard" and an Expires value on or
        /// after today's date. An expiry of today passes; one of yesterday goes to the else branch.
        /// The non-short-circuit &amp; evaluates both operands, and the else branch runs when
        /// either test fails.
        /// </summary>
        private void btnPersonalise_Click(object sender, RoutedEventArgs e)
        {
            ProfilePersonalisationDialog ppdial;
            if (this.lic.PersonalLevel == "Standard" & this.lic.Expires >= System.DateTime.Today.Date)
            {
                try
                {
                    // ShowDialog blocks until the dialog closes. Updated is read only afterwards,
                    // so cancelling leaves the flags, data and tabs untouched.
                    ppdial = new ProfilePersonalisationDialog(this._ProfileID);
                    ppdial.ShowDialog();
                    if (ppdial.Updated == true)
                    {
                        // The flags are re-read from storage rather than taken from the dialog,
                        // then every section is saved, then visibility is reapplied from the new
                        // flags. SetPersonalisation must come after the new object is assigned, or
                        // it would apply the old flags.
                        this.pers = new ProfilePersonalisation(_ProfileID);
                        // SaveData reports section failures itself and does not rethrow, so
                        // SetPersonalisation still runs after a failed save.
                        this.SaveData();
                        this.SetPersonalisation();
                    }
                }
                catch (TaxstarException.TXDataException iox)
                {
                    MessageBox.Show("Taxstar encountered an error in Personalisation. Message is: "
                        + iox.Message, "Error in Personalisation", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("Personalisation is not available. Your license has expired.", "License expired", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Reapplies tab visibility from the current personalisation object, mirroring the
        /// visibility part of Window_Loaded without touching Tags or labels. A section added to one
        /// of the two places needs the same flag check in the other.
        /// </summary>
        private void SetPersonalisation()
        {
            // Set property
            if (pers.hasSpouse == true)
            {
                this.profPersonalDetails.tabSpouse.Visibility = Visibility.Visible;
            }
            else
            {
                this.profPersonalDetails.tabSpouse.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasPaymentSummary == true)
            {
                this.tabPaymentSummaries.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabPaymentSummaries.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasAllowances == true)
            {
                this.tabAllowances.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabAllowances.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasUnion == true)
            {
                this.tabUnion.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabUnion.Visibility = Visibility.Collapsed;
            }

            // Set property
            if (pers.hasETP == true)
            {
                this.tabETP.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabETP.Visibility = Visibility.Collapsed;
            }

            // Set property
            if (pers.hasAUGovPension == true)
            {
                this.tabAUGovPensions.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabAUGovPensions.Visibility = Visibility.Collapsed;
            }

            // Set property
            if (pers.hasAUOtherPension == true)
            {
                this.tabAUOtherPensions.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabAUOtherPensions.Visibility = Visibility.Collapsed;
            }

            // Set property
            if (pers.hasPersServ == true)
            {
                this.tabPersonalServices.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabPersonalServices.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasInterest == true)
            {
                this.tabitemInterest.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabitemInterest.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasShares == true)
            {
                this.tabitemShares.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabitemShares.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasProperty == true)
            {
                this.tabitemProperty.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabitemProperty.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasPartnership == true)
            {
                this.tabitemPartnership.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabitemPartnership.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasFund == true)
            {
                this.tabitemFund.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabitemFund.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasBusiness == true)
            {
                this.tabitemBusiness.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabitemBusiness.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasOther == true)
            {
                this.tabitemOtherAssets.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabitemOtherAssets.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasVehicle == true)
            {
                this.tabitemVehicle.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabitemVehicle.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasEmpRelated == true)
            {
                this.tabEmploymentRelated.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabEmploymentRelated.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasCapDeprec == true)
            {
                this.tabCapitalDepreciable.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabCapitalDepreciable.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasGifts == true)
            {
                this.tabGiftsDonations.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabGiftsDonations.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasEmpRelated == true)
            {
                this.tabEmploymentRelated.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabEmploymentRelated.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasChildCare == true)
            {
                this.tabChildCare.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabChildCare.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasEducation == true)
            {
                this.tabEducationExpenses.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabEducationExpenses.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasOtherExpenses == true)
            {
                this.tabOtherExpenses.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabOtherExpenses.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasForeignIncome == true)
            {
                this.tabForeignIncome.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabForeignIncome.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasOtherIncome == true)
            {
                this.tabOtherIncome.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabOtherIncome.Visibility = Visibility.Collapsed;
            }
            // Set property
            if (pers.hasStudentLoan == true)
            {
                this.tabStudentLoan.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabStudentLoan.Visibility = Visibility.Collapsed;
            }
            if (pers.hasMedical == true)
            {
                this.tabMedical.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabMedical.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Every section control is saved, visible or not, in alphabetical order. An exception in
        /// one does not stop the calls after it; the errors are shown to the user together at the
        /// end, not passed on.
        /// </summary>
        private void SaveData()
        {
            // Collects one message per failing section; still empty afterwards means every save
            // succeeded.
            string errors = "";
            // Each save is wrapped in SaveSection, so a failure in one section does not stop the
            // sections after it.
            SaveSection(() => profAllowances.SaveData(), ref errors);
            SaveSection(() => profAUGovPensions.SaveData(), ref errors);
            SaveSection(() => profAUOtherPensions.SaveData(), ref errors);
            SaveSection(() => profBusiness.SaveData(), ref errors);
            SaveSection(() => profCapDeprecItems.SaveData(), ref errors);
            SaveSection(() => profChildCare.SaveData(), ref errors);
            SaveSection(() => profEducationExpenses.SaveData(), ref errors);
            SaveSection(() => profEmploymentRelated.SaveData(), ref errors);
            SaveSection(() => profETP.SaveData(), ref errors);
            SaveSection(() => profFiles.SaveData(), ref errors);
            SaveSection(() => profForeignIncome.SaveData(), ref errors);
            SaveSection(() => profFund.SaveData(), ref errors);
            SaveSection(() => profGiftsDonations.SaveData(), ref errors);
            SaveSection(() => profInterest.SaveData(), ref errors);
            SaveSection(() => profMedicalExpenses.SaveData(), ref errors);
            SaveSection(() => profNotes.SaveData(), ref errors);
            SaveSection(() => profOtherAsset.SaveData(), ref errors);
            SaveSection(() => profOtherExpenses.SaveData(), ref errors);
            SaveSection(() => profOtherIncome.SaveData(), ref errors);
            SaveSection(() => profPartnership.SaveData(), ref errors);
            SaveSection(() => profPaymentSummary.SaveData(), ref errors);
            SaveSection(() => profPersonalDetails.SaveData(), ref errors);
            SaveSection(() => profPersonalServices.SaveData(), ref errors);
            SaveSection(() => profProperty.SaveData(), ref errors);
            SaveSection(() => profShares.SaveData(), ref errors);
            SaveSection(() => profStudentLoan.SaveData(), ref errors);
            SaveSection(() => profTaxRelated.SaveData(), ref errors);
            SaveSection(() => profUnion.SaveData(), ref errors);
            SaveSection(() => profVehicle.SaveData(), ref errors);
            // One message box reports all failures together. With two failing sections, the text
            // after the prefix is the first message, a newline, then the second message and a
            // final newline.
            if (errors != "")
            {
                MessageBox.Show("Taxstar encountered an error saving the profile data. Some changes may not have been saved. Message is: "
                    + errors, "Error saving data", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs one section's save and turns any exception into text appended to errors. The
        /// parameter is passed by ref because strings are immutable; without ref, each append would
        /// be lost when the call returns.
        /// </summary>
        private void SaveSection(Action save, ref string errors)
        {
            try
            {
                save();
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the type and stack trace are not recorded.
                errors += ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// The profile ID must be set before GetData so the print window loads the right profile.
        /// The dialog opens only when GetData returns true; false ends the handler without any
        /// message.
        /// </summary>
        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                PrintPDF print = new PrintPDF();
                print.ProfileID = this._ProfileID;
                if (print.GetData() == true)
                {
                    print.ShowDialog();
                }
            }
            catch (TaxstarException.TXDataException iox)
            {
                MessageBox.Show("Taxstar ecnountered an error in creating the print file. Message is: "
                    + iox.Message, "Error in Print", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (InvalidOperationException iox)
            {
                MessageBox.Show("Taxstar ecnountered an operation error in creating the print file. Message is: "
                    + iox.Message, "Error in Print", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void imgRollFrom_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Creates the license object, then reads it. Because the field is assigned before
        /// ReadLicense, it is non-null even when the read fails, though Window_Loaded closes the
        /// window in that case.
        /// </summary>
        private void GetLicense()
        {
            this.lic = new TaxstarLicense();
            try
            {
                this.lic.ReadLicense();
            }
            catch (TaxstarException.TXDataException iox)
            {
                // Rethrows with the original severity and source but replaces the context with
                // "Retrieve license", which Window_Loaded catches and shows as a license error.
                throw new TaxstarException.TXDataException(iox.Severity, iox.Source, "Retrieve license", iox.Message);
            }
        }
        
    }
}
