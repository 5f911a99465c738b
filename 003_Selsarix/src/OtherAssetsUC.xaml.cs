/*
 * Manages the list of "other asset" records that belong to one profile: a combo box names each
 * record, and picking one loads its details, capital cost rows, capital sales rows and a capital
 * summary into text boxes and grids. Setup runs WPActivate, then SetSelectionCombo, then GetData,
 * then GetOtherData. User edits go through DataChanged, which marks the record dirty and enables
 * Save and Cancel. SaveData writes the details and, for records that were already saved, the three
 * capital objects. The _isSet flag is turned off while the code fills controls itself, so change
 * handlers don't treat that as a user edit. Every path that enables writing is gated on the
 * license expiry date.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for OtherAssetsUC.xaml
    /// </summary>
    public partial class OtherAssetsUC : UserControl
    {
        /// <summary>
        /// Makes WPActivate's setup run only on its first call; later activations do nothing.
        /// </summary>
        bool hasInitialised;
        /// <summary>
        /// Empty until WPActivate reads it from the parent's Tag; there is no setter.
        /// </summary>
        public string ProfileID
        {
            get { return _ProfileID; }
        }

        private string _ProfileID = "";
        private Profile _Profile;
        /// <summary>
        /// Prefix for the data item names, e.g. "OtherAssets Capital Cost" and "OtherAssets
        /// Income", used when loading and deleting.
        /// </summary>
        private string _WorkpaperType = "OtherAssets";
        /// <summary>
        /// True when changes come from the user. It is set false around code that fills controls or
        /// changes the combo selection, so DataChanged, the selection handler, SaveData and the
        /// Save button skip their work during that time.
        /// </summary>
        private bool _isSet = true;
        /// <summary>
        /// Key for the record list and the existence check. It equals _WorkpaperType + " Details",
        /// the first group removed by btnDelete_Click.
        /// </summary>
        string _AssetDetails = "OtherAssets Details";
        private string _DisplayName = "";
        /// <summary>
        /// Name of the record last loaded. Cancel reloads it, and btnSave_Click compares against it
        /// to tell a rename of the same record from a clash with another one.
        /// </summary>
        private string _OldDisplayName = "";
        /// <summary>
        /// Set by DataChanged only when the name box is non-empty, and cleared only at the end of a
        /// successful SaveData. A value still true after SaveData means the save stopped early.
        /// </summary>
        private bool _IsDirty;
        TaxstarLicense lic;
        /// <summary>
        /// True from the New click until a save or cancel. While it is set, _CapCost, _CapSales and
        /// _CapSummary still hold the previously loaded record, so they are neither renamed nor
        /// saved.
        /// </summary>
        private bool _isNew;
        /// <summary>
        /// Rows with a DisplayName column. The code indexes it with comboSelect.SelectedIndex, so
        /// it relies on the combo showing the rows in the same order as the table.
        /// </summary>
        DataTable dtSelectList = new DataTable();
        /// <summary>
        /// Combo index that Cancel returns to. It is updated after every selection change and
        /// before a New.
        /// </summary>
        private int _oldIndex = -1;
        private OtherAsset _Details;
        private CapitalCostBase _CapCost;
        private CapitalSalesBase _CapSales;
        private CapitalSummaryBase _CapSummary;

        public OtherAssetsUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the profile ID from the parent's Tag, so the control must already be placed in a
        /// parent. It then loads the profile, the license and the record list. Button states follow
        /// from whether the license is still valid (a license that expires today still counts) and
        /// whether any records exist.
        /// </summary>
        public void WPActivate()
        {
            if (!hasInitialised)
            {
                _isSet = false;

                _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString();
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
                        // Load errors are shown rather than rethrown, so setup still goes on to
                        // set the buttons.
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;

                    if (lic.Expires >= DateTime.Today.Date)
                        btnNew.IsEnabled = true;

                    if (dtSelectList.Rows.Count > 0)
                    {
                        EnableData();

                        if (lic.Expires >= DateTime.Today.Date)
                            btnDelete.IsEnabled = true;
                    }
                    else
                    {
                        // With no records there is nothing to show in the capital tabs, so they
                        // are dimmed and the fields are locked until New is used.
                        DeactivateOtherTabs();
                        DisableData();
                        btnDelete.IsEnabled = false;
                    }
                }
                else
                    MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".",
                        "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);

                hasInitialised = true;
            }
        }

        /// <summary>
        /// Loads the record named by _DisplayName and remembers that name as the old name. It then
        /// fills the detail controls and loads the capital data. _isSet stays false the whole time,
        /// so TextChanged events from filling the boxes don't mark the record dirty. On failure the
        /// flag is restored before the wrapped exception is thrown.
        /// </summary>
        private void GetData()
        {
            _isSet = false;
            if (_ProfileID != "")
            {
                try
                {
                    _Details = new OtherAsset(_ProfileID, _DisplayName);
                    _Details.GetData();
                    _OldDisplayName = _DisplayName;
                    ValidateInput();
                    SetDetailsData();
                    GetOtherData();
                }
                catch (Exception ex)
                {
                    _isSet = true;
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ERR, ex.Source, "GetData", ex.Message);
                }
            }
            _isSet = true;
        }

        /// <summary>
        /// For cost and then sales, it loads the object and copies the ownership from the details,
        /// so share figures use the current percentage. It subscribes to row changes, binds the
        /// grid and shows the totals. The summary is loaded last because PopulateToSummary reads
        /// totals from both of the other objects.
        /// </summary>
        private void GetOtherData()
        {
            try
            {
                _CapCost = new CapitalCostBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Cost");
                _CapCost.GetData();
                _CapCost.Ownership = _Details.Ownership;
                // Keeps totals and the summary current as the user edits grid rows.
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
                // Pushes the current share figures into the summary first, then shows all the
                // summary values, including the ones PopulateToSummary does not set.
                PopulateToSummary();
                PopulateFromSummary();
            }
            catch (Exception e)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ERR, e.Source, "OtherAssets getotherdata error", e.Message);
            }
        }

        /// <summary>
        /// Ownership appears in two boxes, both formatted "N4", so 50 shows as "50.0000".
        /// </summary>
        private void SetDetailsData()
        {
            txtName.Text = _Details.Name;
            txtDescription.Text = _Details.Description;
            txtOwner.Text = _Details.Owner;
            txtOwnership.Text = _Details.Ownership.ToString("N4");
            txtOwnershipPercent.Text = _Details.Ownership.ToString("N4");
            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
        }

        /// <summary>
        /// Copies only the fields whose text differs from the record. A name change also passes the
        /// display name on through SetDisplayName.
        /// </summary>
        private void SetClassDetailsData()
        {
            if (txtName.Text != _Details.Name)
            {
                _Details.Name = txtName.Text;
                SetDisplayName();
            }

            if (txtDescription.Text != _Details.Description)
                _Details.Description = txtDescription.Text;

            if (txtOwner.Text != _Details.Owner)
                _Details.Owner = txtOwner.Text;

            // The text is "N4"-formatted while this compares it with the unformatted ToString, so
            // it often re-parses an unchanged value. Text that won't parse leaves Ownership as it
            // was.
            if (txtOwnership.Text != _Details.Ownership.ToString())
            {
                decimal decOwn = 100;
                if (decimal.TryParse(txtOwnership.Text, out decOwn))
                    _Details.Ownership = decOwn;
            }

        }

        /// <summary>
        /// Reloads the record list. If there are rows, it selects the first and loads it directly,
        /// because _isSet is false while ItemsSource and SelectedIndex change, so the selection
        /// handler does nothing then. If there are none, it clears the selection and locks the
        /// form. It is used at activation and after a delete.
        /// </summary>
        private void SetSelectionCombo()
        {
            try
            {
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            }
            catch (Exception e)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ERR, e.Source, "OtherAssets set selection error", e.Message);
            }

            if (dtSelectList.Rows.Count > 0)
            {
                _isSet = false;
                comboSelect.ItemsSource = dtSelectList.DefaultView;
                comboSelect.SelectedIndex = 0;
                _DisplayName = dtSelectList.Rows[0]["DisplayName"].ToString();
                _isSet = true;

                try
                {
                    GetData();
                }
                catch (Exception e)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ERR, e.Source, "OtherAssets set selection error", e.Message);
                }

                EnableData();
            }
            else
            {
                _isSet = false;
                _DisplayName = "";
                _OldDisplayName = "";
                comboSelect.ItemsSource = dtSelectList.DefaultView;
                comboSelect.SelectedIndex = -1;
                comboSelect.IsEnabled = false;
                DisableData();
                DeactivateOtherTabs();
                btnDelete.IsEnabled = false;
                _isSet = true;
            }
            // Ends up 0 when records exist and -1 when none do.
            _oldIndex = comboSelect.SelectedIndex;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs only for user-driven clicks with a valid license and unsaved edits. The name box
        /// becomes the display name. A name not yet stored is saved, and a new record is then
        /// located in the reloaded list. A name already stored is accepted only when it belongs to
        /// this same record.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_isSet)
            {
                if ((lic.Expires >= DateTime.Today.Date) && _IsDirty)
                {
                    if (_DisplayName != txtName.Text)
                    {
                        _DisplayName = txtName.Text;
                    }

                    try
                    {
                        if (!(ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName)))
                        {
                            int newIndex = -1;
                            int i;
                            SaveData();
                            // SaveData leaves _IsDirty set when validation fails or the name is
                            // empty, so nothing after this runs.
                            if (_IsDirty)
                                return;
                            _OldDisplayName = _DisplayName;
                            if (!_isNew && comboSelect.SelectedIndex != -1)
                                dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"] = _DisplayName;

                            if (_isNew)
                            {
                                // Reloads the list so the new record appears, then finds its row
                                // by name. If several rows match, the last one wins; if none
                                // match, newIndex stays -1 and the display name becomes "".
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                                for (i = 0; i < dtSelectList.Rows.Count; i++)
                                {
                                    if (dtSelectList.Rows[i]["DisplayName"].ToString() == txtName.Text)
                                        newIndex = i;
                                }

                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                comboSelect.IsEnabled = true;
                                // This raises comboSelect_SelectionChanged, but _isNew is still
                                // true, so the handler only records _oldIndex instead of
                                // reloading.
                                comboSelect.SelectedIndex = newIndex;
                                if (newIndex != -1)
                                    _DisplayName = dtSelectList.Rows[newIndex]["DisplayName"].ToString();
                                else
                                    _DisplayName = "";
                                // Capital data for the new name is loaded only now that its
                                // details exist. _isNew is cleared afterwards so later saves
                                // include the capital objects.
                                GetOtherData();
                                ActivateOtherTabs();
                                _isNew = false;
                            }
                        }
                        else
                        {
                            // The lookup ignores case, so a change of case alone still finds this record.
                            if (_isNew || string.Compare(_DisplayName, _OldDisplayName, true) != 0)
                            {
                                MessageBox.Show("The name chosen has been used for this profile. Please change the name and save again.", "Save failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                                SaveData();                            
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

            }
        }

        /// <summary>
        /// The capital tabs are usable only while a saved record is selected.
        /// </summary>
        private void ActivateOtherTabs()
        {
            tabCapCost.IsEnabled = true;
            tabCapSale.IsEnabled = true;
            tabCapGains.IsEnabled = true;
            tabCapCost.Opacity = 1;
            tabCapSale.Opacity = 1;
            tabCapGains.Opacity = 1;
        }

        /// <summary>
        /// Half opacity marks the tabs as unavailable.
        /// </summary>
        private void DeactivateOtherTabs()
        {
            tabCapCost.IsEnabled = false;
            tabCapSale.IsEnabled = false;
            tabCapGains.IsEnabled = false;
            tabCapCost.Opacity = 0.5;
            tabCapSale.Opacity = 0.5;
            tabCapGains.Opacity = 0.5;
        }

        /// <summary>
        /// Called by Save, by a combo change, by New and on unload. It does nothing when _isSet is
        /// false or the license has expired. It validates, copies the controls into _Details and,
        /// for existing records, passes the name and ownership to the capital objects. It then
        /// recomputes their totals, refreshes the summary, and saves the details before the capital
        /// objects. Errors are rethrown as TXDataException for callers to report.
        /// </summary>
        public void SaveData()
        {
            if (_isSet)
            {
                if (lic.Expires >= DateTime.Today.Date)
                {
                    try
                    {
                        // Uses the non-short-circuit &, so both conditions are evaluated. An empty
                        // name or a clean record goes to the warning branch.
                        if ((txtName.Text != "") & _IsDirty)
                        {
                            if (!ValidateInput())
                            {
                                MessageBox.Show("Other Asset: there are data input errors to be cleared before this can be saved.", "Input Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            if (_DisplayName != txtName.Text)
                            {
                                _DisplayName = txtName.Text;
                            }

                            SetClassDetailsData();
                            if (!_isNew)
                            {
                                // Called every time for existing records, so the capital objects
                                // carry _DisplayName even when the name text did not change.
                                SetDisplayName();
                                _CapCost.Ownership = _Details.Ownership;
                                _CapCost.DoTotals();
                                SetCapCostTotals();
                                _CapSales.Ownership = _Details.Ownership;
                                _CapSales.DoTotals();
                                SetCapSalesTotals();
                                PopulateToSummary();
                                PopulateFromSummary();
                            }
                            _Details.Save();
                            if (!_isNew)
                            {
                                _CapCost.Save();
                                _CapSales.Save();
                                _CapSummary.Save();
                            }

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
                            if (_isSet)
                                MessageBox.Show("Mandatory data needs to be provided. Please complete name field.", "Missing data", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ERR, e.Source, "OtherAssets savedata error", e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// For a new record only _Details is renamed, because the capital objects still belong to
        /// the record shown before New.
        /// </summary>
        private void SetDisplayName()
        {
            _Details.DisplayName = _DisplayName;
            if (!_isNew)
            {
                _CapCost.DisplayName = _DisplayName;
                _CapSales.DisplayName = _DisplayName;
                _CapSummary.DisplayName = _DisplayName;
            }
        }

        /// <summary>
        /// Ownership resets to "100.0000". _isSet is false meanwhile, so these TextChanged events
        /// don't mark the form dirty.
        /// </summary>
        private void ClearData()
        {
            _isSet = false;
            txtName.Text = "";
            txtOwner.Text = "";
            txtDescription.Text = "";
            txtOwnership.Text = "100.0000";

            _isSet = true;

        }

        private void EnableData()
        {
            txtName.IsEnabled = true;
            txtOwner.IsEnabled = true;
            txtDescription.IsEnabled = true;
            txtOwnership.IsEnabled = true;
        }

        private void DisableData()
        {
            txtName.IsEnabled = false;
            txtOwner.IsEnabled = false;
            txtDescription.IsEnabled = false;
            txtOwnership.IsEnabled = false;
        }

        /// <summary>
        /// Discards edits by reloading _OldDisplayName. After New, that holds the name shown before
        /// New was clicked, so Cancel returns to that record. The combo index is then restored, and
        /// fields and tabs are enabled only if a record ends up selected.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)

        {
            ClearData();

            _DisplayName = _OldDisplayName;

            try
            {
                GetData();
            }
            catch (Exception de)
            {
                MessageBox.Show("An error occurred reading the data. Message is: " + de.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (_isNew)
            {
                _isNew = false;
            }

            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;

            if (lic.Expires >= DateTime.Today.Date)
                btnNew.IsEnabled = true;

            // Restoring SelectedIndex fires the selection handler only if the index actually
            // changes.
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

                if (lic.Expires >= DateTime.Today.Date)
                    btnDelete.IsEnabled = true;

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
        /// TextChanged handler for the detail boxes. Only the name box is passed to
        /// DataHelper.ValidateString before the change is recorded.
        /// </summary>
        private void ItemDataChanged(System.Object sender, TextChangedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (((TextBox)sender).Name == "txtName")
                {
                    DataHelper.ValidateString(sender);
                }
                DataChanged();
            }
        }

        /// <summary>
        /// A non-empty name enables Save and Cancel, disables New and marks the record dirty. An
        /// empty name turns the label red and clears the dirty flag, so a nameless record is never
        /// written.
        /// </summary>
        private void DataChanged()
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (_isSet)
                {
                    if (txtName.Text != "")
                    {
                        btnSave.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        btnNew.IsEnabled = false;
                        lblName.Foreground = System.Windows.Media.Brushes.Black;
                        _IsDirty = true;
                    }
                    else
                    {
                        lblName.Foreground = System.Windows.Media.Brushes.Red;
                        _IsDirty = false;
                    }
                }
            }
        }

        #region general menu and toolbar events

        /// <summary>
        /// Tries to save on unload, and shows any failure instead of rethrowing it.
        /// </summary>
        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    SaveData();
                }
                catch (Exception de)
                {
                    MessageBox.Show("An error occurred saving the data. Message is: " + de.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion

        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // check if the change has come from ui activity, if so save the particulars before new sheet loads
            if (!_isNew && _isSet)
            {
                // SaveData still sees the previous record's text in the boxes, so the pending
                // edits are saved under the old record before the new one loads.
                if ((lic.Expires >= DateTime.Today.Date) && _IsDirty)
                {
                    try
                    {
                        SaveData();
                    }
                    catch (Exception de)
                    {
                        MessageBox.Show("An error occurred selecting the data. Message is: " + de.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                // Stops the TextChanged events raised while the next record loads from marking it
                // dirty.
                _isSet = false;

                if (comboSelect.SelectedIndex != -1)
                {
                    DataRow dr = (comboSelect.SelectedItem as DataRowView).Row;
                    // The name is read from dtSelectList by the combo index, which relies on both
                    // having the same row order.
                    _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    _isSet = true;

                    try
                    {
                        GetData();
                    }
                    catch (Exception de)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is: " + de.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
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
                    // Clearing the selection leaves the fields empty and locked, with only New
                    // available.
                    ClearData();
                    DisableData();
                    _DisplayName = "";
                    if (lic.Expires >= DateTime.Today.Date)
                        btnNew.IsEnabled = true;
                    btnSave.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                _isSet = true;
            }
            // Recorded even while _isNew is set, so it tracks programmatic selections too.
            _oldIndex = comboSelect.SelectedIndex;
        }

        /// <summary>
        /// Saves pending edits first and remembers the current index and name for Cancel. It then
        /// clears the fields and creates a blank record from the profile ID alone. The combo, tabs,
        /// Delete and Save stay disabled until the user types a name.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if ((lic.Expires >= DateTime.Today.Date) && _isSet)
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
                    ClearData();
                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";
                    DeactivateOtherTabs();
                    // Replaces _Details only. The capital objects keep the previous record until
                    // the new one is saved.
                    _Details = new OtherAsset(_ProfileID);
                    _Details.GetData();
                    EnableData();
                    tabDetails.Focus();
                    Keyboard.Focus(txtName);
                    if (lic.Expires >= DateTime.Today.Date)
                        btnCancel.IsEnabled = true;
                    btnNew.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
                catch (Exception de)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + de.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void gridCapSales_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void gridCapCost_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Works only on a saved, selected record after OK is confirmed. It deletes six item groups
        /// for the name in this order: Details, Income, Expenses, Capital Sales, Capital Cost,
        /// Capital Summary. It stops at the first one that reports failure, and groups already
        /// deleted stay deleted. Only a full success reloads the list, which then selects the first
        /// remaining record or locks the form.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string displayName = "";
            if ((comboSelect.SelectedIndex != -1) & (!_isNew))
            {
                DataRow dr = (comboSelect.SelectedItem as DataRowView).Row;
                displayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                if (MessageBox.Show("Confirm delete " + _WorkpaperType + " " + displayName + ". Care - this cannot be reversed.",
                "Confirmation"
                , MessageBoxButton.OKCancel
                , MessageBoxImage.Warning
                , MessageBoxResult.OK) == MessageBoxResult.OK)
                {

                    try
                    {
                        if (!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", displayName)))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Income", displayName)))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Income", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Expenses", displayName)))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Expenses", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Sales", displayName)))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Sales", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Cost", displayName)))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Cost", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Summary", displayName)))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Summary", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            SetSelectionCombo();
                        }
                    }
                    catch (Exception de)
                    {
                        MessageBox.Show("An error occurred deleting the data. Message is: " + de.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the form dirty only for user edits with a valid license. The cost totals and the
        /// summary are refreshed on every row change, including changes made while _isSet is false.
        /// </summary>
        private void CapCostTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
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
        /// Same as the cost handler, but for sales rows.
        /// </summary>
        private void CapSalesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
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
        /// Whole quantities use "N0" with group separators, so 1500 shows as "1,500". Amounts use
        /// "F2" without separators, so 2500.5 shows as "2500.50". Share quantities use "N2" because
        /// they can be fractional.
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
        /// Quantities use "N0" and amounts use "F2", as in the cost totals.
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
        /// Total expenses and gain/loss are read from the summary object. PopulateToSummary does
        /// not set either of them.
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
        /// Copies the ownership and share totals into the summary. The cost and sales totals must
        /// already be current, which is why callers run DoTotals or the totals display first.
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
        /// Limits each date picker to the profile's start and end dates. It reads _Profile, which
        /// is set in WPActivate.
        /// </summary>
        private void dp_Loaded(object sender, RoutedEventArgs e)
        {
            var datePicker = (Microsoft.Windows.Controls.DatePicker)sender;

            datePicker.DisplayDateStart = _Profile.StartDate;

            datePicker.DisplayDateEnd = _Profile.EndDate;
        }

        /// <summary>
        /// Rewrites the ownership text as "N4". Unparsable text becomes "100.0000" and passes,
        /// because a failed TryParse leaves dec at 0. Values over 100 are flagged, so "150" becomes
        /// "150.0000", turns red and returns false. Negative values are not checked.
        /// </summary>
        private bool ValidateInput()
        {
            decimal dec = 100;
            bool valid = true;

            if (!decimal.TryParse(txtOwnership.Text, out dec))
                txtOwnership.Text = (100).ToString("N4");
            else
                txtOwnership.Text = dec.ToString("N4");

            if (dec > 100)
            {
                txtOwnership.Foreground = Brushes.Red;
                txtOwnership.ToolTip = "Percentage must not be greater than 100";
                valid = false;
            }
            else
            {
                txtOwnership.Foreground = Brushes.Black;
                txtOwnership.ToolTip = "";
            }

            return valid;
        }

        /// <summary>
        /// Text that won't parse becomes "0.00" in red. Valid text becomes two decimals, so "12.5"
        /// shows as "12.50".
        /// </summary>
        private void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            var txtbox = sender as TextBox;
            decimal dec = 0;

            txtbox.Text.Replace(",", "");

            if (!decimal.TryParse(txtbox.Text, out dec))
            {
                txtbox.Text = "0.00";
                txtbox.Foreground = Brushes.Red;
            }
            else
            {
                txtbox.Text = dec.ToString("F2");
                txtbox.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Text that won't parse becomes "100.00" in red. Valid text becomes four decimals. Values
        /// over 100 are reset to "100.00" with a red tooltip, so "120" becomes "100.00".
        /// </summary>
        private void PercentField_LostFocus(object sender, RoutedEventArgs e)
        {
            var txtbox = sender as TextBox;
            decimal dec = 0;

            txtbox.Text.Replace(",", "");
            if (!decimal.TryParse(txtbox.Text, out dec))
            {
                txtbox.Text = "100.00";
                txtbox.Foreground = Brushes.Red;
            }
            else
            {
                txtbox.Text = dec.ToString("F4");
                txtbox.Foreground = Brushes.Black;
            }
            if (dec > 100)
            {
                txtbox.Text = "100.00";
                txtbox.ToolTip = "Percentage must not be greater than 100";
                txtbox.Foreground = Brushes.Red;
            }
        }
    }
}
