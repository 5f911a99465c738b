/*
 * Hosts the editor for the vehicle records stored under one profile: a details form, a log grid
 * and an expense grid, with a combo box that selects which record is shown. WPActivate runs once
 * and reads the profile id and the license. It then calls SetSelectionCombo, which loads the first
 * record through GetData and GetOtherData. Control and grid edits go through DataChanged, which
 * sets _IsDirty and enables Save and Cancel. SaveData then copies the form into the Vehicle object
 * through SetClassDetailsData and persists it. _isSet is cleared while code fills controls itself
 * so the change handlers ignore those edits, and _isNew marks a record that has never been saved.
 * Most editing actions run only while the license expiry date is today or later.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Windows.Controls;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for VehicleUC.xaml
    /// </summary>
    public partial class VehicleUC : System.Windows.Controls.UserControl
    {
        #region Private Fields
        /// <summary>
        /// Set at the end of WPActivate so the load sequence runs on the first call only; later
        /// calls do nothing.
        /// </summary>
        private bool hasInitialised = false;
        /// <summary>
        /// Supplies StartDate and EndDate, which ClearData uses as default dates and dp_Loaded uses
        /// to limit both date pickers.
        /// </summary>
        private Profile _Profile;
        /// <summary>
        /// Stays empty until WPActivate reads it from the parent's Tag; WPActivate and GetData load
        /// nothing while it is empty.
        /// </summary>
        private string _ProfileID = "";
        /// <summary>
        /// Used in messages and, with the suffixes " Details", " Income" and " Expenses", as the
        /// item groups that btnDelete_Click removes.
        /// </summary>
        private string _WorkpaperType = "Vehicle";
        /// <summary>
        /// DataChanged sets this when name and registration are both filled and clears it when
        /// either is empty; a successful SaveData clears it. Save, selection change and New persist
        /// edits only while it is true.
        /// </summary>
        private bool _IsDirty = false;
        private TaxstarLicense lic;
        /// <summary>
        /// True from btnNew_Click until the first successful save or Cancel. While it is true,
        /// SaveData and SetDisplayName leave _Log and _Expenses alone, and
        /// comboSelect_SelectionChanged only records the index.
        /// </summary>
        private bool _isNew = false;
        /// <summary>
        /// Cleared while code writes to controls, so the TextChanged and SelectionChanged handlers
        /// that reach DataChanged do not mark the form dirty. It is set back to true afterwards.
        /// </summary>
        private bool _isSet = true;
        /// <summary>
        /// The item group used to list records and check for existing names; its value equals
        /// _WorkpaperType + " Details", the first group btnDelete_Click deletes.
        /// </summary>
        private string _AssetDetails = "Vehicle Details";
        /// <summary>
        /// The key of the current record. When saving it is built as name + " - " + registration,
        /// e.g. "Ute - ABC123". It is empty when nothing is selected or the record is new.
        /// </summary>
        private string _DisplayName = "";
        /// <summary>
        /// The key that Cancel reloads: the record loaded by the last GetData, or the record shown
        /// before New was pressed.
        /// </summary>
        private string _OldDisplayName = "";
        /// <summary>
        /// Rows carrying a DisplayName column, bound through DefaultView to comboSelect, so a combo
        /// index is used directly as a row index.
        /// </summary>
        private DataTable dtSelectList = new DataTable();
        /// <summary>
        /// The combo index before the latest change or New; Cancel restores the selection from it.
        /// </summary>
        private int _oldIndex = -1;
        /// <summary>
        /// The three data objects for the current record, built from the same profile id and
        /// display name; GetOtherData replaces _Log and _Expenses on every load.
        /// </summary>
        private Vehicle _Details;
        private VehicleLog _Log;
        private VehicleExpense _Expenses;
        #endregion
        #region Public Properties

        /// <summary>
        /// Read-only; empty until WPActivate has read the parent's Tag.
        /// </summary>
        public string ProfileID
        {
            get { return _ProfileID; }
        }

        public string DisplayName
        {
            get { return _DisplayName; }
            // Unlike DataChanged, this setter marks the form dirty without checking that name and
            // registration are filled.
            set 
            { 
                _DisplayName = value;
                _IsDirty = true;
            }
        }
        #endregion                
        #region Constructor
        public VehicleUC()
        {
            InitializeComponent();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// The caller must have placed the control in a parent whose Tag holds the profile id. Only
        /// the first call does any work.
        /// </summary>
        public void WPActivate()
        {
            if (!hasInitialised)
            {
                _isSet = false;
                try
                {
                    // A missing parent or Tag throws here; the message is shown, _ProfileID stays
                    // empty, and the load-failed message below follows.
                    _ProfileID = this.Parent.GetValue(Control.TagProperty).ToString();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred reading the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                _isSet = true;

                if (_ProfileID != "")
                {
                    try
                    {
                        // The profile is loaded before SetSelectionCombo because ClearData and
                        // dp_Loaded read its dates. The license is read before the button logic
                        // below, which tests lic.Expires.
                        _Profile = new Profile(_ProfileID);
                        lic = new TaxstarLicense();
                        lic.ReadLicense();
                        SetSelectionCombo();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred reading the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    // The comparison includes today, so a license that expires today still enables
                    // editing.
                    if (lic.Expires >= DateTime.Today.Date)
                        btnNew.IsEnabled = true;
                    // dtSelectList starts as an empty table, so if SetSelectionCombo threw before
                    // replacing it, the form is disabled here.
                    if(dtSelectList.Rows.Count >0)
                    {
                        EnableData();
                        if (lic.Expires >= DateTime.Today.Date)
                            btnDelete.IsEnabled = true;
                    }
                    else
                    {
                        btnDelete.IsEnabled = false;
                        DisableData();
                        DeactivateOtherTabs();
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                hasInitialised = true;
            }
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// Loads the record named by _DisplayName into the form and the grids. _isSet is cleared so
        /// the TextChanged events raised by SetDetailsData do not mark the form dirty.
        /// _OldDisplayName is updated here, which makes this record the one Cancel returns to. Any
        /// failure is rethrown as a Critical TXDataException for the caller to show.
        /// </summary>
        private void GetData()
        {
            
                _isSet = false;
            if (_ProfileID != "")
            {
                try
                {
                    _Details = new Vehicle(_ProfileID, _DisplayName);
                    _Details.GetData();
                    _OldDisplayName = _DisplayName;
                    SetDetailsData();
                    GetOtherData();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "Vehicle getdata error", ex.Message);
                }
            }
            _isSet = true;
        }
        /// <summary>
        /// Must run after _Details is loaded, because Ownership is copied from it to the expenses
        /// object. Fresh log and expense objects are built for the current key, their tables are
        /// bound to the grids, and the totals are shown.
        /// </summary>
        private void GetOtherData()
        {
            try
            {
                _Log = new VehicleLog(_ProfileID, _DisplayName);
                _Log.GetData();
                // The handler is attached to each newly loaded table, so grid edits raise
                // RowChanged, enable saving and refresh the distance total.
                _Log.ItemTable.RowChanged += new DataRowChangeEventHandler(LogTableRowChanged);
                gridLog.ItemsSource = _Log.ItemTable.DefaultView;
                // Totals use N2 (e.g. 1234.5 shows as "1,234.50" under a culture that groups with
                // commas); the odometer and distance fields use N1.
                txtTotalDistance.Text = _Log.TotalDistance.ToString("N2");
                _Expenses = new VehicleExpense(_ProfileID, _DisplayName);
                _Expenses.GetData();
                _Expenses.Ownership = _Details.Ownership;
                _Expenses.ItemTable.RowChanged += new DataRowChangeEventHandler(ExpensesTableRowChanged);
                gridExpenses.ItemsSource = _Expenses.ItemTable.DefaultView;
                txtTotalAmountPaid.Text = _Expenses.TotalAmount.ToString("N2");
            }
            catch (Exception ex)
            {

                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "Vehicle getotherdata error", ex.Message);
            }
        }
        /// <summary>
        /// Copies _Details into the controls. Each assignment raises the change handlers, so
        /// callers clear _isSet first.
        /// </summary>
        private void SetDetailsData()
        {
           
            txtName.Text = _Details.Name;
            txtBusinessDistance.Text = _Details.BusinessDistance.ToString("N1");
            txtCapacity.Text = _Details.Capacity;
            txtClosingOdo.Text = _Details.ClosingOdo.ToString("N1");
            txtDistance.Text = _Details.Distance.ToString("N1");
            // Index 0 of comboFullYear is the "Yes" item and index 1 is "No". Setting the index
            // also runs comboFullYear_SelectionChanged, which sets txtFullYear and the disposal
            // date's visibility the same way.
            if (_Details.FullYear)
            {
                txtFullYear.Text = "Yes";
                comboFullYear.SelectedIndex = 0;
                dpDateDisposal.Visibility = System.Windows.Visibility.Hidden;
                lblDateDisposal.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                txtFullYear.Text = "No";
                comboFullYear.SelectedIndex = 1;
                dpDateDisposal.Visibility = System.Windows.Visibility.Visible;
                lblDateDisposal.Visibility = System.Windows.Visibility.Visible;
            }

            // DisplayDate is set as well as SelectedDate so the calendar opens on the stored month
            // rather than the current one.
            dpPurchased.SelectedDate = _Details.DatePurchased;
            dpPurchased.DisplayDate = _Details.DatePurchased;
            dpDateDisposal.SelectedDate = _Details.DateDisposal;
            dpDateDisposal.DisplayDate = _Details.DateDisposal;
            txtModel.Text = _Details.Model;
            txtNotes.Text = _Details.Notes;
            txtOpeningOdo.Text = _Details.OpeningOdo.ToString("N1");
            txtPurchaseAmount.Text = _Details.PurchaseAmount.ToString("N2");
            txtRegistration.Text = _Details.Registration;
            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
            
        }
        /// <summary>
        /// Copies the form back into _Details, the reverse of SetDetailsData. Any number that does
        /// not parse is stored as 0, so "abc" in the opening odometer saves 0. decimal.TryParse
        /// accepts group separators, so the "12,345.6" text written by N1 parses back.
        /// </summary>
        private void SetClassDetailsData()
        {
            // SaveData has already rebuilt _DisplayName before calling here, so a changed name
            // pushes the new key to the data objects through SetDisplayName.
            if (txtName.Text != _Details.Name)
            {
                _Details.Name = txtName.Text;
                SetDisplayName();
            }
            _Details.Capacity = txtCapacity.Text;
            decimal d;
            if (!decimal.TryParse(txtOpeningOdo.Text, out d))
            {
                _Details.OpeningOdo = 0;
            }
            else
            {
                _Details.OpeningOdo = d;
            }
            if (!decimal.TryParse(txtClosingOdo.Text, out d))
            {
                _Details.ClosingOdo = 0;
            }
            else
            {
                _Details.ClosingOdo = d;
            }
            if (!decimal.TryParse(txtDistance.Text, out d))
            {
                _Details.Distance = 0;
            }
            else
            {
                _Details.Distance = d;
            }
            if (!decimal.TryParse(txtBusinessDistance.Text, out d))
            {
                _Details.BusinessDistance = 0;
            }
            else
            {
                _Details.BusinessDistance = d;
            }
            _Details.Model = txtModel.Text;
            _Details.Notes = txtNotes.Text;
            // Anything other than "Yes", including an empty box, stores FullYear as false.
            if (txtFullYear.Text == "Yes")
            {
                _Details.FullYear = true;
            }
            else
            {
                _Details.FullYear = false;
            }
            // SelectedDate is nullable, and .Value on null throws InvalidOperationException, which
            // is rethrown as a Warning. If only the disposal date is null, DatePurchased has
            // already been assigned. SaveData's catch wraps the exception again as Critical.
            try
            {
                _Details.DatePurchased = dpPurchased.SelectedDate.Value;
                _Details.DateDisposal = dpDateDisposal.SelectedDate.Value;
            }
            catch (InvalidOperationException ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Vehicle setclass error", ex.Message);
            }

            if (!decimal.TryParse(txtPurchaseAmount.Text, out d))
            {
                _Details.PurchaseAmount = 0;
            }
            else
            {
                _Details.PurchaseAmount = d;
            }                        
            _Details.Registration = txtRegistration.Text;
        }
        /// <summary>
        /// Reloads the record list. If there are rows, it selects and loads the first one;
        /// otherwise it empties and disables the editor. Called from WPActivate and after a delete.
        /// </summary>
        private void SetSelectionCombo()
        {
            try
            {
                //For later use when multiple items can be saved for each profile
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "Vehicle setselection error", ex.Message);
            }
            if (dtSelectList.Rows.Count > 0)
            {
                // With _isSet false, setting ItemsSource and SelectedIndex makes
                // comboSelect_SelectionChanged skip saving and loading; row 0 is then loaded
                // explicitly through GetData.
                _isSet = false;
                comboSelect.ItemsSource = dtSelectList.DefaultView;
                comboSelect.SelectedIndex = 0;
                _DisplayName = dtSelectList.Rows[0]["DisplayName"].ToString();
                _isSet = true;
                try
                {
                    GetData();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "Vehicle setselection error", ex.Message);
                }
                EnableData();
            }
            else
            {
                // With no records, the key and the Cancel target are both empty, and the combo,
                // editors, tabs and Delete are disabled until New is pressed.
                _isSet = false;
                _DisplayName = "";
                _OldDisplayName = _DisplayName;
                comboSelect.SelectedIndex = -1;
                comboSelect.IsEnabled = false;
                DisableData();
                DeactivateOtherTabs();
                btnDelete.IsEnabled = false;
                _isSet = true;
            }
            // Records 0 when rows exist and -1 otherwise.
            _oldIndex = comboSelect.SelectedIndex;
        }
      
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

     
        /// <summary>
        /// Builds the key from name and registration and checks whether the profile already holds
        /// it. If it does not, the record is saved, and a new record is then located in the
        /// reloaded list. If it does, a new record is refused and an existing record is saved in
        /// place. Errors are shown as a message rather than rethrown.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {   
            int index;
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (_isSet & _IsDirty)
                {
                    // E.g. name "Ute" and registration "ABC123" give "Ute - ABC123".
                    if (_DisplayName != txtName.Text + " - " + txtRegistration.Text)
                    {
                        _DisplayName = txtName.Text + " - " +  txtRegistration.Text;
                    }
                    try
                    {
                        if (!ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))
                        {
                            index = -1;
                            // SaveData tests _IsDirty and the name again and uses the same key
                            // format, so _DisplayName is unchanged by it here.
                            SaveData();
                            _OldDisplayName = _DisplayName;
                            if (_isNew)
                            {
                                //For later use when multiple items can be saved for each profile
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                                // Searches the reloaded list for the new key; with duplicates the
                                // last match wins, and index stays -1 if there is none.
                                for (int x = 0; x < dtSelectList.Rows.Count; x++)
                                {
                                    if (dtSelectList.Rows[x]["DisplayName"].ToString() == txtName.Text + " - " + txtRegistration.Text)
                                    {
                                        index = x;
                                    }
                                }
                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                comboSelect.IsEnabled = true;
                                // _isNew is still true here, so the SelectionChanged handler only
                                // records this index instead of saving and reloading.
                                comboSelect.SelectedIndex = index;
                                if (index != -1)
                                {
                                    _DisplayName = dtSelectList.Rows[index]["DisplayName"].ToString();
                                }
                                else
                                {
                                    _DisplayName = "";
                                }
                                // Only now are log and expense objects created for the new key,
                                // because while _isNew was true they still held the previous
                                // record's data.
                                GetOtherData();
                                ActivateOtherTabs();
                                _isNew = false;
                            }
                        }
                        else
                        {
                            // The key already exists: for a new record that is a name clash, while
                            // for an existing record with unchanged name and registration it is
                            // the record itself.
                            if (_isNew)
                                System.Windows.MessageBox.Show("The name chosen has been used for this profile. Please change the name and save again.", "Save failed", MessageBoxButton.OK, MessageBoxImage.Hand);
                            else
                                SaveData();
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred saving the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Tabs are shown at full opacity when enabled and at half opacity by DeactivateOtherTabs.
        /// </summary>
        private void ActivateOtherTabs()
        {
            tabLog.IsEnabled = true;
            tabExpenses.IsEnabled = true;
            tabLog.Opacity = 1;
            tabExpenses.Opacity = 1;
        }
        private void DeactivateOtherTabs()
        {
            tabLog.IsEnabled = false;
            tabExpenses.IsEnabled = false;
            tabLog.Opacity = 0.5;
            tabExpenses.Opacity = 0.5;
        }
        /// <summary>
        /// Public entry that persists the current form. It runs only while _isSet is true, the
        /// license is valid, the name is filled and the form is dirty. It rebuilds the key, copies
        /// the form, renames and saves the data objects, and resets the buttons. Any failure is
        /// rethrown as a Critical TXDataException, so each caller shows its own message.
        /// </summary>
        public void SaveData()
        {
            {
                if (_isSet)
                {

                    if (lic.Expires >= DateTime.Today.Date)
                    {

                        try
                        {
                            if (txtName.Text != "" & _IsDirty)
                            {
                                if (_DisplayName != txtName.Text + " - " + txtRegistration.Text)
                                {
                                    _DisplayName = txtName.Text + " - " + txtRegistration.Text;
                                }
                                SetClassDetailsData();
                                // For an existing record the key is pushed to all three objects
                                // before saving, so a change of name or registration renames the
                                // log and expenses too.
                                if (!_isNew)
                                    SetDisplayName();
                                _Details.Save();
                                // A new record saves only its details; btnSave_Click creates its
                                // log and expenses afterwards through GetOtherData.
                                if (!_isNew)
                                {
                                    _Log.Save();
                                    _Expenses.Save();
                                }
                                btnSave.IsEnabled = false;
                                btnCancel.IsEnabled = false;
                                if (lic.Expires >= DateTime.Today.Date)
                                {
                                    btnNew.IsEnabled = true;
                                    btnDelete.IsEnabled = true;
                                    comboSelect.IsEnabled = true;
                                }
                                // Cleared last, so an exception in any save above leaves the form
                                // dirty and the buttons unchanged.
                                _IsDirty = false;
                            }
                            else
                            {
                                if (_isSet)
                                {
                                    System.Windows.MessageBox.Show("Mandatory data needs to be provided. Please complete name and registration fields.", "Missing data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "Vehicle savedata error", ex.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pushes _DisplayName to the data objects. For a new record only _Details is updated,
        /// because _Log and _Expenses still belong to the record shown before New.
        /// </summary>
        private void SetDisplayName()
        {
            _Details.DisplayName = _DisplayName;
            if (!_isNew)
            {
                _Log.DisplayName = _DisplayName;
                _Expenses.DisplayName = _DisplayName;
            }
        }
        /// <summary>
        /// Resets the details editors to defaults with _isSet false so the form is not marked
        /// dirty. Dates default to the profile's start and end, and the numeric fields to "0.0".
        /// </summary>
        private void ClearData()
        {
            _isSet = false;
			txtName.Text = "";
            txtModel.Text = "";
            txtCapacity.Text = "";
            txtRegistration.Text = "";
            dpPurchased.SelectedDate = _Profile.StartDate;
            dpPurchased.DisplayDate = _Profile.StartDate;
            txtPurchaseAmount.Text = "";
            txtFullYear.Text = "";
            // Index -1 runs comboFullYear_SelectionChanged, which replaces the empty txtFullYear
            // just set with "No", so after ClearData FullYear reads as "No".
            comboFullYear.SelectedIndex = -1;
            dpDateDisposal.SelectedDate = _Profile.EndDate;
            dpDateDisposal.DisplayDate = _Profile.EndDate;
            dpDateDisposal.Visibility = System.Windows.Visibility.Visible;
            lblDateDisposal.Visibility = System.Windows.Visibility.Visible;
            txtOpeningOdo.Text = "0.0";
            txtClosingOdo.Text = "0.0";
            txtBusinessDistance.Text = "0.0";
            txtDistance.Text = "0.0";
            txtNotes.Text = "";
            txtTotalDistance.Text = "0.0";
            _isSet = true;
            
        }
        /// <summary>
        /// Turns on the same controls that DisableData turns off; the date pickers also get a black
        /// foreground, the reverse of the grey used when disabled.
        /// </summary>
        private void EnableData()
        {
            txtName.IsEnabled = true;
            txtModel.IsEnabled = true;
            txtCapacity.IsEnabled = true;
            txtRegistration.IsEnabled = true;
            dpPurchased.IsEnabled = true;
            txtPurchaseAmount.IsEnabled = true;
            txtFullYear.IsEnabled = true;
            comboFullYear.IsEnabled = true;
            dpDateDisposal.IsEnabled = true;
            txtOpeningOdo.IsEnabled = true;
            txtClosingOdo.IsEnabled = true;
            txtBusinessDistance.IsEnabled = true;
            txtDistance.IsEnabled = true;
            txtNotes.IsEnabled = true;
            txtTotalDistance.IsEnabled = true;
            dpDateDisposal.Foreground = Brushes.Black;
            dpPurchased.Foreground = Brushes.Black;            
            
        }
        private void DisableData()
        {
            txtName.IsEnabled = false;
            txtModel.IsEnabled = false;
            txtCapacity.IsEnabled = false;
            txtRegistration.IsEnabled = false;
            dpPurchased.IsEnabled = false;
            txtPurchaseAmount.IsEnabled = false;
            txtFullYear.IsEnabled = false;
            comboFullYear.IsEnabled = false;
            dpDateDisposal.IsEnabled = false;
            txtOpeningOdo.IsEnabled = false;
            txtClosingOdo.IsEnabled = false;
            txtBusinessDistance.IsEnabled = false;
            txtDistance.IsEnabled = false;
            txtNotes.IsEnabled = false;
            txtTotalDistance.IsEnabled = false;
            dpDateDisposal.Foreground = Brushes.Gray;
            dpPurchased.Foreground = Brushes.Gray;
        }

        /// <summary>
        /// Discards edits by clearing the form and reloading _OldDisplayName from the store. It
        /// then leaves new mode, restores the previous combo index, and enables or disables the
        /// editor according to whether a row ends up selected.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClearData();
            _DisplayName = _OldDisplayName;
            
            try
            {
                // GetData reloads the log and expense grids too, so uncommitted grid edits are
                // discarded as well.
                GetData();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred reading the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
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
            if (comboSelect.Items.Count > 0)
            {
                // If _oldIndex differs from the current index, comboSelect_SelectionChanged runs
                // now with _isNew false and loads that row.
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
        /// Shared TextChanged handler for the details text boxes. Name and registration are also
        /// passed to DataHelper.ValidateString before DataChanged.
        /// </summary>
        private void ItemDataChanged(object sender, TextChangedEventArgs e)
        {
            
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (((TextBox)sender).Name == "txtName" || ((TextBox)sender).Name == "txtRegistration")
                    Selsarix.DataHelper.ValidateString(sender);
                DataChanged();
            }
        }
        /// <summary>
        /// Respond to changes to opening and closing odometers
        /// </summary>
        /// <remarks>
        /// Added 11/10/2017 to make Distance = Closing odo - Opening Odo
        /// </remarks>
        private void OdoDataChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps Distance equal to closing minus opening, with text that does not parse
            // counting as 0. E.g. opening "12,000.0" and closing "12,350.5" give "350.5"; an empty
            // closing value gives "-12,000.0".
            if (lic.Expires >= DateTime.Today.Date)
            {
                decimal oo;
                decimal co;
                oo = 0;
                co = 0;
                if (!decimal.TryParse(txtOpeningOdo.Text, out oo))
                {
                    oo = 0;
                }
                if (!decimal.TryParse(txtClosingOdo.Text, out co))
                {
                    co = 0;
                }
                txtDistance.Text = (co - oo).ToString("N1");
                DataChanged();
            }
        }

        /// <summary>
        /// Marks the form dirty only when name and registration are both non-empty; otherwise the
        /// label of each empty field turns red and the dirty flag is cleared. Nothing changes while
        /// _isSet is false.
        /// </summary>
        private void DataChanged()
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (_isSet)
                {
                    if (txtName.Text != "" & txtRegistration.Text != "")
                    {
                        btnSave.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        btnNew.IsEnabled = false;
                        // The labels turn black again only once both fields are filled.
                        lblMake.Foreground = Brushes.Black;
                        lblRegistration.Foreground = Brushes.Black;
                        _IsDirty = true;
                    }
                    else
                    {
                        if (txtName.Text == "")
                            lblMake.Foreground = Brushes.Red;
                        if (txtRegistration.Text == "")
                            lblRegistration.Foreground = Brushes.Red;
                        _IsDirty = false;
                    }
                }
            }
        }
               
        /// <summary>
        /// Persists pending edits when the control is unloaded; SaveData's exceptions are shown
        /// rather than rethrown.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    SaveData();
                }

                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred saving the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        /// <summary>
        /// Switches the editor to the chosen row. It does nothing while a new record is open or
        /// while _isSet is false, which is when code changes the selection. Pending edits are saved
        /// first and the selected row is then loaded. _oldIndex is updated in every case.
        /// </summary>
        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isNew)
            {
                if (_isSet)
                {
                    if (lic.Expires >= DateTime.Today.Date)
                        if (_IsDirty)
                        {
                            try
                            {
                                SaveData();
                            }
                            catch (Exception ex)
                            {
                                System.Windows.MessageBox.Show("An error occurred saving the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                        }
                    // Cleared so that clearing or loading the form below does not mark it dirty;
                    // it is set to true before GetData, which clears and restores it itself.
                    _isSet = false;
                    if (comboSelect.SelectedIndex != -1)
                    {
                        // Uses the combo index as a row index, which matches dtSelectList's row
                        // order while its DefaultView is unsorted.
                        _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                        _isSet = true;                                               
                        try
                        {
                            GetData();
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show("An error occurred reading the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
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
                        // No selection left: the form is emptied and locked, and only New stays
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
            }
            _oldIndex = comboSelect.SelectedIndex;
        }
        /// <summary>
        /// Saves pending edits, then opens a blank record: the combo, tabs and Delete are locked
        /// and an empty Vehicle is built from the profile id alone. Save stays disabled until
        /// DataChanged sees both name and registration.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                try
                {   
                    if (_IsDirty)
                        SaveData();
                    // Remembered so that Cancel can restore the selection the user left.
                    _oldIndex = comboSelect.SelectedIndex;
                    _isNew = true;
                    comboSelect.IsEnabled = false;
                    ClearData();
                    // The key shown before New becomes the Cancel target, and _DisplayName empties
                    // until the first save builds a key.
                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";
                    DeactivateOtherTabs();
                    _Details = new Vehicle(_ProfileID);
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
                    btnSave.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred reading the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        /// <summary>
        /// The distance total is refreshed on every row change, including those made during
        /// loading; saving is enabled only when _isSet is true and the license is valid.
        /// </summary>
        private void LogTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalDistance.Text = _Log.TotalDistance.ToString("N2");
        }
        /// <summary>
        /// Same as LogTableRowChanged, for the expense grid and the amount-paid total.
        /// </summary>
        private void ExpensesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalAmountPaid.Text = _Expenses.TotalAmount.ToString("N2");
        }
        /// <summary>
        /// After confirmation, deletes the selected record's item groups in turn, stopping at the
        /// first one that returns false. When all succeed, SetSelectionCombo reloads the list and
        /// shows the first remaining record, or an empty editor if none remain.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string displayName = "";
            if (comboSelect.SelectedIndex != -1)
            {
                displayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                if (System.Windows.MessageBox.Show("Confirm delete " + _WorkpaperType + " " + displayName + ". Care - this cannot be reversed.", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    try
                    {                                                 
                        // Each delete must return true before the next is tried, so a failure
                        // leaves the later groups in the store.
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", displayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Income", displayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Log", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Expenses", displayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Expenses", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            SetSelectionCombo();
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred deleting the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }
        private void gridVehicleExpenses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        private void gridLog_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// A date change counts as an edit just as a text change does.
        /// </summary>
        private void dpDateDisposal_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DataChanged();

        }

        private void dpPurchased_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// Limits the navigable range of both date pickers to the profile period; this uses
        /// _Profile, which WPActivate loads.
        /// </summary>
        private void dp_Loaded(object sender, RoutedEventArgs e)
        {

            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateStart = _Profile.StartDate;
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateEnd = _Profile.EndDate;

        }

        #endregion

        /// <summary>
        /// Copies the chosen item's content ("Yes" or "No") into txtFullYear, treating no selection
        /// as "No". It hides the disposal date for a full year and shows it otherwise, then reports
        /// the change through DataChanged, which ignores it while _isSet is false.
        /// </summary>
        private void comboFullYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboFullYear.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem ci = (ComboBoxItem)comboFullYear.SelectedItem;
                    txtFullYear.Text = ci.GetValue(ContentControl.ContentProperty).ToString();
                }
                catch (InvalidOperationException ex)
                {
                    System.Windows.MessageBox.Show("An error occurred reading the data. Message is:" + "\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else
            {
                txtFullYear.Text = "No";
            }
            if (txtFullYear.Text == "Yes")
            {
                dpDateDisposal.Visibility = System.Windows.Visibility.Hidden;
                lblDateDisposal.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                dpDateDisposal.Visibility = System.Windows.Visibility.Visible;
                lblDateDisposal.Visibility = System.Windows.Visibility.Visible;
            }
            DataChanged();
        }
    }
}
