/*
 * Edits the interest accounts recorded for one profile. A combo lists the saved accounts, the
 * details tab shows the selected account's fields, and two grids show its income and expense items
 * with running totals. WPActivate does the setup once: it reads the profile id from the parent's
 * Tag, loads the license and config, and fills the combo. Choosing an account loads its details
 * through GetData, then its income and expenses through GetOtherData. Edits set a dirty flag
 * through DataChanged, and SaveData writes them when the user saves, switches account, starts a
 * new one or unloads the page. The _isSet flag is cleared while code fills controls so the
 * resulting change events are ignored, and most edit and save actions first compare the license
 * expiry date with today.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Ionic.Zip;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for InterestUC.xaml
    /// </summary>
    public partial class InterestUC : UserControl 
    {
        /// <summary>
        /// Makes WPActivate do its setup only on the first call for this control instance.
        /// </summary>
        private bool hasInitialised = false;
        private string _ProfileID = "";
        public string ProfileID { get { return _ProfileID; } }
        /// <summary>
        /// Used in messages and, with " Details", " Income" or " Expenses" appended, as the data
        /// categories removed on delete.
        /// </summary>
        private string _WorkpaperType = "Interest";
        private Profile _Profile;
        /// <summary>
        /// Set by DataChanged when the description is non-empty; SaveData writes nothing unless it
        /// is true and clears it after a successful save.
        /// </summary>
        private bool _IsDirty = false;
        /// <summary>
        /// Its Expires date is compared with today before save, new, delete and edit-tracking
        /// actions are allowed.
        /// </summary>
        private TaxstarLicense lic;
        /// <summary>
        /// Its StoreAccountNumber setting decides whether the account number is shown, editable and
        /// stored, or blanked.
        /// </summary>
        private TaxstarConfig txc;
        /// <summary>
        /// True from a New click until that record is saved or cancelled; while true, selection
        /// changes are ignored and SaveData skips renaming and saving the income and expense
        /// objects.
        /// </summary>
        private bool _isNew = false;
        /// <summary>
        /// While false, DataChanged, the grid row-change handlers and the combo selection handler
        /// ignore events raised by code filling the controls.
        /// </summary>
        private bool _isSet = true;
        private Interest _Details;
        private InterestIncome _Income;
        private InterestExpense _Expenses;

        /// <summary>
        /// Category under which the account list is read and the description's existence is
        /// checked.
        /// </summary>
        private string _AssetDetails = "Interest Details";
        /// <summary>
        /// Key of the current account, passed to the Interest, InterestIncome and InterestExpense
        /// constructors; empty while a new account has no name yet.
        /// </summary>
        private string _DisplayName = "";
        /// <summary>
        /// Name loaded by the last GetData; Cancel restores _DisplayName from it.
        /// </summary>
        private string _OldDisplayName = "";
        /// <summary>
        /// Account rows with a DisplayName column; a combo index is used directly as a row index
        /// here.
        /// </summary>
        private DataTable dtSelectList = new DataTable();
        /// <summary>
        /// Combo index before the latest change or New click; Cancel reselects it.
        /// </summary>
        private int _oldIndex = -1;

        public InterestUC()
        {
            InitializeComponent();
        }

        public void WPActivate()
        {
            if (!hasInitialised)
            {
                _isSet = false;
                // _isSet is cleared around this read so no change handler treats it as a user
                // edit.
                _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString();
                _isSet = true;

                // With no profile id an error is shown and _Profile stays null, so SetVisibility
                // is skipped below.
                if (_ProfileID != "")
                {
                    try
                    {
                        _Profile = new Profile(_ProfileID);

                        lic = new TaxstarLicense();
                        lic.ReadLicense();

                        txc = new TaxstarConfig();
                        
                        // Loads the account list and, if it has rows, the first account; any
                        // wrapped data exception from it is caught below.
                        SetSelectionCombo();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // Buttons are reset whether or not the load succeeded.
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    btnNew.IsEnabled = true;

                    // Delete is offered only when at least one account exists and the license has
                    // not expired.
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
                        // With no accounts, the fields and the income and expense tabs stay
                        // disabled until a new account is saved.
                        DisableData();
                        btnDelete.IsEnabled = false;

                        DeactivateOtherTabs();
                    }
                }
                else
                {
                    MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                if (_Profile != null)
                {
                    SetVisibility();
                }

                hasInitialised = true;
            }
        }

        /// <summary>
        /// Loads the account named by _DisplayName into the details tab, then its income and
        /// expense grids. _isSet is false throughout so the TextChanged events raised by filling
        /// the boxes do not mark the record dirty. Failures are rethrown as TXDataException for the
        /// caller to display.
        /// </summary>
        private void GetData()
        {
            _isSet = false;

            if (_ProfileID != "")
            {
                try
                {
                    _Details = new Interest(_ProfileID, _DisplayName);
                    _Details.GetData();
                    
                    // Remembered so Cancel can reload this account.
                    _OldDisplayName = _DisplayName;

                    // ValidateInput works on the share text already in the box; SetDetailsData
                    // then replaces it with the stored share.
                    ValidateInput();
                    SetDetailsData();

                    GetOtherData();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Error, ex.Source, "Interest getdata error", ex.Message);
                }
            }

            _isSet = true;
        }

        /// <summary>
        /// Copies the loaded account into the detail controls; the share is shown to four decimals,
        /// e.g. 50 becomes "50.0000".
        /// </summary>
        private void SetDetailsData()
        {
            txtDescription.Text = _Details.Description;
            txtAccountName.Text = _Details.AccountName;

            // When the config disallows storing account numbers, the box shows a placeholder and
            // is disabled, and SetClassDetailsData later writes an empty number.
            if (txc.StoreAccountNumber)
            {
                txtAccountNumber.Text = _Details.AccountNumber;
            }
            else
            {
                txtAccountNumber.Text = "Not available";
                txtAccountNumber.IsEnabled = false;
            }

            txtAccountType.Text = _Details.AccountType;
            txtBSB2.Value = _Details.BSB;
            txtRoutingNumber.Value = _Details.RoutingNumber;
            txtInstitution.Text = _Details.Institution;
            txtShareOfIncome.Text = _Details.ShareOfIncome.ToString("N4");
            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
        }

        /// <summary>
        /// Copies the detail controls back into _Details, assigning each property only when the
        /// control's value differs from it.
        /// </summary>
        private void SetClassDetailsData()
        {
            if (txtDescription.Text != _Details.Description)
            {
                _Details.Description = txtDescription.Text;
            }

            if (txtAccountName.Text != _Details.AccountName)
            {
                _Details.AccountName = txtAccountName.Text;
            }

            if (txc.StoreAccountNumber)
            {
                if (txtAccountNumber.Text != _Details.AccountNumber)
                {
                    _Details.AccountNumber = txtAccountNumber.Text;
                }
            }
            else
            {
                _Details.AccountNumber = "";
            }

            if (txtAccountType.Text != _Details.AccountType)
            {
                _Details.AccountType = txtAccountType.Text;
            }

            // BSB and routing number controls expose a Value object, compared and stored as its
            // string form.
            if (_Details.BSB != txtBSB2.Value.ToString())
            {
                _Details.BSB = txtBSB2.Value.ToString();
            }

            if (_Details.RoutingNumber != txtRoutingNumber.Value.ToString())
            {
                _Details.RoutingNumber = txtRoutingNumber.Value.ToString();
            }

            if (_Details.Institution != txtInstitution.Text)
            {
                _Details.Institution = txtInstitution.Text;
            }

            decimal dtemp;

            // The comparison uses the decimal's default string while the box holds four-decimal
            // text, so e.g. stored 50 against "50.0000" differs and the text is re-parsed. "75.5"
            // stores 75.5; text that does not parse stores 100.
            if (_Details.ShareOfIncome.ToString() != txtShareOfIncome.Text)
            {
                dtemp = 100;
                if (!decimal.TryParse(txtShareOfIncome.Text, out dtemp))                { _Details.ShareOfIncome = 100; }
                else                                                                    { _Details.ShareOfIncome = dtemp; }
            }
        }
    
        /// <summary>
        /// Creates fresh income and expense objects for the current display name, sets their
        /// ownership from the details' share, hooks row-change handlers that refresh totals and
        /// mark edits, and binds the grids to the tables' default views. Each call subscribes the
        /// handlers to the newly created tables.
        /// </summary>
        private void GetOtherData()
        {
            try
            {
                // Income
                _Income = new InterestIncome(_ProfileID, _DisplayName);
                _Income.GetData();
                // Ownership takes the share percentage before the totals below are read.
                _Income.Ownership = _Details.ShareOfIncome;

                // Grid edits change table rows, and this handler turns them into dirty-state and
                // total updates.
                _Income.ItemTable.RowChanged += new DataRowChangeEventHandler(IncomeTableRowChanged);

                gridIncome.ItemsSource = _Income.ItemTable.DefaultView;

                // gridincome totals
                txtTotalAmountIncome.Text = _Income.TotalAmount.ToString("N2");
                // Totals are shown with two decimals and group separators (N2).
                txtTotalTax.Text = _Income.TotalTax.ToString("N2");
                txtTotalShareAmountIncome.Text = _Income.TotalShareAmount.ToString("N2");
                txtTotalShareTax.Text = _Income.TotalShareTax.ToString("N2");

                // Expenses
                _Expenses = new InterestExpense(_ProfileID, _DisplayName);
                _Expenses.GetData();
                _Expenses.Ownership = _Details.ShareOfIncome;

                _Expenses.ItemTable.RowChanged += new DataRowChangeEventHandler(ExpensesTableRowChanged);

                gridExpenses.ItemsSource = _Expenses.ItemTable.DefaultView;

                txtTotalAmountExpenses.Text = _Expenses.TotalAmount.ToString("N2");
                txtTotalShare.Text = _Expenses.TotalShareAmount.ToString("N2");
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "Interest getotherdata error", ex.Message);
            }
        }

        /// <summary>
        /// Reloads the account list. With rows it selects and loads the first account; with none it
        /// clears the name and disables the combo, fields, tabs and delete. _isSet is false while
        /// ItemsSource and SelectedIndex are set so comboSelect_SelectionChanged neither saves nor
        /// reloads, and GetData is then called directly.
        /// </summary>
        private void SetSelectionCombo()
        {
            try
            {
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);

                if (dtSelectList.Rows.Count > 0)
                {
                    _isSet = false;
                    comboSelect.ItemsSource = dtSelectList.DefaultView;
                    comboSelect.SelectedIndex = 0;

                    // The name comes from the list row at the selected index, here row 0.
                    _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();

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
                    DisableData();

                    DeactivateOtherTabs();

                    btnDelete.IsEnabled = false;
                    _isSet = true;
                }

                // Kept so Cancel can return to this selection.
                _oldIndex = comboSelect.SelectedIndex;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "Interest set selection error", ex.Message);
            }
        }

        //      E V E N T   H A N D L E R S

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Acts only when the license is valid and something has been edited.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                if (_IsDirty)
                {
                    // A new account takes its display name from the description.
                    if (_DisplayName == "")
                    {
                        _DisplayName = txtDescription.Text;
                    }

                    try
                    {
                        // The existence check uses the description text. If a match exists, an
                        // existing account saves anyway, but a new one is refused.
                        if (!ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, txtDescription.Text))
                        {
                            // Index of the saved account in the reloaded list, or -1 if its name
                            // is not found.
                            int iIndex = -1;
                            SaveData();

                            // After a new account is saved, the list is reloaded and the combo
                            // pointed at the row whose name matches; if several match, the last
                            // wins. E.g. rows "Cheque", "Savings" with name "Savings" give index
                            // 1.
                            if (_isNew)
                            {
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);

                                for (int i = 0; i < dtSelectList.Rows.Count; i++)
                                {
                                    if (dtSelectList.Rows[i]["DisplayName"].ToString() == _DisplayName)
                                    {
                                        iIndex = i;
                                    }
                                }

                                // _isNew is still true here, so the selection change this raises
                                // is ignored by comboSelect_SelectionChanged apart from recording
                                // _oldIndex.
                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                comboSelect.IsEnabled = true;
                                comboSelect.SelectedIndex = iIndex;
                                if (iIndex != -1)
                                {
                                    _DisplayName = dtSelectList.Rows[iIndex]["DisplayName"].ToString();
                                }
                                else
                                {
                                    _DisplayName = "";
                                }

                                // Loads and binds the income and expense items under the new
                                // account's name before their tabs are enabled.
                                GetOtherData();
                                
                                ActivateOtherTabs();

                                _Income.Ownership = _Details.ShareOfIncome;
                                _Expenses.Ownership = _Details.ShareOfIncome;

                                // From here on, saves also write income and expenses and propagate
                                // renames.
                                _isNew = false;
                            }
                        }
                        else
                        {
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
                    catch (Exception ex)
                    {
                        // Data exceptions thrown by SaveData are shown here.
                        MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the income and expense tabs at full opacity; DeactivateOtherTabs disables them
        /// and dims them to half.
        /// </summary>
        private void ActivateOtherTabs()
        {
            tabIncome.IsEnabled = true;
            tabExpenses.IsEnabled = true;

            tabIncome.Opacity = 1;
            tabExpenses.Opacity = 1;
        }

        private void DeactivateOtherTabs()
        {
            tabIncome.IsEnabled = false;
            tabExpenses.IsEnabled = false;

            tabIncome.Opacity = 0.5;
            tabExpenses.Opacity = 0.5;
        }

        /// <summary>
        /// Writes the current account when the license is valid, the description is non-empty and
        /// edits are pending. An invalid share aborts with a message and leaves the dirty flag set,
        /// so a later save retries. Failures are rethrown as TXDataException.
        /// </summary>
        public void SaveData()
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                try
                {
                    if ((txtDescription.Text != "") & _IsDirty)
                    {
                        if (!ValidateInput())
                        {
                            MessageBox.Show("Interest: there are data input errors to be cleared before this can be saved.", "Input Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // An existing account is renamed to its description. A new account already
                        // received its name in btnSave_Click.
                        if (_DisplayName != "")
                        {
                            _DisplayName = txtDescription.Text;
                        }

                        SetClassDetailsData();

                        // For a new account, _Income and _Expenses were not created for it, so
                        // they are neither renamed nor saved.
                        if (!_isNew)
                        {
                            SetDisplayName();
                        }
                        _Details.Save();

                        if (!_isNew)
                        {
                            _Income.Save();
                            _Expenses.Save();
                        }

                        btnSave.IsEnabled = false;
                        btnCancel.IsEnabled = false;

                        if (lic.Expires >= System.DateTime.Today.Date)
                        {
                            btnNew.IsEnabled = true;
                            btnDelete.IsEnabled = true;
                            comboSelect.IsEnabled = true;
                        }

                        // Cleared only after every write above has succeeded.
                        _IsDirty = false;
                    }
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Error, ex.Source, "Interest savedata error", ex.Message);
                }
            }
        }

        /// <summary>
        /// Applies _DisplayName to the details object and, for an existing account, to its income
        /// and expense objects, so all three save under the same name.
        /// </summary>
        private void SetDisplayName()
        {
            _Details.DisplayName = _DisplayName;

            if (!_isNew)
            {
                _Income.DisplayName = _DisplayName;
                _Expenses.DisplayName = _DisplayName;
            }
        }

        /// <summary>
        /// Blanks the detail fields and resets the share to "100.00"; _isSet is false so the
        /// TextChanged events do not mark the record dirty.
        /// </summary>
        private void ClearData()
        {
            _isSet = false;

            txtDescription.Text = "";
            txtAccountName.Text = "";
            txtAccountNumber.Text = "";
            txtAccountType.Text = "";
            txtBSB2.Value = "";
            txtRoutingNumber.Value = "";
            txtInstitution.Text = "";
            txtShareOfIncome.Text = "100.00";

            _isSet = true;
        }

        /// <summary>
        /// The account number box becomes editable only when the config allows storing account
        /// numbers.
        /// </summary>
        private void EnableData()
        {
            txtDescription.IsEnabled = true;
            txtAccountName.IsEnabled = true;
            txtAccountNumber.IsEnabled = txc.StoreAccountNumber;
            txtAccountType.IsEnabled = true;
            txtBSB2.IsEnabled = true;
            txtRoutingNumber.IsEnabled = true;
            txtInstitution.IsEnabled = true;
            txtShareOfIncome.IsEnabled = true;
        }

        private void DisableData()
        {
            txtDescription.IsEnabled = false;
            txtAccountName.IsEnabled = false;
            txtAccountNumber.IsEnabled = false;
            txtAccountType.IsEnabled = false;
            txtBSB2.IsEnabled = false;
            txtRoutingNumber.IsEnabled = false;
            txtInstitution.IsEnabled = false;
            txtShareOfIncome.IsEnabled = false;
        }

        /// <summary>
        /// Discards edits by reloading the account named _OldDisplayName. During a New, that is the
        /// account shown before New was clicked. The combo is then set back to _oldIndex; with
        /// _isNew cleared and _isSet true, this raises comboSelect_SelectionChanged only if the
        /// index actually differs.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClearData();

            _DisplayName = _OldDisplayName;

            try
            {
                GetData();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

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

            // Only a combo with items is reset and re-enabled.
            if (comboSelect.Items.Count > 0)
            {
                comboSelect.SelectedIndex = _oldIndex;
                comboSelect.IsEnabled = true;
            }

            // With an account selected, tabs, fields and delete are enabled; with none, they stay
            // disabled.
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
        /// Shared TextChanged handler for the detail text boxes; it casts the sender to TextBox,
        /// and the description box is also passed to DataHelper.ValidateString.
        /// </summary>
        private void ItemDataChanged(object sender, TextChangedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                if (((TextBox)sender).Name == "txtDescription")
                {
                    DataHelper.ValidateString(sender);
                }

                DataChanged();
            }
        }

        /// <summary>
        /// Marks the record dirty only when _isSet is true and the license is valid. An empty
        /// description turns its label red and clears the dirty flag, so SaveData and btnSave_Click
        /// then write nothing even if Save is enabled.
        /// </summary>
        private void DataChanged()
        {
            if (_isSet && (lic.Expires >= System.DateTime.Today.Date))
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

        /// <summary>
        /// Tries to save on leaving the page; SaveData writes nothing unless edits are pending.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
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
        }

        private void gridIncome_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void gridExpense_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Deletes the selected saved account's details, income and expense records, in that order,
        /// under categories built from _WorkpaperType. It stops at the first failed category with a
        /// warning, leaving later categories in place. After all three succeed, SetSelectionCombo
        /// reloads the list and shows the first remaining account.
        /// </summary>
        private void btnDeleteInterest_Click(object sender, RoutedEventArgs e)
        {
            string sDisplayName = "";

            if ((comboSelect.SelectedIndex != -1) && !_isNew)
            {
                // The name is read from the list row rather than from _DisplayName.
                sDisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();

                if (MessageBox.Show("Confirm delete " + _WorkpaperType + " " + sDisplayName + ". Care - this cannot be reversed.", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    try
                    {
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", sDisplayName))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Income", sDisplayName))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Income", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Expenses", sDisplayName))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Expenses", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            SetSelectionCombo();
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
        /// Ignored while a new account is being entered or while code is setting the selection.
        /// Otherwise the outgoing account's pending edits are saved first, while _Details and the
        /// item objects still refer to it, and then the newly selected account is loaded.
        /// </summary>
        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isNew && _isSet)
            {
                if (lic.Expires >= System.DateTime.Today.Date)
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

                // Keeps events raised by loading the new account from marking it dirty.
                _isSet = false;

                // new data

                if (comboSelect.SelectedIndex != -1)
                {
                    // The combo index is used as a row index into the account list.
                    _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();

                    try
                    {
                        GetData();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    EnableData();

                    _Income.Ownership = _Details.ShareOfIncome;
                    _Expenses.Ownership = _Details.ShareOfIncome;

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
                    // With no selection, fields are cleared and disabled and only New stays
                    // available.
                    ClearData();
                    DisableData();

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
            // Recorded even when the change was ignored, so Cancel has the latest index.
            _oldIndex = comboSelect.SelectedIndex;
        }

        /// <summary>
        /// Saves pending edits, records the current index and name for Cancel, and clears the
        /// fields. It then creates a blank Interest with no display name and disables the combo and
        /// the other tabs until the new account is saved. Save stays disabled until a description
        /// is typed and DataChanged enables it.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (_isSet)
            {
                if (lic.Expires >= System.DateTime.Today.Date)
                {
                    // check existing details - save if required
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

                    _oldIndex = comboSelect.SelectedIndex;
                    _isNew = true;

                    comboSelect.IsEnabled = false;

                    ClearData();

                    // Cancel reloads this name if the new account is abandoned.
                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";

                    DeactivateOtherTabs();

                    try
                    {
                        _Details = new Interest(_ProfileID);
                        _Details.GetData();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    EnableData();
                    // Brings the details tab forward and puts the caret in the description box.
                    tabDetails.Focus();
                    Keyboard.Focus(txtDescription);

                    if (lic.Expires >= System.DateTime.Today.Date)
                    {
                        btnCancel.IsEnabled = true;
                    }

                    btnNew.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Runs on every income row change. Outside code-driven loads it enables Save and calls
        /// DataChanged, which marks the record dirty only when a description exists. The totals are
        /// refreshed in every case.
        /// </summary>
        private void IncomeTableRowChanged(object sender, System.Data.DataRowChangeEventArgs e)  // class value changed
        {
            if (_isSet && (lic.Expires >= System.DateTime.Today.Date))
            {
                btnSave.IsEnabled = true;

                DataChanged();
            }

            txtTotalAmountIncome.Text = _Income.TotalAmount.ToString("N2");
            txtTotalTax.Text = _Income.TotalTax.ToString("N2");
            txtTotalShareAmountIncome.Text = _Income.TotalShareAmount.ToString("N2");
            txtTotalShareTax.Text = _Income.TotalShareTax.ToString("N2");
        }

        /// <summary>
        /// Same as the income handler, for the expense table's two totals.
        /// </summary>
        private void ExpensesTableRowChanged(object sender, System.Data.DataRowChangeEventArgs e)  // class value changed
        {
            if (_isSet && (lic.Expires >= System.DateTime.Today.Date))
            {
                btnSave.IsEnabled = true;
                
                DataChanged();
            }

            txtTotalAmountExpenses.Text= _Expenses.TotalAmount.ToString("N2");
            txtTotalShare.Text = _Expenses.TotalShareAmount.ToString("N2");
        }

        /// <summary>
        /// Limits each grid date picker's displayed range to the profile's start and end dates.
        /// </summary>
        private void dp_Loaded(object sender, RoutedEventArgs e)
        {
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateStart = _Profile.StartDate;
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateEnd = _Profile.EndDate;
        }
        /// <summary>
        /// Value changes on this control count as edits.
        /// </summary>
        private void txtPAYGAnnual2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }

        /// <summary>
        /// Normalises the share text to four decimals and rejects values over 100. E.g. "120"
        /// becomes "120.0000", turns red, gets a tooltip and returns false; "50" becomes "50.0000"
        /// and returns true. Text that does not parse becomes "100.0000", but dtemp is then 0, so
        /// the result is valid.
        /// </summary>
        private bool ValidateInput()
        {
            decimal dtemp = 100;
            bool isValid = true;

            if (!decimal.TryParse(txtShareOfIncome.Text, out dtemp))
            {
                txtShareOfIncome.Text = 100.ToString("N4");
            }
            else
            {
                txtShareOfIncome.Text = dtemp.ToString("N4");
            }

            if (dtemp > 100)
            {
                txtShareOfIncome.Foreground = Brushes.Red;
                txtShareOfIncome.ToolTip = "Percentage must not be greater than 100";
                isValid = false;
            }
            else
            {
                txtShareOfIncome.Foreground = Brushes.Black;
                txtShareOfIncome.ToolTip = "";
            }
            return isValid;
        }

        /// <summary>
        /// Reformats a decimal box to two decimals on leaving it, e.g. "12.5" becomes "12.50"; text
        /// that does not parse becomes "0.00" in red.
        /// </summary>
        private void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox temp = sender as TextBox;
            decimal dTemp = 0;

            temp.Text.Replace(",", "");

            if (!decimal.TryParse(temp.Text, out dTemp))
            {
                temp.Text = "0.00";

                temp.Foreground = Brushes.Red;
            }
            else
            {
                temp.Text = dTemp.ToString("F2");

                temp.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Reformats a percentage box to four decimals on leaving it. Text that does not parse
        /// becomes "100.00" in red, with dTemp left at 0 so the limit check below does not fire. A
        /// value over 100, e.g. "150", is replaced by "100.00" in red with a tooltip.
        /// </summary>
        private void PercentField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox temp = sender as TextBox;
            decimal dTemp = 0;
            temp.Text.Replace(",", "");

            if (!decimal.TryParse(temp.Text, out dTemp))
            {
                temp.Text = "100.00";
                temp.Foreground = Brushes.Red;
            }
            else
            {
                temp.Text = dTemp.ToString("F4");
                temp.Foreground = Brushes.Black;
            }

            if (dTemp > 100)
            {
                temp.Text = "100.00";
                temp.ToolTip = "Percentage must not be greater than 100";
                temp.Foreground = Brushes.Red;
            }
        }

        private void txtRoutingNumber_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }

        /// <summary>
        /// For "Australia" the BSB field is shown and the routing number hidden; for "USA" the
        /// reverse. Any other jurisdiction leaves the visibility set in the layout. Hidden fields
        /// keep their layout space.
        /// </summary>
        private void SetVisibility()
        {
            if (_Profile.TaxJurisdiction == "Australia")
            {
                lblBSB.Visibility = Visibility.Visible;
                txtBSB2.Visibility = Visibility.Visible;

                lblRoutingNumber.Visibility = Visibility.Hidden;
                txtRoutingNumber.Visibility = Visibility.Hidden;

                return;
            }

            if (_Profile.TaxJurisdiction == "USA")
            {
                lblBSB.Visibility = Visibility.Hidden;
                txtBSB2.Visibility = Visibility.Hidden;

                lblRoutingNumber.Visibility = Visibility.Visible;
                txtRoutingNumber.Visibility = Visibility.Visible;

                return;
            }
        }
    }
}
