/*
 * A WPF window shows one profile's personalisation section flags as checkboxes and lets the user
 * edit them, reset them to all ticked, or copy them from another profile listed in a combo.
 * WPActivate runs once, guarded by hasInitialised, and calls GetData, which fills the combo and
 * sets the checkboxes from the stored XML or from defaults. While loading, the _isSet flag is
 * cleared so that checkbox events don't count as edits. Edits set _IsDirty and enable OK and
 * Cancel. SaveData copies the checkboxes back through StoreSettings and saves only when _IsDirty
 * is set; Cancel reloads through GetData.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for ProfilePersonalisationDialog.xaml
    /// </summary>
    public partial class ProfilePersonalisationDialog : Window
    {
        // local variables
        bool hasInitialised = false;
        /// <summary>
        /// Set only by the string constructor; the parameterless constructor leaves it empty, and
        /// activation then happens in Window_Loaded with that empty ID.
        /// </summary>
        readonly string _ProfileID = "";
        /// <summary>
        /// The combo's ItemsSource is this table's DefaultView, and btnGo_Click looks up the source
        /// row by the combo's SelectedIndex, so the combo order must match the table's row order.
        /// </summary>
        DataTable dtSelect = new DataTable();

        // data
        Profile _Profile;
        ProfilePersonalisation _Settings;

        // flags
        bool _IsDirty;
       
        DateTime _dateCreatedSettings = DateTime.Today.Date;
        DateTime _dateUpdatedSettings = DateTime.Today.Date;
        /// <summary>
        /// Starts true; GetData clears it while it sets checkboxes, so the Checked and Unchecked
        /// events raised by loading are ignored.
        /// </summary>
        bool _isSet = true;
        /// <summary>
        /// Set true only after a successful save in SaveData, so a caller can check it once the
        /// window has closed.
        /// </summary>
        public bool Updated;

        // public properties
        public string ProfileID
        {
            get { return _ProfileID; }
        }

        public ProfilePersonalisationDialog()
        {
            InitializeComponent();
        }

        public ProfilePersonalisationDialog(string strProfileID)
        {

            InitializeComponent();
            _ProfileID = strProfileID;
            // Activating here means the later WPActivate call from Window_Loaded finds
            // hasInitialised set and does nothing.
            WPActivate();
        }

        private void GetData()
        {
            // Cleared before any checkbox is touched; it is restored at the end even when the try
            // block fails, so tracking always resumes.
            _isSet = false;

            try
            {
                TaxstarConfig y = new TaxstarConfig();
                txtCopyright.Text = y.GetCopyright();

                // Go stays disabled until the combo selection changes, since there is nothing to
                // copy yet.
                btnGo.IsEnabled = false;

                // get client fees
                dtSelect = PersonalisationDataHelper.GetPersonalisationList(_ProfileID);
                comboCopySettings.ItemsSource = dtSelect.DefaultView;

                // With no other profiles listed there is nothing to copy from, so the combo is
                // disabled.
                if (dtSelect.Rows.Count == 0)
                {
                    comboCopySettings.IsEnabled = false;
                }

                // now personalisation settings
                _Settings = new ProfilePersonalisation(_ProfileID);

                // The checkboxes are set from the stored XML, or to the defaults where there is
                // none, so a reload also throws away unsaved ticks.
                if (_Settings.Settings.XMLData != "")
                {
                    LoadSettings();
                }
                else
                {
                    SetDefault();
                }
                _Profile = new Profile(_ProfileID);
            }

            catch (System.Exception ex)
            {
                // Errors are reported here and not rethrown, so the caller (WPActivate or Cancel)
                // carries on. _Profile keeps any value set earlier, for example by WPActivate,
                // when loading fails before it is replaced.
                MessageBox.Show("An error occurred retrieving Personalisation data. Message is: " + ex.Message,
                  "Error retrieving data", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            lblProfileName.Content = _Profile.ProfileName;
            lblYearValue.Content = _Profile.ProfileYear;

            _isSet = true;
        }

        private void SetupWorkpaper()
        {
        }

        public void WPActivate()
        {
            // Both the string constructor and Window_Loaded call this, and the flag makes only the
            // first successful call load the data.
            if (!hasInitialised)
            {
                _isSet = false;
                try 
                {
                    // load file
                    _Profile = new Profile(_ProfileID);

                    // initialise workpaper
                    SetupWorkpaper();
                    // GetData clears this flag again for its own loading and restores it when
                    // done.
                    _isSet = true;

                    GetData();
                }
                catch (System.Exception ex)
                {
                    // Failures are wrapped as a fatal TXDataException; because this throws,
                    // hasInitialised stays false and a later call tries again.
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.EV_FATAL, ex.Source, "Personalisation activate error", ex.Message);
                }
                // data loaded so no initial changes
                btnOk.IsEnabled = false;
                // Loading itself is not an edit, so neither button is enabled until a checkbox
                // changes or settings are copied.
                btnCancel.IsEnabled = false;
                hasInitialised = true;
            }
        }

        public void SaveData()
        {
            // Nothing is written unless an edit, a Default click that ticked a box, or a copy set
            // the flag, so calling this again, as Page_Unloaded does, is harmless.
            if (_IsDirty)
            {
                try
                {
                    StoreSettings();

                    _Settings.Save();
  
                }
                catch (System.Exception ex)
                {
                    // The flags below are reset only when the save succeeds, so a failed save
                    // leaves the dialog dirty and OK and Cancel enabled.
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.EV_FATAL, ex.Source, "Personalisation savedata error", ex.Message);
                }
                btnOk.IsEnabled = false;
                btnCancel.IsEnabled = false;
                _IsDirty = false;
                Updated = true;
            }
        }

        private void LoadSettings()
        {
            // sections to display
            chkTaxAgent.IsChecked = _Settings.hasTaxAgent;
            // LoadSettings, StoreSettings and SetDefault list the same sections in the same order;
            // adding a section means adding a line to all three.
            chkPAYG.IsChecked = _Settings.hasPAYG;
            chkSpouse.IsChecked = _Settings.hasSpouse;
            chkPaymentSummary.IsChecked = _Settings.hasPaymentSummary;
            chkAllowances.IsChecked = _Settings.hasAllowances;
            chkUnion.IsChecked = _Settings.hasUnion;
            chkETP.IsChecked = _Settings.hasETP;

            chkAUGovPension.IsChecked = _Settings.hasAUGovPension;
            chkAUOtherPension.IsChecked = _Settings.hasAUOtherPension;
            chkPersServ.IsChecked = _Settings.hasPersServ;
            chkInterest.IsChecked = _Settings.hasInterest;
            chkShares.IsChecked = _Settings.hasShares;
            chkProperty.IsChecked = _Settings.hasProperty;
            chkPartnership.IsChecked = _Settings.hasPartnership;
            chkFund.IsChecked = _Settings.hasFund;
            chkBusiness.IsChecked = _Settings.hasBusiness;
            chkOther.IsChecked = _Settings.hasOther;
            chkVehicle.IsChecked = _Settings.hasVehicle;
            chkEmpRelated.IsChecked = _Settings.hasEmpRelated;
            chkCapDeprec.IsChecked = _Settings.hasCapDeprec;
            chkGifts.IsChecked = _Settings.hasGifts;
            chkEducation.IsChecked = _Settings.hasEducation;
            chkOtherExpenses.IsChecked = _Settings.hasOtherExpenses;
            chkForeignIncome.IsChecked = _Settings.hasForeignIncome;
            chkOtherIncome.IsChecked = _Settings.hasOtherIncome;
            chkMedical.IsChecked = _Settings.hasMedical;
            chkChildCare.IsChecked = _Settings.hasChildCare;
            chkStudentLoan.IsChecked = _Settings.hasStudentLoan;
            
        }

        private void StoreSettings()
        {
            // sections to display
            _Settings.hasTaxAgent = chkTaxAgent.IsChecked.Value;
            // IsChecked is a nullable bool, and .Value throws if a checkbox is indeterminate; that
            // would surface as a save error through SaveData.
            _Settings.hasPAYG = chkPAYG.IsChecked.Value;
            _Settings.hasSpouse = chkSpouse.IsChecked.Value;
            _Settings.hasPaymentSummary = chkPaymentSummary.IsChecked.Value;
            _Settings.hasAllowances = chkAllowances.IsChecked.Value;
            _Settings.hasUnion = chkUnion.IsChecked.Value;
            _Settings.hasETP = chkETP.IsChecked.Value;

            _Settings.hasAUGovPension = chkAUGovPension.IsChecked.Value;
            _Settings.hasAUOtherPension = chkAUOtherPension.IsChecked.Value;
            _Settings.hasPersServ = chkPersServ.IsChecked.Value;
            _Settings.hasInterest = chkInterest.IsChecked.Value;
            _Settings.hasShares = chkShares.IsChecked.Value;
            _Settings.hasProperty = chkProperty.IsChecked.Value;
            _Settings.hasPartnership = chkPartnership.IsChecked.Value;
            _Settings.hasFund = chkFund.IsChecked.Value;
            _Settings.hasBusiness = chkBusiness.IsChecked.Value;
            _Settings.hasOther = chkOther.IsChecked.Value;
            _Settings.hasVehicle = chkVehicle.IsChecked.Value;
            _Settings.hasEmpRelated = chkEmpRelated.IsChecked.Value;
            _Settings.hasCapDeprec = chkCapDeprec.IsChecked.Value;
            _Settings.hasGifts = chkGifts.IsChecked.Value;
            _Settings.hasEducation = chkEducation.IsChecked.Value;
            _Settings.hasOtherExpenses = chkOtherExpenses.IsChecked.Value;
            _Settings.hasForeignIncome = chkForeignIncome.IsChecked.Value;
            _Settings.hasOtherIncome = chkOtherIncome.IsChecked.Value;
            _Settings.hasMedical = chkMedical.IsChecked.Value;
            _Settings.hasChildCare = chkChildCare.IsChecked.Value;
            _Settings.hasStudentLoan = chkStudentLoan.IsChecked.Value;
        }

        private void SetDefault()
        {
            // sections to display
            chkTaxAgent.IsChecked = true;
            // Every section defaults to shown. From the Default button, _isSet is true, so each
            // box that changes from unticked raises Setting_Checked and marks the dialog dirty; if
            // all boxes are already ticked, nothing changes.
            chkPAYG.IsChecked = true;
            chkSpouse.IsChecked = true;
            chkPaymentSummary.IsChecked = true;
            chkAllowances.IsChecked = true;
            chkUnion.IsChecked = true;
            chkETP.IsChecked = true;

            chkAUGovPension.IsChecked = true;
            chkAUOtherPension.IsChecked = true;
            chkPersServ.IsChecked = true;
            chkInterest.IsChecked = true;
            chkShares.IsChecked = true;
            chkProperty.IsChecked = true;
            chkPartnership.IsChecked = true;
            chkFund.IsChecked = true;
            chkBusiness.IsChecked = true;
            chkOther.IsChecked = true;
            chkVehicle.IsChecked = true;
            chkEmpRelated.IsChecked = true;
            chkCapDeprec.IsChecked = true;
            chkGifts.IsChecked = true;
            chkEducation.IsChecked = true;
            chkOtherExpenses.IsChecked = true;
            chkForeignIncome.IsChecked = true;
            chkOtherIncome.IsChecked = true;
            chkMedical.IsChecked = true;
            chkChildCare.IsChecked = true;
            chkStudentLoan.IsChecked = true;

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed save is shown to the user and the window stays open with its edits
                // intact.
                SaveData();
 
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("An error occurred saving Personalisation data. Message is: " + ex.Message,
                  "Error saving data", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

       

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // put back
                GetData();

            }
            catch (System.Exception ex)
            {
                // GetData reports its own errors, so this mainly catches failures after its try
                // block, such as a missing profile.
                MessageBox.Show("An error occurred retrieving Personalisation data. Message is: " + ex.Message,
                  "Error retrieving data", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            btnCancel.IsEnabled = false;
            btnOk.IsEnabled = false;
            // The reload discarded the edits, so the dialog is clean again whatever the checkboxes
            // raised while loading.
            _IsDirty = false;
        }

        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            SetDefault();
        }

        private void DataChanged()
        {
            if (_isSet)
            {
                // Unlike Setting_Checked, this does not enable the Default button.
                btnOk.IsEnabled = true;
                btnCancel.IsEnabled = true;
                _IsDirty = true;
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // Unloading saves any pending edits; SaveData does nothing when the dialog is
                // clean.
                SaveData();

            }
            catch (System.Exception ex)
            {
                MessageBox.Show("An error occurred saving Personalisation data. Message is: " + ex.Message,
                  "Error saving data", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Both Checked and Unchecked are wired to this handler, so any toggle counts as a change,
        /// except while the settings are being loaded (_isSet false).
        /// </summary>
        private void Setting_Checked(object sender, RoutedEventArgs e)
        {
            if (!_isSet) return;
            _IsDirty = true;
            btnOk.IsEnabled = true;
            btnCancel.IsEnabled = true;
            // Default is also enabled here.
            btnDefault.IsEnabled = true;
        }

        private void comboCopySettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a real selection enables Go; deselecting does not disable it again.
            if (comboCopySettings.SelectedIndex != -1)
            {
                btnGo.IsEnabled = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When the string constructor already activated the dialog, this call returns at once
            // because hasInitialised is set.
            WPActivate();
        }

        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            if (comboCopySettings.SelectedIndex != -1)
            {
                try
                {
                    // The row is picked by the combo index, and its ProfileID column names the
                    // profile whose settings are read.
                    ProfilePersonalisation Settings = new ProfilePersonalisation(dtSelect.Rows[comboCopySettings.SelectedIndex]["ProfileID"].ToString());
                    // A source profile with no stored XML is skipped with no message, and the
                    // current checkboxes stay as they are.
                    if (Settings.Settings.XMLData != "")
                    {
                        _Settings.Settings.XMLData = Settings.Settings.XMLData;
                        // The raw XML is copied first and then parsed, so the has* fields match
                        // the source before LoadSettings copies them onto the checkboxes.
                        _Settings.ParseSettings();
                        LoadSettings();
                        // Set directly so OK is enabled even when the copied settings match the
                        // current ticks and no checkbox event fires. Nothing is saved until OK or
                        // unload.
                        _IsDirty = true;
                        btnOk.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        // Disabled so the same copy isn't applied twice; a new selection enables
                        // it again.
                        btnGo.IsEnabled = false;
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("An error occurred retrieving Personalisation data. Message is: " + ex.Message,
                    "Error retrieving data", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only on Yes; on No the dialog stays open with its edits.
            MessageBoxResult rs = MessageBox.Show("Confirm close Profile Configuration. Unsaved changes will be lost.", "Confirm close", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (rs == MessageBoxResult.Yes)
            {
                this.Close();
            }

        }
    }
}
