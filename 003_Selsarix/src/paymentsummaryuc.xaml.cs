/*
 * A WPF user control for viewing and editing the payment summary records stored under one profile.
 * On first load it reads the profile ID from its parent's Tag and fills a selector with the
 * profile's saved records. It then loads the first record into the form through a PaymentSummary
 * object. Edits mark the form dirty, and the data is written back when the user saves, switches
 * record, starts a new record or unloads the page. The _isSet flag is cleared while the code fills
 * controls, so those changes are not taken as user edits. Every editing action is allowed only
 * while the license expiry date is today or later.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;

using Selsarix.Properties;
using Microsoft.Windows.Controls;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for PaymentSummaryUC.xaml
    /// </summary>
    public partial class PaymentSummaryUC : UserControl
    {
        /// <summary>
        /// Comes from the parent element's Tag in WPActivate; an empty value means no record can be
        /// loaded or saved.
        /// </summary>
        private string _ProfileID = "";
        public string ProfileID { get { return _ProfileID; } }
        /// <summary>
        /// Used in user-facing messages and, with " Details" appended, as the category passed to
        /// ProfileDataHelper.DeleteItems.
        /// </summary>
        private string _WorkpaperType = "Payment Summary";
        /// <summary>
        /// hasInitialised starts false, so WPActivate does its setup once. _isSet starts true;
        /// while it is false, DataChanged, SetSelectionCombo and the employer selector handler do
        /// nothing.
        /// </summary>
        private bool hasInitialised, _isSet = true;
        /// <summary>
        /// The category name under which payment summaries are listed, checked for existence and
        /// looked up. It equals _WorkpaperType + " Details", the string used when deleting.
        /// </summary>
        private string _AssetDetails = "Payment Summary Details";
        private Profile _Profile;
        /// <summary>
        /// Key of the record shown in the form. It is empty while a new record has not yet been
        /// saved.
        /// </summary>
        private string _DisplayName = "";
        /// <summary>
        /// Holds the previous _DisplayName while a new record is being entered, so btnCancel_Click
        /// can reload it.
        /// </summary>
        private string _OldDisplayName = "";
        /// <summary>
        /// Employer names and ABNs gathered from every saved payment summary; it backs
        /// comboEmployerName, and row positions match the combo indexes.
        /// </summary>
        DataTable dtEmployers = new DataTable();
        /// <summary>
        /// The profile's saved payment summaries; its row positions match comboSelect indexes and
        /// are used to look up DisplayName.
        /// </summary>
        DataTable dtSelectList = new DataTable();
        /// <summary>
        /// Selector index to return to when a new record is cancelled; -1 means nothing was
        /// selected.
        /// </summary>
        int _oldIndex = -1;
        /// <summary>
        /// Set only by DataChanged when both description and employer are filled in; SaveData
        /// writes nothing while it is false.
        /// </summary>
        private bool _IsDirty;
        TaxstarLicense lic;
        /// <summary>
        /// True from btnNew_Click until the new record is saved or cancelled; while it is true,
        /// comboSelect_SelectionChanged ignores selection changes.
        /// </summary>
        bool _isNew = false;
        /// <summary>
        /// The record being edited. It is replaced on each load and on each new record.
        /// </summary>
        PaymentSummary _Details = null;

        public PaymentSummaryUC()
        {
            InitializeComponent();
        }
        #region Overriden Methods
        /// <summary>
        /// One-time setup, run from UserControl_Loaded. It loads the profile and license, binds an
        /// empty employer table, and loads the first saved record. It then sets the buttons and
        /// fields according to whether any records exist. Later calls do nothing because
        /// hasInitialised is set at the end.
        /// </summary>
        public void WPActivate()
        {
            if (!hasInitialised)
            {
                // _isSet is cleared only around the Tag read and restored before
                // SetSelectionCombo, which does nothing unless _isSet is true.
                _isSet = false;
                _ProfileID = this.Parent.GetValue(TagProperty).ToString();
                _isSet = true;

                if (_ProfileID != "")
                {
                    try
                    {
                        _Profile = new Profile(_ProfileID);
                        lic = new TaxstarLicense();
                        lic.ReadLicense();
                        // Starts with an empty employer table that has the right columns.
                        // GetEmployerList later fills it once saved records exist.
                        dtEmployers = ProfileDataHelper.GetNewEmployerTable();
                        comboEmployerName.ItemsSource = dtEmployers.DefaultView;
                        // Loads the record list and, when it is not empty, the first record. A
                        // TXDataException thrown here is caught below and shown to the user.
                        SetSelectionCombo();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }

                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    // New records can be created only on an unexpired license; the button state
                    // otherwise stays as set in XAML.
                    if (lic.Expires >= DateTime.Today.Date)
                    { btnNew.IsEnabled = true; }
                    
                    // dtSelectList was filled by SetSelectionCombo. With no saved records there is
                    // nothing to delete, so the fields stay locked until New is pressed.
                    if (dtSelectList.Rows.Count > 0)
                    {
                        if (lic.Expires >= DateTime.Today.Date)
                        { btnDelete.IsEnabled = true; }
                        
                        EnableData();
                    }
                    else
                    {
                        btnDelete.IsEnabled = false;
                        DisableData();

                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }

                hasInitialised = true;
            }
        }

        /// <summary>
        /// Reloads the record named by _DisplayName into _Details and the form, and rebuilds the
        /// employer list. _isSet is off meanwhile so filling the text boxes does not mark the form
        /// dirty, and _IsDirty is cleared afterwards. Read errors are shown, not thrown.
        /// </summary>
        void GetData()
        {
            _isSet = false;

            if (_ProfileID != "")
            {
                try
                {
                    _Details = new PaymentSummary(_ProfileID,_DisplayName);
                    _Details.GetData();
                    GetEmployerList();
                    comboEmployerName.ItemsSource = dtEmployers.DefaultView;
                    SetDetailsData();
                    _IsDirty = false;
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

                }
                
            }
            _isSet = true;

        }
       /// <summary>
       /// Copies _Details into the controls, formatting each amount with two decimals. For example,
       /// a gross payment of 1500 is shown as "1500.00".
       /// </summary>
       void SetDetailsData()
        {
            txtEmployer.Text = _Details.Employer;
            txtEmployerABN2.Value = _Details.EmployerABN;
            txtOccupation.Text = _Details.Occupation;
            txtGrossPayments.Text = _Details.GrossPayments.ToString("F2");
            txtTaxWithheld.Text = _Details.TaxWithheld.ToString("F2");
            txtFBT.Text = _Details.FBT.ToString("F2");
            txtCDEP.Text = _Details.CDEP.ToString("F2");
            txtOtherExempt.Text = _Details.OtherExempt.ToString("F2");
            txtLumpSumA.Text = _Details.LumpSumA.ToString("F2");
            txtLumpSumATax.Text = _Details.LumpSumATax.ToString("F2");
            txtLumpSumB.Text = _Details.LumpSumB.ToString("F2");
            txtLumpSumBTax.Text = _Details.LumpSumBTax.ToString("F2");
            txtLumpSumD.Text = _Details.LumpSumD.ToString("F2");
            txtLumpSumE.Text = _Details.LumpSumE.ToString("F2");
            txtLumpSumATaxType.Text = _Details.LumpSumAType;
            // The combo is given the stored text both as its selected item and as its displayed
            // text; an empty type clears the selection.
            if (txtLumpSumATaxType.Text != "")
            {

                comboLumpSumAType.SelectedItem = txtLumpSumATaxType.Text;
                comboLumpSumAType.SetValue(ComboBox.TextProperty, txtLumpSumATaxType.Text);
            }
            else
            {
                comboLumpSumAType.SelectedIndex = -1;
            }
            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
            // A record without a description takes the employer name as its description, in memory
            // only until the next save.
            if (_Details.Description == "")
            {
                _Details.Description = _Details.Employer;
            }
            txtDescription.Text = _Details.Description;

            // Selects the employer combo row whose name matches. There is no break, so with
            // duplicate names the last match wins; for example, rows "A", "B", "A" with employer
            // "A" select index 2.
            if (txtEmployer.Text != "" & dtEmployers.Rows.Count > 0)
            { 
                for (int i = 0; i < dtEmployers.Rows.Count; i++)
                {
                    if (dtEmployers.Rows[i].Field<string>("EmployerName") == txtEmployer.Text)
                    {
                        comboEmployerName.SelectedIndex = i;
                    }
                }
            }
        }
        /// <summary>
        /// Writes form values back into _Details, field by field, only where the text differs from
        /// the stored value. Numbers are compared against the value's default ToString, so
        /// "1500.00" differs from "1500" and is parsed again, giving the same 1500. Text that does
        /// not parse, such as "abc", leaves the stored amount as it was.
        /// </summary>
        void SetClassDetailsData()
        {
            if (txtDescription.Text != _Details.Description){ _Details.Description =txtDescription.Text;}
            if (txtEmployer.Text != _Details.Employer){ _Details.Employer = txtEmployer.Text;}
            if (txtEmployerABN2.Value.ToString() != _Details.EmployerABN) { _Details.EmployerABN = txtEmployerABN2.Value.ToString();}
            if (txtOccupation.Text != _Details.Occupation){ _Details.Occupation =txtOccupation.Text;}
            Double nVal = 00.00;
            if (txtGrossPayments.Text != _Details.GrossPayments.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtGrossPayments.Text, out nVal))
                {
                    _Details.GrossPayments =nVal ;
                }
            }
            if (txtTaxWithheld.Text != _Details.TaxWithheld.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtTaxWithheld.Text, out nVal))
                {
                    _Details.TaxWithheld =nVal ;
                }
            }
            if (txtFBT.Text != _Details.FBT.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtFBT.Text, out nVal))
                {
                    _Details.FBT =nVal ;
                }
            }
            if (txtOtherExempt.Text != _Details.OtherExempt.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtOtherExempt.Text, out nVal))
                {
                    _Details.OtherExempt =nVal ;
                }
            }
            if (txtCDEP.Text != _Details.CDEP.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtCDEP.Text, out nVal))
                {
                    _Details.CDEP = nVal;
                }
            }
            if (txtLumpSumA.Text != _Details.LumpSumA.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtLumpSumA.Text, out nVal))
                {
                    _Details.LumpSumA = nVal;
                }
            }
            if (txtLumpSumATax.Text != _Details.LumpSumATax.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtLumpSumATax.Text, out nVal))
                {
                    _Details.LumpSumATax = nVal;
                }
            }
            if (txtLumpSumB.Text != _Details.LumpSumB.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtLumpSumB.Text, out nVal))
                {
                    _Details.LumpSumB = nVal;
                }
            }
            if (txtLumpSumBTax.Text != _Details.LumpSumBTax.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtLumpSumBTax.Text, out nVal))
                {
                    _Details.LumpSumBTax = nVal;
                }
            }
            if (txtLumpSumD.Text != _Details.LumpSumD.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtLumpSumD.Text, out nVal))
                {
                    _Details.LumpSumD = nVal;
                }
            }
            if (txtLumpSumE.Text != _Details.LumpSumE.ToString())
            {
                nVal = 0.00;
                if (Double.TryParse(txtLumpSumE.Text, out nVal))
                {
                    _Details.LumpSumE = nVal;
                }
            }

            if (txtLumpSumATaxType.Text != _Details.LumpSumAType) { _Details.LumpSumAType = txtLumpSumATaxType.Text; }
           
            // DoDisplayKey may change _Details.DisplayName, so _DisplayName is taken from it
            // afterwards so that later loads and saves use the same key.
            _Details.DoDisplayKey();
            if (_DisplayName != _Details.DisplayName)
            {
                _DisplayName = _Details.DisplayName;
            }
        }
        /// <summary>
        /// Reloads the saved-record list into comboSelect. If the list is not empty, it selects and
        /// loads the first record. If it is empty, it clears the key and locks the form. It does
        /// nothing while _isSet is false, and it wraps any failure in a TXDataException for the
        /// caller to handle.
        /// </summary>
        void SetSelectionCombo()
        {
            //load the combobox for assetlist
            try
            {
                if (_isSet)
                {
                    dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                    if (dtSelectList.Rows.Count > 0)
                    {
                        // _isSet is off while the selector is rebound so that control changes made
                        // meanwhile are not taken as user edits; it is restored before GetData,
                        // which manages the flag itself.
                        _isSet = false;
                        comboSelect.ItemsSource = dtSelectList.DefaultView;
                        comboSelect.SelectedIndex = 0;
                        _DisplayName = dtSelectList.Rows[0]["DisplayName"].ToString();
                        _isSet = true;
                        GetData();
                        EnableData();
                    }
                    else
                    {
                        _isSet = false;
                        _DisplayName = "";
                        comboSelect.SelectedIndex = -1;
                        comboSelect.IsEnabled = false;
                        btnDelete.IsEnabled = false;
                        DisableData();
                        _isSet = true;
                    }
                    // Remembers the selection, or -1 when the list is empty, as the index Cancel
                    // returns to.
                    _oldIndex = comboSelect.SelectedIndex;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, ex.Source, "PaymentSummary setselection error", ex.Message);
            }
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// The first display triggers the one-time setup. Later Loaded events find hasInitialised
        /// set and do nothing.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            WPActivate();
        }
        /// <summary>
        /// Saves pending edits on an unexpired license. A new record whose key is already used in
        /// this profile is refused. An existing record is saved under its own key. After any save,
        /// the employer list is rebuilt and the employer selector is restored.
        /// </summary>
        private void btnSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (_IsDirty == true)
                {

                    // A new record has no key yet, so one is seeded from the description, or from
                    // the employer when the description is blank.
                    if (_DisplayName == "")
                    {
                        if (txtDescription.Text != "") { _DisplayName = txtDescription.Text; }
                        if (txtDescription.Text == "" & txtEmployer.Text != "") { _DisplayName = txtEmployer.Text; }
                    }
                    try
                    {
                        // A key not yet stored means a new item can be inserted. A key already
                        // stored is either a name clash for a new record or the normal case of
                        // re-saving the record being edited.
                        if (!ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))
                        {
                            int nRec = -1;
                            //OK to insert
                            SaveData();
                            if (_isNew == true)
                            {

                                // After inserting, the list is re-read and the row whose
                                // DisplayName equals the description is found; the last match is
                                // taken, and -1 if none.
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                                for (int i = 0; i < dtSelectList.Rows.Count; i++)
                                {
                                    if (dtSelectList.Rows[i]["DisplayName"].ToString() == txtDescription.Text)
                                    {
                                        nRec = i;
                                    }
                                }

                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                comboSelect.IsEnabled = true;
                                // This runs while _isNew is still true, so
                                // comboSelect_SelectionChanged ignores this change instead of
                                // saving and reloading; _isNew is cleared only afterwards.
                                comboSelect.SelectedIndex = nRec;
                                if (nRec != -1)
                                {
                                    _DisplayName = dtSelectList.Rows[nRec]["DisplayName"].ToString();
                                }
                                else
                                {
                                    _DisplayName = "";
                                }
                                ActivateOtherTabs();
                                _isNew = false;
                            }

                        }
                        else
                        {
                            if (_isNew == true)
                            {
                                System.Windows.MessageBox.Show("The name chosen has been used for this profile. Please change the name and save again.", "Save failed",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            }
                            else
                            {
                                // we're editing an existing payment summary
                                SaveData();
                            }
                        }
                        // With _isSet off, rebinding and reselecting the employer combo does not
                        // overwrite the employer text and ABN through
                        // comboEmployerName_SelectionChanged.
                        _isSet = false;
                        GetEmployerList();

                        comboEmployerName.ItemsSource = dtEmployers.DefaultView;
                        for (int i = 0; i < dtEmployers.Rows.Count; i++)
                        {
                            if (dtEmployers.Rows[i].Field<string>("EmployerName") == txtEmployer.Text)
                            {
                                comboEmployerName.SelectedIndex = i;
                            }
                        }
                        // Returns the employer input to the pick-from-list mode, hiding the
                        // free-text box used for a new employer name.
                        txtEmployer.Visibility = System.Windows.Visibility.Hidden;
                        comboEmployerName.IsEnabled = true;
                        _isSet = true;

                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("Taxstar was unable to save this Profile. Message:\n\n" + ex.Message + ".", "Save failed",
                             System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

                    }
                }
                
            }
        }
        void ActivateOtherTabs()
        {
        }
        void DeactivateOtherTabs()
        {
        }
        /// <summary>
        /// Writes the form into _Details and saves it. This happens only when the license is valid,
        /// the form is dirty, and both description and employer are filled in; otherwise it
        /// silently does nothing. On success it resets the buttons to the browsing state. Failures
        /// are rethrown as TXDataException, so callers must catch them.
        /// </summary>
        public void SaveData()
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    if (txtDescription.Text != "" &  txtEmployer.Text != "" & _IsDirty)
                    {
                        SetClassDetailsData();

                        _Details.Save();
                        btnSave.IsEnabled = false;
                        btnCancel.IsEnabled = false;
                        btnNew.IsEnabled = true;
                        btnDelete.IsEnabled = true;
                        comboSelect.IsEnabled = true;
                        btnNewEmployer.Content = "New";
                        _IsDirty = false;
                    }


                }
                catch (Exception ex)
                {
                    
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, ex.Source, "PaymentSummary savedata error", ex.Message);
                }
                
            }

        }
        /// <summary>
        /// Blanks every input and returns the employer input to list mode. It does not touch
        /// _Details, _DisplayName or _IsDirty.
        /// </summary>
        private void ClearData()
        {
            txtDescription.Text = "";
            txtEmployer.Text = "";
            comboEmployerName.SelectedIndex = -1;
            txtEmployerABN2.Value="";
            txtOccupation.Text = "";
            txtGrossPayments.Text = "";
            txtTaxWithheld.Text = "";
            txtFBT.Text = "";
            txtCDEP.Text = "";
            txtOtherExempt.Text = "";
            txtLumpSumA.Text = "";
            txtLumpSumATax.Text = "";
            txtLumpSumB.Text = "";
            txtLumpSumBTax.Text = "";
            txtLumpSumD.Text = "";
            txtLumpSumE.Text = "";
            comboLumpSumAType.SelectedIndex = -1;
            comboEmployerName.IsEnabled = true;
            txtEmployer.Visibility = System.Windows.Visibility.Hidden;
            btnNewEmployer.Content = "New";
        }

        /// <summary>
        /// Unlocks every input, including the new-employer toggle.
        /// </summary>
        void EnableData()
        {
            txtDescription.IsEnabled = true;
            txtEmployer.IsEnabled = true;
            comboEmployerName.IsEnabled = true;
            txtEmployerABN2.IsEnabled = true;
            txtOccupation.IsEnabled = true;
            txtGrossPayments.IsEnabled = true;
            txtTaxWithheld.IsEnabled = true;
            txtFBT.IsEnabled = true;
            txtCDEP.IsEnabled = true;
            txtOtherExempt.IsEnabled = true;
            txtLumpSumA.IsEnabled = true;
            txtLumpSumATax.IsEnabled = true;
            txtLumpSumB.IsEnabled = true;
            txtLumpSumBTax.IsEnabled = true;
            txtLumpSumD.IsEnabled = true;
            txtLumpSumE.IsEnabled = true;
            comboLumpSumAType.IsEnabled = true;
            btnNewEmployer.IsEnabled = true;
        }
        /// <summary>
        /// Locks every input and also resets the new-employer toggle to "New" with its text box
        /// hidden, so a half-typed new employer name is not left visible.
        /// </summary>
        void DisableData()
        {
            txtDescription.IsEnabled = false;
            txtEmployer.IsEnabled = false;
            comboEmployerName.IsEnabled = false;
            txtEmployerABN2.IsEnabled = false;
            txtOccupation.IsEnabled = false;
            txtGrossPayments.IsEnabled = false;
            txtTaxWithheld.IsEnabled = false;
            txtFBT.IsEnabled = false;
            txtCDEP.IsEnabled = false;
            txtOtherExempt.IsEnabled = false;
            txtLumpSumA.IsEnabled = false;
            txtLumpSumATax.IsEnabled = false;
            txtLumpSumB.IsEnabled = false;
            txtLumpSumBTax.IsEnabled = false;
            txtLumpSumD.IsEnabled = false;
            txtLumpSumE.IsEnabled = false;
            comboLumpSumAType.IsEnabled = false;
            txtEmployer.Visibility = System.Windows.Visibility.Hidden;
            btnNewEmployer.Content = "New";
            btnNewEmployer.IsEnabled = false;
        }
        /// <summary>
        /// Discards edits by reloading the record that was shown before. While a new record was
        /// being entered, that is the one saved in _OldDisplayName. It then restores the selector
        /// and sets the buttons and fields according to whether a record is selected.
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ClearData();
            _DisplayName = _OldDisplayName;
            try
            {
                GetData();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            // _isNew is cleared before the selector is reset so comboSelect_SelectionChanged
            // responds to the restored index.
            if (_isNew) { _isNew = false; }
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            if (lic.Expires >= DateTime.Today.Date)
            { btnNew.IsEnabled = true; }

            if (comboSelect.Items.Count > 0)
            {
                // If this changes the index, the selection handler runs and saves and reloads that
                // record as well.
                comboSelect.SelectedIndex = _oldIndex;
                comboSelect.IsEnabled = true;
            }
            if (comboSelect.SelectedIndex != -1)
            {
                // re-activate other tabs
                ActivateOtherTabs();
                if (lic.Expires >= DateTime.Today.Date)
                { btnDelete.IsEnabled = true; }
                
                EnableData();
            }
            else
            {
                DeactivateOtherTabs();
                btnDelete.IsEnabled = false;
                DisableData();
            }
        }
        /// <summary>
        /// Shared TextChanged handler for the inputs. Employer and description text is passed
        /// through DataHelper.ValidateString first, then the change is checked.
        /// </summary>
        private void ItemDataChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if ((sender as TextBox).Name == "txtEmployer" | (sender as TextBox).Name == "txtDescription")
                {
                    DataHelper.ValidateString(sender);
                }
                DataChanged();
            }
        }
        /// <summary>
        /// General Method to test for changes
        /// </summary>
        private void DataChanged()
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (_isSet == true)
                {
                    if (txtDescription.Text != "" & txtEmployer.Text != "")
                    {
                        btnSave.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        btnNew.IsEnabled = false;
                        lblDescription.Foreground = System.Windows.Media.Brushes.Black;
                        lblEmployerName.Foreground = System.Windows.Media.Brushes.Black;
                        _IsDirty = true;
                    }
                    else
                    {
                        lblDescription.Foreground = System.Windows.Media.Brushes.Red;
                        lblEmployerName.Foreground = System.Windows.Media.Brushes.Red;
                        _IsDirty = false;
                    }
                }
            }
        }

        /// <summary>
        /// Saves pending edits automatically when the page unloads; errors are shown, not rethrown.
        /// </summary>
        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    SaveData();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            
        }
        /// <summary>
        /// Saves the current record, then loads the newly selected one, with _isSet off so the
        /// loading is not taken as an edit. A selection of -1 clears the form and leaves nothing to
        /// delete. The handler does nothing while a new record is being entered.
        /// </summary>
        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isNew)
            {
                // SaveData runs outside the try below, so a TXDataException it throws is not
                // caught by this handler.
                if (lic.Expires >= DateTime.Today.Date)
                { SaveData(); }
                
                _isSet = false;
                try
                {
                    if (comboSelect.SelectedIndex != -1)
                    {
                        DataRow dr = (comboSelect.SelectedItem as DataRowView).Row;
                        // The DisplayName is read from dtSelectList by position, which relies on
                        // the selector's rows matching that table in order.
                        _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                        GetData();
                        if (lic.Expires >= DateTime.Today.Date)
                        {
                            btnNew.IsEnabled = true;
                            btnDelete.IsEnabled = true;
                        }
                        btnSave.IsEnabled = false;
                        btnCancel.IsEnabled = false;
                    }
                    else //No data
                    {
                        ClearData();
                        if (lic.Expires >= DateTime.Today.Date)
                        { btnNew.IsEnabled = true; }
                        
                        btnSave.IsEnabled = false;
                        btnDelete.IsEnabled = false;
                        btnCancel.IsEnabled = false;
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

                }
                _oldIndex = comboSelect.SelectedIndex;
                _isSet = true;
            }
        }
        /// <summary>
        /// Starts a blank record. Pending edits on the current record are saved first. The current
        /// index and key are kept for Cancel. The selector is locked, and a new PaymentSummary
        /// without a key is loaded. Save stays disabled until DataChanged finds both description
        /// and employer filled in.
        /// </summary>
        private void btnNew_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    // Set before anything else so any selector change caused here does not save or
                    // reload.
                    _isNew = true;
                    if (_IsDirty == true)
                    {
                        SaveData();
                    }

                    _oldIndex = comboSelect.SelectedIndex;
                    comboSelect.IsEnabled = false;
                    ClearData();
                    //keep the current displayname in case cancel is pressed
                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";

                    DeactivateOtherTabs();

                    _Details = new PaymentSummary(_ProfileID);
                    _Details.GetData();

                    EnableData();
                    Keyboard.Focus(txtDescription);
                    btnCancel.IsEnabled = true;
                    btnNew.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Deletes the selected record after an OK/Cancel confirmation whose default is OK. The
        /// category is _WorkpaperType + " Details", which gives the same string as _AssetDetails.
        /// On success the list is reloaded, selecting the first remaining record or locking the
        /// form if none remain.
        /// </summary>
        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            
            string sName = "";
            if (comboSelect.SelectedIndex != -1)
            {
                DataRow dr = (comboSelect.SelectedItem as DataRowView).Row;
                sName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                if (System.Windows.MessageBox.Show("Confirm delete " + _WorkpaperType + " " + sName + ". Care - this cannot be reversed.",
                    "Confirmation", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.OK)
                    == System.Windows.MessageBoxResult.OK)
                {
                    try
                    {
                        if (ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", sName) == false)
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        }
                        else
                        {
                            SetSelectionCombo();
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred deleting the data. Message is:\n\n" + ex.Message, "Error",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

                    }
                }
            }
        }
        /// <summary>
        /// Copies the chosen ComboBoxItem's content into txtLumpSumATaxType, or clears it when
        /// nothing is selected. That text box is the value SetClassDetailsData saves as
        /// LumpSumAType.
        /// </summary>
        private void comboLumpSumAType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboLumpSumAType.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem cbi = (ComboBoxItem)comboLumpSumAType.SelectedItem; 
                    txtLumpSumATaxType.Text = cbi.GetValue(ComboBoxItem.ContentProperty).ToString();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred selecting the data. Message is:\n\n" + ex.Message, "Error",
             System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }

            }
            else
            {
                txtLumpSumATaxType.Text = "";
            }
            // Called outside the try, so it runs even when reading the selected item failed.
            DataChanged();
        }
        private void txtEmployerABN2_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }
        /// <summary>
        /// Normalises an amount box on leaving it. Valid input is reformatted with two decimals, so
        /// "12.5" becomes "12.50". Invalid input such as "abc" is replaced with "0.00" and turned
        /// red.
        /// </summary>
        private void DecimalField_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox ;
            Decimal fValue = 0;
            if (Decimal.TryParse(tb.Text, out fValue))
            {
                tb.Text = fValue.ToString("F2");
                tb.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                tb.Text = "0.00";
                tb.Foreground = System.Windows.Media.Brushes.Red;
            }

        }
        /// <summary>
        /// The button's own caption holds the mode. "New" shows the free-text employer box and
        /// locks the selector, and "Cancel" returns to picking from the list.
        /// </summary>
        private void btnNewEmployer_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (btnNewEmployer.Content.ToString() == "Cancel")
            {
                txtEmployer.Visibility = System.Windows.Visibility.Hidden;
                btnNewEmployer.Content = "New";
                comboEmployerName.IsEnabled = true;
                Keyboard.Focus(comboEmployerName);
            }
            else
            {
                txtEmployer.Visibility = System.Windows.Visibility.Visible;
                btnNewEmployer.Content = "Cancel";
                comboEmployerName.IsEnabled = false;
                Keyboard.Focus(txtEmployer);
            }

        }
        /// <summary>
        /// Fills the employer text and ABN from the chosen employer row, whose index matches
        /// dtEmployers. No selection clears them. It is ignored while _isSet is false, so code that
        /// rebinds the combo does not overwrite the form.
        /// </summary>
        private void comboEmployerName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isSet)
            {
                if (comboEmployerName.SelectedIndex != -1)
                {

                    try
                    {
                        txtEmployer.Text = dtEmployers.Rows[comboEmployerName.SelectedIndex].Field<string>("EmployerName");
                        txtEmployerABN2.Value  = dtEmployers.Rows[comboEmployerName.SelectedIndex].Field<string>("CompanyNumber");
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred selecting the data. Message is:\n\n" + ex.Message, "Error",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                else
                {
                    txtEmployer.Text = "";
                    txtEmployerABN2.Value = "";
                }
            }
        }

        private void txtEmployer_TextChanged(object sender, TextChangedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// Warns, without blocking, when the description is already used as the key of another
        /// saved item in this category. The record's own current key is not treated as a clash.
        /// </summary>
        private void txtDescription_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // do some validation to remind user if descriptor's exists already

            if (txtDescription.Text != "" && ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, txtDescription.Text) && txtDescription.Text != _DisplayName)
            {
                System.Windows.MessageBox.Show("This Description is in use already. It should be modified it to make it unique for ease of selection.", "Description exists",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

        }
        /// <summary>
        /// Rebuilds dtEmployers from the saved payment summaries. Each one is loaded in turn, and
        /// its employer name and ABN are added as a row. One row is added per record, so an
        /// employer used twice appears twice. When the profile has no saved records, the existing
        /// table is left unchanged.
        /// </summary>
        void GetEmployerList()
        {
            DataTable dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            if(dt.Rows.Count > 0)
            { 
                dtEmployers.Clear();
                PaymentSummary ps ;
                string s;
                DataRow dr;
                for ( int i = 0; i < dt.Rows.Count; i++) 
                {
                    s = dt.Rows[i].Field<string>("DisplayName");
                    ps = new PaymentSummary(_ProfileID, s);
                    ps.GetData();
                    dr = dtEmployers.NewRow();
                    dr.SetField("EmployerName",ps.Employer);
                    dr.SetField("CompanyNumber",ps.EmployerABN);
                    dtEmployers.Rows.Add(dr);
                }
            }

        }
        #endregion
    }
}
