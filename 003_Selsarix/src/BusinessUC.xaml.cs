/*
 * Lets the user pick, view, create, edit, save and delete the business records of one profile,
 * along with each record's income, expense, capital cost, capital sales and capital summary
 * tables. WPActivate has to run once after the control has a parent: it reads the profile ID from
 * the parent's Tag, loads the profile and the licence, fills the selector combo and loads the
 * first record. Three shared flags steer the handlers: _isSet turns change handling off while code
 * fills controls, _IsDirty marks unsaved edits, and _isNew marks a record that is not yet stored.
 * Editing, saving, New and Delete only work while the licence expiry date is today or later.
 * Whenever capital cost or sales rows change, their share totals are pushed into the summary
 * object and the summary's figures are read back onto the screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Windows.Controls;
using DatePicker = Microsoft.Windows.Controls.DatePicker;
using System.Data;

namespace Selsarix
{
    public partial class BusinessUC : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Lets WPActivate do its setup only once. It is set to true at the end even when the
        /// profile ID was empty.
        /// </summary>
        private bool hasInitialised;
        private string _ProfileID = "";
        private string _WorkpaperType = "Business";
        /// <summary>
        /// While false, DataChanged, the row-changed handlers, SaveData and the selector handler
        /// skip their work. This stops code that fills controls from marking the record dirty or
        /// starting a save or reload.
        /// </summary>
        private bool _isSet = true;
        private Profile _Profile;
        /// <summary>
        /// Data-type key given to the list and existence helpers. It matches the "Details" key that
        /// btnDelete_Click builds from _WorkpaperType.
        /// </summary>
        private string _AssetDetails = "Business Details";
        /// <summary>
        /// Key of the record now shown. _OldDisplayName below holds the name last loaded or saved,
        /// which Cancel restores and Save uses to tell a rename from a duplicate name.
        /// </summary>
        private string _DisplayName = "";
        private string _OldDisplayName = "";
        /// <summary>
        /// Rows bound to comboSelect in the same order, so a combo index is used directly as a row
        /// index when a name is looked up.
        /// </summary>
        private DataTable dtSelectList = new DataTable();
        private bool _IsDirty = false;
        /// <summary>
        /// Its Expires date is compared with today before any edit, save, New or Delete is allowed.
        /// </summary>
        private TaxstarLicense lic;
        /// <summary>
        /// True from New until the first successful save or a Cancel. During that time only
        /// _Details belongs to the new record; the child objects still hold the previous record, so
        /// SaveData and SetDisplayName leave them alone.
        /// </summary>
        private bool _isNew = false;
        private Business _Details;
        private BusinessIncome _Income;
        private BusinessExpense _Expenses;
        private CapitalCostBase _CapCost;
        private CapitalSalesBase _CapSales;
        private CapitalSummaryBase _CapSummary;
        /// <summary>
        /// Combo index from before the latest selection or New, which Cancel restores.
        /// </summary>
        private int _oldIndex = -1;

        /// <summary>
        /// Setting this marks the control dirty. WPActivate writes the backing field directly, so
        /// it does not.
        /// </summary>
        public string ProfileID
        {
            get { return _ProfileID; }
            set
            {
                this._ProfileID = value;
                _IsDirty = true;
            }
        }

        /// <summary>
        /// Setting this marks the control dirty; internal code writes _DisplayName directly
        /// instead.
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                this._DisplayName = value;
                _IsDirty = true;
            }
        }

        public BusinessUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Public entry point for the hosting page. It expects the profile ID as the text of the
        /// parent's Tag.
        /// </summary>
        public void WPActivate()
        {
            if (!hasInitialised)
            {
                // Change handling is turned off while the profile ID is read.
                _isSet = false;
                _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString();
                _isSet = true;
                if (_ProfileID != "")
                {
                    try
                    {
                        // The profile is loaded before SetSelectionCombo because loading a record
                        // compares its dates with the profile's start and end dates.
                        _Profile = new Profile(_ProfileID);
                        lic = new TaxstarLicense();
                        lic.ReadLicense();
                        // Also loads the first record and its tables when the profile has any
                        // business records.
                        SetSelectionCombo();
                    }

                    catch (Exception ex)
                    {
                        // A read failure is only reported. The button and field states below are
                        // still applied from whatever list was loaded.
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // Save and Cancel stay off until DataChanged sees an edit; New is always
                    // offered.
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    btnNew.IsEnabled = true;

                    if (dtSelectList.Rows.Count > 0)
                    {
                        EnableData();
                        // Delete is offered only while the licence has not expired, even though
                        // the fields are enabled.
                        if (lic.Expires >= DateTime.Today.Date)
                        {
                            btnDelete.IsEnabled = true;
                        }
                    }

                    else
                    {
                        // With no records, the fields and child tabs stay disabled until the user
                        // presses New.
                        DisableData();
                        btnDelete.IsEnabled = false;
                        DeactivateOtherTabs();
                    }
                    // Hides the ABN and GST fields for a USA profile.
                    SetVisibility();
                }
                else
                {
                    MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                hasInitialised = true;
            }
        }

        /// <summary>
        /// Loads the business record named _DisplayName, copies it into the controls and then loads
        /// its child tables. Failures are wrapped in a TXDataException for the caller to report.
        /// </summary>
        private void GetData()
        {
            // Turned off so that filling text boxes and combos does not run DataChanged and mark
            // the record dirty.
            _isSet = false;
            if (_ProfileID != "")
            {
                try
                {
                    _Details = new Business(_ProfileID, _DisplayName);
                    _Details.GetData();
                    // Remembers the loaded name so Cancel can return to it and Save can spot a
                    // rename.
                    _OldDisplayName = _DisplayName;
                    SetDetailsData();
                    // Must come after SetDetailsData because the capital objects take their
                    // ownership from _Details.
                    GetOtherData();
                }

                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Medium, ex.Source, "Business getdata error", ex.Message);
                }
            }
            _isSet = true;
        }

        /// <summary>
        /// Copies _Details into the form controls and selects the combo items that match the stored
        /// texts.
        /// </summary>
        private void SetDetailsData()
        {
            int ctr = 0;

            try
            {
                txtName.Text = _Details.Name;
                txtABN2.Value = _Details.ABN;
                txtDescription.Text = _Details.Description;
                dpFrom.SelectedDate = _Details.From;
                dpFrom.DisplayDate = _Details.From;
                dpTo.SelectedDate = _Details.To;
                dpTo.DisplayDate = _Details.To;
                // A blank stored period is worked out from the profile dates and written back to
                // _Details, so it gets saved. For example, with a profile running 1 July to 30
                // June and a business starting 1 October, From is after StartDate and the period
                // becomes "Part Year".
                if (_Details.Period == "")
                {
                    if (_Details.From > _Profile.StartDate | _Details.To < _Profile.EndDate)
                    {
                        _Details.Period = "Part Year";
                    }
                    else
                    {
                        _Details.Period = "Whole Year";
                    }
                    txtPeriod.Text = _Details.Period;
                }
                else
                {
                    txtPeriod.Text = _Details.Period;
                }
                // Finds the combo item whose content text equals the stored value. If nothing
                // matches, the selection is left as it was; if several match, the last one wins.
                // Every item must be a ComboBoxItem or the cast throws.
                for (ctr = 0; ctr < comboPeriod.Items.Count; ctr++)
                {
                    ComboBoxItem i = (ComboBoxItem)comboPeriod.Items[ctr];
                    if (txtPeriod.Text == i.GetValue(ContentControl.ContentProperty).ToString())
                    {
                        comboPeriod.SelectedIndex = ctr;
                    }
                }

                txtType.Text = _Details.Type;
                for (ctr = 0; ctr < comboType.Items.Count; ctr++)
                {
                    ComboBoxItem i = (ComboBoxItem)comboType.Items[ctr];
                    if (txtType.Text == i.GetValue(ContentControl.ContentProperty).ToString())
                    {
                        comboType.SelectedIndex = ctr;
                    }
                }

                txtGST.Text = _Details.GST;
                for (ctr = 0; ctr < comboGST.Items.Count; ctr++)
                {
                    ComboBoxItem i = (ComboBoxItem)comboGST.Items[ctr];
                    if (txtGST.Text == i.GetValue(ContentControl.ContentProperty).ToString())
                    {
                        comboGST.SelectedIndex = ctr;
                    }
                }

                // This text is soon replaced by PopulateFromSummary in four-decimal form, so an
                // ownership of 50 ends up shown as "50.0000".
                txtOwnershipPercent.Text = _Details.Ownership.ToString();
                lblCreated.Content = _Details.Created;
                lblUpdated.Content = _Details.Updated;
            }

            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.High, ex.Source, "Business setdetails error", ex.Message);
            }
        }

        /// <summary>
        /// Copies the edited control values back into _Details, writing only the fields that
        /// differ. SaveData calls it just before _Details.Save.
        /// </summary>
        private void SetClassDetailsData()
        {
            // A changed name also pushes _DisplayName (already set to the text box value by
            // SaveData) to the details and child objects.
            if (txtName.Text != _Details.Name)
            {
                _Details.Name = txtName.Text;
                SetDisplayName();
            }
            if (txtABN2.Value.ToString() != _Details.ABN)
            {
                _Details.ABN = txtABN2.Value.ToString();
            }
            if (txtDescription.Text != _Details.Description)
            {
                _Details.Description = txtDescription.Text;
            }
            // Casting the nullable SelectedDate throws when a picker has no date; SaveData wraps
            // that in a TXDataException.
            if (dpFrom.SelectedDate != _Details.From)
            {
                _Details.From = (DateTime)(dpFrom.SelectedDate);
            }
            if (dpTo.SelectedDate != _Details.To)
            {
                _Details.To = (DateTime)dpTo.SelectedDate;
            }
            if (_Details.Period != txtPeriod.Text)
            {
                _Details.Period = txtPeriod.Text;
            }
            if (_Details.Type != txtType.Text)
            {
                _Details.Type = txtType.Text;
            }
            if (_Details.GST != txtGST.Text)
            {
                _Details.GST = txtGST.Text;
            }
            // The text is often in "F4" form (such as "50.0000") while Ownership.ToString gives
            // "50", so this test can pass with no real change. Parsing then simply stores the same
            // value again.
            if (txtOwnershipPercent.Text != _Details.Ownership.ToString())
            {
                decimal o = 100;
                // If parsing fails, Ownership keeps its previous value.
                if (decimal.TryParse(txtOwnershipPercent.Text, out o))
                {
                    _Details.Ownership = o;
                }
            }
        }

        /// <summary>
        /// Reloads the list of business records for the profile. It then either selects and loads
        /// the first one or clears and disables everything when there are none. WPActivate calls
        /// it, and so does a successful delete.
        /// </summary>
        private void SetSelectionCombo()
        {
            try
            {
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            }

            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Medium, ex.Source, "Business setselection error", ex.Message);
            }

            if (dtSelectList.Rows.Count > 0)
            {
                // Turned off so that setting ItemsSource and SelectedIndex does not let
                // comboSelect_SelectionChanged save or reload.
                _isSet = false;
                comboSelect.ItemsSource = dtSelectList.DefaultView;
                comboSelect.SelectedIndex = 0;
                // Reads the name from the list row at the selected index, which is 0 here.
                _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                _isSet = true;
                try
                {
                    GetData();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Medium, ex.Source, "Business setselection error", ex.Message);
                }
                EnableData();
            }
            else
            {
                // No records: the names are cleared and the selector, fields, child tabs and
                // Delete are switched off.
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
            // Saved so a later Cancel can return to this selection.
            _oldIndex = comboSelect.SelectedIndex;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Saves when the licence is valid, change handling is on and there are unsaved edits. It
        /// checks the typed name for uniqueness within the profile first.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int newindex,ctr;
            if (lic.Expires >= DateTime.Today.Date & _isSet && _IsDirty)
            {
                // The record is keyed by the typed name, so a changed name becomes the new key.
                if (_DisplayName != txtName.Text)
                {
                    _DisplayName = txtName.Text;
                }

                try
                {
                    // No stored item has this name, so this is either a brand-new record or a
                    // rename to a free name.
                    if (!ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))
                    {
                        newindex = -1;
                        SaveData();
                        _OldDisplayName = _DisplayName;
                        // A new record needs the list reloaded so it shows in the selector.
                        // Because _isNew is still true while SelectedIndex is set,
                        // comboSelect_SelectionChanged does not reload or save. GetOtherData then
                        // creates the child tables under the new name before the tabs are enabled.
                        if (_isNew)
                        {
                            dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                            // Looks for the new name in the fresh list; newindex stays -1 if it is
                            // not found.
                            for (ctr = 0; ctr < dtSelectList.Rows.Count; ctr++)
                            {
                                if (dtSelectList.Rows[ctr]["DisplayName"].ToString() == txtName.Text)
                                {
                                    newindex = ctr;
                                }
                            }
                            comboSelect.ItemsSource = dtSelectList.DefaultView;
                            comboSelect.IsEnabled = true;
                            comboSelect.SelectedIndex = newindex;
                            if (newindex != (-1))
                            {
                                _DisplayName = dtSelectList.Rows[newindex]["DisplayName"].ToString();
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
                        // The name already exists. That is a clash for a new record or for a real
                        // rename, but saving the same record is allowed. The comparison ignores
                        // case, so old "Shop" with typed "shop" counts as the same record and is
                        // saved.
                        if (_isNew || string.Compare(_DisplayName, _OldDisplayName, true) != 0)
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
                    // Any failure from the existence check, saving or reloading is shown to the
                    // user here.
                    MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Creates the five child objects for the current profile and name. It binds their tables
        /// to the grids, subscribes to row changes and shows the totals. Cost and sales must be
        /// loaded before the summary because PopulateToSummary reads their share totals.
        /// </summary>
        private void GetOtherData()
        {
            try
            {
                _Income = new BusinessIncome(_ProfileID, _DisplayName);
                _Income.GetData();
                // Each call builds new objects, so the handlers are attached to the new tables.
                _Income.ItemTable.RowChanged += new DataRowChangeEventHandler(IncomeTableRowChanged);
                gridIncome.ItemsSource = _Income.ItemTable.DefaultView;
                txtTotalAmount.Text = _Income.TotalAmount.ToString("N2");

                _Expenses = new BusinessExpense(_ProfileID, _DisplayName);
                _Expenses.GetData();
                _Expenses.ItemTable.RowChanged += new DataRowChangeEventHandler(ExpensesTableRowChanged);
                gridExpenses.ItemsSource = _Expenses.ItemTable.DefaultView;
                txtTotalAmountPaid.Text = _Expenses.TotalAmount.ToString("N2");

                // The data type comes from the workpaper type, for example "Business Capital
                // Cost".
                _CapCost = new CapitalCostBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Cost");
                _CapCost.GetData();
                // Ownership comes from the details record and is set before the totals are
                // computed and shown.
                _CapCost.Ownership = _Details.Ownership;
                _CapCost.ItemTable.RowChanged += new DataRowChangeEventHandler(CapCostTableRowChanged);
                gridCapCost.ItemsSource = _CapCost.ItemTable.DefaultView;
                _CapCost.DoTotals();
                SetCapCostTotals();

                _CapSales = new CapitalSalesBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Sales");
                _CapSales.GetData();
                _CapSales.Ownership = _Details.Ownership;
                _CapSales.ItemTable.RowChanged += new DataRowChangeEventHandler(CapSalesTableRowChanged);
                gridCapSales.ItemsSource = _CapSales.ItemTable.DefaultView;
                _CapSales.DoTotals();
                SetCapSalesTotals();

                _CapSummary = new CapitalSummaryBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Summary");
                _CapSummary.GetData();
                // Pushes the cost and sales share figures into the summary, then shows the
                // summary's values, including the ownership percent field.
                PopulateToSummary();
                PopulateFromSummary();

            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Medium, ex.Source, "Business getotherdata error", ex.Message);
            }
        }

        /// <summary>
        /// Enables the five child tabs at full opacity, the counterpart of DeactivateOtherTabs.
        /// </summary>
        private void ActivateOtherTabs()
        {
            tabIncome.IsEnabled = true;
            tabExpenses.IsEnabled = true;
            tabCapCost.IsEnabled = true;
            tabCapSale.IsEnabled = true;
            tabCapGains.IsEnabled = true;
            tabIncome.Opacity = 1.0;
            tabExpenses.Opacity = 1.0;
            tabCapCost.Opacity = 1.0;
            tabCapSale.Opacity = 1.0;
            tabCapGains.Opacity = 1.0;
        }

        /// <summary>
        /// Half opacity gives disabled tabs a greyed look. Used while no record exists or a new one
        /// is not yet saved.
        /// </summary>
        private void DeactivateOtherTabs()
        {
            tabIncome.IsEnabled = false;
            tabExpenses.IsEnabled = false;
            tabCapCost.IsEnabled = false;
            tabCapSale.IsEnabled = false;
            tabCapGains.IsEnabled = false;
            tabIncome.Opacity = 0.5;
            tabExpenses.Opacity = 0.5;
            tabCapCost.Opacity = 0.5;
            tabCapSale.Opacity = 0.5;
            tabCapGains.Opacity = 0.5;
        }

        /// <summary>
        /// Writes the current record when change handling is on, the licence is valid, the name is
        /// not blank and something is dirty. Otherwise it does nothing, apart from showing the
        /// message below. Failures are rethrown as TXDataException: the save button and selector
        /// report them, while Page_Unloaded discards them.
        /// </summary>
        public void SaveData()
        {
            if (_isSet)
            {
                if (lic.Expires >= DateTime.Today.Date)
                {
                    try
                    {
                        // The single '&' evaluates both operands, and both must hold.
                        if (txtName.Text != "" & _IsDirty)
                        {
                            if (_DisplayName != txtName.Text)
                            {
                                _DisplayName = txtName.Text;
                            }
                            SetClassDetailsData();
                            // For an existing record the name is pushed to the child objects and
                            // the summary refreshed before anything is saved. A new record saves
                            // only _Details, because its child objects still belong to the
                            // previous record.
                            if (!_isNew)
                            {
                                SetDisplayName();
                                PopulateToSummary();
                                PopulateFromSummary();
                            }
                            _Details.Save();
                            if (!_isNew)
                            {
                                _Income.Save();
                                _Expenses.Save();
                                _CapCost.Save();
                                _CapSales.Save();
                                _CapSummary.Save();
                            }
                            // After a save nothing is pending, so Save and Cancel go off until the
                            // next edit.
                            btnSave.IsEnabled = false;
                            btnCancel.IsEnabled = false;
                            if (lic.Expires >= DateTime.Today.Date)
                            {
                                btnNew.IsEnabled = true;
                                btnDelete.IsEnabled = true;
                                comboSelect.IsEnabled = true;
                            }
                            _IsDirty = false;
                        }

                        else
                        {
                            // The else branch is taken whenever the name is blank or _IsDirty is
                            // false.
                            if (_isSet)
                            {
                                MessageBox.Show("Mandatory data needs to be provided. Please complete name field.", "Missing data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Medium, ex.Source, "Business savedata error", ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Gives _Details, and for an existing record the five child objects, the current
        /// _DisplayName so they are saved under that key.
        /// </summary>
        private void SetDisplayName()
        {
            _Details.DisplayName = _DisplayName;
            if (!_isNew)
            {
                _Income.DisplayName = _DisplayName;
                _Expenses.DisplayName = _DisplayName;
                _CapCost.DisplayName = _DisplayName;
                _CapSales.DisplayName = _DisplayName;
                _CapSummary.DisplayName = _DisplayName;
            }
        }

        /// <summary>
        /// Resets the detail fields for a blank record: dates default to the profile's period and
        /// ownership to "100.00". Change handling is off meanwhile, so the reset does not count as
        /// an edit. _Profile must already be loaded.
        /// </summary>
        private void ClearData()
        {
            _isSet = false;
            txtName.Text = "";
            txtABN2.Value = "";
            txtDescription.Text = "";
            txtPeriod.Text = "";
            comboPeriod.SelectedIndex = -1;
            dpFrom.SelectedDate = _Profile.StartDate;
            dpTo.SelectedDate = _Profile.EndDate;
            txtType.Text = "";
            comboType.SelectedIndex = -1;
            txtGST.Text = "";
            comboGST.SelectedIndex = -1;
            txtOwnershipPercent.Text = "100.00";
            _isSet = true;
        }

        /// <summary>
        /// Enables every detail field. The date pickers' text is set to black to match, since
        /// DisableData greys it.
        /// </summary>
        private void EnableData()
        {
            txtName.IsEnabled = true;
            txtABN2.IsEnabled = true;
            txtDescription.IsEnabled = true;
            txtPeriod.IsEnabled = true;
            comboPeriod.IsEnabled = true;
            dpFrom.IsEnabled = true;
            dpTo.IsEnabled = true;
            txtType.IsEnabled = true;
            comboType .IsEnabled = true;
            txtGST.IsEnabled = true;
            comboGST.IsEnabled = true;
            txtOwnershipPercent.IsEnabled = true;
            dpFrom.Foreground = Brushes.Black;
            dpTo.Foreground = Brushes.Black;
        }

        /// <summary>
        /// Disables every detail field and greys the date pickers' text.
        /// </summary>
        private void DisableData()
        {
            txtName.IsEnabled = false;
            txtABN2.IsEnabled = false;
            txtDescription.IsEnabled = false;
            txtPeriod.IsEnabled = false;
            comboPeriod.IsEnabled = false;
            dpFrom.IsEnabled = false;
            dpTo.IsEnabled = false;
            txtType.IsEnabled = false;
            comboType.IsEnabled = false;
            txtGST.IsEnabled = false;
            comboGST.IsEnabled = false;
            txtOwnershipPercent.IsEnabled = false;
            dpFrom.Foreground = Brushes.Gray;
            dpTo.Foreground = Brushes.Gray;
        }

        /// <summary>
        /// Throws away edits by reloading the record last loaded or saved, then restores the
        /// earlier selector index and the matching button and tab states.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClearData();
            // After New, _OldDisplayName still holds the record that was shown before, so Cancel
            // goes back to it.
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
            if (lic.Expires >= DateTime.Today.Date)
            {
                btnNew.IsEnabled = true;
            }
            // Setting a different index raises comboSelect_SelectionChanged, which handles it like
            // a user selection now that _isNew is false.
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
            // Fields, tabs and Delete are enabled only when a record ends up selected.
            if (comboSelect.SelectedIndex != -1)
            {
                ActivateOtherTabs();
                if (lic.Expires >= DateTime.Today.Date)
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
        /// Shared TextChanged handler for the detail text boxes; only the name box goes through
        /// DataHelper.ValidateString. The sender must be a TextBox.
        /// </summary>
        private void ItemDataChanged(object sender, TextChangedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if ((sender as TextBox).Name == "txtName")
                {
                    DataHelper.ValidateString(sender);
                }
                DataChanged();
            }
        }

        /// <summary>
        /// Common change hook for every field, combo, picker and table. It does nothing while
        /// _isSet is false or the licence has expired.
        /// </summary>
        private void DataChanged()
        {
            if (lic.Expires >= DateTime.Today.Date & _isSet)
            {
                // A non-empty name marks the record dirty, enables Save and Cancel, and blocks New
                // until the edit is resolved.
                if (txtName.Text != "")
                {
                    btnSave.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                    btnNew.IsEnabled = false;
                    lblName.Foreground = Brushes.Black;
                    _IsDirty = true;
                }

                else
                {
                    // A blank name turns the label red and clears _IsDirty, so SaveData will not
                    // store a nameless record.
                    lblName.Foreground = Brushes.Red;
                    _IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Saves any pending edits when the page unloads. Errors are discarded here.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    SaveData();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Switches to the chosen record, first saving the current one if it is dirty. It is
        /// skipped entirely during a new record or while code is setting the selection, but
        /// _oldIndex is still updated at the end.
        /// </summary>
        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isNew & _isSet)
            {
                // The save runs while _DisplayName still names the previous record, so the edits
                // are stored under the right key.
                if (lic.Expires >= DateTime.Today.Date & _IsDirty)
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
                // Turned off so that clearing or filling controls during the switch is not taken
                // as an edit.
                _isSet = false;
                if (comboSelect.SelectedIndex != -1)
                {
                    DataRow dr = (comboSelect.SelectedItem as DataRowView).Row;
                    // The selected index is used as a row index into dtSelectList, relying on both
                    // having the same order.
                    _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    _isSet = true;
                    try
                    {
                        GetData();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    EnableData();
                    if (lic.Expires >= DateTime.Today.Date)
                    {
                        btnNew.IsEnabled = true;
                        btnDelete.IsEnabled = true;
                    }
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                else
                {
                    // Nothing selected: the fields are blanked and disabled, and only New is
                    // offered.
                    ClearData();
                    DisableData();
                    _DisplayName = "";
                    if (lic.Expires >= DateTime.Today.Date)
                    {
                        btnNew.IsEnabled = true;
                    }
                    btnSave.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                _isSet = true;
            }
            _oldIndex = comboSelect.SelectedIndex;
        }

        /// <summary>
        /// Saves pending edits, then sets up a blank record. The selector, the child tabs, Save and
        /// Delete stay off until the new record has a name and is saved.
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
                    // Remembered so Cancel can restore the selection that was current before New.
                    _oldIndex = comboSelect.SelectedIndex;
                    _isNew = true;
                    comboSelect.IsEnabled = false;
                    ClearData();
                    // The current name is kept as the one Cancel returns to.
                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";
                    DeactivateOtherTabs();
                    // Built with the profile ID only, because no name exists until the user types
                    // one.
                    _Details = new Business(_ProfileID);
                    _Details.GetData();
                    EnableData();
                    tabDetails.Focus();
                    Keyboard.Focus(txtName);
                    if (lic.Expires >= DateTime.Today.Date)
                    {
                        btnCancel.IsEnabled = true;
                    }
                    btnNew.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    // Save stays off until DataChanged sees a non-empty name.
                    btnSave.IsEnabled = false;
                }

                catch (TXDataException ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Any income row change marks the record dirty when change handling is on. The total is
        /// refreshed in every case, including during loads.
        /// </summary>
        private void IncomeTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalAmount.Text = _Income.TotalAmount.ToString("N2");
        }

        /// <summary>
        /// Same as the income handler, for the expense table and its total.
        /// </summary>
        private void ExpensesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalAmountPaid.Text = _Expenses.TotalAmount.ToString("N2");
        }

        /// <summary>
        /// After confirmation, deletes the selected record's six data types in turn: details,
        /// income, expenses, capital sales, capital cost and summary. It stops at the first one
        /// that fails, and types deleted before that stay deleted. On full success the list is
        /// reloaded, which selects the first remaining record or disables the form.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string displayname = "";
            // Nothing is deleted while a new, unsaved record is being entered.
            if (comboSelect.SelectedIndex != -1 && !_isNew)
            {
                try
                {
                    DataRow dr = (comboSelect.SelectedItem as DataRowView).Row;
                    displayname = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    if (MessageBox.Show("Confirm delete " + _WorkpaperType + " " + displayname + ". Care - this cannot be reversed.", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.OK)
                    {
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", displayname))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Income", displayname))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Income", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Expenses", displayname))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Expenses", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Sales", displayname))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Sales", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Cost", displayname))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Cost", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Summary", displayname))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Summary", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            SetSelectionCombo();
                        }
                    }
                }

                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred deleting the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Grid selection needs no action; edits are tracked through the tables' RowChanged events.
        /// </summary>
        private void gridIncome_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void gridExpenses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void gridCapCost_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void gridCapSales_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the chosen item's text into txtPeriod, which is the value SetClassDetailsData
        /// saves, or clears it when nothing is selected. DataChanged ignores the change during
        /// loads because _isSet is false.
        /// </summary>
        private void comboPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboPeriod.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem myComboBoxItem = (ComboBoxItem)comboPeriod.SelectedItem;
                    txtPeriod.Text = myComboBoxItem.GetValue(ContentControl.ContentProperty).ToString();

                }

                catch (InvalidOperationException ex)
                {
                    MessageBox.Show("An error occurred selecting the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            else
            {
                txtPeriod.Text = "";
            }
            DataChanged();
        }

        /// <summary>
        /// Same pattern as the period combo, keeping txtType in step with the type combo.
        /// </summary>
        private void comboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboType.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem myComboBoxItem = (ComboBoxItem)comboType.SelectedItem;
                    txtType.Text = myComboBoxItem.GetValue(ContentControl.ContentProperty).ToString();

                }

                catch (InvalidOperationException ex)
                {
                    MessageBox.Show("An error occurred selecting the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            else
            {
                txtType.Text = "";
            }
            DataChanged();
        }

        /// <summary>
        /// Same pattern as the period combo, keeping txtGST in step with the GST combo.
        /// </summary>
        private void comboGST_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboGST.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem myComboBoxItem = (ComboBoxItem)comboGST.SelectedItem;
                    txtGST.Text = myComboBoxItem.GetValue(ContentControl.ContentProperty).ToString();

                }

                catch (InvalidOperationException ex)
                {
                    MessageBox.Show("An error occurred selecting the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            else
            {
                txtGST.Text = "";
            }
            DataChanged();
        }

        /// <summary>
        /// A date change counts as an edit unless change handling is off.
        /// </summary>
        private void dpFrom_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DataChanged();
        }

        private void dpTo_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// A cost row change marks the record dirty and then refreshes the cost totals. The new
        /// share totals are pushed into the summary and its figures shown; the order matters
        /// because each step reads what the one before it set.
        /// </summary>
        private void CapCostTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            SetCapCostTotals();
            PopulateToSummary();
            PopulateFromSummary();
        }

        /// <summary>
        /// Same flow as the cost handler, for the capital sales table.
        /// </summary>
        private void CapSalesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            SetCapSalesTotals();
            PopulateToSummary();
            PopulateFromSummary();
        }
        /// <summary>
        /// Shows the capital cost totals. Whole-item totals use "N0" with group separators and
        /// share quantities use "N2". Money uses "F2" without separators, so in an English-style
        /// culture 1234 shows as "1,234" and 1234.5 as "1234.50".
        /// </summary>
        private void SetCapCostTotals()
        {
            txtTotalOpeningQty.Text = _CapCost.TotalOpeningQty.ToString("N0");
            txtTotalOpeningCost.Text = _CapCost.TotalOpeningCost.ToString("F2");
            txtTotalAdditionQty.Text = _CapCost.TotalAdditionQty.ToString("N0");
            txtTotalAdditionCost.Text = _CapCost.TotalAdditionCost.ToString("F2");
            txtTotalReductionQty.Text = _CapCost.TotalReductionQty.ToString("N0");
            txtTotalReductionCost.Text = _CapCost.TotalReductionCost.ToString("F2");
            txtTotalClosingQty.Text = _CapCost.TotalClosingQty.ToString("N0");
            txtTotalClosingCost.Text = _CapCost.TotalClosingCost.ToString("F2");
            txtShareOpeningQty.Text = _CapCost.TotalShareOpeningQty.ToString("N2");
            txtShareOpeningCost.Text = _CapCost.TotalShareOpeningCost.ToString("F2");
            txtShareAdditionQty.Text = _CapCost.TotalShareAdditionQty.ToString("N2");
            txtShareAdditionCost.Text = _CapCost.TotalShareAdditionCost.ToString("F2");
            txtShareReductionQty.Text = _CapCost.TotalShareReductionQty.ToString("N2");
            txtShareReductionCost.Text = _CapCost.TotalShareReductionCost.ToString("F2");
            txtShareClosingQty.Text = _CapCost.TotalShareClosingQty.ToString("N2");
            txtShareClosingCost.Text = _CapCost.TotalShareClosingCost.ToString("F2");
        }

        /// <summary>
        /// Shows the capital sales totals. The share selling expense box shows TotalShareAmount,
        /// the same value PopulateToSummary sends to the summary as its selling expenses.
        /// </summary>
        private void SetCapSalesTotals()
        {
            txtTotalSaleQty.Text = _CapSales.TotalSaleQty.ToString("N0");
            txtTotalSaleProceeds.Text = _CapSales.TotalSaleProceeds.ToString("F2");
            txtTotalSellingExpense.Text = _CapSales.TotalSellingExpense.ToString("F2");
            txtTotalShareSellingExpense.Text = _CapSales.TotalShareAmount.ToString("F2");
            txtShareSaleQty.Text = _CapSales.TotalShareSaleQty.ToString("N0");
            txtShareSaleProceeds.Text = _CapSales.TotalShareSaleProceeds.ToString("F2");
        }

        /// <summary>
        /// Shows the summary's values, with ownership to four decimals. The total expenses and gain
        /// or loss figures are read from the summary but are never set by PopulateToSummary.
        /// </summary>
        private void PopulateFromSummary()
        {
            txtOwnershipPercent.Text = _CapSummary.Ownership.ToString("F4");
            txtProceedsQtyShare.Text = _CapSummary.SaleProceedsQtyShare.ToString("N2");
            txtShareQtyReductionCost.Text = _CapSummary.ReductionQtyShare.ToString("F2");
            txtShareAmtProceeds.Text = _CapSummary.ShareAmountProceeds.ToString("F2");
            txtShareAmountReductionCost.Text = _CapSummary.ShareAmountReductionCost.ToString("F2");
            txtShareAmountSellingExpenses.Text = _CapSummary.ShareAmountSellingExpenses.ToString("F2");

            txtOwnershipPercent.Text = _CapSummary.Ownership.ToString("F4");
            txtProceedsQtyShare.Text = _CapSummary.SaleProceedsQtyShare.ToString("N2");
            txtShareQtyReductionCost.Text = _CapSummary.ReductionQtyShare.ToString("F2");
            txtShareAmtProceeds.Text = _CapSummary.ShareAmountProceeds.ToString("F2");
            txtShareAmountReductionCost.Text = _CapSummary.ShareAmountReductionCost.ToString("F2");
            txtShareAmountSellingExpenses.Text = _CapSummary.ShareAmountSellingExpenses.ToString("F2");
            txtShareAmountTotalExpenses.Text = _CapSummary.ShareAmountTotalExpenses.ToString("F2");
            txtShareAmountGainLoss.Text = _CapSummary.ShareAmountGainLoss.ToString("F2");
        }

        /// <summary>
        /// Copies ownership from the details and the share totals from capital cost and sales into
        /// the summary object. All four objects must already be loaded by GetOtherData.
        /// </summary>
        private void PopulateToSummary()
        {
            _CapSummary.Ownership = _Details.Ownership;
            _CapSummary.SaleProceedsQtyShare = _CapSales.TotalShareSaleQty;
            _CapSummary.ReductionQtyShare = _CapCost.TotalShareReductionQty;
            _CapSummary.ShareAmountProceeds = _CapSales.TotalShareSaleProceeds;
            _CapSummary.ShareAmountReductionCost = _CapCost.TotalShareReductionCost;
            _CapSummary.ShareAmountSellingExpenses = _CapSales.TotalShareAmount;
        }

        /// <summary>
        /// An ABN change is treated like any other field edit.
        /// </summary>
        private void txtABN2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }

        /// <summary>
        /// Limits each date picker's calendar to the profile's period. It relies on _Profile being
        /// loaded before the picker's Loaded event fires.
        /// </summary>
        private void dp_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DatePicker).DisplayDateStart = _Profile.StartDate;
            (sender as DatePicker).DisplayDateEnd = _Profile.EndDate;
        }

        /// <summary>
        /// Reformats a money field to two decimals when it loses focus, so "12.5" becomes "12.50".
        /// Text that will not parse is replaced by "0.00" and shown in red.
        /// </summary>
        private void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox f = sender as TextBox;
            decimal i = 0;
            f.Text.Replace(",", "");
            if (!decimal.TryParse(f.Text, out i))
            {
                f.Text = "0.00";
                f.Foreground = Brushes.Red;
            }
            else
            {
                f.Text = i.ToString("F2");
                f.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Reformats a percent field to four decimals, so "50" becomes "50.0000". Text that will
        /// not parse becomes "100.00" in red, and the range check then sees 0 and leaves it. A
        /// value above 100, such as "150", is reset to "100.00" with a tooltip explaining the
        /// limit.
        /// </summary>
        private void PercentField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox f = sender as TextBox;
            decimal i = 0;
            f.Text.Replace(",", "");
            if (!decimal.TryParse(f.Text, out i))
            {
                f.Text = "100.00";
                f.Foreground = Brushes.Red;
            }
            else
            {
                f.Text = i.ToString("F4");
                f.Foreground = Brushes.Black;
            }
            if (i > 100)
            {
                f.Text = "100.00";
                f.ToolTip = "Percentage must not be greater than 100";
                f.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// For a profile whose jurisdiction is "USA", hides the ABN and GST labels and inputs.
        /// Other jurisdictions keep their layout visibility.
        /// </summary>
        private void SetVisibility()
        {
            if (_Profile != null && _Profile.TaxJurisdiction == "USA")
            {
                lblABN.Visibility = Visibility.Collapsed;
                txtABN2.Visibility = Visibility.Collapsed;
                lblGST.Visibility = Visibility.Collapsed;
                comboGST.Visibility = Visibility.Collapsed;

            }
        }
    }
}
