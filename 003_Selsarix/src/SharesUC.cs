/*
 * A WPF user control for editing one profile's share holdings. A combo lists the saved holdings.
 * The selected holding is loaded into a details form and five linked workpapers: income, expenses,
 * capital cost, capital sales and capital summary. New, save, cancel and delete buttons create,
 * persist, discard or remove holdings. WPActivate must run first: it reads the profile id from the
 * parent's Tag, reads the license and fills the combo, which loads the first holding. Three shared
 * flags coordinate the handlers: _isSet blocks change handling during programmatic updates,
 * _IsDirty marks pending edits, and _isNew marks a holding whose linked workpapers do not exist
 * yet. Every editing action is gated on the license expiry not being before today.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;

namespace Selsarix {
    /// <summary>
    /// Interaction logic for SharesUC.xaml
    /// </summary>
    public partial class SharesUC : UserControl {
        /// <summary>
        /// Becomes true only when the body of WPActivate's try finishes, so later activations do
        /// nothing. If an exception escapes before then, the next activation tries again.
        /// </summary>
        private bool hasInitialised;

        /// <summary>
        /// Empty means no profile; GetData skips loading while it is empty.
        /// </summary>
        private string _ProfileID = "";
        private string _WorkpaperType = "Share";
        private Profile _Profile;
        /// <summary>
        /// While false, the change handlers, DataChanged, SaveData, btnSave_Click and
        /// comboSelect_SelectionChanged ignore events. Code clears it around programmatic writes to
        /// text boxes and the combo so those writes are not taken as user edits.
        /// </summary>
        private bool _isSet = true;
        /// <summary>
        /// Set by DataChanged when both mandatory fields have text, and by the DisplayName setter.
        /// Cleared when DataChanged finds a mandatory field blank, and at the end of a SaveData
        /// call that gets past its checks. Save, selection change and New only persist when it is
        /// true.
        /// </summary>
        private bool _IsDirty;
        /// <summary>
        /// Key for listing and checking holdings. It matches the delete key _WorkpaperType + "
        /// Details", since "Share" + " Details" gives "Share Details".
        /// </summary>
        private string _AssetDetails = "Share Details";
        private string _DisplayName = "";
        private string _OldDisplayName = "";
        /// <summary>
        /// The combo's ItemsSource is this table's DefaultView. Handlers read rows by the combo's
        /// SelectedIndex, so they rely on the view order matching the row order.
        /// </summary>
        DataTable dtSelectList = new DataTable();
        /// <summary>
        /// Combo index that Cancel restores. It is updated after filling the combo, after every
        /// selection change and when New is pressed.
        /// </summary>
        private int _oldIndex = -1;

        /// <summary>
        /// Its Expires date is compared with today to enable New, Delete and Save and every save
        /// path. It stays null until WPActivate runs.
        /// </summary>
        private TaxstarLicense lic;

        /// <summary>
        /// True from btnNew_Click until a successful first save or Cancel. While true, the linked
        /// workpaper objects still belong to the previously loaded holding.
        /// </summary>
        private bool _isNew;
        /// <summary>
        /// Share details of the shown holding; GetData replaces it, and btnNew_Click replaces it
        /// with an empty one.
        /// </summary>
        private Share _Details;
        /// <summary>
        /// The five linked objects are created only in GetOtherData, so they are null until some
        /// holding has been loaded.
        /// </summary>
        private ShareIncome _Income;
        private ShareExpense _Expenses;
        private CapitalCostBase _CapCost;
        private CapitalSalesBase _CapSales;
        private CapitalSummaryBase _CapSummary;

        /// <summary>
        /// Readonly id of underlying profile
        /// </summary>
        public string ProfileID {
            get { return _ProfileID; }
        }

        /// <summary>
        /// Displayname property (readwrite) determins the selected item
        /// </summary>
        public string DisplayName {
            get { return _DisplayName; }
            // Assigning the name from outside marks the form dirty, so the next save is not
            // skipped.
            set { _DisplayName = value; _IsDirty = true; }
        }

        /// <summary>
        /// Shares Constructor
        /// </summary>
        public SharesUC() {
            InitializeComponent();
        }

        /// <summary>
        /// Each tabbed page needs a <c>WPActivate()</c> such that when the tab control
        /// sets the active page, we can update the content
        /// of any controls (e.g. a datagridview or combobox)
        /// Why not use a Load or ActiveChanged event? Because Load is only
        /// called when the control is instantiated, and ActiveChanged
        /// does not work as you would expect.
        /// </summary>
        public void WPActivate() {
            // One-time setup: load the profile and license, fill the combo, and set button, field
            // and tab states from whether any holdings exist.
            if(!hasInitialised) {
                try {
                    _isSet = false;
                    // Tag will be set to the profileID that initiated this form
                    _ProfileID = (this.Parent.GetValue(TagProperty)).ToString();
                    _isSet = true;
                    if(_ProfileID != "") {
                        _Profile = new Profile(_ProfileID);
                        // The license is read before the combo is filled. Loading a holding
                        // changes text boxes, and ItemDataChanged reads lic.Expires before it
                        // checks _isSet.
                        lic = new TaxstarLicense();
                        lic.ReadLicense();
                        SetSelectionCombo();

                        //disable the crud buttons
                        btnSave.IsEnabled = false;
                        btnCancel.IsEnabled = false;
                        if(lic.Expires >= DateTime.Today.Date) { btnNew.IsEnabled = true; }
                        // With saved holdings the fields are editable and Delete follows the
                        // license. With none, the fields and the linked tabs stay disabled until a
                        // first holding is saved.
                        if(dtSelectList.Rows.Count > 0) {
                            EnableData();
                            if(lic.Expires >= DateTime.Today.Date) { btnDelete.IsEnabled = true; }
                        }
                        else {
                            btnDelete.IsEnabled = false;
                            DisableData();
                            DeactivateOtherTabs();
                        }

                    } else {
                        MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a "
                                    + _WorkpaperType + ".",
                                   "Load failed", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                    // Also set when the profile id is empty, so that error message appears only
                    // once.
                    hasInitialised = true;
                }
                catch(Exception ex) {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" +
                                        ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
        }

        /// <summary>
        /// read the record from the profile data and
        /// display in the form
        /// </summary>
        private void GetData() {
            // Text written while loading must not mark the form dirty, so _isSet stays false until
            // the load completes.
            _isSet = false;
            if(_ProfileID != "") {

                //get the record

                try {
                    // The profile id plus display name identify which stored holding is read.
                    _Details = new Share(_ProfileID, _DisplayName);
                    _Details.GetData();
                    // btnSave_Click compares against this to tell a rename from an unchanged name,
                    // and Cancel reloads it.
                    _OldDisplayName = _DisplayName;

                    // make sure any content is valid
                    ValidateInput();

                    // populate the form
                    SetDetailsData();

                    // get other tabs
                    GetOtherData();

                }
                catch(Exception ex) {
                    // Any failure is rewrapped as a severe data exception carrying the original
                    // source and message; UI handlers catch it and show the message.
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, ex.Source,
                        "Share getdata error", ex.Message);
                }
            }
            _isSet = true;
        }

        /// <summary>
        /// For the current _DisplayName, loads each linked workpaper, copies the details ownership
        /// into it, hooks its table's RowChanged and binds its grid. The summary comes last because
        /// PopulateToSummary reads the cost and sales totals and the details ownership. Each call
        /// creates new tables and hooks those, so handlers follow the holding now shown.
        /// </summary>
        private void GetOtherData() {
            try {
                // income
                _Income = new ShareIncome(_ProfileID, _DisplayName);
                _Income.GetData();
                // Ownership is assigned after GetData and before any total is read for display.
                _Income.Ownership = _Details.Ownership;
                _Income.ItemTable.RowChanged +=
                    new DataRowChangeEventHandler(IncomeTableRowChanged);
                // Binding to DefaultView means grid edits land in ItemTable and raise RowChanged,
                // which refreshes the totals.
                gridIncome.ItemsSource = _Income.ItemTable.DefaultView;
                // N2 gives group separators and two decimals, so 1234.5 shows as "1,234.50" in an
                // English culture.
                txtTotalUnfrankedDividend.Text = _Income.TotalUnfrankedDividend.ToString("N2");
                txtTotalFrankedDividend.Text = _Income.TotalFrankedDividend.ToString("N2");
                txtTotalFrankingCredit.Text = _Income.TotalFrankingCredit.ToString("N2");
                txtTotalTax.Text = _Income.TotalTax.ToString("N2");
                txtShareTotalUnfrankedDividend.Text = _Income.ShareTotalUnfrankedDividend.ToString("N2");
                txtShareTotalFrankedDividend.Text = _Income.ShareTotalFrankedDividend.ToString("N2");
                txtShareTotalFrankingCredit.Text = _Income.ShareTotalFrankingCredit.ToString("N2");
                txtShareTotalTax.Text = _Income.ShareTotalTax.ToString("N2");

                // expense
                _Expenses = new ShareExpense(_ProfileID, _DisplayName);
                _Expenses.GetData();
                _Expenses.Ownership = _Details.Ownership;
                _Expenses.ItemTable.RowChanged +=
                    new DataRowChangeEventHandler(ExpensesTableRowChanged);
                gridExpenses.ItemsSource = _Expenses.ItemTable.DefaultView;
                txtTotalAmountExpenses.Text = _Expenses.TotalAmount.ToString("N2");
                txtTotalShare.Text = _Expenses.TotalShareAmount.ToString("N2");

                _CapCost = new CapitalCostBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Cost");
                _CapCost.GetData();
                _CapCost.Ownership = _Details.Ownership;
                _CapCost.ItemTable.RowChanged +=
                    new DataRowChangeEventHandler(CapCostTableRowChanged);
                gridCapCost.ItemsSource = _CapCost.ItemTable.DefaultView;
                // DoTotals runs before SetCapCostTotals so the boxes show freshly computed totals;
                // sales does the same below.
                _CapCost.DoTotals();
                SetCapCostTotals();

                _CapSales = new CapitalSalesBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Sales");
                _CapSales.GetData();
                _CapSales.Ownership = _Details.Ownership;
                _CapSales.ItemTable.RowChanged +=
                    new DataRowChangeEventHandler(CapSalesTableRowChanged);
                gridCapSales.ItemsSource = _CapSales.ItemTable.DefaultView;
                _CapSales.DoTotals();
                SetCapSalesTotals();

                // The summary has no grid or RowChanged handler. PopulateToSummary feeds it from
                // cost, sales and details, and PopulateFromSummary shows its values.
                _CapSummary = new CapitalSummaryBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Summary");
                _CapSummary.GetData();

                // Push first, then read back, so the summary boxes reflect the figures just
                // loaded.
                PopulateToSummary();
                PopulateFromSummary();
            }
            catch(Exception ex) {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, ex.Source,
                    "Share getotherdata error", ex.Message);
            }
        }

        /// <summary>
        /// Populate the form with data held by the private member variables
        /// </summary>
        private void SetDetailsData() {
            // Only GetData calls this, with _isSet false, so the TextChanged events these writes
            // raise do not mark the form dirty.
            txtCode.Text = _Details.Code;
            txtOwner.Text = _Details.Owner;
            // Both ownership boxes show four decimals; 50 displays as "50.0000".
            txtOwnership.Text = _Details.Ownership.ToString("N4");
            txtOwnershipPercent.Text = _Details.Ownership.ToString("N4");
            txtShare.Text = _Details.Name;
            txtSRN.Text = _Details.SRN;

            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
        }

        /// <summary>
        /// Create a class based on the input entered
        /// </summary>
        private void SetClassDetailsData() {
            // Copies only the fields whose text differs from the details object.
            if(txtCode.Text != _Details.Code) { _Details.Code = txtCode.Text; }
            if(txtOwner.Text != _Details.Owner) { _Details.Owner = txtOwner.Text; }
            decimal tempDec;
            if(txtOwnership.Text != _Details.Ownership.ToString()) {
                // Unparseable ownership text falls back to 100. SaveData calls ValidateInput
                // first, which already rewrites unparseable text to "100.0000".
                if(!decimal.TryParse(txtOwnership.Text, out tempDec)) {
                    _Details.Ownership = 100;
                }
                else {
                    _Details.Ownership = tempDec;
                }
            }
            // A changed name or SRN pushes the rebuilt _DisplayName into the details and, for an
            // existing holding, into the linked objects.
            if(txtShare.Text != _Details.Name) { _Details.Name = txtShare.Text; SetDisplayName(); }
            if(txtSRN.Text != _Details.SRN) { _Details.SRN = txtSRN.Text; SetDisplayName(); }
        }

        /// <summary>
        /// setup the selection combo box
        /// </summary>
        private void SetSelectionCombo() {
            try {
                // Fetches the saved holdings for this profile under the "Share Details" key.
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            }
            catch(Exception e) {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, e.Source,
                    "Share setselection error", e.Message);
            }
            if(dtSelectList.Rows.Count > 0) {
                // there are some existing records
                _isSet = false;
                comboSelect.ItemsSource = dtSelectList.DefaultView;
                // set the selection to the first item by default
                comboSelect.SelectedIndex = 0;
                // The name is taken from row 0 to match index 0. For rows "Acme - X123" and "Beta
                // - Y9", "Acme - X123" is loaded.
                _DisplayName = dtSelectList.Rows[0]["DisplayName"].ToString();
                _isSet = true;
                try {
                    GetData();
                }
                catch(Exception e) {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, e.Source,
                        "Shares setselection error", e.Message);
                }
                EnableData();
            }
            else {
                // no existing records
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
            // Records 0 or -1 as the index Cancel restores.
            _oldIndex = comboSelect.SelectedIndex;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            
        }

        #region master events
        /// <summary>
        /// save the displayed data to the database
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e) {
            // Acts only with a valid license, no programmatic update in progress and pending
            // edits.
            if((lic.Expires >= DateTime.Today.Date) && (_isSet == true) && _IsDirty) {
                // setup the displayName
                if(_DisplayName != txtShare.Text + " - " + txtSRN.Text) {
                    _DisplayName = txtShare.Text + " - " + txtSRN.Text;
                }
                try {
                    // if the name doesn't already exist then save, otherwise do nothing
                    if(!(ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))) {
                        // save the data
                        int itemsDisplayIndex = -1; // default to nothing selected
                        // SaveData rebuilds the same name and writes the details. For an existing
                        // holding it also renames and writes the linked workpapers.
                        SaveData();
                        _OldDisplayName = _DisplayName;
                        // Existing holding: the list is reread so a rename appears. The holding is
                        // reselected with _isSet false so the selection handler neither saves nor
                        // reloads; the loop keeps the last matching row.
                        if(_isNew == false) {
                            // re-read combo so an existing holding shows its saved name
                            dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                            _isSet = false;
                            comboSelect.ItemsSource = dtSelectList.DefaultView;
                            for(int i = 0; i < dtSelectList.Rows.Count; i++) {
                                if(dtSelectList.Rows[i]["DisplayName"].ToString() == _DisplayName) {
                                    itemsDisplayIndex = i;
                                }
                            }
                            comboSelect.SelectedIndex = itemsDisplayIndex;
                            _isSet = true;
                        }
                        // check if this was a new record
                        if(_isNew == true) {
                            // re-read combo to display the item 
                            dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);

                            // find the index of the newly saved item from the list
                            for(int i = 0; i < dtSelectList.Rows.Count; i++) {
                                if(dtSelectList.Rows[i]["DisplayName"].ToString() == txtShare.Text + " - " + txtSRN.Text) {
                                    itemsDisplayIndex = i;
                                }
                            }

                            comboSelect.ItemsSource = dtSelectList.DefaultView;
                            comboSelect.IsEnabled = true;
                            comboSelect.SelectedIndex = itemsDisplayIndex;
                            // reset displayname
                            if(itemsDisplayIndex != -1) {
                                _DisplayName = dtSelectList.Rows[itemsDisplayIndex]["DisplayName"].ToString();
                            }
                            else {
                                _DisplayName = "";
                            }
                            // Creates the linked workpapers for the new name and hooks their
                            // tables. Then the tabs open, and _isNew is cleared last.
                            GetOtherData();
                            ActivateOtherTabs();
                            _isNew = false;
                        }
                    }
                    else {
                        // The existing name is rejected for a new holding or a real rename. The
                        // compare ignores case, so "acme - x123" against "Acme - X123" counts as
                        // unchanged and is saved.
                        if(_isNew == true || string.Compare(_DisplayName, _OldDisplayName, true) != 0) {
                            MessageBox.Show("The name chosen has been used for this profile. Please change the name and save again.",
                                "Save failed", MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                        else {
                            // trying to save name, but had not changed
                            SaveData();
                        }
                    }
                }
                catch(Exception ex) {
                    // Exceptions from SaveData, including wrapped data exceptions, end up in this
                    // message.
                    MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message,
                                    "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
        }

        /// <summary>
        /// Enables the five linked tabs at full opacity; DeactivateOtherTabs disables them at half
        /// opacity as a visual cue.
        /// </summary>
        private void ActivateOtherTabs() {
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

        private void DeactivateOtherTabs() {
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
        /// Create and save the class
        /// </summary>
        public void SaveData() {
            // Public entry point also used by the selection, New, Unload and Save handlers; it
            // repeats its own _isSet and license checks.
            if(_isSet == true) {
                if(lic.Expires >= DateTime.Today.Date) {
                    try {
                        // a share name and SRN are compulsory
                        if(txtShare.Text != "" & txtSRN.Text != ""
                            & _IsDirty == true & _isSet == true) {
                            // Ownership above 100 blocks the save. For "120", the box turns red,
                            // the message shows and the method returns with _IsDirty still true.
                            if(!ValidateInput()) {
                                MessageBox.Show("Shares: there are data input errors to be cleared before this can be saved.",
                                    "Input Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                                return;
                            }

                            // setup the displayName
                            if(_DisplayName != txtShare.Text + " - " + txtSRN.Text) {
                                _DisplayName = txtShare.Text + " - " + txtSRN.Text;
                            }

                            // create and save the details class
                            SetClassDetailsData();

                            // check if the class is new, if so display name will be modified
                            if(_isNew == false) {
                                // but if not new must adjust DisplayName
                                SetDisplayName();
                                PopulateToSummary();
                                PopulateFromSummary();
                            }

                            // Details are written first.
                            _Details.Save();

                            // do not save the displayName related items until it has a valid displayName
                            if(_isNew == false) {
                                // Linked workpapers are written only for an existing holding. A
                                // new holding gets them after btnSave_Click calls GetOtherData.
                                _Income.Save();
                                _Expenses.Save();
                                _CapCost.Save();
                                _CapSales.Save();
                                _CapSummary.Save();
                            }

                            // disable crud buttons
                            btnSave.IsEnabled = false;
                            btnCancel.IsEnabled = false;
                            if(lic.Expires >= DateTime.Today.Date) { btnNew.IsEnabled = true; }
                            if(lic.Expires >= DateTime.Today.Date) { btnDelete.IsEnabled = true; comboSelect.IsEnabled = true; }
                            // Dirty is cleared only here, after every write has succeeded.
                            _IsDirty = false;
                        }
                        else {
                            // The message shows only when name or SRN is blank.
                            if(txtShare.Text == "" | txtSRN.Text == "") {
                                MessageBox.Show("Mandatory data needs to be provided. Please complete share name and SRN code fields.",
                                    "Missing data", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                    catch(Exception ex) {
                        // Wraps any failure for the calling handler to report.
                        throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, ex.Source,
                            "Shares savedata error", ex.Message);
                    }
                }

            }
        }

        /// <summary>
        /// Set the displayname relevant properties
        /// </summary>
        private void SetDisplayName() {
            // The details always take the name. The linked objects are renamed only for an
            // existing holding, because during new mode they are either null or belong to another
            // holding.
            _Details.DisplayName = _DisplayName;
            if(_isNew == false) {
                _Income.DisplayName = _DisplayName;
                _Expenses.DisplayName = _DisplayName;
                _CapCost.DisplayName = _DisplayName;
                _CapSales.DisplayName = _DisplayName;
                _CapSummary.DisplayName = _DisplayName;
            }
        }

        /// <summary>
        /// clear the data from display on the form
        /// </summary>
        private void ClearData() {
            // With _isSet false, blanking the boxes does not mark the form dirty; ownership resets
            // to "100.0000".
            _isSet = false;
            txtShare.Text = "";
            txtOwner.Text = "";
            txtSRN.Text = "";
            txtCode.Text = "";
            txtOwnership.Text = "100.0000";
            _isSet = true;
        }

        /// <summary>
        /// Toggles only the five input boxes; callers set the combo, buttons and tabs themselves.
        /// </summary>
        private void EnableData() {
            txtShare.IsEnabled = true;
            txtOwner.IsEnabled = true;
            txtSRN.IsEnabled = true;
            txtCode.IsEnabled = true;
            txtOwnership.IsEnabled = true;
        }

        private void DisableData() {
            txtShare.IsEnabled = false;
            txtOwner.IsEnabled = false;
            txtSRN.IsEnabled = false;
            txtCode.IsEnabled = false;
            txtOwnership.IsEnabled = false;
        }

        /// <summary>
        /// Cancel the edit and do not save data.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // Drops edits by reloading the last loaded holding. In new mode, btnNew_Click stored
            // the previously shown holding's name in _OldDisplayName.
            ClearData();
            _DisplayName = _OldDisplayName;
            try {
                GetData();
            }
            catch(Exception ex) {
                MessageBox.Show("An error occurred reading the data. Message is:\n\n" +
                                ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            // New mode ends after the reload, so a restored selection is handled as an ordinary
            // holding.
            if(_isNew == true) {
                _isNew = false;
            }
            // disable the CRUD buttons
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            if(lic.Expires >= DateTime.Today.Date) { btnNew.IsEnabled = true; }

            // restore the combo selection
            if(comboSelect.Items.Count > 0) {
                // Setting the same index raises no SelectionChanged. A different index makes the
                // selection handler load that holding, since _isNew is now false.
                comboSelect.SelectedIndex = _oldIndex;
                comboSelect.IsEnabled = true;
            }
            else {
                comboSelect.SelectedIndex = -1;
                comboSelect.IsEnabled = false;
            }
            // Tabs, Delete and the fields follow whether any holding is selected after the
            // restore.
            if(comboSelect.SelectedIndex != -1) {
                ActivateOtherTabs();
                if(lic.Expires >= DateTime.Today.Date) { btnDelete.IsEnabled = true; }
                EnableData();
            }
            else {
                DeactivateOtherTabs();
                btnDelete.IsEnabled = false;
                DisableData();
            }
        }

        /// <summary>
        /// Data changed handler to validate text input and sense a change
        /// </summary>
        private void ItemDataChanged(object sender, TextChangedEventArgs e) {
            // The sender is cast to TextBox, so this handler must be attached only to text boxes.
            // Edits are ignored entirely once the license has expired.
            if(lic.Expires >= DateTime.Today.Date) {
                // only validate the mandatory name fields
                if(((TextBox)sender).Name == "txtShare" | ((TextBox)sender).Name == "txtSRN") {
                    DataHelper.ValidateString(sender);
                }
                DataChanged();
            }
        }

        private void DataChanged() {
            // Ignores programmatic writes. Both mandatory fields filled enables Save and Cancel,
            // disables New and marks dirty. A blank field reddens both labels and clears dirty, so
            // btnSave_Click then does nothing even if Save stays enabled.
            if(_isSet == true) {
                if(lic.Expires >= DateTime.Today.Date) {
                    // toggle save buttons if entry ok.
                    if(txtShare.Text != "" & txtSRN.Text != "") {
                        btnSave.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        btnNew.IsEnabled = false;
                        lblShareName.Foreground = Brushes.Black;
                        lblSRN.Foreground = Brushes.Black;

                        _IsDirty = true;
                    }
                    else {
                        // highlight missing fields
                        lblShareName.Foreground = Brushes.Red;
                        lblSRN.Foreground = Brushes.Red;
                        _IsDirty = false;
                    }
                }
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e) {
            // Leaving the page saves pending edits. SaveData itself checks dirty and the mandatory
            // fields, so an untouched form writes nothing.
            if(lic.Expires >= DateTime.Today.Date) {
                try {
                    SaveData();
                }
                catch(Exception ex) {
                    MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message,
                        "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
        }

        #endregion
        #region datagridevents
        private void gridIncome_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        private void gridExpense_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        private void gridCapCost_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        private void gridCapSales_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        #endregion

        #region combosaveevents

        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Skipped in new mode and during programmatic updates; _oldIndex below is still
            // updated in every case.
            if(_isNew == false && _isSet == true) {
                // save if changes have been made
                if(lic.Expires >= DateTime.Today.Date && _IsDirty == true) {
                    try {
                        SaveData();
                    }
                    catch(Exception ex) {
                        MessageBox.Show("An error occurred saving the data. Message is:\n\n" +
                            ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }

                _isSet = false;
                if(comboSelect.SelectedIndex != -1) {
                    //the Row property returns a DataRow object that contains the data for this DataRow
                    DataRow dr = ((DataRowView)comboSelect.SelectedItem).Row;
                    // The name comes from the table row at the combo's index, the same position
                    // SetSelectionCombo relies on.
                    _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    _isSet = true;
                    try {
                        // GetData clears _isSet again while loading and restores it when done.
                        GetData();
                    }
                    catch(Exception ex) {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" +
                                        ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                    EnableData();
                    if(lic.Expires >= DateTime.Today.Date) {
                        btnNew.IsEnabled = true;
                        btnDelete.IsEnabled = true;
                    }
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                else {
                    //blank out the data
                    ClearData();
                    DisableData();
                    _DisplayName = "";
                    if(lic.Expires >= DateTime.Today.Date) {
                        btnNew.IsEnabled = true;
                    }
                    btnSave.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                _isSet = true;
            }
            // Kept current even for programmatic changes, so Cancel restores the latest selection.
            _oldIndex = comboSelect.SelectedIndex;
        }  // comboselect event


        #endregion
        #region juicyfruity

        /// <summary>
        /// Select the Details tab and focus on the share field and
        /// disable the list until the item is saved or canceled.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e) {
            // Starts a blank holding. Pending edits to the current one are saved, its index and
            // name are remembered for Cancel, and the combo and linked tabs are locked until the
            // new holding is saved or cancelled.
            if(lic.Expires >= DateTime.Today.Date && _isSet == true) {
                try {
                    //save any current data. btnSave will only be available
                    //if user has made any new entries
                    if(_IsDirty == true) {
                        SaveData();
                    }
                    _oldIndex = comboSelect.SelectedIndex;
                    _isNew = true;
                    comboSelect.IsEnabled = false;
                    ClearData();
                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";
                    DeactivateOtherTabs();
                    //  create an empty class
                    _Details = new Share(_ProfileID);
                    _Details.GetData();   // and set the isnew flag
                    EnableData();
                    tabDetails.Focus();
                    Keyboard.Focus(txtShare);
                    // Save stays disabled until DataChanged sees both mandatory fields filled.
                    if(lic.Expires >= DateTime.Today.Date) { btnCancel.IsEnabled = true; }
                    btnNew.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
                catch(Exception ex) {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" +
                                    ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
        }

        /// <summary>
        /// event handler fired when a datatable row is changed
        /// marks the data as changed and recalculates totals
        /// </summary>
        private void IncomeTableRowChanged(object sender, DataRowChangeEventArgs e) {
            // Enables Save and runs DataChanged, which marks dirty only when name and SRN are
            // filled. Totals refresh even during programmatic updates.
            DataRow row = e.Row;
            // mark the data as dirty, thus enabling save on the form
            if((_isSet == true) && (lic.Expires >= DateTime.Today.Date)) {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalUnfrankedDividend.Text = _Income.TotalUnfrankedDividend.ToString("N2");
            txtTotalFrankedDividend.Text = _Income.TotalFrankedDividend.ToString("N2");
            txtTotalFrankingCredit.Text = _Income.TotalFrankingCredit.ToString("N2");
            txtTotalTax.Text = _Income.TotalTax.ToString("N2");
            txtShareTotalUnfrankedDividend.Text = _Income.ShareTotalUnfrankedDividend.ToString("N2");
            txtShareTotalFrankedDividend.Text = _Income.ShareTotalFrankedDividend.ToString("N2");
            txtShareTotalFrankingCredit.Text = _Income.ShareTotalFrankingCredit.ToString("N2");
            txtShareTotalTax.Text = _Income.ShareTotalTax.ToString("N2");
        }

        /// <summary>
        /// event handler fired when a datatable row is changed
        /// marks the data as changed and recalculates totals
        /// </summary>
        private void ExpensesTableRowChanged(object sender, DataRowChangeEventArgs e) {
            // Same pattern for expenses: save state follows DataChanged, and both totals are
            // refreshed on every row change.
            DataRow row = e.Row;
            // mark the data as dirty, thus enabling save on the form
            if((_isSet == true) && (lic.Expires >= DateTime.Today.Date)) {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalAmountExpenses.Text = _Expenses.TotalAmount.ToString("N2");
            txtTotalShare.Text = _Expenses.TotalShareAmount.ToString("N2");
        }

        /// <summary>
        /// button click event
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e) {
            string displayName = "";
            // Only a selected, already saved holding can be deleted, and only after an OK
            // confirmation, which is the dialog default.
            if(comboSelect.SelectedIndex != -1) {
                if(_isNew == false) {
                    //the Row property returns a DataRow object that contains the data for this DataRow
                    DataRow dr = ((DataRowView)comboSelect.SelectedItem).Row;
                    displayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    if(MessageBox.Show("Confirm delete " + _WorkpaperType + " " + displayName +
                                        ". Care - this cannot be reversed.",
                        "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK)
                        == MessageBoxResult.OK) {
                        try {
                            // delete the details
                            if(!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", displayName))) {
                                MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            else if(!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Income", displayName))) {
                                MessageBox.Show("Unable to delete " + _WorkpaperType + " Income", "Delete Item Failed",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            else if(!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Expenses", displayName))) {
                                MessageBox.Show("Unable to delete " + _WorkpaperType + " Expenses", "Delete Item Failed",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            else if(!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Sales", displayName))) {
                                MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Sales", "Delete Item Failed",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            else if(!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Cost", displayName))) {
                                MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Cost", "Delete Item Failed",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            else if(!(ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Summary", displayName))) {
                                MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Summary", "Delete Item Failed",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            else {
                                // Runs only when all six deletes succeed. It reloads the list and
                                // selects the first remaining holding, or locks the form when none
                                // remain.
                                SetSelectionCombo();    // refresh the combobox
                            }
                        }
                        catch(Exception ex) {
                            MessageBox.Show("An error occurred deleting the data. Message is:\n\n" +
                            ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Besides save state and the cost totals, the summary is recomputed (push, then read back)
        /// so its figures reflect the edited row; the sales handler does the same.
        /// </summary>
        private void CapCostTableRowChanged(object sender, DataRowChangeEventArgs e) {
            DataRow row = e.Row;
            // mark the data as dirty, thus enabling save on the form
            if((_isSet == true) && (lic.Expires >= DateTime.Today.Date)) {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            SetCapCostTotals();
            PopulateToSummary();
            PopulateFromSummary();
        }

        private void CapSalesTableRowChanged(object sender, DataRowChangeEventArgs e) {
            DataRow row = e.Row;
            // mark the data as dirty, thus enabling save on the form
            if((_isSet == true) && (lic.Expires >= DateTime.Today.Date)) {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            SetCapSalesTotals();
            PopulateToSummary();
            PopulateFromSummary();
        }

        private void SetCapCostTotals() {
            // Quantities use N0 and costs use F2, so 1500 shows as "1,500" and 1234.5 as
            // "1234.50". The share columns use N2 for quantities.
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

        private void SetCapSalesTotals() {
            txtTotalSaleQty.Text = _CapSales.TotalSaleQty.ToString("N0");
            txtTotalSaleProceeds.Text = _CapSales.TotalSaleProceeds.ToString("F2");
            txtTotalSellingExpense.Text = _CapSales.TotalSellingExpense.ToString("F2");
            // The selling-expense share shown comes from the sales object's TotalShareAmount.
            txtTotalShareSellingExpense.Text = _CapSales.TotalShareAmount.ToString("F2");
            txtShareSaleQty.Text = _CapSales.TotalShareSaleQty.ToString("N0");
            txtShareSaleProceeds.Text = _CapSales.TotalShareSaleProceeds.ToString("F2");
        }

        private void PopulateFromSummary() {
            // Ownership shows with four decimals (50 gives "50.0000"). Total expenses and
            // gain/loss are read from the summary and are never set by PopulateToSummary.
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

        private void PopulateToSummary() {
            // Feeds the summary from the details ownership and the share totals of cost and sales.
            // It needs all three linked objects, so it can run only after GetOtherData.
            _CapSummary.Ownership = _Details.Ownership;
            _CapSummary.SaleProceedsQtyShare = _CapSales.TotalShareSaleQty;
            _CapSummary.ReductionQtyShare = _CapCost.TotalShareReductionQty;
            _CapSummary.ShareAmountProceeds = _CapSales.TotalShareSaleProceeds;
            _CapSummary.ShareAmountReductionCost = _CapCost.TotalShareReductionCost;
            _CapSummary.ShareAmountSellingExpenses = _CapSales.TotalShareAmount;
        }

        /// <summary>
        /// restrict the date picker to the period of the profile
        /// </summary>
        private void dp_Loaded(object sender, RoutedEventArgs e) {
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateStart = _Profile.StartDate;
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateEnd = _Profile.EndDate;
        }

        private bool ValidateInput() {
            // Returns false only when ownership exceeds 100, and rewrites the box to four decimals
            // either way.
            bool canSave = true;
            decimal ownership = 100;
            //
            // check there are no nulls
            //
            if(!decimal.TryParse(txtOwnership.Text, out ownership)) {
                txtOwnership.Text = 100.ToString("N4");
            }
            else {
                txtOwnership.Text = ownership.ToString("N4");
            }
            //
            // check the percentage of ownership is <= 100
            //
            if(ownership > 100) {
                txtOwnership.Foreground = Brushes.Red;
                txtOwnership.ToolTip = "Percentage must not be greater than 100";
                canSave = false;
            }
            else {
                txtOwnership.Foreground = Brushes.Black;
                txtOwnership.ToolTip = "";
            }
            //
            return canSave;
        }

        private void DecimalField_LostFocus(object sender, RoutedEventArgs e) {
            TextBox senderBox = sender as TextBox;
            decimal tempDec = 0;
            senderBox.Text.Replace(",", "");
            // With the default number style, TryParse accepts group separators under the current
            // culture, so "1,234.5" becomes "1234.50" in an English culture. Unparseable text
            // becomes "0.00" in red.
            if(!decimal.TryParse(senderBox.Text, out tempDec)) {
                senderBox.Text = "0.00";
                senderBox.Foreground = Brushes.Red;
            }
            else {
                {
                    senderBox.Text = tempDec.ToString("F2");
                    senderBox.Foreground = Brushes.Black;
                }
            }
        }

        private void PercentField_LostFocus(object sender, RoutedEventArgs e) {
            TextBox senderBox = sender as TextBox;
            decimal tempDec = 0;
            senderBox.Text.Replace(",", "");
            // Unparseable text becomes "100.00" in red, and TryParse leaves tempDec at 0. Parsed
            // text is shown with four decimals, so "45" becomes "45.0000".
            if(!decimal.TryParse(senderBox.Text, out tempDec)) {
                senderBox.Text = "100.00";
                senderBox.Foreground = Brushes.Red;
            }
            else {
                senderBox.Text = tempDec.ToString("F4");
                senderBox.Foreground = Brushes.Black;
            }
            // Values above 100 are clamped in the text: "150" becomes "100.00" in red with an
            // explanatory tooltip.
            if(tempDec > 100) {
                senderBox.Text = "100.00";
                senderBox.ToolTip = "Percentage must not be greater than 100";
                senderBox.Foreground = Brushes.Red;
            }
        }
        #endregion
    }
}
