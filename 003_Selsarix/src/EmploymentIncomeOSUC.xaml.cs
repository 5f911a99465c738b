/*
 * Shows and edits overseas employment income records for one profile: a selector lists the saved
 * records, and the fields below show the chosen one. WPActivate runs once when the control loads.
 * It reads the profile id from the parent's Tag, then loads the license, the employer and
 * employer-type lists, and the record list. Control values are moved into the _Details object by
 * SetClassDetailsData and out of it by SetDetailsData. The _isSet flag is cleared while code fills
 * the controls, so the change handlers do not mark the record dirty. Every edit, save and new
 * action requires that the license has not expired before today.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selsarix
{
    /// <summary>
    /// EmploymentIncomeOSUC.xaml 
    /// EmploymentIncome details window
    /// </summary>

    public partial class EmploymentIncomeOSUC : UserControl
    {
        /// <summary>
        /// Guards WPActivate so that its one-time setup runs only on the first Loaded event; later
        /// reloads of the control keep the current state.
        /// </summary>
        private bool hasInitialised = false;

        /// <summary>
        /// Profile id copied from the parent element's Tag; an empty value means no profile, and
        /// nothing is loaded.
        /// </summary>
        string _ProfileID = "";
        /// <summary>
        /// Label used in user messages, and the prefix of the key that btnDelete_Click passes when
        /// deleting.
        /// </summary>
        string _WorkpaperType = "EmploymentIncomeOS";
        /// <summary>
        /// Item type passed when the profile's record list is queried and when a name is checked
        /// for being in use.
        /// </summary>
        string _AssetDetails = "EmploymentIncomeOS";
        /// <summary>
        /// Key of the record now shown; GetData and ExistsProfileDataItem look records up by this
        /// name, and SetClassDetailsData refreshes it after DoDisplayKey.
        /// </summary>
        string _DisplayName = "";
        /// <summary>
        /// Holds the key of the record that was shown before New was pressed, so Cancel can reload
        /// that record.
        /// </summary>
        string _OldDisplayName = "";

        Profile _Profile;
        /// <summary>
        /// Set by DataChanged only while both required fields have text; SaveData writes nothing
        /// unless this is true.
        /// </summary>
        private bool _IsDirty = false;
        /// <summary>
        /// False while code fills controls, so the change handlers that test it leave _IsDirty
        /// alone; it must be set back to true after each such block, or later user edits are not
        /// detected.
        /// </summary>
        private bool _isSet = false;
        /// <summary>
        /// License whose Expires date gates every editing, saving and creating action in this
        /// control.
        /// </summary>
        TaxstarLicense lic;

        public string ProfileID{ get { return _ProfileID; } }

        /// <summary>
        /// True from the New click until the new record is saved or cancelled; while it is set,
        /// comboSelect_SelectionChanged does nothing, and Save refuses names that are already in
        /// use.
        /// </summary>
        bool _isNew = false;
        /// <summary>
        /// Record object that the controls are bound to by hand; btnNew_Click and GetData replace
        /// it.
        /// </summary>
        EmploymentIncomeOS _Details;

        /// <summary>
        /// One-column table (EmployerName) built from the employer name of each saved record; it
        /// feeds the employer name combo.
        /// </summary>
        DataTable dtEmployers = new DataTable();

        /// <summary>
        /// Rows of the saved records of this type; comboSelect indexes into it by position, so it
        /// must stay the combo's ItemsSource.
        /// </summary>
        System.Data.DataTable dtSelectList = new System.Data.DataTable();

        /// <summary>
        /// Code table for employer types; the type combo is matched against its "Code" column.
        /// </summary>
        DataTable _dtEmployerTypes = new DataTable();

        /// <summary>
        /// Selector index to return to when Cancel is pressed; it is recorded after each selection
        /// change and before New clears the form.
        /// </summary>
        int _oldIndex = -1;

        public EmploymentIncomeOSUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does first-time setup. The profile id comes from the parent's Tag, so the control must
        /// already be placed in a parent whose Tag is set. The lookups are loaded and the selector
        /// is filled, which also loads the first record. The buttons and fields are then enabled or
        /// disabled by license and by whether any records exist. Load errors are shown in a message
        /// box and do not stop the rest of the setup.
        /// </summary>
        public void WPActivate()
        {
            if (!this.hasInitialised)
            {
                // Cleared during the Tag read and set again at once, so SetSelectionCombo below
                // sees _isSet true and runs its load.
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

                        // Starts with an empty employer table; GetEmployerList fills it later from
                        // the saved records.
                        dtEmployers = ProfileDataHelper.GetNewEmployerTable();
                        comboEmployerName.ItemsSource = dtEmployers.DefaultView;

                        _dtEmployerTypes = CodesHelper.GetCodes("EmployerTypesOS");
                        comboEmployerType.ItemsSource = _dtEmployerTypes.DefaultView;

                        // set up lists
                        SetSelectionCombo();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;

                    // New is offered only while the license is valid; an expired license leaves
                    // the form read-only.
                    if (lic.Expires >= System.DateTime.Today.Date)
                    {
                        btnNew.IsEnabled = true;
                    }

                    // Disable fields
                    if (dtSelectList.Rows.Count > 0)
                    {
                        if (lic.Expires >= System.DateTime.Today.Date)
                        {
                            btnDelete.IsEnabled = true;
                        }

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
                    MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                this.hasInitialised = true;
            }
        }

        /// <summary>
        /// Reloads the record named _DisplayName from the profile and pushes its values into the
        /// controls. The employer list is rebuilt first, so SetDetailsData can select the matching
        /// combo row. _isSet stays false throughout, so the resulting text and selection events do
        /// not flag the record as dirty; _IsDirty is then cleared. Errors are shown and not
        /// rethrown.
        /// </summary>
        void GetData()
        {
            _isSet = false;

            if (_ProfileID != "")
            {
                try
                {
                    _Details = new EmploymentIncomeOS(_ProfileID, _DisplayName);
                    _Details.GetData();

                    GetEmployerList();
                    comboEmployerName.ItemsSource = dtEmployers.DefaultView;

                    SetDetailsData();

                    _IsDirty = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            _isSet = true;
        }

        /// <summary>
        /// Copies each _Details value into its control, then selects the matching rows in the two
        /// combos. If a description is empty, the employer name is put into _Details.Description,
        /// but the text box keeps its empty value. In each combo loop the last matching row wins;
        /// for example, if rows 1 and 3 both equal "Employer A", index 3 is selected. When the name
        /// or type is empty, or its table has no rows, the combo keeps its current selection.
        /// </summary>
        void SetDetailsData()
        {
            txtDescription.Text = _Details.Description;
            txtEmployerName.Text = _Details.EmployerName;
            txtEmployerAddressDom.Text = _Details.EmployerAddressDom.AddressString;
            txtEmployerAddressOS.Text = _Details.EmployerAddressOS.AddressString;
            txtMyAddressOS.Text = _Details.MyAddressOS.AddressString;
            txtOccupation.Text = _Details.Occupation;
            txtEmployerType.Text = _Details.EmployerType;
            txtCurrency.Text = _Details.Currency;
            dpEmploymentFrom.SelectedDate = _Details.OSFrom;
            dpEmploymentFrom.DisplayDate = _Details.OSFrom;
            dpEmploymentTo.SelectedDate = _Details.OSTo;
            dpEmploymentTo.DisplayDate = _Details.OSTo;

            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;

            if (_Details.Description == "")
            {
                _Details.Description = _Details.EmployerName;
            }

            // Set Employer Name combo
            if (txtEmployerName.Text != "" & dtEmployers.Rows.Count > 0)
            {
                for (int i = 0; i < dtEmployers.Rows.Count; i++)
                {
                    if (dtEmployers.Rows[i].Field<string>("EmployerName") == txtEmployerName.Text)
                    {
                        comboEmployerName.SelectedIndex = i;
                    }
                }
            }

            // Set Employer Type combo
            if (txtEmployerType.Text != "" & _dtEmployerTypes.Rows.Count > 0)
            {
                for (int i = 0; i < _dtEmployerTypes.Rows.Count; i++)
                {
                    if (_dtEmployerTypes.Rows[i].Field<string>("Code") == txtEmployerType.Text)
                    {
                        comboEmployerType.SelectedIndex = i;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the control values back into _Details, assigning only fields that differ. Both
        /// date pickers must have a selected date, because .Value throws InvalidOperationException
        /// on a null date. Dates are compared by calendar day only. DoDisplayKey then rebuilds the
        /// record's display key, and _DisplayName follows it, so later lookups use the key under
        /// which the record is saved.
        /// </summary>
        void SetClassDetailsData()
        {
            if (txtDescription.Text != _Details.Description)
            {
                _Details.Description = txtDescription.Text;
            }
            if (txtEmployerName.Text != _Details.EmployerName)
            {
                _Details.EmployerName = txtEmployerName.Text;
            }
            if (txtOccupation.Text != _Details.Occupation)
            {
                _Details.Occupation = txtOccupation.Text;
            }
            if (txtEmployerType.Text != _Details.EmployerType)
            {
                _Details.EmployerType = txtEmployerType.Text;
            }
            if (txtCurrency.Text != _Details.Currency)
            {
                _Details.Currency = txtCurrency.Text;
            }

            if (dpEmploymentFrom.SelectedDate.Value != _Details.OSFrom.Date)
            {
                _Details.OSFrom = (DateTime)dpEmploymentFrom.SelectedDate;
            }
            if (dpEmploymentTo.SelectedDate.Value != _Details.OSTo.Date)
            {
                _Details.OSTo = (DateTime)dpEmploymentTo.SelectedDate;
            }
            _Details.DoDisplayKey();
            if (_DisplayName != _Details.DisplayName)
            {
                _DisplayName = _Details.DisplayName;
            }
        }

        /// <summary>
        /// Reloads the record list and points the selector at the first entry, loading that record,
        /// or clears and disables everything when the list is empty. It does nothing while _isSet
        /// is false, so it cannot run while a fill is in progress. Any failure is wrapped in
        /// TXDataException and rethrown to the caller.
        /// </summary>
        void SetSelectionCombo()
        {
            try
            {
                if (this._isSet == true)
                {
                    dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                    if (dtSelectList.Rows.Count > 0)
                    {
                        // Flag is cleared while ItemsSource and SelectedIndex are set, so the fill
                        // does not mark the record dirty; it is set again before GetData, which
                        // handles the flag itself.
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
                    // Stores the index that Cancel will return to: 0 when records exist, -1 when
                    // there are none.
                    _oldIndex = comboSelect.SelectedIndex;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, ex.Source, "EmploymentIncomeOS setselection error", ex.Message);
            }
        }

        /// <summary>
        /// Saves the form when the license is valid and there are unsaved edits. A record with no
        /// key is named from its description, or from the employer name if the description is
        /// empty. For example, an empty description with employer "Employer A" gives the key
        /// "Employer A". A key that is not yet in use is saved; a key in use is an error for a new
        /// record and an overwrite for an existing one. The employer combo is then rebuilt so that
        /// it includes the name just saved.
        /// </summary>
        void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                if (_IsDirty == true)
                {
                    if (_DisplayName == "")
                    {
                        if (txtDescription.Text != "")
                            _DisplayName = txtDescription.Text;
                        if (txtDescription.Text == "" & txtEmployerName.Text != "")
                            _DisplayName = txtEmployerName.Text;
                    }

                    try
                    {
                        if (!ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))
                        {
                            int i = -1;
                            SaveData();
                            if (this._isNew == true)
                            {
                                // After a new record is saved, the list is reloaded and the row
                                // whose DisplayName equals the description is selected. If
                                // DoDisplayKey produced a different key, no row matches: the index
                                // stays -1 and the selection is cleared.
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                                for (int j = 0; j < dtSelectList.Rows.Count; j++)
                                {
                                    if (dtSelectList.Rows[j]["DisplayName"].ToString() == txtDescription.Text)
                                        i = j;
                                }
                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                comboSelect.IsEnabled = true;
                                comboSelect.SelectedIndex = i;
                                if (i != -1)
                                {
                                    _DisplayName = dtSelectList.Rows[i]["DisplayName"].ToString();
                                }
                                else
                                {
                                    _DisplayName = "";
                                }

                                ActivateOtherTabs();

                                // Cleared only after the selector is set, so the SelectionChanged
                                // event raised by that change sees _isNew true and neither saves
                                // nor reloads.
                                _isNew = false;
                            }
                        }
                        else
                        {
                            if (this._isNew == true)
                            {
                                MessageBox.Show("The name chosen has been used for this profile. Please change the name and save again.", "Save failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                SaveData();
                            }
                        }

                        // Flag is cleared while the employer combo is rebuilt, so its
                        // SelectionChanged handler does not overwrite txtEmployerName.
                        this._isSet = false;

                        GetEmployerList();
                        comboEmployerName.ItemsSource = dtEmployers.DefaultView;
                        // Set Employer Name combo
                        for (int i = 0; i < dtEmployers.Rows.Count; i++)
                        {
                            if (dtEmployers.Rows[i].Field<string>("EmployerName") == txtEmployerName.Text)
                            {
                                comboEmployerName.SelectedIndex = i;
                            }
                        }

                        // Returns the employer entry to combo mode: the free-text box is hidden
                        // and the combo enabled, whatever mode was active before the save.
                        txtEmployerName.Visibility = System.Windows.Visibility.Hidden;
                        comboEmployerName.IsEnabled = true;
                        this._isSet = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Taxstar was unable to save this Profile.\n\nMessage: " + ex.Message + ".", "Save failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        void ActivateOtherTabs()
        {
            // No other tabs to activate
        }

        void DeactivateOtherTabs()
        {
            // No other tabs to deactivate
        }

        /// <summary>
        /// Public save that Save, selection changes, New and unload all call. It writes only when
        /// the license is valid, both description and employer name have text, and _IsDirty is set;
        /// otherwise it returns without doing anything. On success it resets the buttons to their
        /// browse state and clears _IsDirty. Failures are wrapped in TXDataException for the caller
        /// to report.
        /// </summary>
        public void SaveData()
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                try
                {
                    //check if data valid and save
                    if (txtDescription.Text != "" & txtEmployerName.  Text != "" & _IsDirty == true)
                    {
                        SetClassDetailsData();
                        _Details.Save();

                        this.btnSave.IsEnabled = false;
                        this.btnCancel.IsEnabled = false;
                        this.btnNew.IsEnabled = true;
                        this.btnDelete.IsEnabled = true;
                        this.comboSelect.IsEnabled = true;
                        _IsDirty = false;
                    }
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, ex.Source, "EmploymentIncomeOS savedata error", ex.Message);
                }
            }
        }

        /// <summary>
        /// Blanks every field and both combos. The dates reset to the profile's start and end, so a
        /// new record covers the whole profile period by default. The employer entry is returned to
        /// combo mode.
        /// </summary>
        void ClearData()
        {
            txtDescription.Text = "";
            txtEmployerName.Text = "";
            comboEmployerName.SelectedIndex = -1;
            txtEmployerAddressDom.Text = "";
            txtEmployerAddressOS.Text = "";
            txtMyAddressOS.Text = "";
            chkEmploymentDuration.IsChecked = false;
            txtOccupation.Text = "";
            txtEmployerType.Text = "";
            comboEmployerType.SelectedIndex = -1;
            txtCurrency.Text = "";
            dpEmploymentFrom.SelectedDate = _Profile.StartDate;
            dpEmploymentFrom.DisplayDate = _Profile.StartDate;
            dpEmploymentTo.SelectedDate = _Profile.EndDate;
            dpEmploymentTo.DisplayDate = _Profile.EndDate;

            comboEmployerName.IsEnabled = true;
            txtEmployerName.Visibility = Visibility.Hidden;
            btnNewEmployer.Content = "New";
        }

        /// <summary>
        /// Enables every editable control and shows the address and new-employer buttons; it is
        /// used whenever a record is shown or being created.
        /// </summary>
        void EnableData()
        {
            txtDescription.IsEnabled = true;
            txtEmployerName.IsEnabled = true;
            txtEmployerAddressDom.IsEnabled = true;
            txtEmployerAddressOS.IsEnabled = true;
            txtMyAddressOS.IsEnabled = true;
            chkEmploymentDuration.IsEnabled = true;
            txtOccupation.IsEnabled = true;
            comboEmployerType.IsEnabled = true; ;
            txtCurrency.IsEnabled = true;
            dpEmploymentFrom.IsEnabled = true;
            dpEmploymentTo.IsEnabled = true;

            comboEmployerName.IsEnabled = true;
            btnChangeAddress.IsEnabled = true;
            btnChangeAddress.Visibility = Visibility.Visible;
            btnChangeAddressOS.IsEnabled = true;
            btnChangeAddressOS.Visibility = Visibility.Visible;
            btnNewEmployer.IsEnabled = true;
            btnNewEmployer.Visibility = Visibility.Visible;
            btnChangeAddressMyOS.IsEnabled = true;
            btnChangeAddressMyOS.Visibility = Visibility.Visible;
            btnNewEmployer.IsEnabled = true;
        }

        /// <summary>
        /// Disables the fields and hides the buttons, leaving a read-only view used when no record
        /// is selected. The free-text employer box is also hidden and the toggle reset, so a later
        /// EnableData starts in combo mode.
        /// </summary>
        void DisableData()
        {
            txtDescription.IsEnabled = false;
            txtEmployerName.IsEnabled = false;
            txtEmployerAddressDom.IsEnabled = false;
            txtEmployerAddressOS.IsEnabled = false;
            txtMyAddressOS.IsEnabled = false;
            chkEmploymentDuration.IsEnabled = false;
            txtOccupation.IsEnabled = false;
            comboEmployerType.IsEnabled = false; ;
            txtCurrency.IsEnabled = false;
            dpEmploymentFrom.IsEnabled = false;
            dpEmploymentTo.IsEnabled = false;

            comboEmployerName.IsEnabled = false;
            btnChangeAddress.IsEnabled = false;
            btnChangeAddress.Visibility = Visibility.Hidden;
            btnChangeAddressOS.IsEnabled = false;
            btnChangeAddressOS.Visibility = Visibility.Hidden;
            btnNewEmployer.IsEnabled = false;
            btnNewEmployer.Visibility = Visibility.Hidden;
            btnChangeAddressMyOS.IsEnabled = false;
            btnChangeAddressMyOS.Visibility = Visibility.Hidden;

            txtEmployerName.Visibility = Visibility.Hidden;
            btnNewEmployer.Content = "New";
            btnNewEmployer.IsEnabled = false;
        }

        /// <summary>
        /// Drops unsaved edits by clearing the form and reloading the record from storage. After
        /// New, it reloads the record shown before New; after an ordinary edit, it reloads the same
        /// record. The selector returns to _oldIndex. Fields and Delete are then enabled only if
        /// that leaves a record selected.
        /// </summary>
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClearData();
            // This restores the name saved by New. After an ordinary edit the current name is kept.
            if (_isNew == true)
            {
                _DisplayName = _OldDisplayName;
            }

            try
            {
                // Needs _DisplayName to be set: with an empty key, such as after cancelling New
                // when no records existed, the loaded record has no saved data.
                GetData(); // reset values
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (_isNew == true)
            {
                _isNew = false;
            }

            this.btnCancel.IsEnabled = false;
            this.btnSave.IsEnabled = false;
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                this.btnNew.IsEnabled = true;
            }

            // The index is restored only when the list has entries; with no records it stays -1,
            // and the else branch below disables the form.
            if (comboSelect.Items.Count > 0)
            {
                comboSelect.SelectedIndex = _oldIndex;
                this.comboSelect.IsEnabled = true;
            }

            // Enable or disable controls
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
        /// Text-change handler for the plain text boxes. The two required fields are checked with
        /// DataHelper.ValidateString before the form is marked changed. With an expired license,
        /// edits never mark the form dirty.
        /// </summary>
        void ItemDataChanged(object sender, TextChangedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                if (((TextBox)sender).Name == "txtEmployerName" |
                    ((TextBox)sender).Name == "txtDescription")
                {
                    DataHelper.ValidateString(sender);
                }

                DataChanged();
            }
        }

        /// <summary>
        /// Updates the dirty state after any edit, unless a fill is in progress (_isSet false).
        /// Both description and employer name must have text: then Save and Cancel are enabled, New
        /// is disabled, and the record is dirty. If either is empty, both labels turn red and
        /// _IsDirty is cleared, so SaveData will not write a record that lacks a required field.
        /// </summary>
        void DataChanged()
        {
            if (lic.Expires >= System.DateTime.Today.Date && _isSet == true)
            {
                if (txtDescription.Text != "" & txtEmployerName.Text != "")
                {
                    this.btnSave.IsEnabled = true;
                    this.btnCancel.IsEnabled = true;
                    this.btnNew.IsEnabled = false;
                    this.lblDescription.Foreground = System.Windows.Media.Brushes.Black;
                    lblEmployerName.Foreground = System.Windows.Media.Brushes.Black;
                    _IsDirty = true;
                }
                else
                {
                    lblDescription.Foreground = System.Windows.Media.Brushes.Red;
                    lblEmployerName.Foreground = System.Windows.Media.     Brushes.Red;
                    _IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Saves pending edits when the control is unloaded, so leaving the tab keeps changes that
        /// pass SaveData's checks; errors are shown and not rethrown.
        /// </summary>
        void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                //SAVE DATA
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

        /// <summary>
        /// Switches records when the user picks another entry. The current record is saved first,
        /// so edits are kept without pressing Save. The row is read from dtSelectList by
        /// SelectedIndex, which assumes the combo lists rows in table order. The whole handler is
        /// skipped while a new record is being made, because the selector changes made at that time
        /// are not record switches.
        /// </summary>
        void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._isNew == false)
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
                // Flag is cleared during the load, so the combo and text events it raises do not
                // mark the newly loaded record dirty.
                _isSet = false;

                try
                {
                    if (comboSelect.SelectedIndex != -1)
                    {
                        DataRow dr = ((System.Data.DataRowView)comboSelect.SelectedItem).Row;

                        _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                        GetData();
                        if (lic.Expires >= System.DateTime.Today.Date)
                        {
                            this.btnNew.IsEnabled = true;
                            this.btnDelete.IsEnabled = true;
                        }

                        this.btnSave.IsEnabled = false;
                        this.btnCancel.IsEnabled = false;
                    }
                    else
                    {
                        // A cleared selection (index -1) leaves an empty form with only New
                        // available.
                        ClearData();

                        if (lic.Expires >= System.DateTime.Today.Date)
                        {
                            this.btnNew.IsEnabled = true;
                        }
                        this.btnSave.IsEnabled = false;
                        this.btnDelete.IsEnabled = false;
                        this.btnCancel.IsEnabled = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                _oldIndex = comboSelect.SelectedIndex;
                _isSet = true;
            }
        }

        /// <summary>
        /// Starts a blank record. Pending edits to the current record are saved first, since the
        /// form is about to be cleared. The selector index and the current key are recorded so that
        /// Cancel can go back to them. The selector is locked until the new record is saved or
        /// cancelled. Save stays disabled until DataChanged finds both required fields filled.
        /// </summary>
        void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                try
                {
                    // Set before anything else, so that the selector events raised while the form
                    // is cleared are ignored by comboSelect_SelectionChanged.
                    this._isNew = true;
                    if (this._IsDirty == true)
                    {
                        SaveData();
                    }

                    _oldIndex = comboSelect.SelectedIndex;
                    this.comboSelect.IsEnabled = false;

                    ClearData();

                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";

                    DeactivateOtherTabs();

                    // Has no display key, so the new object starts without a stored record; its
                    // key is set when btnSave_Click names it.
                    _Details = new EmploymentIncomeOS(_ProfileID);
                    _Details.GetData();

                    EnableData();

                    // Set Cursor focus to top control in window 
                    Keyboard.Focus(txtDescription);
                    this.btnCancel.IsEnabled = true;
                    this.btnNew.IsEnabled = false;
                    this.btnDelete.IsEnabled = false;
                    this.btnSave.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the selected record by its display key. The item
        /// type passed is the workpaper type followed by " Details". On success, SetSelectionCombo
        /// reloads the list and shows the first remaining record, or disables the form if none are
        /// left. Nothing happens when no record is selected.
        /// </summary>
        void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string displayName = "";

            if (comboSelect.SelectedIndex != -1)
            {
                DataRow dr = ((System.Data.DataRowView)comboSelect.SelectedItem).Row;

                displayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();

                if (MessageBox.Show("Confirm delete " + _WorkpaperType + " " + displayName + ". Care - this cannot be reversed.", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    try
                    {
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", displayName))
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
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
        /// WPActivate runs its setup only once, so this handler can fire again on later loads
        /// without reloading data.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            WPActivate();
        }

        /// <summary>
        /// Formats a decimal text box when it loses focus. Text that does not parse becomes "0.00"
        /// in red; a valid number is shown with two decimals, for example "1234.5" becomes
        /// "1234.50", in black. The text is parsed with the current culture's number rules.
        /// </summary>
        void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtDecimalField = sender as TextBox;
            decimal Value = 0;
            string ValueString = txtDecimalField.Text.Replace(",", "");
            // Verify string can be converted to decimal.
            if (!decimal.TryParse(txtDecimalField.Text, out Value))
            {
                txtDecimalField.Text = "0.00"; // Display '0.00' in text box if invalid in text box.
                txtDecimalField.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                txtDecimalField.Text = Value.ToString("F2"); // Display formatted number ie. 2.00 
                txtDecimalField.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// Switches the employer entry between picking a saved name from the combo and typing a new
        /// one. The button's caption holds the mode: "New" means combo mode and "Cancel" means
        /// typing mode. Leaving typing mode does not clear the typed text.
        /// </summary>
        private void btnNewEmployer_Click(object sender, RoutedEventArgs e)
        {
            if (btnNewEmployer.Content.ToString() == "Cancel")
            {
                txtEmployerName.Visibility = Visibility.Hidden;
                btnNewEmployer.Content = "New";

                comboEmployerName.IsEnabled = true;

                Keyboard.Focus(comboEmployerName);
                return;
            }
            else
            {
                txtEmployerName.Visibility = Visibility.Visible;
                btnNewEmployer.Content = "Cancel";

                comboEmployerName.IsEnabled = false;

                Keyboard.Focus(txtEmployerName);
            }
        }

        /// <summary>
        /// Rebuilds the employer table with one row per saved record. Each record is loaded to read
        /// its employer name, so each call reads every saved record of this type. Names are not
        /// de-duplicated: two records for the same employer give two rows. With no saved records,
        /// the table is left as it was.
        /// </summary>
        private void GetEmployerList()
        {
            // Get the items of this type in this profile
            DataTable pdtList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);

            if (pdtList.Rows.Count > 0)
            {
                dtEmployers.Clear();

                for (int i = 0; i < pdtList.Rows.Count; i++)
                {
                    EmploymentIncomeOS dtl = new EmploymentIncomeOS(_ProfileID, pdtList.Rows[i].Field<string>("DisplayName"));
                    dtl.GetData();

                    DataRow dr = dtEmployers.NewRow();
                    dr.SetField("EmployerName", dtl.EmployerName);

                    dtEmployers.Rows.Add(dr);
                }
            }
        }
        /// <summary>
        /// Copies the chosen employer name into txtEmployerName; the text change then runs
        /// DataChanged, which marks the form dirty. Nothing is copied while _isSet is false, so
        /// combo rebuilds during loads leave the text alone. Clearing the selection empties the
        /// name, which turns the required labels red.
        /// </summary>
        private void comboEmployerName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._isSet == true)
            {
                if (comboEmployerName.SelectedIndex != -1)
                {
                    // Set text control
                    try
                    {
                        // Set the text control to the employer name from the datarow
                        txtEmployerName.Text = dtEmployers.Rows[comboEmployerName.SelectedIndex].
                        Field<string>("EmployerName");
                        DataRowView tobj = (DataRowView)comboEmployerName.SelectedItem;
                        txtEmployerName.Text = tobj.Row.Field<string>("EmployerName");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred selecting the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    txtEmployerName.Text = "";
                }
            }
        }

        /// <summary>
        /// Marks the form changed when the employer name text changes; DataChanged itself skips
        /// this during fills.
        /// </summary>
        private void txtEmployer_TextChanged(object sender, TextChangedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// Only warns: a description that matches another record's key can still be kept. It
        /// becomes a problem at Save, which rejects a key already in use for a new record. The
        /// current record's own key is not treated as a clash.
        /// </summary>
        private void txtDescription_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtDescription.Text != "" && ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, txtDescription.Text) && txtDescription.Text != _DisplayName)
            {
                MessageBox.Show("This Description is in use already. It should be modified it to make it unique for ease of selection.", "Description exists", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Opens the domestic employer address editor as a modal dialog. After the dialog closes,
        /// its address is always copied back and its display string rebuilt with CompileAddress.
        /// The form is marked changed only when the dialog reports an edit.
        /// </summary>
        private void btnChangeAddress_Click(object sender, RoutedEventArgs e)
        {
            AddressAddNewWindow w = new AddressAddNewWindow(_Details.EmployerAddressDom, false, false);
            w.AddressType = "Street";
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            w.ShowDialog();
            _Details.EmployerAddressDom = w.Address;
            _Details.EmployerAddressDom.CompileAddress();

            txtEmployerAddressDom.Text = _Details.EmployerAddressDom.AddressString;

            if (w.UCAddress2.IsChanged)
                DataChanged();
        }

        /// <summary>
        /// Same flow as the domestic address, for the employer's overseas address, with the
        /// "Overseas Street" address type.
        /// </summary>
        private void btnChangeAddressOS_Click(object sender, RoutedEventArgs e)
        {
            AddressAddNewWindow w = new AddressAddNewWindow(_Details.EmployerAddressOS, false, false);
            w.AddressType = "Overseas Street";
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            w.ShowDialog();
            _Details.EmployerAddressOS = w.Address;
            _Details.EmployerAddressOS.CompileAddress();

            txtEmployerAddressOS.Text = _Details.EmployerAddressOS.AddressString;

            if (w.UCAddress2.IsChanged)
                DataChanged();
        }

        /// <summary>
        /// When checked, the from/to date panel is hidden. The dates are not cleared, so the stored
        /// dates are still saved. Any change marks the form dirty, except during fills.
        /// </summary>
        private void chkEmploymentDuration_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSet == true)
            {
                if (chkEmploymentDuration.IsChecked == true)
                {
                    stackDuration.Visibility = Visibility.Hidden;
                }
                else
                {
                    stackDuration.Visibility = Visibility.Visible;
                }
                DataChanged();
            }
        }

        /// <summary>
        /// Date changes count as edits only after a fill; the dates set by ClearData and
        /// SetDetailsData are ignored because _isSet is false then.
        /// </summary>
        private void dpEmploymentFrom_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isSet == true)
            {
                DataChanged();
            }
        }

        private void dpEmploymentTo_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isSet == true)
            {
                DataChanged();
            }
        }

        /// <summary>
        /// Limits the date picker's calendar to the profile's start and end dates, and opens it at
        /// the start. It reads _Profile, so it relies on WPActivate having set the profile before
        /// the picker loads.
        /// </summary>
        private void dpListDate_Loaded(object sender, RoutedEventArgs e)
        {
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateStart = _Profile.StartDate;
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateEnd = _Profile.EndDate;
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDate = _Profile.StartDate;
        }

        /// <summary>
        /// Same flow as the other address buttons, for the taxpayer's own overseas address.
        /// </summary>
        private void btnChangeAddressMyOS_Click(object sender, RoutedEventArgs e)
        {
            AddressAddNewWindow w = new AddressAddNewWindow(_Details.MyAddressOS, false, false);
            w.AddressType = "Overseas Street";
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            w.ShowDialog();
            _Details.MyAddressOS = w.Address;
            _Details.MyAddressOS.CompileAddress();

            txtMyAddressOS.Text = _Details.MyAddressOS.AddressString;

            if (w.UCAddress2.IsChanged)
                DataChanged();
        }

        /// <summary>
        /// Stores the chosen employer type code in the hidden text field. The extra entry field is
        /// shown only when the code is "Other". Selection changes made while loading leave the text
        /// field and the extra-field visibility as they are.
        /// </summary>
        private void comboEmployerType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._isSet == true)
            {
                if (comboEmployerType.SelectedIndex != -1)
                {
                    // Set text control
                    try
                    {
                        DataRow dr = ((System.Data.DataRowView)comboEmployerType.SelectedItem).Row;

                        txtEmployerType.Text = dr.Field<string>("Code");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred selecting the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    txtEmployerType.Text = "";
                }

                if (txtEmployerType.Text == "Other")
                {
                    lblEmployerTypeOther.Visibility = Visibility.Visible;
                    txtEmployerTypeOther.Visibility = Visibility.Visible;
                }
                else
                {
                    lblEmployerTypeOther.Visibility = Visibility.Hidden;
                    txtEmployerTypeOther.Visibility = Visibility.Hidden;
                }
                DataChanged();
            }
        }
    }
}
