/*
 * Loads, edits and saves one profile's personal, tax, address and PAYG details, plus a list of
 * spouse or dependant records, in a WPF form. WPActivate runs once: it reads the profile ID from
 * the parent's Tag, calls SetupWorkpaper to show the Australian or USA fields by TaxJurisdiction,
 * then calls GetData, which loads each data object and copies its values into the controls. Edits
 * pass through the change handlers into DataChanged or SpouseDataChanged, which set the dirty
 * flags and enable Save and Cancel. SaveData copies the controls back into the objects and saves
 * them. Code that fills controls lowers _isSet or _isSpouseSet first, so those changes are not
 * taken as user edits. Most edit and save paths also require lic.Expires to be today or later.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Data;

using GalvaRo.Framework.Library;
using Microsoft.Windows.Controls;



namespace Selsarix
{
    /// <summary>
    /// Interaction logic for PersonalDetailsUC.xaml
    /// </summary>
    public partial class PersonalDetailsUC : UserControl
    {
        /// <summary>
        /// Set after the first WPActivate pass, whether or not the load succeeded. ItemDataChanged
        /// ignores text changes until then, so values filled in during the load are not counted as
        /// edits.
        /// </summary>
        private bool hasInitialised;
        /// <summary>
        /// Data objects for the current profile. GetData creates and loads them, the Set...Values
        /// methods copy them into the controls, and SaveData copies the controls back and saves
        /// them.
        /// </summary>
        private PDPersonalDetails _PDPersonal;
        private PDTaxDetails _PDTax;
        private PDAddress _PDAddress;
        private PDPAYG _PDPAYG;
        /// <summary>
        /// The spouse or dependant record shown in the spouse section. It is replaced when the
        /// family member selection changes or New is pressed. It stays null while the profile has
        /// no such records and New has not been pressed.
        /// </summary>
        private Dependant _PDSpouse;
        /// <summary>
        /// The profile's spouse items. comboFamilyMember binds to this table's DefaultView, so a
        /// combo index is used directly as a row index into this table.
        /// </summary>
        private DataTable dtSpouseList = new DataTable();
        /// <summary>
        /// Code tables bound to the filing status and account type combos in SetupWorkpaper. A
        /// combo index equals a row index here, and each row's Code column is the value stored on
        /// the tax object.
        /// </summary>
        private DataTable _dtFilingStatus = new DataTable();
        private DataTable _dtAccountTypeUSA = new DataTable();
        /// <summary>
        /// Empty until the constructor or property sets it. WPActivate overwrites it from the
        /// parent's Tag on first activation.
        /// </summary>
        private string _ProfileID = "";
        /// <summary>
        /// Every edit, save and New path compares lic.Expires with today's date. txc decides
        /// whether the TFN and the account number are shown and stored.
        /// </summary>
        private TaxstarLicense lic;
        private TaxstarConfig txc;

        /// <summary>
        /// Addresses listed in stackAddress. New addresses are appended here, and the street/postal
        /// copy treats its first two entries as street and postal.
        /// </summary>
        private AddressList lstAddress;
        /// <summary>
        /// Created in WPActivate. Its TaxJurisdiction selects the field layout, and its StartDate
        /// and EndDate are the default and full-year dates for the date pickers.
        /// </summary>
        private Profile _Profile;
        /// <summary>
        /// Set by main-detail edits and by the address copy handlers. SaveData writes only when
        /// this flag or _isSpouseDirty is true.
        /// </summary>
        private bool _IsDirty;
        /// <summary>
        /// True from btnNew_Click until the next save or cancel. While it is true the family member
        /// combo stays disabled, and SaveData names the new record from the spouse first and last
        /// names.
        /// </summary>
        private bool _isSpouseNew;
        /// <summary>
        /// Set by SpouseDataChanged. SetSpouseMembers copies the spouse fields into _PDSpouse only
        /// while it is true.
        /// </summary>
        private bool _isSpouseDirty;
        /// <summary>
        /// Guard flags, raised by default. They are lowered while code fills or clears controls, so
        /// handlers that check them do not treat those changes as edits.
        /// </summary>
        private bool _isSet = true;
        private bool _isSpouseSet = true;
        /// <summary>
        /// Yes or No text that follows the address checkbox and the loaded ChkAddress value.
        /// </summary>
        private string _CheckBoxAddress = "No";
        /// <summary>
        /// The family member index that was selected when New was last pressed. It is -1 before the
        /// first press, so the first New does not call SaveData.
        /// </summary>
        private int _oldSpouseIndex = -1;
        
        
        #region "Constructors"

        

        /// <summary>
        /// Builds the controls and a license object that has not been read. WPActivate replaces
        /// that object with one on which ReadLicense has been called.
        /// </summary>
        public PersonalDetailsUC()
        {
            InitializeComponent();
            lic = new TaxstarLicense();
        }

        /// <summary>
        /// Same as the parameterless constructor but presets the profile ID. First activation still
        /// replaces the ID with the parent's Tag value.
        /// </summary>
        public PersonalDetailsUC(string strProfileID)
        {
            InitializeComponent();
            _ProfileID = strProfileID;
            lic = new TaxstarLicense();
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// A value set before first activation is replaced when WPActivate reads the ID from the
        /// parent's Tag.
        /// </summary>
        public string ProfileID
        {
            set { _ProfileID = value; }
            get { return _ProfileID;}
        }

        #endregion

        #region "Private Subroutines"

        /// <summary>
        /// Builds fresh data objects for _ProfileID, loads each one, and then pushes their values
        /// into the controls. It is called on first activation and after Cancel. Any failure is
        /// rethrown as a TXDataException, so callers must catch it. A failure partway leaves the
        /// earlier objects replaced and the later ones as they were.
        /// </summary>
        private void GetData()
        {
            try
            {
                _PDPersonal = new PDPersonalDetails(_ProfileID);
                _PDPersonal.GetData();
                _PDTax = new PDTaxDetails(_ProfileID);
                _PDTax.GetData();
                // Selects the first agent choice before SetTaxDetailsValues sets the combo text
                // from the loaded value. The selection handler runs on this change and sets
                // whether the agent fields are enabled.
                comboAgentQuery.SelectedIndex = 0;

                lstAddress = new AddressList(_ProfileID);
                lstAddress.GetData();
                _PDAddress = new PDAddress(_ProfileID);
                _PDAddress.GetData();

                _PDPAYG = new PDPAYG(_ProfileID);
                _PDPAYG.GetData();
                // Runs comboPAYGQuery_SelectionChanged, which resets the amount boxes for the
                // first choice. This happens before SetPAYGValues, so the stored amounts written
                // there replace those defaults.
                comboPAYGQuery.SelectedIndex = 0;

                // Values are pushed only after every object has loaded. SetPAYGQuarterTotals then
                // replaces the shown total with the sum of the quarter boxes. SetSpouseCombo runs
                // last because it reloads the spouse list and fills the spouse section.
                SetPersonalValues();
                SetTaxDetailsValues();
                SetAddressValues();
                SetPAYGValues();
                SetPAYGQuarterTotals();
                SetAddressMulti();
                SetSpouseCombo();
            }
            catch (Exception e)
            {
                // Wraps the failure with its source and message. WPActivate and btnCancel_Click
                // catch it and show a message box.
                throw new TXDataException(ErrorSeverity.Major, e.Source, "PersonalDetails getdata error", e.Message);
                
            }
        }

        /// <summary>
        /// Prepares the layout before any data loads. It disables Save and Cancel, enables New only
        /// while lic.Expires is today or later, binds the two code tables, and shows the Australian
        /// or the USA field set. GetData relies on the code tables bound here to map stored codes
        /// onto combo indexes. A jurisdiction other than Australia or USA leaves the visibility set
        /// in XAML.
        /// </summary>
        private void SetupWorkpaper()
        {
            btnSave.IsEnabled = false;
            btnCancel.IsEnabled = false;
            if (lic.Expires >= DateTime.Today.Date)
            {
                btnNew.IsEnabled = true;
            }
            else
            {
                btnNew.IsEnabled = false;
                
            }

            // Both tables are bound through DefaultView with no sort, so combo indexes follow the
            // table's row order.
            _dtFilingStatus = CodesHelper.GetCodes("Filing Status");
            comboFilingStatus.ItemsSource = _dtFilingStatus.DefaultView;
            _dtAccountTypeUSA = CodesHelper.GetCodes("Account Type USA");
            comboAccountType.ItemsSource = _dtAccountTypeUSA.DefaultView;

            // Australian layout: TFN, ABN, BSB, the relationship combo, the health questions and
            // PAYG are shown. SSN, filing status, routing number, account type and the US
            // dependant fields are collapsed.
            if (_Profile.TaxJurisdiction == "Australia")
            {
                lblABN.Visibility = Visibility.Visible;
                lblTFN.Visibility = Visibility.Visible;
                txtTFN2.Visibility = Visibility.Visible;
                txtABN2.Visibility = Visibility.Visible;
                lblSSN.Visibility = Visibility.Collapsed;
                lblFilingStatus.Visibility = Visibility.Collapsed;
                txtSSN.Visibility = Visibility.Collapsed;
                comboFilingStatus.Visibility = Visibility.Collapsed;
                lblAccountBSB.Visibility = Visibility.Visible;
                txtAccountBSB2.Visibility = Visibility.Visible;
                lblRoutingNumber.Visibility = Visibility.Collapsed;
                lblAccountType.Visibility = Visibility.Collapsed;
                txtRoutingNumber.Visibility = Visibility.Collapsed;
                comboAccountType.Visibility = Visibility.Collapsed;
                lblSpouseSSN.Visibility = Visibility.Collapsed;
                txtSpouseSSN.Visibility = Visibility.Collapsed;
                lblLivingArrangements.Visibility = Visibility.Collapsed;
                comboLivingArrangements.Visibility = Visibility.Collapsed;
                chkBlind.Visibility = Visibility.Collapsed;
                lblSpouseBlind.Visibility = Visibility.Collapsed;
                chkUnder17US.Visibility = Visibility.Collapsed;
                txtRelationshipUS.Visibility = Visibility.Collapsed;
                comboRelationship.Visibility = Visibility.Visible;
                ShowHealthQuestions();
                lblTaxDetailsHeading.Content = "TFN/ABN and Tax Agent";
                ShowPAYGAU();
            }
            // USA layout: the reverse of the Australian set. It also collapses the full-year
            // choice and the spouse period pickers, which in the Australian layout
            // comboRelationship_SelectionChanged shows or hides.
            if (_Profile.TaxJurisdiction == "USA")
            { 
                lblABN.Visibility = Visibility.Collapsed;
                lblTFN.Visibility = Visibility.Collapsed;
                txtTFN2.Visibility = Visibility.Collapsed;
                txtABN2.Visibility = Visibility.Collapsed;
                lblSSN.Visibility = Visibility.Visible;
                lblFilingStatus.Visibility = Visibility.Visible;
                txtSSN.Visibility = Visibility.Visible;
                comboFilingStatus.Visibility = Visibility.Visible;
                lblAccountBSB.Visibility = Visibility.Collapsed;
                txtAccountBSB2.Visibility = Visibility.Collapsed;
                lblRoutingNumber.Visibility = Visibility.Visible;
                lblAccountType.Visibility = Visibility.Visible;
                txtRoutingNumber.Visibility = Visibility.Visible;
                comboAccountType.Visibility = Visibility.Visible;
                lblSpouseSSN.Visibility = Visibility.Visible;
                txtSpouseSSN.Visibility = Visibility.Visible;
                lblLivingArrangements.Visibility = Visibility.Visible;
                comboLivingArrangements.Visibility = Visibility.Visible;
                chkBlind.Visibility = Visibility.Visible;
                lblSpouseBlind.Visibility = Visibility.Visible;
                chkUnder17US.Visibility = Visibility.Visible;
                txtRelationshipUS.Visibility = Visibility.Visible;
                comboRelationship.Visibility = Visibility.Collapsed;
                lblFullYear.Visibility = Visibility.Collapsed;
                lblSpouseDateFrom.Visibility = Visibility.Collapsed;
                lblSpouseDateTo.Visibility = Visibility.Collapsed;
                comboFullYear.Visibility = Visibility.Collapsed;
                dpSpouseDateFrom.Visibility = Visibility.Collapsed;
                dpSpouseDateTo.Visibility = Visibility.Collapsed;
                HideHealthQuestions();
                lblTaxDetailsHeading.Content = "SSN and Tax Agent";
                HidePAYGAU();
            }
        }
        
        /// <summary>
        /// Reloads the spouse list and selects a record. After a new record has been saved it
        /// selects the row whose DisplayName is the spouse first and last name joined by a space.
        /// Otherwise it selects the first row. It then loads that record and fills the spouse
        /// fields. With no rows it disables the combo and the spouse fields. _isSpouseSet is held
        /// false during the rebind, so comboFamilyMember_SelectionChanged does not save or load
        /// partway through.
        /// </summary>
        private void SetSpouseCombo()
        {
            try
            {
                dtSpouseList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Spouse");
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Major, e.Source, "PersonalDetails setspouse error", e.Message);
                
            }
            

            if (dtSpouseList.Rows.Count > 0)
            {
                _isSpouseSet = false;
                comboFamilyMember.ItemsSource = dtSpouseList.DefaultView;

                if (_isSpouseNew)
                {
                    for (int i = 0; i < dtSpouseList.Rows.Count; i++)
                    {
                        // Example: first name A and last name B match a row whose DisplayName is
                        // "A B". The loop stops at the first match.
                        if (dtSpouseList.Rows[i]["DisplayName"].ToString() == txtSpouseFirstName.Text + " " + txtSpouseLastName.Text)
                        {
                            comboFamilyMember.SelectedIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    comboFamilyMember.SelectedIndex = 0;
                }

                try
                {
                    // Uses the selected index as a row index into dtSpouseList. This matches
                    // because the combo shows that table's unsorted view.
                    _PDSpouse = new Dependant(_ProfileID, dtSpouseList.Rows[comboFamilyMember.SelectedIndex]["DisplayName"].ToString());
                    _PDSpouse.GetData();
                }
                catch (Exception e)
                {
                    throw new TXDataException(ErrorSeverity.Major, e.Source, "PersonalDetails setspouse error", e.Message);
                    
                }
                // Raised again before SetSpouseValues, which lowers and raises the flag itself
                // around filling the fields.
                _isSpouseSet = true;
                SetSpouseValues();
                EnableSpouseData();
            }
            else
            {
                // With no stored records the section is emptied of selection and locked until New
                // is pressed.
                comboFamilyMember.SelectedIndex = -1;
                comboFamilyMember.IsEnabled = false;
                DisableSpouseData();
            }
            // New is enabled after every reload, with or without records.
            btnNew.IsEnabled = true;
        }

        #endregion 

        #region "Public Subroutines"

        /// <summary>
        /// Page Loaded Handler
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs the one-time load. It reads the profile ID from the parent's Tag, creates the
        /// profile and reads the license. SetupWorkpaper runs before GetData because GetData maps
        /// stored codes through the tables SetupWorkpaper binds. Errors are shown in a message box,
        /// not thrown. hasInitialised is set either way, so a failed load is not retried on later
        /// activations.
        /// </summary>
        public void WPActivate()
        {
            if (!hasInitialised)
            {
                
                try
                {
                    // Needs a parent with its Tag set. A missing parent or Tag throws here, and
                    // the catch below reports it.
                    _ProfileID = Parent.GetValue(Control.TagProperty).ToString();
                    _Profile = new Profile(_ProfileID);
                    lic = new TaxstarLicense();
                    lic.ReadLicense();
                    // txc must exist before GetData, because SetTaxDetailsValues reads its
                    // StoreTFN and StoreAccountNumber settings.
                    txc = new TaxstarConfig();
                    
                    SetupWorkpaper();
                    GetData();
                }
                catch (Exception e)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);

                }
                
                hasInitialised = true;
            }
        }

        #endregion 


        #region "Event handlers Save/Cancel"

        /// <summary>
        /// Saves only while lic.Expires is today or later. A TXDataException from SaveData is shown
        /// in a message box.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    SaveData();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);

                }
            }
        }

        /// <summary>
        /// Writes the main details, tax details, address and PAYG objects, plus the loaded spouse
        /// record if there is one. It writes only when the first and last names are both filled and
        /// the main or spouse section is dirty. Exceptions are wrapped in TXDataException, so every
        /// caller must catch. After saving a record started with New, it reloads the spouse list so
        /// the new record is selected.
        /// </summary>
        public void SaveData()
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                // First ensure that there are entries for the Firstname and Secondname
                // Only save data if there are entries
                if ((txtFirstName.Text != "") & (txtLastName.Text != "") & (this._IsDirty | _isSpouseDirty))
                {
                    // All control values are copied into their objects before any Save call. The
                    // address values already sit on _PDAddress, put there by the address dialogs
                    // and copy buttons.
                    setPersonalMembers();
                    SetTaxDetailsMembers();
                    SetAddressMembers();
                    SetPAYGMembers();
                    _PDPersonal.Save();
                    _PDTax.Save();
                    _PDAddress.Save();
                    _PDPAYG.Save();
                    if (_PDSpouse != null)
                    {
                        // SetSpouseMembers copies fields only when the spouse section is dirty and
                        // both spouse names are filled. Otherwise the record is saved with the
                        // values it was loaded with.
                        SetSpouseMembers();
                        if (_isSpouseNew)
                        {
                            // A new record takes its DisplayName from the first and last name
                            // joined by a space. SetSpouseCombo searches for that same form after
                            // the reload.
                            _PDSpouse.DisplayName = txtSpouseFirstName.Text + " " + txtSpouseLastName.Text;
                        }
                        _PDSpouse.Save();
                    }
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    btnNew.IsEnabled = true;
                    // SetSpouseCombo runs while _isSpouseNew is still true, so it selects the row
                    // that matches the new name. Only after that is the flag cleared.
                    if (_isSpouseNew == true)
                    {
                        comboFamilyMember.IsEnabled = true;
                        SetSpouseCombo();
                        _isSpouseNew = false;
                    }
                    // Only the main-detail flag is cleared here. The spouse flag is left as it is.
                    this._IsDirty = false;
                }
            }
                catch (Exception e)
                {
                    throw new TXDataException(ErrorSeverity.Major, e.Source, "PersonalDetails savedata error", e.Message);
                    
                }
            }
        }

        /// <summary>
        /// Empties every section before GetData refills it on Cancel. Each Clear method lowers a
        /// guard flag, so the emptied controls are not marked as edits.
        /// </summary>
        private void ClearData()
        {
            ClearPersonal();
            ClearAddress();
            ClearTaxDetails();
            ClearPAYG();
            ClearSpouseData();
        }

        /// <summary>
        /// Discards edits by clearing the controls and reloading every object from storage. A
        /// pending New record is dropped by clearing _isSpouseNew and re-enabling the combo, and
        /// GetData then selects the first stored spouse again. Load errors are shown, not thrown.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            if (lic.Expires >= DateTime.Today.Date)
            {
                btnNew.IsEnabled = true;
            }
            if (_isSpouseNew == true)
            {
                _isSpouseNew = false;
                comboFamilyMember.IsEnabled = true;
            }
            ClearData();
            try
            {
                GetData();
            }
            catch (Exception ce)
            {
                MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }

        
        
        /// <summary>
        /// Stores the checkbox state as Yes text and marks the main details as edited.
        /// </summary>
        private void chkAddress_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            _CheckBoxAddress = "Yes";
            DataChanged();
        }

        /// <summary>
        /// Stores No when the box is cleared and marks the main details as edited.
        /// </summary>
        private void chkAddress_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            _CheckBoxAddress = "No";
            DataChanged();
        }

        #endregion

        #region "Tax and Personal Details Event Handlers"

        /// <summary>
        /// Shared TextChanged handler for the main-detail text boxes. It ignores changes until the
        /// first load has run and while lic.Expires is in the past. The sender is cast straight to
        /// TextBox, so only text boxes may use this handler.
        /// </summary>
        private void ItemDataChanged(object sender, TextChangedEventArgs e)
        {
            if (hasInitialised == true)
            {
                if (lic.Expires >= DateTime.Today.Date)
                {
                    // Only the first and last name boxes go through DataHelper.ValidateString. The
                    // non-short-circuit | evaluates both name tests.
                    if (((System.Windows.Controls.TextBox)sender).Name == "txtFirstName" | ((System.Windows.Controls.TextBox)sender).Name == "txtLastName")
                    {
                        // Do some validation for FirstName and LastName
                        DataHelper.ValidateString(sender);
                    }
                    DataChanged();
                }
            }
        }

        /// <summary>
        /// Spouse counterpart of ItemDataChanged. Changes made while the spouse fields are being
        /// filled are dropped by the guard flags that SpouseDataChanged checks.
        /// </summary>
        private void SpouseItemDataChanged(object sender, TextChangedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (((System.Windows.Controls.TextBox)sender).Name == "txtSpouseFirstName" | ((System.Windows.Controls.TextBox)sender).Name == "txtSpouseLastName")
                {
                    // Do some validation for FirstName and LastName
                    DataHelper.ValidateString(sender);
                }
                SpouseDataChanged();
            }
        }

        /// <summary>
        /// Central edit marker for the main details. It acts only when both guard flags are raised,
        /// the control is initialized and lic.Expires is today or later. With both names filled it
        /// enables Save and Cancel, disables New, turns the name labels black and sets _IsDirty.
        /// With either name empty it only turns that name's label red and leaves the buttons and
        /// flag unchanged.
        /// </summary>
        private void DataChanged()
        {
            if (_isSet & _isSpouseSet & this.IsInitialized)
            {
                if (lic.Expires >= DateTime.Today.Date)
                {
                    if ((txtFirstName.Text != "") & (txtLastName.Text != ""))
                    {
                        btnSave.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        btnNew.IsEnabled = false;
                        lblFirstName.Foreground = Brushes.Black;
                        lblLastName.Foreground = Brushes.Black;
                        _IsDirty = true;
                    }
                    else
                    {
                        if (txtFirstName.Text == "")
                        {
                            lblFirstName.Foreground = Brushes.Red;
                        }
                        if (txtLastName.Text == "")
                        {
                            lblLastName.Foreground = Brushes.Red;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as DataChanged, but for the spouse names, and it sets _isSpouseDirty. It
        /// does not check IsInitialized. Save can be enabled here while the main names are empty,
        /// but SaveData still refuses to write in that case.
        /// </summary>
        private void SpouseDataChanged()
        {
            if ((lic.Expires >= DateTime.Today.Date) & _isSet & _isSpouseSet)
            {
                if ((txtSpouseFirstName.Text != "") & (txtSpouseLastName.Text != ""))
                {
                    btnSave.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                    btnNew.IsEnabled = false;
                    lblSpouseFirstName.Foreground = Brushes.Black;
                    lblSpouseLastName.Foreground = Brushes.Black;
                    _isSpouseDirty = true;
                }
                else
                {
                    if (txtSpouseFirstName.Text == "")
                    {
                        lblSpouseFirstName.Foreground = Brushes.Red;
                    }
                    if (txtSpouseLastName.Text == "")
                    {
                        lblSpouseLastName.Foreground = Brushes.Red;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the chosen PAYG option into txtPAYGQuery and resets the amount boxes to match. No
        /// disables and empties all of them. Annual enables only the annual box, set to 0.00.
        /// Quarterly enables the four quarters and the total, each set to 0.00. Any other text
        /// leaves the boxes as they are, and no selection counts as No. Changing the option
        /// therefore discards amounts already entered.
        /// </summary>
        private void comboPAYGQuery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboPAYGQuery.SelectedIndex != -1)
            {
                try
                {
                    // Items must be ComboBoxItem instances. Any other item type makes this cast
                    // throw, and the catch reports it.
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboPAYGQuery.SelectedItem;
                    txtPAYGQuery.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);

                }
            }
            else
            {
                txtPAYGQuery.Text = "No";
            }
            if (txtPAYGQuery.Text == "No")
            {
                txtPAYGAnnual.IsEnabled = false;
                txtPAYGQuarter1.IsEnabled = false;
                txtPAYGQuarter2.IsEnabled = false;
                txtPAYGQuarter3.IsEnabled = false;
                txtPAYGQuarter4.IsEnabled = false;
                txtPAYGQuarterTotal.IsEnabled = false;
                txtPAYGAnnual.Text = "";
                txtPAYGQuarter1.Text = "" ;
                txtPAYGQuarter2.Text = "";
                txtPAYGQuarter3.Text = "";
                txtPAYGQuarter4.Text = "";
                txtPAYGQuarterTotal.Text = "";
            }
            if (txtPAYGQuery.Text == "Annual")
            {
                txtPAYGAnnual.IsEnabled = true;
                txtPAYGQuarter1.IsEnabled = false;
                txtPAYGQuarter2.IsEnabled = false;
                txtPAYGQuarter3.IsEnabled = false;
                txtPAYGQuarter4.IsEnabled = false;
                txtPAYGQuarterTotal.IsEnabled = false;
                txtPAYGAnnual.Text = "0.00";
                txtPAYGQuarter1.Text = "";
                txtPAYGQuarter2.Text = "";
                txtPAYGQuarter3.Text = "";
                txtPAYGQuarter4.Text = "";
                txtPAYGQuarterTotal.Text = "";

            }
            if (txtPAYGQuery.Text == "Quarterly")
            {
                txtPAYGAnnual.IsEnabled = false;
                txtPAYGQuarter1.IsEnabled = true;
                txtPAYGQuarter2.IsEnabled = true;
                txtPAYGQuarter3.IsEnabled = true;
                txtPAYGQuarter4.IsEnabled = true;
                txtPAYGQuarterTotal.IsEnabled = true;
                txtPAYGAnnual.Text = "";
                txtPAYGQuarter1.Text = "0.00";
                txtPAYGQuarter2.Text = "0.00";
                txtPAYGQuarter3.Text = "0.00";
                txtPAYGQuarter4.Text = "0.00";
                txtPAYGQuarterTotal.Text = "0.00";
            }

            DataChanged();
        }

        /// <summary>
        /// Any edit to a quarter box recomputes the total shown.
        /// </summary>
        private void txtPAYGQuarter_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetPAYGQuarterTotals();
        }

        /// <summary>
        /// Sums the four quarter boxes and writes the total with two decimals. A box that does not
        /// parse counts as zero, because TryParse sets the out value to zero on failure. Example:
        /// 100.50, 200, blank and 50.25 give 350.75. DataChanged runs first, so each recalculation
        /// also marks the form as edited when the guards allow it.
        /// </summary>
        private void SetPAYGQuarterTotals()
        {
            decimal dblQuarter1 = 0;
            decimal dblQuarter2 = 0;
            decimal dblQuarter3 = 0;
            decimal dblQuarter4 = 0;
            decimal dblQuarterTotal = 0;
            DataChanged();
            Boolean rtn1 = decimal.TryParse(txtPAYGQuarter1.Text, out dblQuarter1);
            Boolean rtn2 = decimal.TryParse(txtPAYGQuarter2.Text, out dblQuarter2);
            Boolean rtn3 = decimal.TryParse(txtPAYGQuarter3.Text, out dblQuarter3);
            Boolean rtn4 = decimal.TryParse(txtPAYGQuarter4.Text, out dblQuarter4);
            dblQuarterTotal = dblQuarter1 + dblQuarter2 + dblQuarter3 + dblQuarter4;
            txtPAYGQuarterTotal.Text = dblQuarterTotal.ToString("F2");
        }

        /// <summary>
        /// A change to any main-detail date picker counts as an edit.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// Copies the title text and sets the gender from it: Mr selects gender index 1, Mrs, Ms or
        /// Miss select index 0, and any other title clears the gender. These indexes assume the
        /// gender combo's item order. The gender change runs comboGender_SelectionChanged, which
        /// updates txtGender before this method calls DataChanged.
        /// </summary>
        private void comboTitle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboTitle.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboTitle.SelectedItem;
                    txtTitle.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                    if (txtTitle.Text == "Mr")
                    {
                        // Set the Gender to Male
                        comboGender.SelectedIndex = 1;
                    }
                    else if (txtTitle.Text == "Mrs" || txtTitle.Text == "Ms" || txtTitle.Text == "Miss")
                    {
                        // Set the Gender to Female
                        comboGender.SelectedIndex = 0;
                    }
                    else
                    {
                        // Clear the Gender
                        comboGender.SelectedIndex = -1;
                    }
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);

                }
            }
            else
            {
                txtTitle.Text = "";
            }
            DataChanged();
        }

        /// <summary>
        /// Copies the selected gender text into txtGender, which setPersonalMembers saves. No
        /// selection stores an empty gender.
        /// </summary>
        private void comboGender_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboGender.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboGender.SelectedItem;
                    txtGender.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtGender.Text = "";
            }
            DataChanged();

        }

        /// <summary>
        /// Copies the agent choice into txtAgentQuery. The agent name, contact and reference boxes
        /// are enabled for any value other than No, and no selection counts as No.
        /// SetTaxDetailsMembers stores true only for the exact text Yes.
        /// </summary>
        private void comboAgentQuery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboAgentQuery.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboAgentQuery.SelectedItem;
                    txtAgentQuery.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtAgentQuery.Text = "No";
            }
            if (txtAgentQuery.Text == "No")
            {
                txtAgentName.IsEnabled = false;
                txtAgentContact.IsEnabled = false;
                txtReference.IsEnabled = false;
            }
            if (txtAgentQuery.Text != "No")
            {
                txtAgentName.IsEnabled = true;
                txtAgentContact.IsEnabled = true;
                txtReference.IsEnabled = true;
            }
            DataChanged();
        }

        /// <summary>
        /// Same pattern for electronic funds transfer. It enables or disables both the Australian
        /// and the US bank fields, whose visibility SetupWorkpaper sets separately.
        /// </summary>
        private void comboEFTQuery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboEFTQuery.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboEFTQuery.SelectedItem;
                    txtEFTQuery.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtEFTQuery.Text = "No";
            }
            if (txtEFTQuery.Text == "No")
            {
                txtAccountName.IsEnabled = false;
                txtAccountBSB2.IsEnabled = false;
                txtAccountNumber.IsEnabled = false;
                txtRoutingNumber.IsEnabled = false;
                comboAccountType.IsEnabled = false;
            }
            if (txtEFTQuery.Text != "No")
            {
                txtAccountName.IsEnabled = true;
                txtAccountBSB2.IsEnabled = true;
                txtAccountNumber.IsEnabled = true;
                txtRoutingNumber.IsEnabled = true;
                comboAccountType.IsEnabled = true;
            }
            DataChanged();
        }

        /// <summary>
        /// Switches the spouse section to another stored record. While _isSpouseSet is raised, it
        /// first writes the current record back through SetSpouseMembers and Save, then loads the
        /// newly selected record by DisplayName and fills the fields. The guard stops
        /// SetSpouseCombo's rebind from running this save and load.
        /// </summary>
        private void comboFamilyMember_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isSpouseSet)
            {
                try
                {
                    // Save the spouse data if necessary
                    if (lic.Expires >= DateTime.Today.Date)
                    {
                        // The save happens before _PDSpouse is replaced, so edits to the record
                        // being left are written. This needs a loaded _PDSpouse, and any failure
                        // is shown by the catch below.
                        SetSpouseMembers();
                        _PDSpouse.Save();
                    }

                    if (comboFamilyMember.SelectedIndex != -1)
                    {
                        // The DisplayName comes from the bound row view of the new selection.
                        var row = (comboFamilyMember.SelectedItem as DataRowView).Row;
                        _PDSpouse = new Dependant(_ProfileID, row["DisplayName"].ToString());
                        _PDSpouse.GetData();
                        SetSpouseValues();
                    }
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Copies the spouse title text and marks the spouse section as edited. The body is the
        /// same as comboSpouseTitle_SelectionChanged.
        /// </summary>
        private void comboFamilyTitle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboSpouseTitle.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboSpouseTitle.SelectedItem;
                    txtSpouseTitle.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtSpouseTitle.Text = "";
            }
            SpouseDataChanged();
        }

        /// <summary>
        /// Copies the relationship text. Spouse shows the full-year choice and the period date
        /// pickers, and any other value collapses them. No selection empties the text but leaves
        /// their visibility as it was.
        /// </summary>
        private void comboRelationship_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboRelationship.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboRelationship.SelectedItem;
                    txtRelationship.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
                if (txtRelationship.Text == "Spouse")
                {
                    lblFullYear.Visibility = Visibility.Visible;
                    comboFullYear.Visibility = Visibility.Visible;
                    dpSpouseDateFrom.Visibility = Visibility.Visible;
                    lblSpouseDateFrom.Visibility = Visibility.Visible;
                    dpSpouseDateTo.Visibility = Visibility.Visible;
                    lblSpouseDateTo.Visibility = Visibility.Visible;
                }
                else
                {
                    lblFullYear.Visibility = Visibility.Collapsed;
                    comboFullYear.Visibility = Visibility.Collapsed;
                    dpSpouseDateFrom.Visibility = Visibility.Collapsed;
                    lblSpouseDateFrom.Visibility = Visibility.Collapsed;
                    dpSpouseDateTo.Visibility = Visibility.Collapsed;
                    lblSpouseDateTo.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                txtRelationship.Text = "";
            }
            SpouseDataChanged();
        }

        

        /// <summary>
        /// Both branches reset the period to the profile's start and end dates, except that "No"
        /// keeps the dates while a dependant is being loaded. "Yes" locks the two
        /// dates. "No" unlocks them for editing. No selection counts as "No".
        /// </summary>
        private void comboFamilyFullYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboFullYear.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboFullYear.SelectedItem;
                    txtFullYear.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtFullYear.Text = "No";
            }
            // Both dates come from _Profile, so a full-year record always spans the profile's own
            // start and end.
            if (txtFullYear.Text == "Yes")
            {
                dpSpouseDateFrom.SelectedDate = _Profile.StartDate;
                dpSpouseDateFrom.DisplayDate = _Profile.StartDate;
                dpSpouseDateTo.SelectedDate = _Profile.EndDate;
                dpSpouseDateTo.DisplayDate = _Profile.EndDate;
                dpSpouseDateFrom.IsEnabled = false;
                dpSpouseDateTo.IsEnabled = false;
            }
            else
            {
                if (_isSpouseSet)
                {
                    dpSpouseDateFrom.SelectedDate = _Profile.StartDate;
                    dpSpouseDateFrom.DisplayDate = _Profile.StartDate;
                    dpSpouseDateTo.SelectedDate = _Profile.EndDate;
                    dpSpouseDateTo.DisplayDate = _Profile.EndDate;
                }
                dpSpouseDateFrom.IsEnabled = true;
                // The foreground is reset because DisableSpouseData grays these pickers.
                dpSpouseDateFrom.Foreground = Brushes.Black;
                dpSpouseDateTo.IsEnabled = true;
                dpSpouseDateTo.Foreground = Brushes.Black;
            }
            SpouseDataChanged();
        }

        /// <summary>
        /// Starts a new spouse or dependant record. When the index saved on the previous press was
        /// not -1, SaveData runs first so pending edits are written. The combo is then disabled
        /// until save or cancel, a blank Dependant is created and loaded, and the spouse fields are
        /// cleared and enabled.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    // Save the data of the existing spouse record
                    if (_oldSpouseIndex != -1)
                    {
                        SaveData();
                    }

                    // Recorded before the combo is disabled. The next press uses it to decide
                    // whether to save first.
                    _oldSpouseIndex = comboFamilyMember.SelectedIndex;
                    _isSpouseNew = true;
                    comboFamilyMember.IsEnabled = false;
                    _PDSpouse = new Dependant(_ProfileID);
                    _PDSpouse.GetData();
                    _isSpouseSet = false;
                    ClearSpouseData();
                    EnableSpouseData();
                    _isSpouseSet = true;
                    // Cancel is enabled so the new record can be dropped. New stays disabled until
                    // a save or cancel.
                    btnCancel.IsEnabled = true;
                    btnNew.IsEnabled = false;
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Saves pending edits when the control is unloaded, showing any error instead of throwing.
        /// SaveData itself skips the write when nothing is dirty or a name is empty.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    SaveData();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Reads comboPrivateQuery. Yes shows the include-letter note, and anything else, or no
        /// selection, hides it. SetTaxDetailsMembers stores true only for Yes.
        /// </summary>
        private void comboHealthInsurance_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboPrivateQuery.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboPrivateQuery.SelectedItem;
                    txtHealthInsurance.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtHealthInsurance.Text = "No";
            }
            if (txtHealthInsurance.Text == "Yes")
            {
                lblIncludeLetter.Visibility = Visibility.Visible;
            }
            else
            {
                lblIncludeLetter.Visibility = Visibility.Collapsed;
            }
            DataChanged();
        }

        /// <summary>
        /// Same pattern for the Medicare exemption combo: Yes shows the minister-letter note, and
        /// any other value hides it.
        /// </summary>
        private void comboMedicareExemption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboExemptionQuery.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboExemptionQuery.SelectedItem;
                    txtMedicareExemption.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtMedicareExemption.Text = "No";
            }
            if (txtMedicareExemption.Text == "Yes")
            {
                lblMinisterLetter.Visibility = Visibility.Visible;
            }
            else
            {
                lblMinisterLetter.Visibility = Visibility.Collapsed;
            }
            DataChanged();
        }

        /// <summary>
        /// Copies the spouse title. SetSpouseMembers stores it only after the spouse section is
        /// dirty and both spouse names are filled.
        /// </summary>
        private void comboSpouseTitle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboSpouseTitle.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboSpouseTitle.SelectedItem;
                    txtSpouseTitle.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtSpouseTitle.Text = "";
            }
            SpouseDataChanged();
        }

        /// <summary>
        /// Keeps the spouse start date no later than the profile end date. A later pick is
        /// replaced, after a notice, by today's date. Setting SelectedDate there runs this handler
        /// again with the new date. A cleared picker makes SelectedDate.Value throw, and the catch
        /// reports it.
        /// </summary>
        private void dpSpouseDateFrom_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Do a check in case spouse start date is later than Profile end date
                if (dpSpouseDateFrom.SelectedDate.Value > _Profile.EndDate)
                {
                    MessageBox.Show("You cannot select a date later than the Profile end date. The date will be changed to today.", "Date input error", MessageBoxButton.OK, MessageBoxImage.Information);
                    dpSpouseDateFrom.SelectedDate = DateTime.Today.Date;
                    txtSpouseDateFrom.Text = DateTime.Today.Date.ToShortDateString();
                }
                else
                {
                    txtSpouseDateFrom.Text = dpSpouseDateFrom.SelectedDate.Value.ToShortDateString();
                }
                SpouseDataChanged();
            }
            catch (Exception ce)
            {
                MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the end date into txtSpouseDateTo as a short date string. A cleared picker throws
        /// when Value is read, and the catch reports it.
        /// </summary>
        private void dpSpouseDateTo_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                txtSpouseDateTo.Text = dpSpouseDateTo.SelectedDate.Value.ToShortDateString();
                SpouseDataChanged();
            }
            catch (Exception ce)
            {
                MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the date of birth into txtSpouseDOB the same way, with the same handling for a
        /// cleared picker.
        /// </summary>
        private void dpSpouseDOB_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                txtSpouseDOB.Text = dpSpouseDOB.SelectedDate.Value.ToShortDateString();
                SpouseDataChanged();
            }
            catch (Exception ce)
            {
                MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region "Set Values"

        /// <summary>
        /// Copies _PDPersonal into the controls with _isSet lowered, so these changes are not
        /// marked as edits. Save and Cancel are disabled afterwards. Title and gender are pushed
        /// into their combos by text, and an empty value leaves the combo as it was. Gender is
        /// applied after title, so the stored gender replaces whatever comboTitle_SelectionChanged
        /// infers from the title.
        /// </summary>
        private void SetPersonalValues()
        {
            _isSet = false;
            if (_PDPersonal != null)
            {
                txtTitle.Text = _PDPersonal.Title;
                txtFirstName.Text = _PDPersonal.FirstName;
                txtOtherNames.Text = _PDPersonal.OtherNames;
                txtLastName.Text = _PDPersonal.LastName;
                dpDOB.SelectedDate = _PDPersonal.DOB;
                dpDOB.DisplayDate = _PDPersonal.DOB;
                txtGender.Text = _PDPersonal.Gender;
                txtPhone.Text = _PDPersonal.Phone;
                txtMobile.Text = _PDPersonal.Mobile;
                txtFax.Text = _PDPersonal.Fax;
                txtEmail.Text = _PDPersonal.Email;

                if (txtTitle.Text != "")
                {
                    // Both SelectedItem and the combo's Text property are assigned. An error from
                    // the Text assignment is shown, not thrown.
                    comboTitle.SelectedItem = txtTitle.Text;
                    try
                    {
                        comboTitle.SetValue(ComboBox.TextProperty, txtTitle.Text);
                    }

                    catch (Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                if (txtGender.Text != "")
                {
                    comboGender.SelectedItem = txtGender.Text;
                    try
                    {
                        comboGender.SetValue(ComboBox.TextProperty, txtGender.Text);
                    }

                    catch (Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                // Created and Updated are shown as they come from the record.
                lblCreated.Content = _PDPersonal.Created;
                lblUpdated.Content = _PDPersonal.Updated;
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }
            _isSet = true;
        }

        /// <summary>
        /// Shows the street and postal address strings and sets _CheckBoxAddress from ChkAddress.
        /// The address checkbox control itself is not changed here.
        /// </summary>
        private void SetAddressValues()
        {
            _isSet = false;
            if (_PDAddress != null)
            {
                txtStreetAddress.Text = _PDAddress.StreetAddress.AddressString;
                if (_PDAddress.ChkAddress == true)
                {
                    _CheckBoxAddress = "Yes";
                }
                else
                {
                    _CheckBoxAddress = "No";
                }
                txtPostalAddress.Text = _PDAddress.PostalAddress.AddressString;
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }

            _isSet = true;
        }

        /// <summary>
        /// Copies _PDTax into the controls with _isSet lowered. Boolean flags become Yes or No
        /// text, which is then pushed into the matching combos. Filing status and account type
        /// codes are matched against the code tables by their Code column. A code with no match
        /// leaves that combo's selection unchanged.
        /// </summary>
        private void SetTaxDetailsValues()
        {
            _isSet = false;
            if (_PDTax != null)
            {
                // Show the TFN only if config is set to store TFN
                if (txc.StoreTFN == true)
                {
                    txtTFN2.Value = _PDTax.TFN;
                }
                else
                {
                    txtTFN2.Value = "";
                    // With StoreTFN off the box is also disabled, and SetTaxDetailsMembers saves
                    // an empty TFN.
                    txtTFN2.IsEnabled = false;
                }
                txtABN2.Value = _PDTax.ABN;
                if (_PDTax.AgentQuery == true)
                {
                    txtAgentQuery.Text = "Yes";
                }
                else
                {
                    txtAgentQuery.Text = "No";
                }
                txtAgentName.Text = _PDTax.AgentName;
                txtAgentContact.Text = _PDTax.AgentContact;
                txtReference.Text = _PDTax.Reference;
                if (_PDTax.EFTQuery == true)
                {
                    txtEFTQuery.Text = "Yes";
                }
                else
                {
                    txtEFTQuery.Text = "No";
                }
                txtAccountName.Text = _PDTax.AccountName;
                txtAccountBSB2.Value = _PDTax.AccountBSB;
                // Show the account number only if config is set to store account number
                if (txc.StoreAccountNumber == true)
                {
                    txtAccountNumber.Text = _PDTax.AccountNumber;
                }
                else
                {
                    txtAccountNumber.Text = "";
                    // With StoreAccountNumber off the number is hidden and disabled, and
                    // SetTaxDetailsMembers saves it as empty.
                    txtAccountNumber.IsEnabled = false;
                }
                if (_PDTax.HealthInsurance == true)
                {
                    txtHealthInsurance.Text = "Yes";
                }
                else
                {
                    txtHealthInsurance.Text = "No";
                }
                if (_PDTax.MedicareExemption == true)
                {
                    txtMedicareExemption.Text = "Yes";
                }
                else
                {
                    txtMedicareExemption.Text = "No";
                }

                // txtAgentQuery is always Yes or No at this point, so this branch always runs.
                if (txtAgentQuery.Text != "")
                {
                    try
                    {
                        comboAgentQuery.SetValue(ComboBox.TextProperty, txtAgentQuery.Text);
                    }

                    catch (Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                if (txtEFTQuery.Text != "")
                {
                    try
                    {
                        comboEFTQuery.SetValue(ComboBox.TextProperty, txtEFTQuery.Text);
                    }

                    catch (Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                if (txtHealthInsurance.Text != "")
                {
                    comboPrivateQuery.SelectedItem = txtHealthInsurance.Text;
                    try
                    {
                        comboPrivateQuery.SetValue(ComboBox.TextProperty, txtHealthInsurance.Text);
                    }

                    catch (Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                if (txtMedicareExemption.Text != "")
                {
                    comboExemptionQuery.SelectedItem = txtMedicareExemption.Text;
                    try
                    {
                        comboExemptionQuery.SetValue(ComboBox.TextProperty, txtMedicareExemption.Text);
                    }

                    catch (Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                // USA fields
                txtSSN.Text = _PDTax.SocialSecurityNumber;
                txtFilingStatus.Text = _PDTax.FilingStatus;
                // Example: if the stored code equals the Code of the third table row, index 2 is
                // selected. comboFilingStatus_SelectionChanged ignores this because _isSet is
                // lowered, so txtFilingStatus keeps the loaded code.
                if (txtFilingStatus.Text != "")
                {
                    for (int i = 0; i < _dtFilingStatus.Rows.Count; i++)
                    {
                        if (_PDTax.FilingStatus == _dtFilingStatus.Rows[i].Field<string>("Code"))
                        {
                            comboFilingStatus.SelectedIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    comboFilingStatus.SelectedIndex = -1;
                }
                // The routing number and account type follow the same pattern as filing status,
                // using the USA account type table.
                txtRoutingNumber.Value = _PDTax.RoutingNumber;
                txtAccountType.Text = _PDTax.AccountType;
                if (txtAccountType.Text != "")
                {
                    for (int i = 0; i < _dtAccountTypeUSA.Rows.Count; i++)
                    {
                        if (_PDTax.AccountType == _dtAccountTypeUSA.Rows[i].Field<string>("Code"))
                        {
                            comboAccountType.SelectedIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    comboAccountType.SelectedIndex = -1;
                }

                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }
            _isSet = true;
        }

        /// <summary>
        /// Loads PAYG into the controls with _isSet lowered. The combo text is set before the
        /// amounts, so any reset of the amount boxes by the selection handler is replaced by the
        /// stored amounts written next. Amounts are shown with two decimals.
        /// </summary>
        private void SetPAYGValues()
        {
            _isSet = false;
            if (_PDPAYG != null)
            {
                txtPAYGQuery.Text = _PDPAYG.PAYGQuery;
                if (txtPAYGQuery.Text != "")
                {
                    comboPAYGQuery.SelectedItem = txtPAYGQuery.Text;
                    try
                    {
                        comboPAYGQuery.SetValue(ComboBox.TextProperty, txtPAYGQuery.Text);
                    }

                    catch (Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                txtPAYGAnnual.Text = _PDPAYG.PAYGAnnual.ToString("F2");
                txtPAYGQuarter1.Text = _PDPAYG.PAYGQuarter1.ToString("F2");
                txtPAYGQuarter2.Text = _PDPAYG.PAYGQuarter2.ToString("F2");
                txtPAYGQuarter3.Text = _PDPAYG.PAYGQuarter3.ToString("F2");
                txtPAYGQuarter4.Text = _PDPAYG.PAYGQuarter4.ToString("F2");
                // GetData calls SetPAYGQuarterTotals right after this, which replaces the stored
                // total with the sum of the four quarter boxes.
                txtPAYGQuarterTotal.Text = _PDPAYG.PAYGQuarterTotal.ToString("F2");
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;

            }
            this._isSet = true;
        }

        /// <summary>
        /// Fills the spouse section from _PDSpouse with _isSpouseSet lowered, so the family member
        /// and full-year handlers treat these changes as loading. For Australia the relationship
        /// goes to the combo, and for the USA to a text box. Living arrangements are matched by
        /// exact text. The full-year flag decides whether the period shows the profile dates or the
        /// record's own dates.
        /// </summary>
        private void SetSpouseValues()
        {
            _isSpouseSet = false;
            if (_PDSpouse != null)
            {
                txtSpouseTitle.Text = _PDSpouse.SpouseTitle;
                if (txtSpouseTitle.Text != "")
                {
                    comboSpouseTitle.SelectedItem = txtSpouseTitle.Text;
                    try
                    {
                        comboSpouseTitle.SetValue(ComboBox.TextProperty, txtSpouseTitle.Text);
                    }

                    catch (Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    comboSpouseTitle.SelectedIndex = -1;
                }
                txtSpouseFirstName.Text = _PDSpouse.SpouseFirstName;
                txtSpouseOtherNames.Text = _PDSpouse.SpouseOtherNames;
                txtSpouseLastName.Text = _PDSpouse.SpouseLastName;
                txtSpouseDOB.Text = _PDSpouse.SpouseDOB.ToShortDateString();
                dpSpouseDOB.SelectedDate = _PDSpouse.SpouseDOB;
                dpSpouseDOB.DisplayDate = _PDSpouse.SpouseDOB;
                txtSpouseIncome.Text = _PDSpouse.SpouseIncome;
                txtSpouseSSN.Text = _PDSpouse.DependantSSN;
                if (_Profile.TaxJurisdiction == "Australia")
                {
                    txtRelationship.Text = _PDSpouse.Relationship;

                    if (txtRelationship.Text != "")
                    {
                        // Only Spouse, Child and Housekeeper map to combo indexes 0 to 2. Any
                        // other text leaves the previous selection in place.
                        switch (txtRelationship.Text)
                        {
                            case "Spouse":
                                comboRelationship.SelectedIndex = 0;
                                break;
                            case "Child":
                                comboRelationship.SelectedIndex = 1;
                                break;
                            case "Housekeeper":
                                comboRelationship.SelectedIndex = 2;
                                break;
                        }
                    }
                    else
                    {
                        comboRelationship.SelectedIndex = -1;
                    }
                }
                if (_Profile.TaxJurisdiction == "USA")
                {
                    txtRelationshipUS.Text = _PDSpouse.Relationship;
                }
                // Cleared before the text is loaded. This change runs
                // comboLivingArrangements_SelectionChanged, which empties txtLivingArrangements,
                // so the stored text must be written afterwards.
                comboLivingArrangements.SelectedIndex = -1;
                txtLivingArrangements.Text = _PDSpouse.DependantLivingArrangements;

                if (txtLivingArrangements.Text != "")
                {
                    switch (txtLivingArrangements.Text)
                    {
                        case "Lived with you":
                            comboLivingArrangements.SelectedIndex = 0;
                            break;
                        case "Did not live with you (divorce/separation)":
                            comboLivingArrangements.SelectedIndex = 1;
                            break;
                        case "Did not live with you (other)":
                            comboLivingArrangements.SelectedIndex = 2;
                            break;
                        default:
                            comboLivingArrangements.SelectedIndex = -1;
                            break;
                    }
                }
                else
                {
                    comboLivingArrangements.SelectedIndex = -1;
                }
                
                if (_PDSpouse.FullYear == true)
                {
                    txtFullYear.Text = "Yes";
                    // For full year coverage Spouse Date From and Date To should match Profile Start Date and End Date
                    dpSpouseDateFrom.SelectedDate = _Profile.StartDate;
                    dpSpouseDateFrom.DisplayDate = _Profile.StartDate;
                    dpSpouseDateTo.SelectedDate = _Profile.EndDate;
                    dpSpouseDateTo.DisplayDate = _Profile.EndDate;
                }
                else
                {
                    // When the record is not full year, the period shows its own stored dates.
                    txtFullYear.Text = "No";
                    dpSpouseDateFrom.SelectedDate = _PDSpouse.SpouseDateFrom;
                    dpSpouseDateFrom.DisplayDate = _PDSpouse.SpouseDateFrom;
                    dpSpouseDateTo.SelectedDate = _PDSpouse.SpouseDateTo;
                    dpSpouseDateTo.DisplayDate = _PDSpouse.SpouseDateTo;
                }
                // txtFullYear is always Yes or No here, so the combo is always set, which can run
                // comboFamilyFullYear_SelectionChanged. For Yes that handler writes the same
                // profile dates. For No it keeps the record's dates, because _isSpouseSet is
                // lowered.
                if (txtFullYear.Text != "")
                {
                    comboFullYear.SelectedItem = txtFullYear.Text;
                    try
                    {
                        comboFullYear.SetValue(ComboBox.TextProperty, txtFullYear.Text);
                    }

                    catch (Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + e.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    comboFullYear.SelectedIndex = -1;
                }


                
                
                // Hide the heading and fields if this is not Spouse
                if ((txtRelationship.Text == "Spouse") & (_Profile.TaxJurisdiction == "Australia"))
                {
                    lblSpouseDateFrom.Visibility = Visibility.Visible;
                    lblSpouseDateTo.Visibility = Visibility.Visible;
                    dpSpouseDateFrom.Visibility = Visibility.Visible;
                    dpSpouseDateTo.Visibility = Visibility.Visible;
                }
                else
                {
                    lblSpouseDateFrom.Visibility = Visibility.Collapsed;
                    lblSpouseDateTo.Visibility = Visibility.Collapsed;
                    dpSpouseDateFrom.Visibility = Visibility.Collapsed;
                    dpSpouseDateTo.Visibility = Visibility.Collapsed;
                }
                // Do the checkboxes

                chkBlind.IsChecked = _PDSpouse.DependantBlind;
                // The checkbox handlers check only _isSet, but SpouseDataChanged then sees
                // _isSpouseSet lowered and ignores these assignments.
                chkUnder17US.IsChecked = _PDSpouse.IsUnder17;


                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }
            _isSpouseSet = true;
        }







        #endregion

       
        #region "Set Members"

        /// <summary>
        /// Copies the main-detail controls into _PDPersonal before saving. dpDOB must hold a date:
        /// a null SelectedDate throws on Value, and SaveData wraps that in a TXDataException.
        /// </summary>
        private void setPersonalMembers()
        {
            _PDPersonal.Title = txtTitle.Text;
            _PDPersonal.FirstName = txtFirstName.Text;
            _PDPersonal.OtherNames = txtOtherNames.Text;
            _PDPersonal.LastName = txtLastName.Text;
            _PDPersonal.DOB = dpDOB.SelectedDate.Value;
            _PDPersonal.Gender = txtGender.Text;
            _PDPersonal.Phone = txtPhone.Text;
            _PDPersonal.Mobile = txtMobile.Text;
            _PDPersonal.Fax = txtFax.Text;
            _PDPersonal.Email = txtEmail.Text;
        }

        private void SetAddressMembers()
        {
            // The members are set in the functions to change address entries
        }

        /// <summary>
        /// Reverse of SetTaxDetailsValues. Yes or No text becomes a boolean, and only the exact
        /// text Yes counts as true. Masked box values are stored as strings. The TFN and account
        /// number are saved empty when the config says not to store them.
        /// </summary>
        private void SetTaxDetailsMembers()
        {
            if (txc.StoreTFN == true)
            {
                _PDTax.TFN = txtTFN2.Value.ToString();
            }
            else
            {
                _PDTax.TFN = "";
            }
            _PDTax.ABN = txtABN2.Value.ToString();
            if (txtAgentQuery.Text == "Yes")
            { _PDTax.AgentQuery = true; }
            else
            { _PDTax.AgentQuery = false; }
            _PDTax.AgentName = txtAgentName.Text;
            _PDTax.AgentContact = txtAgentContact.Text;
            _PDTax.Reference = txtReference.Text;
            if (txtEFTQuery.Text == "Yes")
            { _PDTax.EFTQuery = true; }
            else
            { _PDTax.EFTQuery = false; }
            _PDTax.AccountName = txtAccountName.Text;
            _PDTax.AccountBSB = txtAccountBSB2.Value.ToString();
            if (txc.StoreAccountNumber == true)
            {
                _PDTax.AccountNumber = txtAccountNumber.Text;
            }
            else
            {
                _PDTax.AccountNumber = "";
            }
            if (txtHealthInsurance.Text == "Yes")
            { _PDTax.HealthInsurance = true; }
            else
            { _PDTax.HealthInsurance = false; }
            if (txtMedicareExemption.Text == "Yes")
            { _PDTax.MedicareExemption = true; }
            else
            { _PDTax.MedicareExemption = false; }

            _PDTax.SocialSecurityNumber = txtSSN.Text;
            _PDTax.FilingStatus = txtFilingStatus.Text;
            _PDTax.AccountType = txtAccountType.Text;
            _PDTax.RoutingNumber = txtRoutingNumber.Value.ToString();
            
        }

        /// <summary>
        /// Parses each amount box as a double and stores 0 when the text does not parse, so a blank
        /// or malformed box saves as zero. The total box is saved as displayed, not summed again
        /// here.
        /// </summary>
        private void SetPAYGMembers()
        {
            double dblAmount = 0;
            _PDPAYG.PAYGQuery = txtPAYGQuery.Text;
            // Example: "1,250.50" parses to 1250.5 where comma is the group separator, while "abc"
            // and an empty box both store 0.
            if (!double.TryParse(txtPAYGAnnual.Text, out dblAmount))
            { _PDPAYG.PAYGAnnual = 0; }
            else { _PDPAYG.PAYGAnnual = dblAmount;}
            if (!double.TryParse(txtPAYGQuarter1.Text, out dblAmount))
            { _PDPAYG.PAYGQuarter1 = 0; }
            else { _PDPAYG.PAYGQuarter1 = dblAmount;}
            if (!double.TryParse(txtPAYGQuarter2.Text, out dblAmount))
            { _PDPAYG.PAYGQuarter2 = 0; }
            else { _PDPAYG.PAYGQuarter2 = dblAmount;}
            if (!double.TryParse(txtPAYGQuarter3.Text, out dblAmount))
            { _PDPAYG.PAYGQuarter3 = 0; }
            else { _PDPAYG.PAYGQuarter3 = dblAmount;}
            if (!double.TryParse(txtPAYGQuarter4.Text, out dblAmount))
            { _PDPAYG.PAYGQuarter4 = 0; }
            else { _PDPAYG.PAYGQuarter4 = dblAmount;}

            if (!double.TryParse(txtPAYGQuarterTotal.Text, out dblAmount))
            { _PDPAYG.PAYGQuarterTotal = 0; }
            else { _PDPAYG.PAYGQuarterTotal = dblAmount;}
            
        }

        /// <summary>
        /// Copies the spouse controls into _PDSpouse only when the spouse section is dirty and both
        /// names are filled. Otherwise _PDSpouse keeps its loaded values. An empty date-of-birth
        /// picker is first set to today, so the copied DOB is always a date. The relationship comes
        /// from the combo text for Australia and from the free text for the USA. Any other
        /// jurisdiction leaves it unchanged.
        /// </summary>
        private void SetSpouseMembers()
        {
            if ((_isSpouseDirty) & (txtSpouseFirstName.Text != "") & (txtSpouseLastName.Text != ""))
            {
                _PDSpouse.SpouseTitle = txtSpouseTitle.Text;
                _PDSpouse.SpouseFirstName = txtSpouseFirstName.Text;
                _PDSpouse.SpouseOtherNames = txtSpouseOtherNames.Text;
                _PDSpouse.SpouseLastName = txtSpouseLastName.Text;
                if (dpSpouseDOB.SelectedDate == null)
                {
                   dpSpouseDOB.SelectedDate = DateTime.Today.Date;
                }
                _PDSpouse.SpouseDOB = dpSpouseDOB.SelectedDate.Value;

                _PDSpouse.SpouseIncome = txtSpouseIncome.Text;
                if (_Profile.TaxJurisdiction == "Australia")
                {
                    _PDSpouse.Relationship = txtRelationship.Text;
                }
                if (_Profile.TaxJurisdiction == "USA")
                {
                    _PDSpouse.Relationship = txtRelationshipUS.Text;
                }
                _PDSpouse.DependantSSN = txtSpouseSSN.Text;
                if (txtFullYear.Text == "Yes") 
                { _PDSpouse.FullYear = true; }
                else { _PDSpouse.FullYear = false; }
                // Missing period dates are reported but do not stop the rest of the copy. If the
                // start date is missing, the end date is not copied either, because the first
                // Value read throws.
                try
                {
                    _PDSpouse.SpouseDateFrom = dpSpouseDateFrom.SelectedDate.Value;
                    _PDSpouse.SpouseDateTo = dpSpouseDateTo.SelectedDate.Value;
                }
                catch (Exception e)
                {
                    MessageBox.Show("An error occurred setting the data. Message is:\n\n" + e.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
                _PDSpouse.DependantLivingArrangements = txtLivingArrangements.Text;

                // IsChecked is a nullable bool, so comparing it with true maps an indeterminate
                // state to false.
                if (chkBlind.IsChecked == true)
                { _PDSpouse.DependantBlind = true; }
                else { _PDSpouse.DependantBlind = false; }

                if (chkUnder17US.IsChecked == true)
                { _PDSpouse.IsUnder17 = true; }
                else { _PDSpouse.IsUnder17 = false; }
            }
        }



        #endregion 

        #region "Clear data"

        /// <summary>
        /// Empties the main-detail controls with _isSet lowered. The date of birth is reset to the
        /// profile start date, not to no date.
        /// </summary>
        private void ClearPersonal()
        {
            _isSet = false;
            comboTitle.SelectedIndex = -1;
            txtTitle.Text = "";
            txtFirstName.Text = "";
            txtOtherNames.Text = "";
            txtLastName.Text = "";
            dpDOB.SelectedDate = _Profile.StartDate;
            dpDOB.DisplayDate = _Profile.StartDate;
            comboGender.SelectedIndex = -1;
            txtGender.Text = "";
            txtPhone.Text = "";
            txtMobile.Text = "";
            txtFax.Text = "";
            txtEmail.Text = "";

            _isSet = true;
        }

        /// <summary>
        /// Empties the two address text boxes. The address objects themselves are not changed.
        /// </summary>
        private void ClearAddress()
        {
            _isSet = false;

            txtStreetAddress.Text = "";
            txtPostalAddress.Text = "";
            _isSet = true;
        }

        /// <summary>
        /// Each combo is reset before its text box is emptied. Text written by a selection handler
        /// during the reset, such as No from the agent or EFT handler, is then replaced by empty
        /// text. With _isSet lowered, the filing status and account type handlers ignore their
        /// resets.
        /// </summary>
        private void ClearTaxDetails()
        {
            _isSet = false;
            txtTFN2.Value = "";
            txtABN2.Value = "";
            comboAgentQuery.SelectedIndex = -1;
            txtAgentQuery.Text = "";
            txtAgentName.Text = "";
            txtAgentContact.Text = "";
            txtReference.Text = "";
            comboEFTQuery.SelectedIndex = -1; 
            txtEFTQuery.Text = "";
            txtAccountName.Text = "";
            txtAccountBSB2.Value = "";
            txtAccountNumber.Text = "";
            comboPrivateQuery.SelectedIndex = -1; 
            txtHealthInsurance.Text = "";
            comboExemptionQuery.SelectedIndex = -1; 
            txtMedicareExemption.Text = "";
            txtSSN.Text = "";
            txtFilingStatus.Text = "";
            comboFilingStatus.SelectedIndex = -1;
            txtAccountType.Text = "";
            comboAccountType.SelectedIndex = -1;
            _isSet = true;
        }

        /// <summary>
        /// Clearing the combo makes its handler treat the choice as No and empty the amounts. The
        /// lines after it then also empty txtPAYGQuery.
        /// </summary>
        private void ClearPAYG()
        {
            _isSet = false;
            comboPAYGQuery.SelectedIndex = -1;
            txtPAYGQuery.Text = "";
            txtPAYGAnnual.Text = "";
            txtPAYGQuarter1.Text = "";
            txtPAYGQuarter2.Text = "";
            txtPAYGQuarter3.Text = "";
            txtPAYGQuarter4.Text = "";
            txtPAYGQuarterTotal.Text = "";
            _isSet = true;
        }

        /// <summary>
        /// Resets the spouse controls with _isSpouseSet lowered. The period pickers go to the
        /// profile's start and end dates, and the date-of-birth picker takes the profile start date
        /// while its text box is emptied.
        /// </summary>
        private void ClearSpouseData()
        {
            _isSpouseSet = false;
            txtSpouseTitle.Text = "";
            comboSpouseTitle.SelectedIndex = -1;
            txtSpouseFirstName.Text = "";
            txtSpouseOtherNames.Text = "";
            txtSpouseLastName.Text = "";
            txtSpouseDOB.Text = "";
            dpSpouseDOB.SelectedDate = _Profile.StartDate;
            dpSpouseDOB.DisplayDate = _Profile.StartDate;
            txtSpouseIncome.Text = "";
            txtRelationship.Text = "";
            txtRelationshipUS.Text = "";
            txtSpouseSSN.Text = "";
            comboRelationship.SelectedIndex = -1;
            txtFullYear.Text = "";
            comboFullYear.SelectedIndex = -1;
            dpSpouseDateFrom.SelectedDate = _Profile.StartDate;
            dpSpouseDateFrom.DisplayDate = _Profile.StartDate;
            dpSpouseDateTo.SelectedDate = _Profile.EndDate;
            dpSpouseDateTo.DisplayDate = _Profile.EndDate;
            txtLivingArrangements.Text = "";
            comboLivingArrangements.SelectedIndex = -1;
            chkBlind.IsChecked = false;
            chkUnder17US.IsChecked = false;
            _isSpouseSet = true;
        }

        /// <summary>
        /// Locks every spouse input and grays the date pickers when the profile has no spouse
        /// records.
        /// </summary>
        private void DisableSpouseData()
        {
            txtSpouseTitle.IsEnabled = false;
            comboSpouseTitle.IsEnabled = false;
            txtSpouseFirstName.IsEnabled = false;
            txtSpouseOtherNames.IsEnabled = false;
            txtSpouseLastName.IsEnabled = false;
            txtSpouseDOB.IsEnabled = false;
            txtSpouseIncome.IsEnabled = false;
            txtRelationship.IsEnabled = false;
            txtRelationshipUS.IsEnabled = false;
            txtSpouseSSN.IsEnabled = false;
            comboRelationship.IsEnabled = false;
            txtFullYear.IsEnabled = false;
            comboFullYear.IsEnabled = false;
            // Clearing the full-year choice runs its handler, which enables the period pickers.
            // That is why the pickers are disabled after this line and not before.
            comboFullYear.SelectedIndex = -1;
            dpSpouseDOB.IsEnabled = false;
            dpSpouseDOB.Foreground = Brushes.Gray;
            dpSpouseDateFrom.IsEnabled = false;
            dpSpouseDateFrom.Foreground = Brushes.Gray;
            dpSpouseDateTo.IsEnabled = false;
            dpSpouseDateTo.Foreground = Brushes.Gray;
            comboLivingArrangements.IsEnabled = false;
            chkBlind.IsEnabled = false;
            chkUnder17US.IsEnabled = false;
        }

        /// <summary>
        /// Reverse of DisableSpouseData, except that the full-year selection is left as it is.
        /// </summary>
        private void EnableSpouseData()
        {
            txtSpouseTitle.IsEnabled = true;
            comboSpouseTitle.IsEnabled = true;
            txtSpouseFirstName.IsEnabled = true;
            txtSpouseOtherNames.IsEnabled = true;
            txtSpouseLastName.IsEnabled = true;
            txtSpouseDOB.IsEnabled = true;
            txtSpouseIncome.IsEnabled = true;
            txtRelationship.IsEnabled = true;
            txtRelationshipUS.IsEnabled = true;
            txtSpouseSSN.IsEnabled = true;
            comboRelationship.IsEnabled = true;
            txtFullYear.IsEnabled = true;
            comboFullYear.IsEnabled = true;
            dpSpouseDOB.IsEnabled = true;
            dpSpouseDateFrom.IsEnabled = true;
            dpSpouseDateTo.IsEnabled = true;
            dpSpouseDOB.Foreground = Brushes.Black;
            dpSpouseDateFrom.Foreground = Brushes.Black;
            dpSpouseDateTo.Foreground = Brushes.Black;
            comboLivingArrangements.IsEnabled = true;
            chkBlind.IsEnabled = true;
            chkUnder17US.IsEnabled = true;
        }

        #endregion

        /// <summary>
        /// Deletes the selected stored record after an OK confirmation, using the profile ID, the
        /// item type Spouse and the DisplayName, then clears the fields and reloads the list. It
        /// does nothing during a New entry or when nothing is selected. A false result from
        /// DeleteItems only shows a warning and leaves the form as it is.
        /// </summary>
        private void btnDelSpouse_Click(object sender, RoutedEventArgs e)
        {
            String strName = "";
            if (comboFamilyMember.SelectedIndex != -1 && _isSpouseNew == false)
            {
                var row = (comboFamilyMember.SelectedItem as DataRowView).Row;
                // The name is read from dtSpouseList by combo index, which matches the bound
                // view's row order.
                strName = dtSpouseList.Rows[comboFamilyMember.SelectedIndex]["DisplayName"].ToString();
                if (MessageBox.Show("Confirm delete spouse/dependent " + strName + ". Care - this cannot be reversed.", "Confirmation", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    try
                    {
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, "Spouse", strName))
                        {
                            MessageBox.Show("Unable to delete spouse/dependent", "Delete Item Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        }
                        else
                        {
                            ClearSpouseData();
                            SetSpouseCombo();
                        }
                    }
                    catch (Exception ce)
                    {
                        MessageBox.Show("An error occurred deleting the data. Message is:\n\n" + ce.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Masked value boxes report changes through ValueChanged, not TextChanged. Each change
        /// just marks the main details as edited.
        /// </summary>
        private void txtABN2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }

        private void txtTFN2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }

        private void tabTaxDetails_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtAccountBSB2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }

        private void txtPAYGAnnual2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }

        /// <summary>
        /// Normalises an amount box when focus leaves. Text that parses as a decimal is rewritten
        /// with two decimals in black, and anything else becomes 0.00 in red. Example: 12.5 becomes
        /// 12.50, and "abc" becomes 0.00 shown in red. The sender must be a TextBox.
        /// </summary>
        private void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox t = sender as TextBox;
            decimal r = 0;
            string s = t.Text.Replace(",", "");
            if (!decimal.TryParse(t.Text, out r))
            {
                t.Text = "0.00";
                t.Foreground = Brushes.Red;
            }
            else
            {
                t.Text = r.ToString("F2");
                t.Foreground = Brushes.Black;

            }
        }

        /// <summary>
        /// Clicking the button and releasing a stylus button on it both open the same add-address
        /// dialog.
        /// </summary>
        private void btnNewAddress_Click(object sender, RoutedEventArgs e)
        {
            CreateNewAddress(); 
        }

        private void btnNewAddress_StylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            CreateNewAddress();
        }

        /// <summary>
        /// Opens a modal dialog for a blank address owned by the profile. The address is appended
        /// to lstAddress and the list redrawn only when the dialog reports a change.
        /// </summary>
        private void CreateNewAddress()
        {
            AddressAddNewWindow aanw = new AddressAddNewWindow(new AddressBase(),false);
            aanw.OwnerID = _ProfileID;
            aanw.ShowDialog();

            if (aanw.UCAddress2.IsChanged)
            {
                lstAddress.Addresses.Add(aanw.UCAddress2.Address as AddressBase);
                SetAddressMulti();
            }
        }

        /// <summary>
        /// Rebuilds stackAddress with one AddressUC per entry in lstAddress, in list order, each
        /// with a margin of 5. The panel is cleared first, so repeated calls do not duplicate
        /// entries.
        /// </summary>
        private void SetAddressMulti()
        {
            AddressUC uc1 = new AddressUC(_ProfileID);
            stackAddress.Children.Clear();
            for (int i = 0; i < lstAddress.Addresses.Count ; i++)
            {
                uc1 = new AddressUC(lstAddress.Addresses[i] as AddressBase, false, false, false);
                uc1.ProfileID = _Profile.ProfileID;
                uc1.Margin = new Thickness(5);
                
                stackAddress.Children.Add(uc1);
            }
        }

        /// <summary>
        /// Stores the Code of the table row at the selected index and marks the form as edited. It
        /// is ignored while _isSet is lowered, so loading does not overwrite the loaded code. No
        /// selection empties the code without marking an edit.
        /// </summary>
        private void comboFilingStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isSet == true)
            {
                if (comboFilingStatus.SelectedIndex != -1)
                {
                    try
                    {
                        txtFilingStatus.Text = _dtFilingStatus.Rows[comboFilingStatus.SelectedIndex].Field<string>("Code");
                        DataChanged();
                    }
                    catch (Exception ce)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    txtFilingStatus.Text = "";
                }
            }
        }

        private void txtRoutingNumber_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }

        /// <summary>
        /// Same pattern as the filing status handler, using the USA account type table.
        /// </summary>
        private void comboAccountType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isSet == true)
            {
                if (comboAccountType.SelectedIndex != -1)
                {
                    try
                    {
                        txtAccountType.Text = _dtAccountTypeUSA.Rows[comboAccountType.SelectedIndex].Field<string>("Code");
                        DataChanged();
                    }
                    catch (Exception ce)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    txtAccountType.Text = "";
                }
            }
        }

        /// <summary>
        /// Copies the chosen text into txtLivingArrangements and marks the spouse section as
        /// edited. The test joins _isSet with the selection, so a change while _isSet is lowered,
        /// or a cleared selection, empties txtLivingArrangements instead.
        /// </summary>
        private void comboLivingArrangements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isSet == true & comboLivingArrangements.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem selectedComboBoxItem = (ComboBoxItem)comboLivingArrangements.SelectedItem;
                    txtLivingArrangements.Text = selectedComboBoxItem.GetValue(ComboBoxItem.ContentProperty).ToString();
                    SpouseDataChanged();
                }
                catch (Exception ce)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ce.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtLivingArrangements.Text = "";

            }
        }

        /// <summary>
        /// Marks the spouse section as edited while _isSet is raised. SpouseDataChanged also
        /// requires _isSpouseSet.
        /// </summary>
        private void chkBlind_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSet == true)
            {
                SpouseDataChanged();
            }
        }

        /// <summary>
        /// Collapses the PAYG heading, labels, option combo and amount boxes for the USA layout.
        /// ShowPAYGAU makes the same controls visible.
        /// </summary>
        private void HidePAYGAU()
        {
            lblHeadingPAYG.Visibility = Visibility.Collapsed;
            lblPAYGAnnual.Visibility = Visibility.Collapsed;
            lblPAYGQuarter1.Visibility = Visibility.Collapsed;
            lblPAYGQuarter2.Visibility = Visibility.Collapsed;
            lblPAYGQuarter3.Visibility = Visibility.Collapsed;
            lblPAYGQuarter4.Visibility = Visibility.Collapsed;
            lblPAYGQuarterly.Visibility = Visibility.Collapsed;
            lblPAYGQuarterTotal.Visibility = Visibility.Collapsed;
            lblPAYGQuery.Visibility = Visibility.Collapsed; 
            comboPAYGQuery.Visibility = Visibility.Collapsed;
            txtPAYGAnnual.Visibility = Visibility.Collapsed;
            txtPAYGQuarter1.Visibility = Visibility.Collapsed;
            txtPAYGQuarter2.Visibility = Visibility.Collapsed;
            txtPAYGQuarter3.Visibility = Visibility.Collapsed;
            txtPAYGQuarter4.Visibility = Visibility.Collapsed;
            txtPAYGQuarterTotal.Visibility = Visibility.Collapsed;
        }

        private void ShowPAYGAU()
        {
            lblHeadingPAYG.Visibility = Visibility.Visible;
            lblPAYGAnnual.Visibility = Visibility.Visible;
            lblPAYGQuarter1.Visibility = Visibility.Visible;
            lblPAYGQuarter2.Visibility = Visibility.Visible;
            lblPAYGQuarter3.Visibility = Visibility.Visible;
            lblPAYGQuarter4.Visibility = Visibility.Visible;
            lblPAYGQuarterly.Visibility = Visibility.Visible;
            lblPAYGQuarterTotal.Visibility = Visibility.Visible;
            lblPAYGQuery.Visibility = Visibility.Visible;
            comboPAYGQuery.Visibility = Visibility.Visible;
            txtPAYGAnnual.Visibility = Visibility.Visible;
            txtPAYGQuarter1.Visibility = Visibility.Visible;
            txtPAYGQuarter2.Visibility = Visibility.Visible;
            txtPAYGQuarter3.Visibility = Visibility.Visible;
            txtPAYGQuarter4.Visibility = Visibility.Visible;
            txtPAYGQuarterTotal.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapses the health insurance and Medicare sections and the minister-letter note for
        /// the USA layout.
        /// </summary>
        private void HideHealthQuestions()
        {
            stackHealthInsurance.Visibility = Visibility.Collapsed;
            stackMedicareExemption.Visibility = Visibility.Collapsed;
            lblMedicareHeading.Visibility = Visibility.Collapsed;
            lblMinisterLetter.Visibility = Visibility.Collapsed;
            lblMedicareHeading.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the two health sections and the include-letter note.
        /// comboHealthInsurance_SelectionChanged can hide the note again when Yes is not chosen.
        /// </summary>
        private void ShowHealthQuestions()
        {
            stackHealthInsurance.Visibility = Visibility.Visible;
            stackMedicareExemption.Visibility = Visibility.Visible;
            lblIncludeLetter.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Acts only when lstAddress holds exactly two entries, treating the first as the street
        /// address and the second as the postal one. Each postal part that differs is overwritten
        /// from the street address and sets _IsDirty, then the list is redrawn and DataChanged
        /// runs. Example: if only the postcodes differ, only the postcode is copied. With any other
        /// entry count nothing happens.
        /// </summary>
        private void chkPostalFromStreet_Checked(object sender, RoutedEventArgs e)
        {
            if (lstAddress.Addresses.Count == 2)
            {
                AddressBase street = (AddressBase)lstAddress.Addresses[0];
                AddressBase postal = (AddressBase)lstAddress.Addresses[1];
                if (postal.AddressCountry != street.AddressCountry)
                {
                    postal.AddressCountry = street.AddressCountry;
                    _IsDirty = true;
                }
                if (postal.AddressPostcode != street.AddressPostcode)
                {
                    postal.AddressPostcode = street.AddressPostcode;
                    _IsDirty = true;
                }
                if (postal.AddressState != street.AddressState)
                {
                    postal.AddressState = street.AddressState;
                    _IsDirty = true;
                }
                if (postal.AddressStreet != street.AddressStreet)
                {
                    postal.AddressStreet = street.AddressStreet;
                    _IsDirty = true;
                }
                if (postal.AddressStreet2 != street.AddressStreet2)
                {
                    postal.AddressStreet2 = street.AddressStreet2;
                    _IsDirty = true;
                }
                if (postal.AddressSuburb != street.AddressSuburb)
                {
                    postal.AddressSuburb = street.AddressSuburb;
                    _IsDirty = true;
                }
                if (postal.AddressUnitApt != street.AddressUnitApt)
                {
                    postal.AddressUnitApt = street.AddressUnitApt;
                    _IsDirty = true;
                }
                SetAddressMulti();
                DataChanged();
            }
        }

        /// <summary>
        /// Edits the street address in a modal dialog. The dialog's Address is always taken back
        /// into _PDAddress and its display string rebuilt, even when nothing changed. DataChanged
        /// runs only when the dialog reports a change.
        /// </summary>
        private void btnChangeStreetAddress_Click(object sender, RoutedEventArgs e)
        {
            AddressAddNewWindow aanw = new AddressAddNewWindow(_PDAddress.StreetAddress, false, false);
            aanw.AddressType = "Street";
            aanw.ShowDialog();
            _PDAddress.StreetAddress = aanw.Address;
            _PDAddress.StreetAddress.CompileAddress();
            txtStreetAddress.Text = _PDAddress.StreetAddress.AddressString;
            if (aanw.UCAddress2.IsChanged)
            {
                DataChanged();
            }
        }

        /// <summary>
        /// Same flow as the street address button, for the postal address.
        /// </summary>
        private void btnChangePostalAddress_Click(object sender, RoutedEventArgs e)
        {
            AddressAddNewWindow aanw = new AddressAddNewWindow(_PDAddress.PostalAddress, false, false);
            aanw.AddressType = "Postal";
            aanw.ShowDialog();
            _PDAddress.PostalAddress = aanw.Address;
            _PDAddress.PostalAddress.CompileAddress();
            txtPostalAddress.Text = _PDAddress.PostalAddress.AddressString;
            if (aanw.UCAddress2.IsChanged)
            {
                DataChanged();
            }
        }

        /// <summary>
        /// Copies each differing part of the street address into the postal address and sets
        /// _IsDirty for each one. It then refreshes the postal text box from AddressString and
        /// calls DataChanged.
        /// </summary>
        private void btnUseStreetAddress_Click(object sender, RoutedEventArgs e)
        {
            if (_PDAddress.PostalAddress.AddressCountry != _PDAddress.StreetAddress.AddressCountry)
            {
                _PDAddress.PostalAddress.AddressCountry = _PDAddress.StreetAddress.AddressCountry;
                _IsDirty = true;
            }
            if (_PDAddress.PostalAddress.AddressPostcode != _PDAddress.StreetAddress.AddressPostcode)
            {
                _PDAddress.PostalAddress.AddressPostcode = _PDAddress.StreetAddress.AddressPostcode;
                _IsDirty = true;
            }
            if (_PDAddress.PostalAddress.AddressState != _PDAddress.StreetAddress.AddressState)
            {
                _PDAddress.PostalAddress.AddressState = _PDAddress.StreetAddress.AddressState;
                _IsDirty = true;
            }
            if (_PDAddress.PostalAddress.AddressStreet != _PDAddress.StreetAddress.AddressStreet)
            {
                _PDAddress.PostalAddress.AddressStreet = _PDAddress.StreetAddress.AddressStreet;
                _IsDirty = true;
            }
            if (_PDAddress.PostalAddress.AddressStreet2 != _PDAddress.StreetAddress.AddressStreet2)
            {
                _PDAddress.PostalAddress.AddressStreet2 = _PDAddress.StreetAddress.AddressStreet2;
                _IsDirty = true;
            }
            if (_PDAddress.PostalAddress.AddressSuburb != _PDAddress.StreetAddress.AddressSuburb)
            {
                _PDAddress.PostalAddress.AddressSuburb = _PDAddress.StreetAddress.AddressSuburb;
                _IsDirty = true;
            }
            if (_PDAddress.PostalAddress.AddressUnitApt != _PDAddress.StreetAddress.AddressUnitApt)
            {
                _PDAddress.PostalAddress.AddressUnitApt = _PDAddress.StreetAddress.AddressUnitApt;
                _IsDirty = true;
            }
            txtPostalAddress.Text = _PDAddress.PostalAddress.AddressString;
            DataChanged();
        }

        /// <summary>
        /// Keeps only the characters listed in strIn when focus leaves a phone box: parentheses,
        /// space, digits, hyphen and plus. Example: "12a-34" becomes "12-34". An empty box is left
        /// alone.
        /// </summary>
        private void txtPhone_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox t = sender as TextBox;
            string strOut = "";
            string strIn = "() 0123456789-+";
            
            if (t.Text.Length > 0)
            {
                for (int i = 0; i < t.Text.Length; i++)
                {
                    if (strIn.Contains(t.Text.Substring(i, 1)))
                    {
                        strOut += t.Text.Substring(i, 1);
                    }
                }
                t.Text = strOut;
            }
        }

        /// <summary>
        /// Same guard as chkBlind_Checked, applied to the under-17 box.
        /// </summary>
        private void chkUnder17US_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSet == true)
            {
                SpouseDataChanged();
            }
        }

        
    }
}
