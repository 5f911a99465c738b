/*
 * Edits the pension-distribution records saved under one profile. A combo box lists the saved
 * records, the text boxes and check boxes show the selected one, and the Save, Cancel, New and
 * Delete buttons change them. WPActivate runs once: it reads the profile ID from the parent's Tag,
 * loads the license and fills the combo through SetSelectionCombo, which loads the first record
 * through GetData and SetDetailsData. Edits raise DataChanged, which sets the dirty flag; SaveData
 * then copies the controls into the record object with SetClassDetailsData and saves it. The
 * _isSet flag is cleared around programmatic control updates so the change handlers ignore them,
 * and most edit and save paths run only while the license expiry date is today or later.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for DistributionsPensionsUSUC.xaml
    /// </summary>
    public partial class DistributionsPensionsUSUC : UserControl
    {
        /// <summary>
        /// Guards WPActivate so the profile, license and list are loaded only on the first
        /// activation, not each time the control is shown again.
        /// </summary>
        private bool hasInitialised = false;
        private Profile _Profile;
        /// <summary>
        /// True when the controls hold edits not yet written to _Details. DataChanged sets it, and
        /// SaveData clears it after a successful save. The save paths only write when it is true.
        /// </summary>
        private bool _IsDirty = false;
        /// <summary>
        /// False while the code itself is filling or clearing controls, so ItemDataChanged,
        /// DataChanged and comboSelect_SelectionChanged ignore those changes. It must be set back
        /// to true afterwards, or user edits would stop being tracked.
        /// </summary>
        private bool _isSet;
        /// <summary>
        /// True between btnNew_Click and the first successful save or a cancel. While it is set,
        /// selection changes in the combo are ignored and Delete does nothing.
        /// </summary>
        private bool _isNew;
        /// <summary>
        /// The record object currently bound to the controls. It is replaced on every load
        /// (GetData) and on New, and the controls are read back into it by SetClassDetailsData.
        /// </summary>
        private DistributionsPensionsUS _Details;

        #region barprops

        /// <summary>
        /// Setting either property marks the control dirty, even though the class itself assigns
        /// the backing fields directly.
        /// </summary>
        public string ProfileID
        {
            get { return _ProfileID; }
            set { _ProfileID = value; _IsDirty = true; }
        }

        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; _IsDirty = true; }
        }
        #endregion

        private string _ProfileID = "";
        /// <summary>
        /// Used in user messages and, with " Details" appended, as the category passed to
        /// ProfileDataHelper.DeleteItems.
        /// </summary>
        private string _WorkpaperType = "DistributionsPensionsUS";
        /// <summary>
        /// Category key used to list the records (GetProfileDataList) and to test whether a name
        /// already exists (ExistsProfileDataItem).
        /// </summary>
        private string _AssetDetails = "DistributionsPensionsUS";
        private string _DisplayName = "";
        /// <summary>
        /// Name of the record loaded last. Cancel restores _DisplayName from it so GetData reloads
        /// the record that was shown before the edit or New.
        /// </summary>
        private string _OldDisplayName = "";

        /// <summary>
        /// Rows of saved records for this profile, each with a DisplayName column. The combo's
        /// SelectedIndex is used directly as a row index into this table, so the combo's view must
        /// keep the table's row order.
        /// </summary>
        System.Data.DataTable dtSelectList = new System.Data.DataTable();

        /// <summary>
        /// Combo index before the current edit or New, restored by Cancel.
        /// </summary>
        private int _oldIndex = -1;

        /// <summary>
        /// License read in WPActivate; its Expires date is compared with today to decide whether
        /// editing, saving and the New/Delete buttons are allowed.
        /// </summary>
        TaxstarLicense lic;

        public DistributionsPensionsUSUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by the host when the tab becomes active. The parent must already be set and carry
        /// the profile ID in its Tag, because Parent.GetValue is used without a null check.
        /// </summary>
        public void WPActivate()
        {
            if (hasInitialised == false)
            {
                _isSet = false;
                // _isSet stays false only while the ID is read; the flag is restored at once
                // because no controls are changed here.
                _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString();
                _isSet = true;
                if (_ProfileID != "")
                {
                    try
                    {
                        _Profile = new Profile(_ProfileID);
                        lic = new TaxstarLicense();
                        lic.ReadLicense();
                        // Loads the record list and the first record. Any failure is reported in
                        // the message box below, and the button set-up that follows still runs.
                        SetSelectionCombo();
                    }
                    catch (System.Exception e)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is: " + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    btnNew.IsEnabled = true;

                    // With at least one saved record the inputs are enabled, and Delete is enabled
                    // only while the license is valid. With none, the inputs stay locked until New
                    // is pressed.
                    if (dtSelectList.Rows.Count > 0)
                    {
                        EnableData();
                        if (lic.Expires >= System.DateTime.Today.Date)
                        {
                            btnDelete.IsEnabled = true;
                        }
                    }
                    else
                    {
                        DisableData();
                        btnDelete.IsEnabled = false;
                        DeactivateOtherTabs();
                    }
                }
                else
                {
                    MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Set even after a failed load, so a later activation does not retry.
                hasInitialised = true;
            }
        }

        /// <summary>
        /// Loads the record named by _DisplayName into _Details and shows it. _isSet is false
        /// throughout so the text updates do not mark the control dirty. Any failure is rethrown as
        /// a critical TXDataException, and callers turn it into a message box.
        /// </summary>
        void GetData()
        {
            _isSet = false;
            if (this._ProfileID != "")
            {
                try
                {
                    _Details = new DistributionsPensionsUS(_ProfileID, DisplayName);
                    _Details.GetData();
                    // Remembers the loaded name so Cancel can return to this record.
                    _OldDisplayName = _DisplayName;
                    SetDetailsData();
                    GetOtherData();
                }
                catch (Exception ex)
                {
                    TXDataException tex = new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "DistributionsPensionsUS getdata error", ex.Message);
                    throw tex;
                }
            }
            _isSet = true;
        }

        /// <summary>
        /// Copies _Details into the controls. Amounts use the N2 format and percentages N4, so a
        /// stored 1234.5 shows as "1,234.50" in a culture with comma grouping. Callers must have
        /// cleared _isSet, or each assignment would fire ItemDataChanged.
        /// </summary>
        void SetDetailsData()
        {
            try
            {
                txtDescription.Text = _Details.Description;
                txtAccountNumber.Text = _Details.AccountNumber;
                txtAmountIRR.Text = _Details.AmountIRR.ToString("N2");
                txtCapitalGain.Text = _Details.CapitalGain.ToString("N2");
                txtDistributionCodes.Text = _Details.DistributionCodes;
                txtEmployeeContributions.Text = _Details.EmployeeContributions.ToString("N2");
                txtFederalTax.Text = _Details.FederalTax.ToString("N2");
                txtFirstYear.Text = _Details.FirstYear;
                txtGrossDistribution.Text = _Details.GrossDistribution.ToString("N2");
                txtNetUnrealised.Text = _Details.NetUnrealised.ToString("N2");
                txtOtherAmount.Text = _Details.OtherAmount.ToString("N2");
                txtOtherPercent.Text = _Details.OtherPercent.ToString("N4");
                txtPayerAddress.Text = _Details.PayerAddressString;
                txtPayerID.Text = _Details.PayerID;
                txtPayerName.Text = _Details.PayerName;
                txtRecipientID.Text = _Details.RecipientID;
                txtPercentTotal.Text = _Details.PercentTotal.ToString("N4");
                txtTaxableAmount.Text = _Details.TaxableAmount.ToString("N2");
                txtTotalEmployeeContributions.Text = _Details.TotalEmployeeContributions.ToString("N2");

                chkIRASepSimple.IsChecked = _Details.IsIRRSepSimple;
                chkNotDetermined.IsChecked = _Details.IsNotDetermined;
                chkTotalDistribution.IsChecked = _Details.IsTotalDistribution;
                lblCreated.Content = _Details.Created;
                lblUpdated.Content = _Details.Updated;
            }
            catch (Exception ex)
            {
                TXDataException tex = new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, ex.Source, "DistributionsPensionsUS setdetails error", ex.Message);
                throw tex;
            }
        }

        /// <summary>
        /// Copies the controls back into _Details, writing a property only when the text differs
        /// from the stored value formatted the same way. For numbers, text that fails
        /// decimal.TryParse stores 0; for example "abc" in Federal Tax saves 0. A value that only
        /// differs in format, such as "1234.50" against "1,234.50", is parsed again and yields the
        /// same amount.
        /// </summary>
        void SetClassDetailsData()
        {
            decimal ddec = 0;
            if (txtDescription.Text != _Details.Description)
            {
                _Details.Description = txtDescription.Text;
                // A changed description also becomes the record's DisplayName, which is how a new
                // record gets its name.
                SetDisplayName();
            }
            if (txtAccountNumber.Text != _Details.AccountNumber)
            {
                _Details.AccountNumber = txtAccountNumber.Text;
            }
            if (txtAmountIRR.Text != _Details.AmountIRR.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtAmountIRR.Text, out ddec);
                _Details.AmountIRR = ddec;
            }
            if (txtCapitalGain.Text != _Details.CapitalGain.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtCapitalGain.Text, out ddec);
                _Details.CapitalGain = ddec;
            }
            if (txtDistributionCodes.Text != _Details.DistributionCodes)
            {
                _Details.DistributionCodes = txtDistributionCodes.Text;
            }
            if (txtEmployeeContributions.Text != _Details.EmployeeContributions.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtEmployeeContributions.Text, out ddec);
                _Details.EmployeeContributions = ddec;
            }
            if (txtFederalTax.Text != _Details.FederalTax.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtFederalTax.Text, out ddec);
                _Details.FederalTax = ddec;
            }
            if (txtFirstYear.Text != _Details.FirstYear)
            {
                _Details.FirstYear = txtFirstYear.Text;
            }
            if (txtGrossDistribution.Text != _Details.GrossDistribution.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtGrossDistribution.Text, out ddec);
                _Details.GrossDistribution = ddec;
            }
            if (txtNetUnrealised.Text != _Details.NetUnrealised.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtNetUnrealised.Text, out ddec);
                _Details.NetUnrealised = ddec;
            }
            if (txtOtherAmount.Text != _Details.OtherAmount.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtOtherAmount.Text, out ddec);
                _Details.OtherAmount = ddec;
            }
            if (txtOtherPercent.Text != _Details.OtherPercent.ToString("N4"))
            {
                ddec = 0;
                decimal.TryParse(txtOtherPercent.Text, out ddec);
                _Details.OtherPercent = ddec;
            }
            if (txtPercentTotal.Text != _Details.PercentTotal.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtPercentTotal.Text, out ddec);
                _Details.PercentTotal = ddec;
            }
            if (txtPayerAddress.Text != _Details.PayerAddressString)
            {
                _Details.PayerAddressString = txtPayerAddress.Text;
            }
            if (txtPayerID.Text != _Details.PayerID)
            {
                _Details.PayerID = txtPayerID.Text;
            }
            if (txtPayerName.Text != _Details.PayerName)
            {
                _Details.PayerName = txtPayerName.Text;
            }
            if (txtRecipientID.Text != _Details.RecipientID)
            {
                _Details.RecipientID = txtRecipientID.Text;
            }
            if (txtTaxableAmount.Text != _Details.TaxableAmount.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtTaxableAmount.Text, out ddec);
                _Details.TaxableAmount = ddec;
            }
            if (txtTotalEmployeeContributions.Text != _Details.TotalEmployeeContributions.ToString("N2"))
            {
                ddec = 0;
                decimal.TryParse(txtTotalEmployeeContributions.Text, out ddec);
                _Details.TotalEmployeeContributions = ddec;
            }
            // IsChecked is a nullable bool, so each test fires only when the box is definitely
            // checked or unchecked and differs from the stored flag. An indeterminate box (null)
            // leaves the stored flag alone, which also keeps the bool cast below from failing.
            if ((chkIRASepSimple.IsChecked == true & !_Details.IsIRRSepSimple) |
                (chkIRASepSimple.IsChecked == false & _Details.IsIRRSepSimple ))
            {
                _Details.IsIRRSepSimple = (bool)chkIRASepSimple.IsChecked;
            }

            if ((chkNotDetermined.IsChecked == true & !_Details.IsNotDetermined) |
                (chkNotDetermined.IsChecked == false & _Details.IsNotDetermined))
            {
                _Details.IsNotDetermined = (bool)chkNotDetermined.IsChecked;
            }

            if ((chkTotalDistribution.IsChecked == true & !_Details.IsTotalDistribution) |
                (chkTotalDistribution.IsChecked == false & _Details.IsTotalDistribution))
            {
                _Details.IsTotalDistribution = (bool)chkTotalDistribution.IsChecked;
            }
        }

        /// <summary>
        /// Reloads the record list for the profile and selects its first entry, or locks the form
        /// when the list is empty. It is used at activation and after a delete, and list or load
        /// failures are rethrown as critical TXDataException.
        /// </summary>
        private void SetSelectionCombo()
        {
            try
            {
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            }
            catch (Exception ex)
            {
                TXDataException tex = new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "DistributionsPensionsUS setselection error", ex.Message);
                throw tex;
            }

            if (dtSelectList.Rows.Count > 0)
            {
                // _isSet is cleared so that assigning ItemsSource and SelectedIndex does not run
                // comboSelect_SelectionChanged's save-and-load logic; GetData below does the load
                // instead.
                _isSet = false;
                comboSelect.ItemsSource = dtSelectList.DefaultView;
                comboSelect.SelectedIndex = 0;
                _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                _isSet = true;

                try
                {
                    GetData();
                }
                catch (Exception ex)
                {
                    TXDataException tex = new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "DistributionsPensionsUS setselection error", ex.Message);
                    throw tex;
                }
                EnableData();
            }
            else
            {
                _isSet = false;
                _DisplayName = "";
                _OldDisplayName = "";
                comboSelect.SelectedIndex = -1;
                comboSelect.IsEnabled = false;
                DisableData();
                DeactivateOtherTabs();
                btnDelete.IsEnabled = false;
                _isSet = true;
            }
            // Records the index the list settled on (0, or -1 when empty) as the point Cancel
            // returns to.
            _oldIndex = comboSelect.SelectedIndex;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Saves only when the license is valid, a load has finished (_isSet) and there are edits
        /// (_IsDirty). The description text becomes the record name first, and the name is then
        /// checked against the profile's existing records.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                if (_isSet && _IsDirty)
                {
                    if (this._DisplayName != txtDescription.Text)
                    {
                        this._DisplayName = txtDescription.Text;
                    }

                    try
                    {
                        // A name not yet used is saved directly. For a new record the list is then
                        // reloaded and the combo moved to the row whose DisplayName matches the
                        // description.
                        if (!ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))
                        {
                            int idx = -1;
                            SaveData();
                            _OldDisplayName = _DisplayName;
                            if (_isNew)
                            {
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                                // The loop keeps the last matching row. If no row matches, idx
                                // stays -1, the combo shows no selection and _DisplayName is
                                // emptied.
                                for (int a = 0; a < dtSelectList.Rows.Count; a++)
                                {
                                    if (dtSelectList.Rows[a]["DisplayName"].ToString() == txtDescription.Text)
                                    {
                                        idx = a;
                                    }
                                }
                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                comboSelect.IsEnabled = true;
                                // _isNew is still true here, so this selection change is ignored
                                // by comboSelect_SelectionChanged and does not reload or save
                                // again.
                                comboSelect.SelectedIndex = idx;
                                if (idx != -1)
                                {
                                    _DisplayName = dtSelectList.Rows[idx]["DisplayName"].ToString();
                                }
                                else
                                {
                                    _DisplayName = "";
                                }
                                GetOtherData();
                                ActivateOtherTabs();
                                _isNew = false;
                            }
                        }
                        else
                        {
                            // A name that already exists is rejected for a new record, but for an
                            // existing record it is taken as that record's own name, and the
                            // record is saved in place.
                            if (_isNew)
                            {
                                MessageBox.Show("The name chosen has been used for this profile. Please change the name and save again.", "Save failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                SaveData();
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        private void GetOtherData()
        {
        }

        private void ActivateOtherTabs()
        {
        }

        private void DeactivateOtherTabs()
        {
        }

        /// <summary>
        /// Writes the on-screen record to storage. It needs _isSet, a valid license, a non-empty
        /// description and the dirty flag. On success it resets the buttons and clears _IsDirty.
        /// Storage errors are rethrown as a critical TXDataException, so callers wrap it in
        /// try/catch.
        /// </summary>
        public void SaveData()
        {
            if (_isSet)
            {
                if (lic.Expires >= System.DateTime.Today.Date)
                {
                    try
                    {
                        // Non-short-circuit & is used, but both sides are plain comparisons, so
                        // the result equals &&.
                        if (txtDescription.Text != "" & _IsDirty == true)
                        {
                            if (this._DisplayName != txtDescription.Text)
                            {
                                this._DisplayName = txtDescription.Text;
                            }

                            SetClassDetailsData();
                            if (!_isNew)
                            {
                                // For an existing record the name is pushed again even when the
                                // description did not change. A new record gets its name only
                                // inside SetClassDetailsData, when the description differs.
                                SetDisplayName();
                            }
                            _Details.Save();
                            btnSave.IsEnabled = false;
                            btnCancel.IsEnabled = false;
                            if (lic.Expires >= System.DateTime.Today.Date)
                            {
                                btnNew.IsEnabled = true;
                                btnDelete.IsEnabled = true;
                                comboSelect.IsEnabled = true;
                            }
                            _IsDirty = false;
                        }
                        else if (this._isSet)
                        {
                            MessageBox.Show("Mandatory data needs to be provided. Please complete name field.", "Missing data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    catch (Exception ex)
                    {
                        TXDataException tex = new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "DistributionsPensionsUS savedata error", ex.Message);
                        throw tex;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the control's current name into the record object; it must run before
        /// _Details.Save for a rename to be stored.
        /// </summary>
        private void SetDisplayName()
        {
            _Details.DisplayName = this._DisplayName;
        }

        /// <summary>
        /// Clear the data from the controls
        /// </summary>
        private void ClearData()
        {
            // Cleared so the resets below do not raise DataChanged and mark the form dirty.
            _isSet = false;

            txtAccountNumber.Text = "";
            // Numeric fields reset to zero text in the same shape as the N2 and N4 display
            // formats.
            txtAmountIRR.Text = "0.00";
            txtCapitalGain.Text = "0.00";
            txtDescription.Text = "";
            txtDistributionCodes.Text = "";
            txtEmployeeContributions.Text = "0.00";
            txtFederalTax.Text = "0.00";
            txtFirstYear.Text = "";
            txtGrossDistribution.Text = "0.00";
            txtNetUnrealised.Text = "0.00";
            txtOtherAmount.Text = "0.00";
            txtOtherPercent.Text = "0.0000";
            txtPercentTotal.Text = "0.0000";
            txtPayerAddress.Text = "";
            txtPayerID.Text = "";
            txtPayerName.Text = "";
            txtRecipientID.Text = "";
            txtTaxableAmount.Text = "0.00";
            txtTotalEmployeeContributions.Text = "0.00";
            chkIRASepSimple.IsChecked = false;
            chkNotDetermined.IsChecked = false;
            chkTotalDistribution.IsChecked = false;

            _isSet = true;
        }

        /// <summary>
        /// Enables input of data 
        /// </summary>
        private void EnableData()
        {
            txtAccountNumber.IsEnabled = true;
            txtAmountIRR.IsEnabled = true;
            txtCapitalGain.IsEnabled = true;
            txtDescription.IsEnabled = true;
            txtDistributionCodes.IsEnabled = true;
            txtEmployeeContributions.IsEnabled = true;
            txtFederalTax.IsEnabled = true;
            txtFirstYear.IsEnabled = true;
            txtGrossDistribution.IsEnabled = true;
            txtNetUnrealised.IsEnabled = true;
            txtOtherAmount.IsEnabled = true;
            txtOtherPercent.IsEnabled = true;
            txtPercentTotal.IsEnabled = true;
            txtPayerAddress.IsEnabled = true;
            txtPayerID.IsEnabled = true;
            txtPayerName.IsEnabled = true;
            txtRecipientID.IsEnabled = true;
            txtTaxableAmount.IsEnabled = true;
            txtTotalEmployeeContributions.IsEnabled = true;
            chkIRASepSimple.IsEnabled = true;
            chkNotDetermined.IsEnabled = true;
            chkTotalDistribution.IsEnabled = true;
            btnChangeAddress.IsEnabled = true;
        }

        /// <summary>
        /// Disables input of data 
        /// </summary>
        private void DisableData()
        {
            txtAccountNumber.IsEnabled = false;
            txtAmountIRR.IsEnabled = false;
            txtCapitalGain.IsEnabled = false;
            txtDescription.IsEnabled = false;
            txtDistributionCodes.IsEnabled = false;
            txtEmployeeContributions.IsEnabled = false;
            txtFederalTax.IsEnabled = false;
            txtFirstYear.IsEnabled = false;
            txtGrossDistribution.IsEnabled = false;
            txtNetUnrealised.IsEnabled = false;
            txtOtherAmount.IsEnabled = false;
            txtOtherPercent.IsEnabled = false;
            txtPercentTotal.IsEnabled = false;
            txtPayerAddress.IsEnabled = false;
            txtPayerID.IsEnabled = false;
            txtPayerName.IsEnabled = false;
            txtRecipientID.IsEnabled = false;
            txtTaxableAmount.IsEnabled = false;
            txtTotalEmployeeContributions.IsEnabled = false;
            chkIRASepSimple.IsEnabled = false;
            chkNotDetermined.IsEnabled = false;
            chkTotalDistribution.IsEnabled = false;
            btnChangeAddress.IsEnabled = false;
        }

        /// <summary>
        /// Throws away edits by clearing the form and reloading the record named by
        /// _OldDisplayName. After New this is the record selected before New, and after an edit it
        /// is the record being edited.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClearData();
            _DisplayName = _OldDisplayName;
            try
            {
                GetData();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // _isNew is cleared before the combo index is restored, so the selection change below
            // is handled by comboSelect_SelectionChanged rather than ignored.
            if (_isNew)
            {
                _isNew = false;
            }
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                btnNew.IsEnabled = true;
            }
            // Returns to the index saved before the edit or New, or locks the form when the list
            // is empty. The enabled state of the inputs and Delete then follows whether anything
            // ends up selected.
            if (comboSelect.Items.Count > 0)
            {
                comboSelect.SelectedIndex = _oldIndex;
                comboSelect.IsEnabled = true;
            }
            else
            {
                comboSelect.SelectedIndex = -1;
                comboSelect.IsEnabled = false;
            }
            if (comboSelect.SelectedIndex != -1)
            {
                ActivateOtherTabs();
                if (lic.Expires >= System.DateTime.Today.Date)
                {
                    btnDelete.IsEnabled = true;
                }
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
        /// TextChanged handler for the text inputs. It runs only for user edits while the license
        /// is valid. The name, ID and address boxes are first passed to DataHelper.ValidateString,
        /// and every box then goes through DataChanged.
        /// </summary>
        private void ItemDataChanged(object sender, TextChangedEventArgs e)
        {
            if (_isSet)
            {
                if (lic.Expires >= System.DateTime.Today.Date)
                {
                    if ((sender as TextBox).Name == "txtDescription" |
                        (sender as TextBox).Name == "txtPayerID" |
                        (sender as TextBox).Name == "txtPayerName" |
                        (sender as TextBox).Name == "txtPayerAddress" |
                        (sender as TextBox).Name == "txtRecipientID")
                    {
                        DataHelper.ValidateString(sender);
                    }
                    DataChanged();
                }
            }
        }

        /// <summary>
        /// Turns an edit into the dirty state. With a non-empty description it enables Save and
        /// Cancel and disables New. With an empty description it marks the label red and clears
        /// _IsDirty, so SaveData and btnSave_Click will not write a nameless record.
        /// </summary>
        private void DataChanged()
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                if (_isSet)
                {
                    if (txtDescription.Text != "")
                    {
                        btnSave.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        btnNew.IsEnabled = false;
                        lblDescription.Foreground = Brushes.Black;
                        _IsDirty = true;
                    }
                    else
                    {
                        lblDescription.Foreground = Brushes.Red;
                        _IsDirty = false;
                    }
                }
            }
        }

        /// <summary>
        /// Saves pending edits when the control is unloaded. Errors are swallowed because no user
        /// response is possible at that point.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
                try
                {
                    SaveData();
                }
                catch
                {
                }
        }

        /// <summary>
        /// When the user picks another record, any dirty edits to the current one are saved first,
        /// then the chosen record is loaded. It is skipped entirely while a new record is being
        /// entered or while the code itself is changing the selection (_isSet false).
        /// </summary>
        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isNew)
            {
                if (_isSet)
                {
                    if (lic.Expires >= System.DateTime.Today.Date && _IsDirty)
                    {
                        try
                        {
                            SaveData();
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }

                    // _isSet stays false while the form is cleared or switched, so those control
                    // updates are not taken as edits. It is set back to true before GetData, which
                    // clears and restores it on its own.
                    _isSet = false;
                    if (comboSelect.SelectedIndex != -1)
                    {
                        DataRow a = (comboSelect.SelectedItem as DataRowView).Row;
                        _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                        _isSet = true;
                        try
                        {
                            GetData();
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        EnableData();
                        if (lic.Expires >= System.DateTime.Today.Date)
                        {
                            btnNew.IsEnabled = true;
                            btnDelete.IsEnabled = true;
                        }
                        btnSave.IsEnabled = false;
                        btnCancel.IsEnabled = false;
                    }
                    else
                    {
                        // A selection of -1 leaves an empty, locked form with only New available.
                        ClearData();
                        DisableData();
                        _DisplayName = "";
                        if (lic.Expires >= System.DateTime.Today.Date)
                        {
                            btnNew.IsEnabled = true;
                        }
                        btnSave.IsEnabled = false;
                        btnDelete.IsEnabled = false;
                        btnCancel.IsEnabled = false;
                    }
                    _isSet = true;
                }
            }
            // Always updated, even when the change was ignored, so Cancel returns to the most
            // recent selection.
            _oldIndex = comboSelect.SelectedIndex;
        }

        /// <summary>
        /// Starts a new record: dirty edits are saved first, the combo is locked, the form is
        /// cleared and a fresh record object for the profile is created. Save stays disabled until
        /// typing in the description enables it through DataChanged.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                if (_isSet)
                {
                    try
                    {
                        if (_IsDirty)
                        {
                            SaveData();
                        }
                        _oldIndex = comboSelect.SelectedIndex;
                        this._isNew = true;
                        this.comboSelect.IsEnabled = false;
                        ClearData();
                        // The current name is kept so Cancel can reload the record that was
                        // showing before New.
                        _OldDisplayName = _DisplayName;
                        _DisplayName = "";
                        DeactivateOtherTabs();
                        _Details = new DistributionsPensionsUS(_ProfileID);
                        _Details.GetData();

                        EnableData();
                        Keyboard.Focus(txtDescription);
                        if (lic.Expires >= System.DateTime.Today.Date)
                        {
                            btnCancel.IsEnabled = true;
                        }
                        btnNew.IsEnabled = false;
                        btnDelete.IsEnabled = false;
                        btnSave.IsEnabled = false;
                    }
                    catch (TXDataException ex)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected saved record after confirmation; it does nothing while a new record
        /// is being entered. After a successful delete, the list is rebuilt by SetSelectionCombo,
        /// which selects the first remaining record or locks the form.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string item = "";
            if (comboSelect.SelectedIndex != -1 && !_isNew)
            {
                try
                {
                    DataRow a = (comboSelect.SelectedItem as DataRowView).Row;
                    item = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    if (MessageBox.Show("Confirm delete " + _WorkpaperType + " " + item + ". Care - this cannot be reversed.", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.OK) == MessageBoxResult.OK)
                    {
                        // Items are removed under the workpaper type plus " Details" and the
                        // record's display name.
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", item))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            // Dirty state is dropped before reloading, so the deleted record's
                            // edits are never saved.
                            _IsDirty = false;
                            ClearData();
                            SetSelectionCombo();
                            btnSave.IsEnabled = false;
                            btnCancel.IsEnabled = false;
                            btnNew.IsEnabled = true;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("An error occurred deleting the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Limits the date picker's displayed range to today only, so today is the only date it
        /// shows.
        /// </summary>
        private void dp_Loaded(object sender, RoutedEventArgs e)
        {
            Microsoft.Windows.Controls.DatePicker thedp = sender as Microsoft.Windows.Controls.DatePicker;
            thedp.DisplayDateStart = DateTime.Today.Date;
            thedp.DisplayDateEnd = DateTime.Today.Date;
        }

        /// <summary>
        /// Normalises a decimal box when it loses focus. For example "1234.5" becomes "1234.50" in
        /// black, while "abc" becomes "0.00" in red. The F2 format has no group separators.
        /// </summary>
        private void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox thetx = sender as TextBox;
            decimal dec = 0;
            thetx.Text.Replace(",", "");
            if (!decimal.TryParse(thetx.Text, out dec))
            {
                thetx.Text = "0.00";
                thetx.Foreground = Brushes.Red;
            }
            else
            {
                thetx.Text = dec.ToString("F2");
                thetx.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Normalises a percentage box to four decimals; for example "12.5" becomes "12.5000". Text
        /// that does not parse becomes "100.00" in red. A parsed value above 100, such as "150", is
        /// replaced with "100.00" in red and a tooltip; dec stays 0 after a failed parse, so that
        /// case never gets the tooltip.
        /// </summary>
        private void PercentField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox thetx = sender as TextBox;
            decimal dec = 0;
            thetx.Text.Replace(",", "");
            if (!decimal.TryParse(thetx.Text, out dec))
            {
                thetx.Text = "100.00";
                thetx.Foreground = Brushes.Red;
            }
            else
            {
                thetx.Text = dec.ToString("F4");
                thetx.Foreground = Brushes.Black;
            }
            if (dec > 100)
            {
                thetx.Text = "100.00";
                thetx.ToolTip = "Percentage must not be greater than 100";
                thetx.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Normalises an integer box; "42" stays "42", while "4.5" or "abc" fail int.TryParse and
        /// become "0" in red.
        /// </summary>
        private void IntegerField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox thetx = sender as TextBox;
            int integ = 0;
            thetx.Text.Replace(",", "");
            if (!int.TryParse(thetx.Text, out integ))
            {
                thetx.Text = "0";
                thetx.Foreground = Brushes.Red;
            }
            else
            {
                thetx.Text = integ.ToString();
                thetx.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Checking one of the three boxes goes through the same dirty-state logic as text edits.
        /// </summary>
        private void chkNotDetermined_Checked(object sender, RoutedEventArgs e)
        {
            DataChanged();
        }

        private void chkTotalDistribution_Checked(object sender, RoutedEventArgs e)
        {
            DataChanged();
        }

        private void chkIRASepSimple_Checked(object sender, RoutedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// Opens the address dialog on the payer address and always copies its Address back,
        /// whatever way the dialog was closed. The display text is rebuilt with
        /// DataHelper.CompileAddress, and the form is marked dirty only when the dialog's address
        /// control reports a change.
        /// </summary>
        private void btnChangeAddress_Click(object sender, RoutedEventArgs e)
        {
            AddressAddNewWindow aanw = new AddressAddNewWindow(_Details.PayerAddress, false, false);
            aanw.AddressType = "Street";
            aanw.ShowDialog();
            _Details.PayerAddress = aanw.Address;
            // This assignment also raises ItemDataChanged, which can mark the form dirty even when
            // the address is unchanged.
            txtPayerAddress.Text = DataHelper.CompileAddress(_Details.PayerAddress);
            if (aanw.UCAddress2.IsChanged)
            {
                DataChanged();
            }
        }
    }
}
