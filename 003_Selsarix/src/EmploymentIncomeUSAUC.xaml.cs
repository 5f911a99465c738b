using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for EmploymentIncomeUSAUC.xaml
    /// The Form W-2 statements of a profile, one at a time, chosen in comboSelect.
    /// </summary>
    public partial class EmploymentIncomeUSAUC : UserControl
    {
        /// <summary>
        /// Set after the first WPActivate so that the profile, licence and list are loaded only
        /// once, however often the tab is shown again.
        /// </summary>
        private bool hasInitialised = false;
        private string _ProfileID = "";
        public string ProfileID { get { return _ProfileID; } }
        /// <summary>
        /// Used in message text and, with " Details" appended, as the key when deleting items.
        /// </summary>
        private string _WorkpaperType = "Form W2";
        /// <summary>
        /// Key used to list and check for existing items of this kind in the profile.
        /// </summary>
        private string _AssetDetails = "Form W2 Details";
        private string _DisplayName = "";
        /// <summary>
        /// Name of the item last loaded. Cancel reloads this item.
        /// </summary>
        private string _OldDisplayName = "";
        private Profile _Profile;
        private bool _IsDirty = false;
        /// <summary>
        /// While false, the change handlers do nothing, so loading a record never counts as an edit.
        /// </summary>
        private bool _isSet = true;
        /// <summary>
        /// True between New and the first successful save or Cancel.
        /// </summary>
        private bool _isNew = false;
        private TaxstarLicense lic;
        private FormW2USA _Details;
        private DataTable dtSelectList = new DataTable();
        /// <summary>
        /// Combo index to go back to on Cancel.
        /// </summary>
        private int _oldIndex = -1;

        public EmploymentIncomeUSAUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when the tab becomes active. The profile ID comes from the Tag of the parent
        /// element, so the parent must carry it before this runs.
        /// </summary>
        public void WPActivate()
        {
            if (!hasInitialised)
            {
                _isSet = false;
                try
                { _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString(); }
                catch (Exception ex)
                { MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
                _isSet = true;

                if (_ProfileID != "")
                {
                    try
                    {
                        _Profile = new Profile(_ProfileID);
                        lic = new TaxstarLicense();
                        lic.ReadLicense();
                        SetSelectionCombo();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    btnNew.IsEnabled = true;

                    // Delete is offered only while the licence is still valid.
                    if (dtSelectList.Rows.Count > 0 && lic.Expires >= DateTime.Today.Date)
                    {
                        btnDelete.IsEnabled = true;
                    }
                }
                else
                {
                    MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                hasInitialised = true;
            }
        }

        /// <summary>
        /// Loads the item named by _DisplayName into _Details and the controls.
        /// </summary>
        private void GetData()
        {
            _isSet = false;
            try
            {
                _Details = new FormW2USA(_ProfileID, _DisplayName);
                _Details.GetData();
                _OldDisplayName = _DisplayName;
                SetDetailsData();
                _IsDirty = false;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "FormW2USA getdata error", ex.Message);
            }
            _isSet = true;
        }

        private void SetDetailsData()
        {
            txtDescription.Text = _Details.Description;
            txtEmployerName.Text = _Details.EmployerName;
            txtEmployerAddress.Text = DataHelper.CompileAddress(_Details.EmployerAddress);
            txtEmployerEIN.Text = _Details.EmployerEIN;
            txtControlNumber.Text = _Details.ControlNumber;
            txtWages.Text = _Details.Wages.ToString("F2");
            txtFederalIncomeTaxWithheld.Text = _Details.FederalIncomeTaxWithheld.ToString("F2");
            txtSocialSecurityWages.Text = _Details.SocialSecurityWages.ToString("F2");
            txtSocialSecurityTaxWithheld.Text = _Details.SocialSecurityTaxWithheld.ToString("F2");
            txtMedicareWages.Text = _Details.MedicareWages.ToString("F2");
            txtMedicareTaxWithheld.Text = _Details.MedicareTaxWithheld.ToString("F2");
            txtSocialSecurityTips.Text = _Details.SocialSecurityTips.ToString("F2");
            txtAllocatedTips.Text = _Details.AllocatedTips.ToString("F2");
            txtDependentCareBenefits.Text = _Details.DependentCareBenefits.ToString("F2");
            txtNonqualifiedPlans.Text = _Details.NonqualifiedPlans.ToString("F2");
            txt12aCode.Text = _Details.Part12a_1;
            txt12aAmount.Text = _Details.Part12a_2.ToString("F2");
            txt12bCode.Text = _Details.Part12b_1;
            txt12bAmount.Text = _Details.Part12b_2.ToString("F2");
            txt12cCode.Text = _Details.Part12c_1;
            txt12cAmount.Text = _Details.Part12c_2.ToString("F2");
            txt12dCode.Text = _Details.Part12d_1;
            txt12dAmount.Text = _Details.Part12d_2.ToString("F2");
            chkStatutoryEmployee.IsChecked = _Details.isStatutoryEmployee;
            chkRetirementPlan.IsChecked = _Details.isRetirementPlan;
            chkThirdPartySickPay.IsChecked = _Details.isThirdPartySickPay;
            txtOther.Text = _Details.Other.ToString("F2");
            SetTaxesText();

            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
        }

        /// <summary>
        /// Copies the controls back into _Details. The setters mark it dirty only for values that
        /// changed. DoDisplayKey names a new item from its description, or from the employer name
        /// when the description is empty.
        /// </summary>
        private void SetClassDetailsData()
        {
            _Details.Description = txtDescription.Text;
            _Details.EmployerName = txtEmployerName.Text;
            _Details.EmployerEIN = txtEmployerEIN.Text;
            _Details.ControlNumber = txtControlNumber.Text;
            _Details.Wages = ReadDecimal(txtWages);
            _Details.FederalIncomeTaxWithheld = ReadDecimal(txtFederalIncomeTaxWithheld);
            _Details.SocialSecurityWages = ReadDecimal(txtSocialSecurityWages);
            _Details.SocialSecurityTaxWithheld = ReadDecimal(txtSocialSecurityTaxWithheld);
            _Details.MedicareWages = ReadDecimal(txtMedicareWages);
            _Details.MedicareTaxWithheld = ReadDecimal(txtMedicareTaxWithheld);
            _Details.SocialSecurityTips = ReadDecimal(txtSocialSecurityTips);
            _Details.AllocatedTips = ReadDecimal(txtAllocatedTips);
            _Details.DependentCareBenefits = ReadDecimal(txtDependentCareBenefits);
            _Details.NonqualifiedPlans = ReadDecimal(txtNonqualifiedPlans);
            _Details.Part12a_1 = txt12aCode.Text;
            _Details.Part12a_2 = ReadDecimal(txt12aAmount);
            _Details.Part12b_1 = txt12bCode.Text;
            _Details.Part12b_2 = ReadDecimal(txt12bAmount);
            _Details.Part12c_1 = txt12cCode.Text;
            _Details.Part12c_2 = ReadDecimal(txt12cAmount);
            _Details.Part12d_1 = txt12dCode.Text;
            _Details.Part12d_2 = ReadDecimal(txt12dAmount);
            _Details.isStatutoryEmployee = chkStatutoryEmployee.IsChecked == true;
            _Details.isRetirementPlan = chkRetirementPlan.IsChecked == true;
            _Details.isThirdPartySickPay = chkThirdPartySickPay.IsChecked == true;
            _Details.Other = ReadDecimal(txtOther);

            _Details.DoDisplayKey();
            if (_DisplayName != _Details.DisplayName)
            {
                _DisplayName = _Details.DisplayName;
            }
        }

        /// <summary>
        /// Text that does not parse counts as 0.
        /// </summary>
        private decimal ReadDecimal(TextBox txt)
        {
            decimal decX = 0;
            if (!decimal.TryParse(txt.Text, out decX))
            {
                decX = 0;
            }
            return decX;
        }

        private void SetTaxesText()
        {
            txtTaxes.Text = _Details.CountTaxes.ToString() + " entries, total tax " + _Details.SumTaxes.ToString("N2");
        }

        /// <summary>
        /// Reloads the list of W-2s for this profile and shows the first one. With none, it clears
        /// and locks the form.
        /// </summary>
        private void SetSelectionCombo()
        {
            try
            {
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "FormW2USA setselection error", ex.Message);
            }

            // _isSet is lowered so that setting ItemsSource and SelectedIndex does not run the
            // selection handler's save and load.
            _isSet = false;
            comboSelect.ItemsSource = dtSelectList.DefaultView;
            if (dtSelectList.Rows.Count > 0)
            {
                comboSelect.SelectedIndex = 0;
                comboSelect.IsEnabled = true;
                _DisplayName = dtSelectList.Rows[0]["DisplayName"].ToString();
                _isSet = true;

                GetData();
                gridDetail.IsEnabled = true;
                ActivateOtherTabs();
            }
            else
            {
                _DisplayName = "";
                _OldDisplayName = "";
                comboSelect.SelectedIndex = -1;
                comboSelect.IsEnabled = false;
                ClearData();
                gridDetail.IsEnabled = false;
                DeactivateOtherTabs();
                btnDelete.IsEnabled = false;
                _isSet = true;
            }
            _oldIndex = comboSelect.SelectedIndex;
        }

        /// <summary>
        /// The state and local tax rows are stored against the saved W-2, so they can be changed
        /// only once the W-2 exists.
        /// </summary>
        private void ActivateOtherTabs()
        {
            btnTaxes.IsEnabled = true;
        }

        private void DeactivateOtherTabs()
        {
            btnTaxes.IsEnabled = false;
        }

        private void ClearData()
        {
            txtDescription.Text = "";
            txtEmployerName.Text = "";
            txtEmployerAddress.Text = "";
            txtEmployerEIN.Text = "";
            txtControlNumber.Text = "";
            txtWages.Text = "0.00";
            txtFederalIncomeTaxWithheld.Text = "0.00";
            txtSocialSecurityWages.Text = "0.00";
            txtSocialSecurityTaxWithheld.Text = "0.00";
            txtMedicareWages.Text = "0.00";
            txtMedicareTaxWithheld.Text = "0.00";
            txtSocialSecurityTips.Text = "0.00";
            txtAllocatedTips.Text = "0.00";
            txtDependentCareBenefits.Text = "0.00";
            txtNonqualifiedPlans.Text = "0.00";
            txt12aCode.Text = "";
            txt12aAmount.Text = "0.00";
            txt12bCode.Text = "";
            txt12bAmount.Text = "0.00";
            txt12cCode.Text = "";
            txt12cAmount.Text = "0.00";
            txt12dCode.Text = "";
            txt12dAmount.Text = "0.00";
            chkStatutoryEmployee.IsChecked = false;
            chkRetirementPlan.IsChecked = false;
            chkThirdPartySickPay.IsChecked = false;
            txtOther.Text = "0.00";
            txtTaxes.Text = "";
        }

        /// <summary>
        /// A new W-2 is saved only under a name not yet used in the profile; an existing one is
        /// saved under its own name.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date && _IsDirty)
            {
                try
                {
                    if (_isNew)
                    {
                        SetClassDetailsData();
                        if (ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))
                        {
                            MessageBox.Show("The name chosen has been used for this profile. Please change the name and save again.", "Save failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }

                    SaveData();

                    if (_isNew)
                    {
                        // The list is rebuilt and the new W-2 selected by its name, without the
                        // selection handler reloading it.
                        int idx = -1;
                        dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                        for (int i = 0; i < dtSelectList.Rows.Count; i++)
                        {
                            if (dtSelectList.Rows[i]["DisplayName"].ToString() == _DisplayName)
                                idx = i;
                        }
                        comboSelect.ItemsSource = dtSelectList.DefaultView;
                        comboSelect.IsEnabled = true;
                        comboSelect.SelectedIndex = idx;
                        _OldDisplayName = _DisplayName;
                        _oldIndex = idx;

                        ActivateOtherTabs();
                        _isNew = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Writes only with a valid licence, a non-empty employer name and unsaved edits. Called
        /// by IncomeUSAUC on leaving, also when this tab was never activated.
        /// </summary>
        public void SaveData()
        {
            if (_IsDirty && lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    if (txtEmployerName.Text != "")
                    {
                        SetClassDetailsData();
                        _Details.Save();

                        btnSave.IsEnabled = false;
                        btnCancel.IsEnabled = false;
                        btnNew.IsEnabled = true;
                        btnDelete.IsEnabled = true;
                        comboSelect.IsEnabled = true;
                        _IsDirty = false;
                    }
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Error, ex.Source, "FormW2USA savedata error", ex.Message);
                }
            }
        }

        /// <summary>
        /// Throws away edits by reloading the last loaded W-2. A New in progress is abandoned and
        /// the earlier selection restored.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _isSet = false;
            ClearData();
            _isNew = false;
            _DisplayName = _OldDisplayName;
            comboSelect.SelectedIndex = _oldIndex;
            comboSelect.IsEnabled = comboSelect.Items.Count > 0;
            _isSet = true;

            if (_DisplayName != "")
            {
                try
                {
                    GetData();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                gridDetail.IsEnabled = true;
                ActivateOtherTabs();
                if (lic.Expires >= DateTime.Today.Date)
                {
                    btnDelete.IsEnabled = true;
                }
            }
            else
            {
                gridDetail.IsEnabled = false;
                DeactivateOtherTabs();
                btnDelete.IsEnabled = false;
            }

            _IsDirty = false;
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            if (lic.Expires >= DateTime.Today.Date)
            {
                btnNew.IsEnabled = true;
            }
        }

        /// <summary>
        /// Saves pending edits, then clears the form for a new W-2. Selection is locked until it
        /// is saved or cancelled.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date && _isSet)
            {
                try
                {
                    if (_IsDirty)
                    {
                        SaveData();
                    }

                    _oldIndex = comboSelect.SelectedIndex;
                    _isNew = true;
                    comboSelect.IsEnabled = false;

                    _isSet = false;
                    ClearData();
                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";
                    DeactivateOtherTabs();

                    // No display name gives a blank W-2 for the profile.
                    _Details = new FormW2USA(_ProfileID);
                    _Details.GetData();
                    SetTaxesText();
                    _isSet = true;

                    gridDetail.IsEnabled = true;
                    Keyboard.Focus(txtDescription);
                    btnCancel.IsEnabled = true;
                    btnNew.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    _isSet = true;
                    MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Deletes the selected W-2 after confirmation, then shows the first one left.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (comboSelect.SelectedIndex != -1 && !_isNew)
            {
                string item = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();

                if (MessageBox.Show("Confirm delete " + _WorkpaperType + " " + item + ". Care - this cannot be reversed.", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    try
                    {
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", item))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            _IsDirty = false;
                            SetSelectionCombo();
                            btnSave.IsEnabled = false;
                            btnCancel.IsEnabled = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred deleting the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the current W-2's pending edits before loading the newly selected one. Skipped
        /// while a new W-2 is entered or while the selection is set by code.
        /// </summary>
        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isNew && _isSet)
            {
                if (_IsDirty)
                {
                    try
                    {
                        SaveData();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                if (comboSelect.SelectedIndex != -1)
                {
                    _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    try
                    {
                        GetData();
                    }
                    catch (Exception ex)
                    {
                        _isSet = true;
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                _oldIndex = comboSelect.SelectedIndex;
            }
        }

        private void ItemDataChanged(object sender, TextChangedEventArgs e)
        {
            DataChanged();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// A W-2 needs an employer name: without one the label turns red and the form is not dirty,
        /// so it cannot be saved.
        /// </summary>
        private void DataChanged()
        {
            if (_isSet && lic.Expires >= DateTime.Today.Date)
            {
                if (txtEmployerName.Text != "")
                {
                    btnSave.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                    btnNew.IsEnabled = false;
                    lblEmployerName.Foreground = Brushes.Black;
                    _IsDirty = true;
                }
                else
                {
                    lblEmployerName.Foreground = Brushes.Red;
                    _IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Valid text is rewritten with two decimals; text that does not parse becomes 0.00 in red.
        /// </summary>
        private void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            decimal decX = 0;
            if (decimal.TryParse(txt.Text, out decX))
            {
                txt.Text = decX.ToString("F2");
                txt.Foreground = Brushes.Black;
            }
            else
            {
                txt.Text = "0.00";
                txt.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// The dialog's result is stored whether or not the user changed anything. Only a change
        /// reported by the dialog marks the form dirty.
        /// </summary>
        private void btnChangeAddress_Click(object sender, RoutedEventArgs e)
        {
            AddressAddNewWindow w = new AddressAddNewWindow(_Details.EmployerAddress, false, false);
            w.AddressType = "Street";
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            w.ShowDialog();
            _Details.EmployerAddress = w.Address;
            _Details.EmployerAddress.CompileAddress();

            txtEmployerAddress.Text = _Details.EmployerAddress.AddressString;

            if (w.UCAddress2.IsChanged)
                DataChanged();
        }

        /// <summary>
        /// Opens the state and local tax rows of this W-2 (boxes 15 to 20). The window saves the
        /// rows itself; its totals are copied into the W-2 when it reports a save.
        /// </summary>
        private void btnTaxes_Click(object sender, RoutedEventArgs e)
        {
            StateLocalTaxUSWindow w = new StateLocalTaxUSWindow();
            w.OwnerID = _ProfileID;
            w.SubOwnerID = _Details.ItemID;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            try
            {
                w.GetData();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            w.ShowDialog();

            if (w.IsUpdated)
            {
                _Details.SumTaxes = w.SumTaxes;
                _Details.CountTaxes = w.CountTaxes;
                SetTaxesText();
                DataChanged();
            }
        }
    }
}
