/*
 * Edits the property records of one profile: a details form, income and expense grids, capital
 * cost and sales grids feeding a capital summary, and insurance and liability records linked to
 * the selected property. On its first call WPActivate reads the profile ID from the parent's Tag,
 * loads the profile and license, and fills the selector, whose entry is then loaded by GetData,
 * SetDetailsData and GetOtherData. Change handlers set dirty flags and enable Save; SaveData
 * copies the form into the data objects and saves them. The flags _isSet, _isInsuranceSet and
 * _isLiabilitySet are cleared while code fills controls, so handlers ignore those changes.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for PropertyUC.xaml
    /// </summary>
    public partial class PropertyUC : UserControl
    {
        /// <summary>
        /// Set at the end of the first WPActivate call, including after a load error that was
        /// caught and shown, so later activations do nothing and a failed load is not retried.
        /// </summary>
        private bool hasInitialised = false;

        #region Form Level Variables

        /// <summary>
        /// Stays empty until WPActivate reads the parent's Tag; while it is empty, WPActivate
        /// reports a load failure and GetData loads nothing.
        /// </summary>
        private string _ProfileID = "";
        public string ProfileID { get { return _ProfileID; } }
        /// <summary>
        /// Loaded in WPActivate. It supplies StartDate and EndDate for default dates and
        /// date-picker ranges, and TaxJurisdiction, which decides in SetDetailsVisibility whether
        /// weeks or days rented are shown.
        /// </summary>
        private Profile _Profile;
        /// <summary>
        /// Set by DataChanged once both address and suburb are filled, and cleared by DataChanged
        /// when either is empty and by a completed SaveData. When true, a selector change, New or
        /// unloading the control saves first.
        /// </summary>
        private bool _IsDirty = false;
        /// <summary>
        /// Assigned only in WPActivate; the handlers that compare lic.Expires with today depend on
        /// WPActivate having run first.
        /// </summary>
        private TaxstarLicense lic;
        /// <summary>
        /// Prefix of the stored item types, so "Property" yields names such as "Property Capital
        /// Cost" and "Property Income"; it is also the word used in user messages.
        /// </summary>
        private string _WorkpaperType = "Property";
        private bool _isNew = false;
        /// <summary>
        /// True when control changes come from the user. It is set false while code loads, clears
        /// or rebinds the details form, so DataChanged, SaveData, comboSelect_SelectionChanged and
        /// comboPropertyPurpose_SelectionChanged ignore those changes; code that clears it sets it
        /// back to true when done.
        /// </summary>
        private bool _isSet = true;
        /// <summary>
        /// Item type used to list the profile's properties for the selector and to check whether a
        /// display name is already taken.
        /// </summary>
        private string _AssetDetails = "Property Details";
        /// <summary>
        /// Name that identifies the current property in storage and in the selector. On save it is
        /// built as address, one space, suburb, so "Main Road" and "Northside" give "Main Road
        /// Northside".
        /// </summary>
        private string _DisplayName = "";
        public string DisplayName { get { return _DisplayName; } set { _DisplayName = value; _IsDirty = true; } }
        /// <summary>
        /// Name as last loaded or saved. btnSave_Click compares the new name with it, ignoring
        /// case, to tell a rename onto a taken name from a save under the record's own name;
        /// btnCancel_Click restores _DisplayName from it.
        /// </summary>
        private string _OldDisplayName = "";

        /// <summary>
        /// Insurance rows for the current property, with DisplayName, ID and ParentItemID columns.
        /// The combo is bound to its DefaultView, and handlers use the combo's SelectedIndex as a
        /// row index into this table.
        /// </summary>
        private System.Data.DataTable dtInsuranceList;
        private PropertyInsurance _Insurance;
        /// <summary>
        /// True from btnNewInsurance_Click until the new policy is first saved or the edit is
        /// cancelled. SaveData then gives the policy its description as display name, and
        /// SetInsuranceCombo selects it by that description.
        /// </summary>
        private bool _isInsuranceNew = false;
        /// <summary>
        /// Guard like _isSet for the insurance section: false while code fills the policy controls,
        /// so InsuranceDataChanged and comboInsurance_SelectionChanged ignore those changes.
        /// </summary>
        private bool _isInsuranceSet = true;
        /// <summary>
        /// Set by InsuranceDataChanged when the policy description is non-empty; cleared after a
        /// save, a delete or a reload of the insurance list.
        /// </summary>
        private bool _isInsuranceDirty = false;
        private int _oldInsuranceIndex = -1;

        /// <summary>
        /// Liability rows for the current property, indexed by comboLiability's SelectedIndex in
        /// the same way as the insurance list; the flags below mirror the insurance ones for the
        /// liability section.
        /// </summary>
        private System.Data.DataTable dtLiabilityList;
        private Liability _Liability;
        private bool _isLiabilityNew = false;
        private bool _isLiabilitySet = true;
        private bool _isLiabilityDirty = false;
        private int _oldLiabilityIndex = -1;
       #endregion

        #region Form variables

        /// <summary>
        /// Starts as an empty table, so the row count checked in WPActivate is valid even when
        /// SetSelectionCombo throws before replacing it.
        /// </summary>
        private System.Data.DataTable dtSelectList = new System.Data.DataTable();
        /// <summary>
        /// Data objects for the selected property, each keyed by profile ID and display name;
        /// GetOtherData copies _Details.Ownership into the income, expense and capital objects.
        /// </summary>
        private Property _Details;
        private PropertyIncome _Income;
        private PropertyExpense _Expenses;
        private CapitalCostBase _CapCost;
        private CapitalSalesBase _CapSales;
        private CapitalSummaryBase _CapSummary;

        /// <summary>
        /// Selector index before a new record was started or the selection last changed;
        /// btnCancel_Click returns the selector to it.
        /// </summary>
        private int _oldIndex = -1;
        #endregion

        #region Main

        /// <summary>
        /// Only builds the XAML content; loading waits for WPActivate, which needs the Parent and
        /// its Tag.
        /// </summary>
        public PropertyUC()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Does its work on the first call only. It reads the profile ID, loads the profile and
        /// license, and fills the selector, then enables or disables the details form and buttons
        /// depending on whether any property exists. Without a profile ID it shows a load-failed
        /// message and leaves the form as it is.
        /// </summary>
        public void WPActivate()
        {
            if (!hasInitialised)
            {
                _isSet = false;
                try
                {
                    // If Parent or its Tag is null, ToString throws. The error is shown and
                    // _ProfileID stays empty, which leads to the load-failed message below.
                    _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error",MessageBoxButton.OK,MessageBoxImage.Error);
                }
                _isSet = true;

                if (_ProfileID != "")
                {
                    try
                    {
                        // SetSelectionCombo at the end of this block loads the first property
                        // through GetData, so the profile and the license must already be in
                        // place.
                        _Profile = new Profile(_ProfileID); // get profile details
                        lic = new TaxstarLicense();
                        lic.ReadLicense();

                        tabInsurance.Visibility = Visibility.Visible;
                        tabLiability.Visibility = Visibility.Visible;
                        SetSelectionCombo();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // Nothing has been edited yet, so Save and Cancel start disabled; New depends
                    // only on the expiry date.
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    if (lic.Expires >= System.DateTime.Today.Date)
                    {
                        btnNew.IsEnabled = true;
                    }

                    // With at least one property, the first one is already loaded, so the form is
                    // enabled and focus goes to the street address box. With none, the form,
                    // Delete and the other tabs stay disabled until New is used.
                    if (dtSelectList.Rows.Count > 0)
                    {
                        EnableData();
                        if (lic.Expires >= System.DateTime.Today.Date)
                        {
                            btnDelete.IsEnabled = true;
                        }
                        Keyboard.Focus(txtStreetAddress);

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
                hasInitialised = true;
            }

        }

        /// <summary>
        /// Loads the property named by _DisplayName and all its related objects into the form.
        /// _isSet is false throughout, so the control updates do not count as edits; any error is
        /// rethrown as a fatal TXDataException for the caller to report.
        /// </summary>
        private void GetData()
        {
            _isSet = false;

            if (_ProfileID != "")
            {
                try
                {
                    _Details = new Property(_ProfileID, _DisplayName);
                    _Details.GetData();
                    // Recorded before the form is filled, so a later rename in btnSave_Click can
                    // be compared with the name as loaded.
                    _OldDisplayName = _DisplayName;
                    // ValidateInput reformats whatever txtOwnership holds at this point;
                    // SetDetailsData then replaces that text with the loaded ownership.
                    ValidateInput();
                    // Must come before GetOtherData, which reads _Details.Ownership and
                    // _Details.ItemID for the related objects and the insurance and liability
                    // lists.
                    SetDetailsData();

                    // initialise sub classes
                    GetOtherData();
                }
                catch (Exception ex)
                {
                    // Inner errors become a fatal TXDataException, with the original source and
                    // message kept.
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Property getdata error", ex.Message);

                }

            }
            _isSet = true;
        }

        /// <summary>
        /// retrieve other Taxstar data objects
        /// </summary>
        private void GetOtherData()
        {
            // Builds fresh income, expense, capital cost, capital sales and summary objects for
            // the current property, so each call drops the previous objects and their grid
            // bindings.
            try
            {
                _Income = new PropertyIncome(_ProfileID, _DisplayName);
                _Income.GetData();
                // Ownership is copied after GetData, so the share totals shown next are based on
                // this property's ownership percentage.
                _Income.Ownership = _Details.Ownership;
                // The RowChanged handler is attached after GetData, so rows loaded by GetData do
                // not trigger it; later grid edits update the totals and mark the form dirty.
                _Income.ItemTable.RowChanged += new DataRowChangeEventHandler(IncomeTableRowChanged);
                gridIncome.ItemsSource = _Income.ItemTable.DefaultView;

                // "N2" gives two decimals with group separators, so 1234.5 shows as "1,234.50" in
                // a culture that uses commas for groups.
                txtTotalPropertyAgentAmount.Text = _Income.TotalPropertyAgentAmount.ToString("N2");
                txtTotalOwnerAmount.Text = _Income.TotalOwnerAmount.ToString("N2");
                txtTotalTotalAmount.Text = _Income.TotalAmount.ToString("N2");

                txtShareTotalPropertyAgentAmount.Text = _Income.ShareTotalPropertyAgentAmount.ToString("N2");
                txtShareTotalOwnerAmount.Text = _Income.ShareTotalOwnerAmount.ToString("N2");
                txtShareTotalTotalAmount.Text = _Income.ShareTotalAmount.ToString("N2");

                _Expenses = new PropertyExpense(_ProfileID, _DisplayName);
                _Expenses.GetData();
                _Expenses.Ownership = _Details.Ownership;
                _Expenses.ItemTable.RowChanged += new DataRowChangeEventHandler(ExpensesTableRowChanged);
                gridExpenses.ItemsSource = _Expenses.ItemTable.DefaultView;

                txtTotalPropertyAgentAmountExpenses.Text = _Expenses.TotalPropertyAgentPayment.ToString("N2");
                txtTotalOwnerAmountExpenses.Text = _Expenses.TotalOwnerPayment.ToString("N2");
                txtTotalTotalAmountExpenses.Text = _Expenses.TotalPayment.ToString("N2");
                txtTotalShare.Text = _Expenses.TotalShare.ToString("N2");

                // Both combos look up records by _Details.ItemID, so they run only after _Details
                // has been loaded.
                SetInsuranceCombo();
                SetLiabilityCombo();

                // The type name is built from _WorkpaperType, giving "Property Capital Cost" here
                // and "Property Capital Sales" and "Property Capital Summary" below.
                _CapCost = new CapitalCostBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Cost");
                _CapCost.GetData();
                _CapCost.Ownership = _Details.Ownership;
                _CapCost.ItemTable.RowChanged += new DataRowChangeEventHandler(CapCostTableRowChanged);
                gridCapCost.ItemsSource = _CapCost.ItemTable.DefaultView;
                // DoTotals runs before SetCapCostTotals, so the totals shown reflect the rows just
                // loaded.
                _CapCost.DoTotals();
                SetCapCostTotals();

                _CapSales = new CapitalSalesBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Sales");
                _CapSales.GetData();
                _CapSales.Ownership = _Details.Ownership;
                _CapSales.ItemTable.RowChanged += new DataRowChangeEventHandler(CapSalesTableRowChanged);
                gridCapSales.ItemsSource = _CapSales.ItemTable.DefaultView;
                _CapSales.DoTotals();
                SetCapSalesTotals();

                // Loaded last because PopulateToSummary reads the cost and sales totals as well as
                // _Details.Ownership.
                _CapSummary = new CapitalSummaryBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Summary");
                _CapSummary.GetData();

                // Inputs are pushed into the summary first and its fields are then written to the
                // text boxes, so the summary tab matches the loaded grids.
                PopulateToSummary();
                PopulateFromSummary();
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Property getotherdata error", ex.Message);

            }

        }

        private void SetBudget()
        {

        }

        /// <summary>
        /// write retrieved data class items to form
        /// define combo properties as required
        /// </summary>
        private void SetDetailsData()
        {
            // Runs with _isSet false during GetData, so the change handlers that fire as these
            // controls are set do not mark the record dirty.
            txtAddress.Text = _Details.Address;
            txtSuburb.Text = _Details.Suburb;
            txtStreetAddress.Text = _Details.PropertyAddress.AddressString;
            txtOwner.Text = _Details.Owner;
            // "N4" shows four decimals, so an ownership of 50 appears as "50.0000".
            txtOwnership.Text = _Details.Ownership.ToString("N4");
            dpPurchased.SelectedDate = _Details.Purchased;
            dpPurchased.DisplayDate = _Details.Purchased;
            txtWeeksRented.Text = _Details.WeeksRented;
            txtDaysRented.Text = _Details.DaysRented;
            txtPersonalUseDays.Text = _Details.PersonalUseDays;
            dpFirstRented.SelectedDate = _Details.FirstRented;
            dpFirstRented.DisplayDate = _Details.FirstRented;

            // The text box is written before the combo is selected because
            // comboPropertyPurpose_SelectionChanged ignores changes while _isSet is false, so it
            // would not copy the item text itself.
            txtPropertyPurpose.Text = _Details.PropertyPurpose;
            if (_Details.PropertyPurpose == "")
            {
                comboPropertyPurpose.SelectedIndex = -1;
            }
            else
            {
                // If no item's text matches, the combo keeps its earlier selection; if several
                // match, the last one is selected.
                for (int n = 0; n < comboPropertyPurpose.Items.Count; n++)
                {
                    if (((ComboBoxItem)comboPropertyPurpose.Items[n]).Content.ToString() == _Details.PropertyPurpose)
                    {
                        comboPropertyPurpose.SelectedIndex = n;
                    }
                }
            }
            comboPropertyPurpose.IsEnabled = true;

            txtPropertyAgentName.Text = _Details.PropertyAgentName;
            txtPropertyAgentContact.Text = _Details.PropertyAgentContact;
            txtPropertyAgentPhone.Text = _Details.PropertyAgentPhone;
            txtPropertyAgentEmail.Text = _Details.PropertyAgentEmail;
            txtPropertyAgentFax.Text = _Details.PropertyAgentFax;
            txtPropertyType.Text = _Details.PropertyType;

            // Selecting an item fires comboPropertyType_SelectionChanged, which copies the item's
            // text back into txtPropertyType. There is no empty-value branch here, so an unmatched
            // type leaves the combo's previous selection in place.
            for (int n = 0; n < comboPropertyType.Items.Count; n++)
            {
                if (((ComboBoxItem)comboPropertyType.Items[n]).Content.ToString() == _Details.PropertyType)
                {
                    comboPropertyType.SelectedIndex = n;
                }
            }
            txtTitleType.Text = _Details.TitleType;
            for (int n = 0; n < comboTitleType.Items.Count; n++)
            {
                if (((ComboBoxItem)comboTitleType.Items[n]).Content.ToString() == _Details.TitleType)
                {
                    comboTitleType.SelectedIndex = n;
                }
            }

            txtTitleDetail.Text = _Details.TitleDetail;
            txtTitleNotes.Text = _Details.TitleNotes;
            // The purchase amount is set before the sale amount, so a change amount recomputed by
            // txtPropertySaleAmount_TextChanged uses this property's cost.
            txtPurchaseAmount.Text = _Details.PurchasePrice.ToString("N2");
            // The still-owned index is set before the sale date because
            // comboStillOwned_SelectionChanged has no _isSet guard: it sets the sale date to today
            // for "No" and zeros the sale and change amounts otherwise. The loaded values written
            // afterwards replace those resets.
            if (_Details.StillOwned)
            {
                comboStillOwned.SelectedIndex = 0;
                // A property that is still owned shows the profile's end date as its sale date.
                dpPropertySaleDate.SelectedDate = _Profile.EndDate;
            }
            else
            {
                comboStillOwned.SelectedIndex = 1;
                dpPropertySaleDate.SelectedDate = _Details.SaleDate;
                dpPropertySaleDate.DisplayDate = _Details.SaleDate;
            }
            // The stored change amount is written last, replacing any value recomputed from the
            // purchase and sale prices while the fields above were set.
            txtPropertySaleAmount.Text = _Details.SalePrice.ToString("N2");
            txtPropertyChangeAmount.Text = _Details.ChangeAmount.ToString("N2");
            // SetDetailsVisibility runs after the rented date has been set; it keeps that date
            // while the rental section is shown and resets it to today when hidden.
            SetDetailsVisibility();
            // The labels show the property's creation and update stamps; the insurance and
            // liability loaders write the same property values to them.
            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;

        }

        /// <summary>
        /// write form data to data class items
        /// </summary>
        private void SetClassDetailsData()
        {
            try
            {
                // A changed address also renames the loaded objects through SetDisplayName, which
                // uses _DisplayName as SaveData has just rebuilt it.
                if (txtAddress.Text != _Details.Address)
                {
                    _Details.Address = txtAddress.Text;
                    SetDisplayName();
                }

                if (txtSuburb.Text != _Details.Suburb)
                {
                    _Details.Suburb = txtSuburb.Text;
                }
 
                if (txtOwner.Text != _Details.Owner)
                {
                    _Details.Owner = txtOwner.Text;
                }
                decimal holder;
                // The ownership text is compared with the stored value's default string. When they
                // differ, the text is parsed again, and text that fails to parse stores 100.
                if (txtOwnership.Text != _Details.Ownership.ToString())
                {
                    if (!decimal.TryParse(txtOwnership.Text,out holder))
                    {
                        _Details.Ownership = 100.00M;
                    }
                    else
                    {
                        _Details.Ownership = holder;
                    }
                }

                if (txtPropertyPurpose.Text != _Details.PropertyPurpose)
                {
                    _Details.PropertyPurpose = txtPropertyPurpose.Text;
                }

                // Only the exact purpose "Investment" copies the rental date, counts and agent
                // fields. For any other purpose they are stored as "0" and empty strings, whatever
                // the form shows.
                if (txtPropertyPurpose.Text == "Investment")
                {
                    // SelectedDate.Value throws when a picker has no date; the catch below turns
                    // that into a warning-level TXDataException.
                    if (dpFirstRented.SelectedDate.Value != _Details.FirstRented)
                    {
                        _Details.FirstRented = dpFirstRented.SelectedDate.Value;
                    }
                    if (txtWeeksRented.Text != _Details.WeeksRented)
                    {
                        _Details.WeeksRented = txtWeeksRented.Text;
                    }
                    if (txtDaysRented.Text != _Details.DaysRented)
                    {
                        _Details.DaysRented = txtDaysRented.Text;
                    }
                    if (txtPersonalUseDays.Text != _Details.PersonalUseDays)
                    {
                        _Details.PersonalUseDays = txtPersonalUseDays.Text;
                    }
                    if (txtPropertyAgentName.Text != _Details.PropertyAgentName)
                    {
                        _Details.PropertyAgentName = txtPropertyAgentName.Text;
                    }
                    if (txtPropertyAgentContact.Text != _Details.PropertyAgentContact)
                    {
                        _Details.PropertyAgentContact = txtPropertyAgentContact.Text;
                    }
                    if (txtPropertyAgentPhone.Text != _Details.PropertyAgentPhone)
                    {
                        _Details.PropertyAgentPhone = txtPropertyAgentPhone.Text;
                    }
                    if (txtPropertyAgentEmail.Text != _Details.PropertyAgentEmail)
                    {
                        _Details.PropertyAgentEmail = txtPropertyAgentEmail.Text;
                    }
                    if (txtPropertyAgentFax.Text != _Details.PropertyAgentFax)
                    {
                        _Details.PropertyAgentFax = txtPropertyAgentFax.Text;
                    }
                }
                else
                {
                    _Details.WeeksRented = "0";
                    _Details.DaysRented = "0";
                    _Details.PersonalUseDays = "0";
                    _Details.PropertyAgentName = "";
                    _Details.PropertyAgentContact = "";
                    _Details.PropertyAgentPhone= "";
                    _Details.PropertyAgentEmail = "";
                    _Details.PropertyAgentFax= "";
                }
                if (txtPropertyType.Text != _Details.PropertyType)
                {
                    _Details.PropertyType = txtPropertyType.Text;
                }
                if (txtTitleType.Text != _Details.TitleType)
                {
                    _Details.TitleType = txtTitleType.Text;
                }
                if (txtTitleDetail.Text != _Details.TitleDetail)
                {
                    _Details.TitleDetail = txtTitleDetail.Text;
                }
                if (txtTitleNotes.Text != _Details.TitleNotes)
                {
                    _Details.TitleNotes = txtTitleNotes.Text;
                }
                // Same rule for the purchase date: an empty picker throws here.
                if (dpPurchased.SelectedDate.Value != _Details.Purchased)
                {
                    _Details.Purchased = dpPurchased.SelectedDate.Value;
                }
                // Changed purchase text that fails to parse stores 0.
                if (txtPurchaseAmount.Text != _Details.PurchasePrice.ToString())
                {
                    if (!decimal.TryParse(txtPurchaseAmount.Text, out holder))
                    {
                        _Details.PurchasePrice = 0.00M;
                    }
                    else
                    {
                        _Details.PurchasePrice = holder;
                    }
                }
                // Stored only when the text box and the flag disagree; text other than "Yes" or
                // "No" leaves the flag unchanged.
                if ((txtStillOwned.Text == "No" && _Details.StillOwned)
                    || (txtStillOwned.Text == "Yes" && (!_Details.StillOwned)))
                {
                    _Details.StillOwned = txtStillOwned.Text == "Yes";
                }
                // The sale date is copied whether or not the property is still owned; for an owned
                // property the picker holds whatever the form last set.
                if (dpPropertySaleDate.SelectedDate.Value != _Details.SaleDate)
                {
                    _Details.SaleDate = dpPropertySaleDate.SelectedDate.Value;
                }
                if (txtPropertySaleAmount.Text != _Details.SalePrice.ToString())
                {
                    if (!decimal.TryParse(txtPropertySaleAmount.Text, out holder))
                    {
                        _Details.SalePrice = 0.00M;
                    }
                    else
                    {
                        _Details.SalePrice = holder;
                    }
                }
                if (txtPropertyChangeAmount.Text != _Details.ChangeAmount.ToString())
                {
                    if (!decimal.TryParse(txtPropertyChangeAmount.Text, out holder))
                    {
                        _Details.ChangeAmount = 0.00M;
                    }
                    else
                    {
                        _Details.ChangeAmount = holder;
                    }
                }


            }
            catch (Exception ex)
            {
                // Errors become a warning-level TXDataException, which SaveData's catch wraps
                // again as fatal.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "property setdetails error", ex.Message);
            }

        }

        /// <summary>
        /// set and populate the selection combo box
        /// </summary>
        private void SetSelectionCombo()
        {
            // Rebuilds the selector from storage and loads its first entry, or empties and
            // disables the form when the profile has no properties; btnDelete_Click also calls it
            // after a delete.
            try
            {
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Property setselect error", ex.Message);
            }

            if (dtSelectList.Rows.Count > 0)
            {
                // _isSet is false while binding and selecting, so comboSelect_SelectionChanged
                // does nothing; the first entry is then loaded explicitly by GetData.
                _isSet = false;
                comboSelect.ItemsSource = dtSelectList.DefaultView;
                comboSelect.SelectedIndex = 0;
                // The name is read from row 0 of the table, the same index just selected in the
                // combo.
                _DisplayName = dtSelectList.Rows[0]["DisplayName"].ToString();
                _isSet = true;
                try
                {
                    GetData();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Property setselect error", ex.Message);
                }

                EnableData();
            }
            else // no records
            {
                // No properties: the names are cleared and the form, Delete and the other tabs are
                // disabled; New keeps whatever state WPActivate or the caller gave it.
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
            // Kept for btnCancel_Click; it is 0 after a load and -1 when the list is empty.
            _oldIndex = comboSelect.SelectedIndex;
        }

        #endregion

        #region Control Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Saves only when the expiry date is current and none of the three sections is being
        /// filled by code. A name not yet stored is saved as a new or renamed record and the
        /// selector is rebuilt; a taken name is rejected unless it is an existing record's own
        /// name, compared ignoring case, which saves in place.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date
                   && _isSet && _isInsuranceSet && _isLiabilitySet)
            {
                if (_IsDirty || _isInsuranceDirty || _isLiabilitySet)
                {
                    // The name is rebuilt from address and suburb before the existence check, so
                    // the check looks at the name the record will be saved under.
                    if (_DisplayName != txtAddress.Text + " " + txtSuburb.Text)
                    {
                        _DisplayName = txtAddress.Text + " " + txtSuburb.Text;
                    }

                    try
                    {
                        // Exceptions from the check or from SaveData are shown in a message box
                        // below instead of propagating.
                        if (!ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))
                        {
                            // Stays -1 when no row matches, which clears both the selection and
                            // the display name.
                            int n = -1; 
                            SaveData();
                            _OldDisplayName = _DisplayName;
                            // For a new record the selector is rebound and the new row selected
                            // while _isNew is still true, so comboSelect_SelectionChanged skips
                            // its save and reload. GetOtherData then creates the income, expense,
                            // capital and summary objects for the saved property.
                            if (_isNew)
                            {
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);

                                // Rows are matched on the freshly built name; with several matches
                                // the last one wins.
                                for (int i = 0; i < dtSelectList.Rows.Count; i++)
                                {
                                    if (dtSelectList.Rows[i]["DisplayName"].ToString() == txtAddress.Text + " " + txtSuburb.Text)
                                    {
                                        n = i;
                                    }
                                }
                                // force reload combo
                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                comboSelect.IsEnabled = true;
                                //set to new item
                                comboSelect.SelectedIndex = n;
                                if (n!=-1)
                                {
                                    _DisplayName = dtSelectList.Rows[n]["DisplayName"].ToString();
                                }
                                else
                                {
                                    _DisplayName = "";
                                }
                                // Until here the other data objects still belong to the property
                                // shown before New was pressed; this call replaces them with
                                // objects for the saved name.
                                GetOtherData();
                                ActivateOtherTabs();

                                // Cleared last, so from now on SaveData and SetDisplayName, which
                                // skip the related objects while it is true, handle all the
                                // objects.
                                _isNew = false;
                            }
                            else
                            {
                                // Reload the list so the selector holds the saved name. _isSet is
                                // false while selecting so the entry is not loaded again.
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                                _isSet = false;
                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                for (int i = 0; i < dtSelectList.Rows.Count; i++)
                                {
                                    if (dtSelectList.Rows[i]["DisplayName"].ToString() == _DisplayName)
                                    {
                                        n = i;
                                    }
                                }
                                comboSelect.SelectedIndex = n;
                                _isSet = true;
                            }
                        }
                        else if (_isNew || string.Compare(_DisplayName, _OldDisplayName, true) != 0)
                        {
                            // Reached when the name is taken and the record is new or its name
                            // changed; nothing is saved.
                            MessageBox.Show("The name chosen has been used for this profile. Please change the name and save again.", "Save failed", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            // Same name as loaded: the record is saved under its own name without
                            // rebuilding the selector.
                            SaveData();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }


        /// <summary>
        /// Enables the tabs that depend on a saved property and restores full opacity;
        /// DeactivateOtherTabs does the reverse at half opacity, keeping insurance and liability
        /// visible but disabled.
        /// </summary>
        private void ActivateOtherTabs()
        {
            tabIncome.IsEnabled = true;
            tabExpenses.IsEnabled = true;
            tabCapGains.IsEnabled = true;
            tabCapCost.IsEnabled = true;
            tabCapSale.IsEnabled = true;
            tabCapGains.IsEnabled = true;
            tabIncome.Opacity = 1.0;
            tabExpenses.Opacity = 1.0;
            tabCapGains.Opacity = 1.0;
            tabCapCost.Opacity = 1.0;
            tabCapSale.Opacity = 1.0;
            tabCapGains.Opacity = 1.0;

            tabInsurance.Visibility = Visibility.Visible;
            tabInsurance.IsEnabled = true;
            tabInsurance.Opacity = 1.0;

            tabLiability.Visibility = Visibility.Visible;
            tabLiability.IsEnabled = true;
            tabLiability.Opacity = 1.0;
        }

        private void DeactivateOtherTabs()
        {
            tabIncome.IsEnabled = false;
            tabExpenses.IsEnabled = false;
            tabCapGains.IsEnabled = false;
            tabCapCost.IsEnabled = false;
            tabCapSale.IsEnabled = false;
            tabCapGains.IsEnabled = false;
            tabIncome.Opacity = 0.50;
            tabExpenses.Opacity = 0.50;
            tabCapGains.Opacity = 0.50;
            tabCapCost.Opacity = 0.50;
            tabCapSale.Opacity = 0.50;
            tabCapGains.Opacity = 0.50;


            tabInsurance.Visibility = Visibility.Visible;
            tabInsurance.IsEnabled = false;
            tabInsurance.Opacity = 0.50;

            tabLiability.Visibility = Visibility.Visible;
            tabLiability.IsEnabled = false;
            tabLiability.Opacity = 0.50;
        }


        /// <summary>
        /// Called here by the save button and, before a selector change, New, unload or a new
        /// policy or liability, to save pending edits. It runs with _isSet true and a current
        /// expiry date, and needs address and suburb plus a dirty flag in one of the three
        /// sections. For a new property it saves _Details alone, since the other objects still
        /// belong to the previous property.
        /// </summary>
        public void SaveData()
        {
            if (_isSet)
            {
                if (lic.Expires >= System.DateTime.Today.Date)
                {
                    try
                    {

                        // quick and dirty! set display name here, rather than check all other variables 
                        if (txtAddress.Text != "" & txtSuburb.Text != ""
                            & (_IsDirty || _isInsuranceDirty || _isLiabilityDirty
                            ))
                        {

                            // The ownership check runs before anything is copied, so an ownership
                            // such as "120" stops the save with nothing stored.
                            if (!ValidateInput())
                            {
                                MessageBox.Show("Property: there are data input errors to be cleared before this can be saved.", "Input Error",MessageBoxButton.OK,MessageBoxImage.Error);
                                return;
                            }

                            if (_DisplayName != txtAddress.Text + " " + txtSuburb.Text)
                            {
                                _DisplayName =  txtAddress.Text + " " + txtSuburb.Text;
                            }

                            // Form values are copied into _Details only after the name is final,
                            // because a changed address makes SetClassDetailsData push
                            // _DisplayName to the other objects.
                            SetClassDetailsData();

                            // Skipped for a new property because _Income and the other objects
                            // still belong to the property shown before New; renaming or
                            // recalculating them would alter that record.
                            if (!_isNew)
                            {
                                SetDisplayName();
                                PopulateToSummary();
                                PopulateFromSummary();
                            }


                            // The related objects are saved after _Details; an error in any of
                            // them leaves the earlier saves done and ends in a fatal
                            // TXDataException.
                            _Details.Save();

                            if (!_isNew)
                            {
                                //save other classes                               
                                _Income.Save();
                                _Expenses.Save();
                                _CapCost.Save();
                                _CapSales.Save();
                                _CapSummary.Save();

                                // A policy is written only when its description is filled. A new
                                // one takes the description as its display name, then the list is
                                // rebuilt with _isInsuranceNew still true, so SetInsuranceCombo
                                // selects it by that description.
                                if (txtPolicyDescription.Text != "")
                                {
                                    SetClassInsuranceData();
                                    if (_isInsuranceNew)
                                    {
                                        _Insurance.DisplayName = txtPolicyDescription.Text;
                                    }
                                    _Insurance.Save();
                                    if (_isInsuranceNew)
                                    {
                                        comboInsurance.IsEnabled = true;
                                        SetInsuranceCombo();
                                        _isInsuranceNew = false;
                                    }
                                    btnNewInsurance.IsEnabled = true;
                                }
                                // Same pattern for liabilities, keyed on the liability
                                // description.
                                if (txtLiabilityDescription.Text != "")
                                {
                                    SetClassLiabilityData();
                                    if (_isLiabilityNew)
                                    {
                                        _Liability.DisplayName = txtLiabilityDescription.Text;
                                    }
                                    _Liability.Save();
                                    if (_isLiabilityNew)
                                    {
                                        comboLiability.IsEnabled = true;
                                        SetLiabilityCombo();
                                        _isLiabilityNew = false;
                                    }
                                    btnNewLiability.IsEnabled = true;
                                }
                            }

                            // After a save, Save and Cancel go off and, with a current expiry
                            // date, New, Delete and the selector come back on.
                            btnSave.IsEnabled = false;
                            btnCancel.IsEnabled = false;
                            if (lic.Expires >= System.DateTime.Today.Date)
                            {
                                btnNew.IsEnabled = true;
                                btnDelete.IsEnabled = true;
                                comboSelect.IsEnabled = true;
                            }

                            // The three dirty flags are cleared together, so an insurance or
                            // liability edit made alongside the details counts as saved too.
                            _IsDirty = false;
                            _isInsuranceDirty = false;
                            _isLiabilityDirty = false;
                        }
                        else
                        {
                            // Reached when address or suburb is empty, or when no dirty flag is
                            // set; _isSet is already known to be true here, so the message is
                            // shown in both cases.
                            if (_isSet)
                            {
                                MessageBox.Show("Mandatory data needs to be provided. Please complete address and suburb fields.", "Missing data", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any error, including the warnings from the copy methods, becomes a fatal
                        // TXDataException; the callers shown here catch it and display a message
                        // box.
                        throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Property savedata error", ex.Message);

                    }
                }
            }
        }

        /// <summary>
        /// Renames _Details in every case, and the other loaded objects only for an existing
        /// property, since for a new one they still belong to the previous property.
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
        /// Resets the details form to blank defaults with _isSet false, so the resulting change
        /// events neither mark the record dirty nor run the purpose handler's visibility update.
        /// Dates come from the profile period and ownership becomes "100.00"; the insurance fields
        /// are cleared as well.
        /// </summary>
        private void ClearData()
        {
            _isSet = false;
            txtAddress.Text = "";
            txtSuburb.Text = "";
            txtOwner.Text = "";
            txtOwnership.Text = "100.00";
            comboPropertyPurpose.SelectedIndex = -1;
            txtPropertyPurpose.Text = "";
            dpFirstRented.SelectedDate = _Profile.StartDate;
            dpFirstRented.DisplayDate = _Profile.StartDate;
            txtWeeksRented.Text = "0";
            txtDaysRented.Text = "0";
            txtPersonalUseDays.Text = "0";
            txtPropertyAgentName.Text = "";
            txtPropertyAgentContact.Text = "";
            txtPropertyAgentPhone.Text = "";
            txtPropertyAgentEmail.Text = "";
            txtPropertyAgentFax.Text = "";
            comboPropertyType.SelectedIndex = -1;
            comboTitleType.SelectedIndex = -1;
            txtTitleDetail.Text = "";
            txtTitleNotes.Text = "";
            dpPurchased.SelectedDate = _Profile.StartDate;
            dpPurchased.DisplayDate = _Profile.StartDate;
            txtPurchaseAmount.Text = "0";
            // Index 0 is the still-owned choice, as in SetDetailsData; its handler, which has no
            // _isSet guard, hides the sale fields unless the item text is "No", before the sale
            // date and amounts are reset below.
            comboStillOwned.SelectedIndex = 0;
            dpPropertySaleDate.SelectedDate = _Profile.EndDate;
            dpPropertySaleDate.DisplayDate = _Profile.EndDate;
            txtPropertySaleAmount.Text = "0";
            txtPropertyChangeAmount.Text = "0";
            ClearInsuranceData();

            _isSet = true;
        }

        /// <summary>
        /// Enables the details inputs and turns the date pickers' text black; DisableData is the
        /// reverse with grey text and is used when there is no property to show.
        /// </summary>
        private void EnableData()
        {
            txtAddress.IsEnabled = true;
            txtSuburb.IsEnabled = true;
            txtOwner.IsEnabled = true;
            txtOwnership.IsEnabled = true;
            comboPropertyPurpose.IsEnabled = true;
            dpFirstRented.IsEnabled = true;
            dpFirstRented.Foreground = System.Windows.Media.Brushes.Black;
            txtWeeksRented.IsEnabled = true;
            txtDaysRented.IsEnabled = true;
            txtPersonalUseDays.IsEnabled = true;
            txtPropertyAgentName.IsEnabled = true;
            txtPropertyAgentContact.IsEnabled = true;
            txtPropertyAgentPhone.IsEnabled = true;
            txtPropertyAgentEmail.IsEnabled = true;
            txtPropertyAgentFax.IsEnabled = true;
            comboPropertyType.IsEnabled = true;
            comboTitleType.IsEnabled = true;
            txtTitleDetail.IsEnabled = true;
            txtTitleNotes.IsEnabled = true;
            dpPurchased.IsEnabled = true;
            dpPurchased.Foreground = System.Windows.Media.Brushes.Black;
            txtPurchaseAmount.IsEnabled = true;
            comboStillOwned.IsEnabled = true;
            dpPropertySaleDate.IsEnabled = true;
            dpPropertySaleDate.Foreground = System.Windows.Media.Brushes.Black;
            txtPropertySaleAmount.IsEnabled = true;
            txtPropertyChangeAmount.IsEnabled = true;

        }

        private void DisableData()
        {
            txtAddress.IsEnabled = false;
            txtSuburb.IsEnabled = false;
            txtOwner.IsEnabled = false;
            txtOwnership.IsEnabled = false;
            comboPropertyPurpose.IsEnabled = false;
            dpFirstRented.IsEnabled = false;
            dpFirstRented.Foreground = System.Windows.Media.Brushes.Gray;
            txtWeeksRented.IsEnabled = false;
            txtDaysRented.IsEnabled = false;
            txtPersonalUseDays.IsEnabled = false;
            txtPropertyAgentName.IsEnabled = false;
            txtPropertyAgentContact.IsEnabled = false;
            txtPropertyAgentPhone.IsEnabled = false;
            txtPropertyAgentEmail.IsEnabled = false;
            txtPropertyAgentFax.IsEnabled = false;
            comboPropertyType.IsEnabled = false;
            comboTitleType.IsEnabled = false;
            txtTitleDetail.IsEnabled = false;
            txtTitleNotes.IsEnabled = false;
            dpPurchased.IsEnabled = false;
            dpPurchased.Foreground = System.Windows.Media.Brushes.Gray;
            txtPurchaseAmount.IsEnabled = false;
            comboStillOwned.IsEnabled = false;
            dpPropertySaleDate.IsEnabled = false;
            dpPropertySaleDate.Foreground = System.Windows.Media.Brushes.Gray;
            txtPropertySaleAmount.IsEnabled = false;
            txtPropertyChangeAmount.IsEnabled = false;
        }

        /// <summary>
        /// Discards unsaved edits by clearing the form, restoring the last loaded name and
        /// reloading it from storage. The new-record flags for all three sections are cleared
        /// first, so the reload and the selector change below behave as for a saved record.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClearData();
            // For a cancelled new property this restores the name recorded by btnNew_Click, which
            // is empty when no property existed.
            _DisplayName = _OldDisplayName;
            if (_isNew)
            {
                _isNew = false;
            }
            if (_isInsuranceNew)
            {
                _isInsuranceNew = false;

            }
            if (_isLiabilityNew )
            {
                _isLiabilityNew = false;

            }
            try
            {
                // Reloads the property and replaces the data objects, which drops unsaved grid
                // edits as well.
                GetData();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error",MessageBoxButton.OK,MessageBoxImage.Error);
            }
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                btnNew.IsEnabled = true;
            }

            // Setting the index back to _oldIndex fires comboSelect_SelectionChanged if it differs
            // from the current one; with _isNew cleared and _isSet true, that handler loads the
            // entry again.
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
            // -1 here means there was nothing to return to, such as cancelling the first property
            // entered for a profile.
            if (comboSelect.SelectedIndex != -1)
            {
                ActivateOtherTabs();

                if (lic.Expires >= System.DateTime.Today.Date)
                {
                    btnDelete.IsEnabled = true;
                }

                EnableData();
            }
            else // cancel on first data entry
            {
                DeactivateOtherTabs();
                btnDelete.IsEnabled = false;
                DisableData();
            }

        }


        /// <summary>
        /// TextChanged handler for the details text boxes. It casts sender to TextBox, and the
        /// address and suburb boxes are also passed to DataHelper.ValidateString before the dirty
        /// check.
        /// </summary>
        private void ItemDataChanged(object sender, TextChangedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                if ((sender as TextBox).Name == "txtAddress" | (sender as TextBox).Name == "txtSuburb")
                {
                    DataHelper.ValidateString(sender);
                }
                DataChanged();
            }
        }

        /// <summary>
        /// Decides whether the details edit can be saved. With _isSet true and a current expiry
        /// date, a filled address and suburb enable Save and Cancel, disable New and set _IsDirty;
        /// an empty address or suburb turns the address label red and clears _IsDirty without
        /// disabling Save, so autosave then skips the record.
        /// </summary>
        private void DataChanged()
        {
            if (_isSet)
            {
                if (lic.Expires >= System.DateTime.Today.Date)
                {
                    if (txtAddress.Text != "" & txtSuburb.Text != "")
                    {

                        btnSave.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        btnNew.IsEnabled = false;
                        lblAddress.Foreground = System.Windows.Media.Brushes.Black;
                        _IsDirty = true;
                    }
                    else
                    {
                        if (txtAddress.Text == "" | txtSuburb.Text == "")
                        {
                            lblAddress.Foreground = System.Windows.Media.Brushes.Red;
                        }
                        _IsDirty = false;
                    }
                }
            }
        }

        /// <summary>
        /// Autosaves pending details edits when the control unloads; only _IsDirty is checked here,
        /// and SaveData's errors are shown rather than thrown.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                if (_IsDirty)
                {
                    try
                    {
                        SaveData();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }
        #endregion

        #region data grid events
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
        #endregion

        /// <summary>
        /// Saves pending edits for the outgoing property, then loads the newly selected one. It
        /// does nothing while a new property is being entered or while code is changing the
        /// selection, but _oldIndex is updated in every case.
        /// </summary>
        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isNew && _isSet)
            {
                if (lic.Expires >= System.DateTime.Today.Date)
                {
                    if (_IsDirty)
                    {
                        try
                        {
                            // Runs before _DisplayName changes, so SaveData still writes to the
                            // objects of the property being left.
                            SaveData();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                // Cleared so the steps below do not count as edits; GetData clears and sets it
                // again itself.
                _isSet = false;
                if (comboSelect.SelectedIndex != -1)
                {
                    DataRowView dr = comboSelect.SelectedItem as DataRowView;

                    // The name is read by index from dtSelectList rather than from the selected
                    // row view.
                    _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    _isSet = true;
                    try
                    {
                        GetData();
                        
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // After a load the form is enabled and Save and Cancel go off, since nothing
                    // has been edited yet.
                    EnableData();
                    if (lic.Expires >= System.DateTime.Today.Date)
                    {
                        btnNew.IsEnabled = true;
                        btnDelete.IsEnabled = true;
                    }
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                else // combo has no data
                {
                    // A deselection clears and disables the form; Save, Delete and Cancel go off,
                    // and New stays on with a current expiry date.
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
            _oldIndex = comboSelect.SelectedIndex;
        }

        /// <summary>
        /// Starts entering a new property. Pending edits are saved first, then the form is cleared
        /// and the selector and other tabs disabled. Only _Details is replaced by a fresh Property;
        /// the other loaded objects stay with the previous property until the first save calls
        /// GetOtherData.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date && _isSet)
            {
                try
                {
                    if (_IsDirty)
                    {
                        SaveData();
                    }
                    _oldIndex = comboSelect.SelectedIndex;
                    // Set before ClearData and the rest, so selector events and SetDisplayName
                    // treat the record as new.
                    _isNew = true;
                    comboSelect.IsEnabled = false;
                    ClearData();
                    // Kept so btnCancel_Click can return to the property shown before New.
                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";
                    DeactivateOtherTabs();
                    _Details = new Property(_ProfileID);
                    _Details.GetData(); // assigns ids and dates
                    EnableData();
                    tabDetails.Focus();
                    if (lic.Expires >= System.DateTime.Today.Date)
                    {
                        btnCancel.IsEnabled = true;
                    }
                    btnNew.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    // Save stays off until DataChanged sees both address and suburb filled.
                    btnSave.IsEnabled = false;
                    Keyboard.Focus(txtAddress);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }

        }

        #region Tables



        /// <summary>
        /// Fires on DataTable row changes such as edits and additions committed from the grid. It
        /// marks the form dirty when the user is editing and refreshes the income totals from
        /// _Income in every case, so the totals also update during code-driven changes.
        /// </summary>
        private void IncomeTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;

            if (_isSet && lic.Expires >= System.DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalPropertyAgentAmount.Text = _Income.TotalPropertyAgentAmount.ToString("N2");
            txtTotalOwnerAmount.Text = _Income.TotalOwnerAmount.ToString("N2");
            txtTotalTotalAmount.Text = _Income.TotalAmount.ToString("N2");
            txtShareTotalPropertyAgentAmount.Text = _Income.ShareTotalPropertyAgentAmount.ToString("N2");
            txtShareTotalOwnerAmount.Text = _Income.ShareTotalOwnerAmount.ToString("N2");
            txtShareTotalTotalAmount.Text = _Income.ShareTotalAmount.ToString("N2");
        }

        /// <summary>
        /// Same for expenses: dirty marking while editing, then the four expense totals read again
        /// from _Expenses.
        /// </summary>
        private void ExpensesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;

            if (_isSet && lic.Expires >= System.DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalPropertyAgentAmountExpenses.Text = _Expenses.TotalPropertyAgentPayment.ToString("N2");
            txtTotalOwnerAmountExpenses.Text = _Expenses.TotalOwnerPayment.ToString("N2");
            txtTotalTotalAmountExpenses.Text = _Expenses.TotalPayment.ToString("N2");
            txtTotalShare.Text = _Expenses.TotalShare.ToString("N2");
        }

        private void BudgetTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Deletes the selected property and the records stored under it after confirmation. Items
        /// are removed in a fixed order by type name and display name, and the first failure shows
        /// a message and returns, leaving earlier deletions in place. The selector is then rebuilt,
        /// loading the first remaining property or disabling the form.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string msg = "";
            if (comboSelect.SelectedIndex != -1)
            {
                DataRowView dr = comboSelect.SelectedItem as DataRowView;
                // The name is taken by index from dtSelectList and is the key for the six type
                // deletes below.
                msg = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();

                // The dialog defaults to OK; choosing Cancel leaves everything unchanged.
                if (MessageBox.Show("Confirm delete " + _WorkpaperType + " " + msg + ". Care - this cannot be reversed.", "Confirmation",MessageBoxButton.OKCancel,MessageBoxImage.Warning,MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    try
                    {
                        // Fetched before anything is deleted, using the ItemID of the property
                        // currently loaded, so its linked liabilities and policies are known while
                        // it still exists.
                        DataTable dtPropertyLiabilities = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _Details.ItemID, "Liability");
                        DataTable dtPropertyInsurance = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _Details.ItemID, "Insurance");
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", msg))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Income", msg))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Income", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Expenses", msg))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Expenses", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Sales", msg))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Sales", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Cost", msg))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Cost", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Summary", msg))
                        {
                            MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Summary", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // Liability and insurance are removed here by each record's own name under
                        // the "Insurance" and "Liability" types, limited to this property's records.
                        foreach (DataRow row in dtPropertyLiabilities.Rows)
                        {
                            if (!ProfileDataHelper.DeleteItems(_ProfileID, "Liability", row["DisplayName"].ToString(), _Details.ItemID))
                            {
                                MessageBox.Show("Unable to delete " + _WorkpaperType + " Liability", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                        }
                        foreach (DataRow row in dtPropertyInsurance.Rows)
                        {
                            if (!ProfileDataHelper.DeleteItems(_ProfileID, "Insurance", row["DisplayName"].ToString(), _Details.ItemID))
                            {
                                MessageBox.Show("Unable to delete " + _WorkpaperType + " Insurance", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                        }


                        // Reloads the list from storage; with entries left, the first is loaded,
                        // otherwise the form is disabled.
                        SetSelectionCombo();

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred deleting the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// A date change counts as an edit through the same address and suburb check.
        /// </summary>
        private void dpPurchased_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DataChanged();
        }

        private void dpFirstRented_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DataChanged();
        }

        #region Tables


        /// <summary>
        /// After a capital cost row change the totals are refreshed and pushed through the summary
        /// and back, so the summary tab follows the grid.
        /// </summary>
        private void CapCostTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;

            if (_isSet && lic.Expires >= System.DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            SetCapCostTotals();
            PopulateToSummary();
            PopulateFromSummary();
        }

        /// <summary>
        /// Same chain for capital sales rows.
        /// </summary>
        private void CapSalesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;

            if (_isSet && lic.Expires >= System.DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            SetCapSalesTotals();
            PopulateToSummary();
            PopulateFromSummary();

        }
        #endregion
        #region Totals

        /// <summary>
        /// Quantities use "N0" (whole numbers with group separators), costs "F2" (two decimals, no
        /// separators) and share quantities "N2"; for 1234.567, "N0" gives "1,235" and "F2" gives
        /// "1234.57".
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
        /// Sales totals use the same formats; the share selling expense box shows TotalShareAmount.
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
        /// Writes the summary object's fields to their text boxes, ownership with four decimals and
        /// amounts with two; total expenses and gain or loss are read from the summary as it holds
        /// them after PopulateToSummary.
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
        /// Feeds the summary its inputs: ownership from the details object, and share quantities
        /// and amounts from the cost and sales totals. It sets no text boxes; PopulateFromSummary
        /// follows it wherever it is called here.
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
        #endregion
        #region datepicker loaded

        /// <summary>
        /// Limits the date range a picker displays to the profile's start and end dates; it reads
        /// _Profile, which WPActivate loads.
        /// </summary>
        private void dp_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as Microsoft.Windows.Controls.DatePicker).DisplayDateStart = _Profile.StartDate;
            (sender as Microsoft.Windows.Controls.DatePicker).DisplayDateEnd = _Profile.EndDate;

        }
        #endregion

        #region validation

        /// <summary>
        /// Normalises the ownership text to four decimals and rejects values above 100. TryParse
        /// sets dValue to 0 on failure, so "abc" becomes "100.0000" and passes, while "120" becomes
        /// "120.0000", turns red with a tooltip and fails.
        /// </summary>
        private bool ValidateInput()
        {
            decimal dValue = 100.00M;
            bool isValid = true;
            if (!decimal.TryParse(txtOwnership.Text, out dValue))
            {
                txtOwnership.Text = 100.00M.ToString("N4");
            }
            else
            {
                txtOwnership.Text = dValue.ToString("N4");
            }
            if (dValue > 100.00M)
            {
                txtOwnership.Foreground = System.Windows.Media.Brushes.Red;
                txtOwnership.ToolTip = "Percentage must not be greater than 100";
                isValid = false;
            }
            else
            {
                txtOwnership.Foreground = System.Windows.Media.Brushes.Black;
                txtOwnership.ToolTip = "";
            }

            return isValid;
        }

        /// <summary>
        /// LostFocus handler for amount boxes: text that parses is rewritten with two decimals in
        /// black, anything else becomes "0.00" in red. decimal.TryParse accepts group separators by
        /// default, so "1,234.5" becomes "1234.50" in a culture using comma groups.
        /// </summary>
        private void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox input = sender as TextBox;
            decimal fieldAmount = 0.00M;
            input.Text.Replace(",", "");

            if (!decimal.TryParse(input.Text, out fieldAmount))
            {
                input.Text = "0.00";
                input.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                input.Text = fieldAmount.ToString("F2");
                input.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// LostFocus handler for percentage boxes: parsable text is rewritten with four decimals,
        /// unparsable text becomes "100.00" in red, and a value above 100 is replaced by "100.00"
        /// with a red tooltip warning. For "150" the box first shows "150.0000" and then "100.00".
        /// </summary>
        private void PercentField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox input = sender as TextBox;
            decimal fieldAmount = 0.00M;
            input.Text.Replace(",", "");

            if (!decimal.TryParse(input.Text, out fieldAmount))
            {
                input.Text = "100.00";
                input.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                input.Text = fieldAmount.ToString("F4");
                input.Foreground = System.Windows.Media.Brushes.Black;
            }
            // After a failed parse fieldAmount is 0, so this check affects only parsed values.
            if (fieldAmount > 100.00M)
            {
                input.Text = "100.00";
                input.ToolTip = "Percentage must not be greater than 100";
                input.Foreground = System.Windows.Media.Brushes.Red;
            }
        }


        #endregion

        private void gridBudget_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        #region Policy

        /// <summary>
        /// Starts a new policy for the current property. Pending insurance edits are saved through
        /// SaveData first; the new PropertyInsurance gets an empty name and ID with the property's
        /// ItemID as parent, and takes its display name from the description when SaveData first
        /// saves it.
        /// </summary>
        private void btnNewInsurance_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date && _isInsuranceSet)
            {
                try
                {
                    if (_isInsuranceDirty)
                    {
                        SaveData();
                    }
                    _oldInsuranceIndex = comboInsurance.SelectedIndex;
                    _isInsuranceNew = true;
                    comboInsurance.IsEnabled = false;
                    ClearInsuranceData();
                    _Insurance = new PropertyInsurance(_ProfileID, "", "", _Details.ItemID);
                    _Insurance.GetData(); // assigns ids and dates
                    EnableInsuranceData();
                    txtPolicyDescription.Focus();
                    if (lic.Expires >= System.DateTime.Today.Date)
                    {
                        btnCancel.IsEnabled = true;
                    }
                    btnNewInsurance.IsEnabled = false;
                    btnDelInsurance.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred creating a new policy. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }

        }

        /// <summary>
        /// Same for a new liability, linked to the property through _Details.ItemID.
        /// </summary>
        private void btnNewLiability_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date && _isLiabilitySet)
            {
                try
                {
                    if (_isLiabilityDirty)
                    {
                        SaveData();
                    }
                    _oldLiabilityIndex = comboLiability.SelectedIndex;
                    _isLiabilityNew = true;
                    comboLiability.IsEnabled = false;
                    ClearLiabilityData();
                    _Liability = new Liability(_ProfileID, "", "", _Details.ItemID);
                    _Liability.GetData(); // assigns ids and dates
                    EnableLiabilityData();
                    txtLiabilityDescription.Focus();
                    if (lic.Expires >= System.DateTime.Today.Date)
                    {
                        btnCancel.IsEnabled = true;
                    }
                    btnNewLiability.IsEnabled = false;
                    btnDelLiability.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred creating a new policy. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }

        }


        /// <summary>
        /// Deletes the selected policy after confirmation, by the "Insurance" type and its display
        /// name, and does nothing while a new policy is being entered. Afterwards the fields are
        /// cleared and the list rebuilt, selecting the first remaining policy.
        /// </summary>
        private void btnDelInsurance_Click(object sender, RoutedEventArgs e)
        {
            string msg = "";
            if (comboInsurance.SelectedIndex != -1 && (!_isInsuranceNew))
            {
                DataRowView dr = comboInsurance.SelectedItem as DataRowView;
                msg = dtInsuranceList.Rows[comboInsurance.SelectedIndex]["DisplayName"].ToString();

                if (MessageBox.Show("Confirm delete policy " + msg + ". Care - this cannot be reversed.", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    try
                    {
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, "Insurance", msg))
                        {
                            MessageBox.Show("Unable to delete policy", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        _isInsuranceDirty = false;
                        ClearInsuranceData();

                        SetInsuranceCombo();

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred deleting the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Saves pending edits into the policy being left, since _Insurance still refers to it,
        /// then loads the chosen one with _isInsuranceSet false so filling the fields does not mark
        /// it dirty.
        /// </summary>
        private void comboInsurance_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isInsuranceSet)
            {
                try
                {
                    if (lic.Expires >= System.DateTime.Today.Date && _isInsuranceDirty)
                    {
                        SetClassInsuranceData();
                        _Insurance.Save();
                        _isInsuranceDirty = false;
                    }
                    _isInsuranceSet = false;
                    if (comboInsurance.SelectedIndex != -1)
                    {
                        DataRow dr = (comboInsurance.SelectedItem as DataRowView).Row;

                        // The parent ID comes from the selected row here, whereas the liability
                        // handler uses _Details.ItemID.
                        _Insurance = new PropertyInsurance(_ProfileID, dr["DisplayName"].ToString(), dr["ID"].ToString(), dr["ParentItemID"].ToString());
                        _Insurance.GetData();
                        SetInsuranceValues();
                        comboInsurance.IsEnabled = true;
                    }
                    else
                    {
                        ClearInsuranceData();
                    }
                    _isInsuranceSet = true;

                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Same save-then-load sequence for liabilities, with _isLiabilitySet false while the
        /// fields are filled.
        /// </summary>
        private void comboLiability_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isLiabilitySet)
            {
                try
                {
                    if (lic.Expires >= System.DateTime.Today.Date && _isLiabilityDirty)
                    {
                        SetClassLiabilityData();
                        _Liability.Save();
                        _isLiabilityDirty = false;
                    }
                    _isLiabilitySet = false;
                    if (comboLiability.SelectedIndex != -1)
                    {
                        DataRow dr = (comboLiability.SelectedItem as DataRowView).Row;

                        _Liability = new Liability(_ProfileID, dr["DisplayName"].ToString(), dr["ID"].ToString(), _Details.ItemID);
                        _Liability.GetData();
                        SetLiabilityValues();
                        comboLiability.IsEnabled = true;
                    }
                    else
                    {
                        ClearLiabilityData();
                    }
                    _isLiabilitySet = true;

                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void dpPolicyStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            InsuranceDataChanged();
        }

        private void dpPolicyRenewalDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            InsuranceDataChanged();
        }

        /// <summary>
        /// Copies the chosen item's text into txtPolicyType, which SetClassInsuranceData reads; a
        /// deselection empties it without marking the policy dirty.
        /// </summary>
        private void comboPolicyType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboPolicyType.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboPolicyType.SelectedItem;
                txtPolicyType.Text = item.Content.ToString();
                InsuranceDataChanged();
            }
            else
            {
                txtPolicyType.Text = "";
            }
        }

        /// <summary>
        /// Same for the payment frequency, read back by SetClassInsuranceData from
        /// txtPolicyPaymentFrequency.
        /// </summary>
        private void comboPolicyPaymentFrequency_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboPolicyPaymentFrequency.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboPolicyPaymentFrequency.SelectedItem;
                txtPolicyPaymentFrequency.Text = item.Content.ToString();
                InsuranceDataChanged();
            }
            else
            {
                txtPolicyPaymentFrequency.Text = "";
            }
        }


        /// <summary>
        /// TextChanged handler for the policy fields; it checks the expiry date before the dirty
        /// check.
        /// </summary>
        private void InsuranceItemDataChanged(object sender, TextChangedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {

                InsuranceDataChanged();
            }
        }

        /// <summary>
        /// A policy edit counts only when the description is filled, matching SaveData, which skips
        /// policies with no description; an empty description turns its label red and clears the
        /// flag.
        /// </summary>
        private void InsuranceDataChanged()
        {
            if (_isInsuranceSet)
                {
                    if (lic.Expires >= System.DateTime.Today.Date)
                    {
                        if (txtPolicyDescription.Text != "")
                        {

                            btnSave.IsEnabled = true;
                            btnCancel.IsEnabled = true;
                            btnNewInsurance.IsEnabled = false;
                            lblPolicyDescription.Foreground = System.Windows.Media.Brushes.Black;
                            _isInsuranceDirty = true;
                        }
                        else
                        {
                            lblPolicyDescription.Foreground = System.Windows.Media.Brushes.Red;
                            _isInsuranceDirty = false;
                        }
                    }

                }
        }

        private void btnCreateInsuranceBudget_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// "No" shows the sale fields and presets the sale date to today; any other choice hides
        /// them and zeros the sale and change amounts. DataChanged then applies the usual _isSet
        /// and address checks.
        /// </summary>
        private void comboStillOwned_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboStillOwned.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboStillOwned.SelectedItem;
                // The item text, not its index, decides the branch, and txtStillOwned carries that
                // text to SetClassDetailsData.
                txtStillOwned.Text = item.Content.ToString();
                if (txtStillOwned.Text == "No")
                {
                    lblPropertySaleDate.Visibility = Visibility.Visible;
                    lblPropertySaleAmount.Visibility = Visibility.Visible;
                    lblPropertyChangeValue.Visibility = Visibility.Visible;

                    dpPropertySaleDate.SelectedDate = System.DateTime.Today.Date;
                    dpPropertySaleDate.DisplayDate = System.DateTime.Today.Date;
                    dpPropertySaleDate.Visibility = Visibility.Visible;
                    txtPropertySaleAmount.Visibility = Visibility.Visible;
                    txtPropertyChangeAmount.Visibility = Visibility.Visible;

                }
                else
                {
                    lblPropertySaleDate.Visibility = Visibility.Hidden;
                    lblPropertySaleAmount.Visibility = Visibility.Hidden;
                    lblPropertyChangeValue.Visibility = Visibility.Hidden;
                    dpPropertySaleDate.Visibility = Visibility.Hidden;
                    txtPropertySaleAmount.Text = "0.00";
                    txtPropertySaleAmount.Visibility = Visibility.Hidden;
                    txtPropertyChangeAmount.Text = "0.00";
                    txtPropertyChangeAmount.Visibility = Visibility.Hidden;
                }
                DataChanged();
            }
        }

        private void dpSaleDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// Recomputes the change as sale price minus purchase price; text that fails to parse
        /// counts as 0. With purchase "300,000.00" and sale "350000" the change shows "50,000.00"
        /// in a culture using comma groups.
        /// </summary>
        private void txtPropertySaleAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            decimal change = 0.00M;
            decimal cost = 0.00M;
            decimal.TryParse(txtPurchaseAmount.Text, out cost);
            decimal sale = 0.00M;
            decimal.TryParse(txtPropertySaleAmount.Text, out sale);
            change = sale - cost;
            txtPropertyChangeAmount.Text = change.ToString("N2");
            
            DataChanged();
        }

        /// <summary>
        /// Ignored while _isSet is false; during loading, SetDetailsData sets the purpose text and
        /// calls SetDetailsVisibility itself.
        /// </summary>
        private void comboPropertyPurpose_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
             if (comboPropertyPurpose.SelectedIndex != -1 && _isSet)
            {
                ComboBoxItem item = (ComboBoxItem)comboPropertyPurpose.SelectedItem;
                txtPropertyPurpose.Text = item.Content.ToString();

                SetDetailsVisibility();
                DataChanged();
            }
        }

        /// <summary>
        /// Shows the rental date, counts and agent fields for "Investment", "Rent / Holiday" and
        /// "Commercial", and hides and resets them for other purposes. The profile's jurisdiction
        /// chooses the count box: "Australia" shows weeks, "USA" shows days, and other values leave
        /// both boxes as they were.
        /// </summary>
        private void SetDetailsVisibility()
        {
            if (txtPropertyPurpose.Text == "Investment" | txtPropertyPurpose.Text == "Rent / Holiday" | txtPropertyPurpose.Text == "Commercial")
            {
                lblPropertyDateRented.Visibility = Visibility.Visible;
                lblPropertyWeeksRented.Visibility = Visibility.Visible;
                lblPersonalUseDays.Visibility = Visibility.Visible;
                lblPropertyAgentName.Visibility = Visibility.Visible;
                lblPropertyAgentContact.Visibility = Visibility.Visible;
                lblPropertyAgentPhone.Visibility = Visibility.Visible;
                lblPropertyAgentEmail.Visibility = Visibility.Visible;
                lblPropertyAgentFax.Visibility = Visibility.Visible;
                // Showing the rental section outside a load, or hiding it, resets the first-rented
                // date to today.
                if (_isSet)
                {
                    dpFirstRented.SelectedDate = System.DateTime.Today.Date;
                    dpFirstRented.DisplayDate = System.DateTime.Today.Date;
                }
                dpFirstRented.Visibility = Visibility.Visible;
                // The jurisdiction is compared exactly, so a different spelling or case matches
                // neither branch.
                if (_Profile.TaxJurisdiction=="Australia")
                {
                    lblPropertyWeeksRented.Content = "Weeks Rented This Year:";
                    txtWeeksRented.Visibility = Visibility.Visible;
                    txtDaysRented.Visibility = Visibility.Hidden;
                }
                if (_Profile.TaxJurisdiction == "USA")
                {
                    lblPropertyWeeksRented.Content = "Days Rented This Year:";
                    txtWeeksRented.Visibility = Visibility.Hidden;
                    txtDaysRented.Visibility = Visibility.Visible;
                }


                txtPersonalUseDays.Visibility = Visibility.Visible;
                txtPropertyAgentName.Visibility = Visibility.Visible;
                txtPropertyAgentContact.Visibility = Visibility.Visible;
                txtPropertyAgentPhone.Visibility = Visibility.Visible;
                txtPropertyAgentEmail.Visibility = Visibility.Visible;
                txtPropertyAgentFax.Visibility = Visibility.Visible;
            }
            else
            {
                lblPropertyDateRented.Visibility = Visibility.Hidden;
                lblPropertyWeeksRented.Visibility = Visibility.Hidden;
                lblPersonalUseDays.Visibility = Visibility.Hidden;
                lblPropertyAgentName.Visibility = Visibility.Hidden;
                lblPropertyAgentContact.Visibility = Visibility.Hidden;
                lblPropertyAgentPhone.Visibility = Visibility.Hidden;
                lblPropertyAgentEmail.Visibility = Visibility.Hidden;
                lblPropertyAgentFax.Visibility = Visibility.Hidden;
                dpFirstRented.SelectedDate = System.DateTime.Today.Date;
                dpFirstRented.DisplayDate = System.DateTime.Today.Date;
                dpFirstRented.Visibility = Visibility.Hidden;
                txtWeeksRented.Visibility = Visibility.Hidden;
                txtDaysRented.Visibility = Visibility.Hidden;
                txtPersonalUseDays.Visibility = Visibility.Hidden;
                // Hidden counts are reset to "0", the same value SetClassDetailsData stores for
                // purposes other than "Investment".
                txtWeeksRented.Text = "0";
                txtDaysRented.Text = "0";
                txtPersonalUseDays.Text = "0";
                txtPropertyAgentName.Visibility = Visibility.Hidden;
                txtPropertyAgentContact.Visibility = Visibility.Hidden;
                txtPropertyAgentPhone.Visibility = Visibility.Hidden;
                txtPropertyAgentEmail.Visibility = Visibility.Hidden;
                txtPropertyAgentFax.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Mirrors the chosen type into txtPropertyType, which SetClassDetailsData reads; a
        /// deselection empties it without calling DataChanged.
        /// </summary>
        private void comboPropertyType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboPropertyType.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboPropertyType.SelectedItem;
                txtPropertyType.Text = item.Content.ToString();
                DataChanged();
            }
            else
            {
                txtPropertyType.Text = "";
            }
        }

        /// <summary>
        /// Same for the title type, read back from txtTitleType.
        /// </summary>
        private void comboTitleType_SelectionChanged(object sender, SelectionChangedEventArgs e) 
        {
            if (comboTitleType.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboTitleType.SelectedItem;
                txtTitleType.Text = item.Content.ToString();
                DataChanged();
            }
            else
            {
                txtTitleType.Text = "";
            }
        }
        #endregion

        #region Insurance Methods

        /// <summary>
        /// Rebuilds the policy list for the current property and loads one policy: for a just-saved
        /// new policy, the row whose name equals the description, otherwise the first row. Binding
        /// and selection happen with _isInsuranceSet false, so comboInsurance_SelectionChanged does
        /// nothing. With no policies the section is disabled; New is enabled and the dirty flag
        /// cleared either way.
        /// </summary>
        private void SetInsuranceCombo()
        {
            try
            {
                dtInsuranceList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID,_Details.ItemID, "Insurance");
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Property SetInsurance error", ex.Message);
            }

            if (dtInsuranceList.Rows.Count > 0)
            {
                _isInsuranceSet = false;
                comboInsurance.ItemsSource = dtInsuranceList.DefaultView;
                comboInsurance.IsEnabled = true;

                if (_isInsuranceNew)
                {
                    for (int n = 0; n < dtInsuranceList.Rows.Count; n++)
                    {
                        if (dtInsuranceList.Rows[n]["DisplayName"].ToString() == txtPolicyDescription.Text)
                        {
                            comboInsurance.SelectedIndex = n;
                            break;
                        }
                    }
                }
                else
                {
                    comboInsurance.SelectedIndex = 0;
                }
                try
                {
                    // Row values are read at the combo's SelectedIndex, which matches the table
                    // row because the combo is bound to this table's view.
                    _Insurance = new PropertyInsurance(_ProfileID, dtInsuranceList.Rows[comboInsurance.SelectedIndex]["DisplayName"].ToString(), dtInsuranceList.Rows[comboInsurance.SelectedIndex]["ID"].ToString(), dtInsuranceList.Rows[comboInsurance.SelectedIndex]["ParentItemID"].ToString());
                    _Insurance.GetData();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Insurance setdetails error", ex.Message);

                }
                SetInsuranceValues();
                btnDelInsurance.IsEnabled = true;
                _isInsuranceSet = true;
                EnableInsuranceData();
            }
            else // no records
            {
                comboInsurance.SelectedIndex = -1;
                comboInsurance.IsEnabled = false;
                btnDelInsurance.IsEnabled = false;
                DisableInsuranceData();
            }
            btnNewInsurance.IsEnabled = true;
            _isInsuranceDirty = false;
        }

        /// <summary>
        /// Fills the policy controls from _Insurance. An empty payment frequency or policy type
        /// selects the first combo item; when that changes the selection, its handler copies the
        /// item's text into the matching text box, replacing the empty value.
        /// </summary>
        private void SetInsuranceValues()
        {
            txtPolicyDescription.Text = _Insurance.Description; ;
            txtPolicyInsurer.Text = _Insurance.Insurer;
            txtPolicyNote.Text = _Insurance.PolicyNote; ;
            txtPolicyNumber.Text = _Insurance.PolicyNumber;
            txtPolicyBrokerCompanyName.Text = _Insurance.BrokerCompany;
            txtPolicyBrokerContactName.Text = _Insurance.BrokerContact;
            txtPolicyBrokerContactPhone.Text = _Insurance.BrokerPhone;
            txtPolicyBrokerContactFax.Text = _Insurance.BrokerFax;
            txtPolicyBrokerContactEmail.Text = _Insurance.BrokerEmail;
            txtPolicyPaymentFrequency.Text = _Insurance.PaymentFrequency;
            if (_Insurance.PaymentFrequency == "")
            {
                comboPolicyPaymentFrequency.SelectedIndex = 0;
            }
            else
            {
                for (int n = 0; n < comboPolicyPaymentFrequency.Items.Count; n++)
                {
                    if (((ComboBoxItem)comboPolicyPaymentFrequency.Items[n]).Content.ToString() == _Insurance.PaymentFrequency)
                    {
                        comboPolicyPaymentFrequency.SelectedIndex = n;
                    }
                }
            }
            comboPolicyPaymentFrequency.IsEnabled = true;
            txtPolicyPremiumAmount.Text = _Insurance.PremiumAmount.ToString("N2");
            txtPolicyExcessAmount.Text = _Insurance.ExcessAmount.ToString("N2");
            txtPolicyType.Text = _Insurance.PolicyType;
            if (_Insurance.PolicyType == "")
            {
                comboPolicyType.SelectedIndex = 0;
            }
            else
            {
                for (int n = 0; n < comboPolicyType.Items.Count; n++)
                {
                    if (((ComboBoxItem)comboPolicyType.Items[n]).Content.ToString() == _Insurance.PolicyType)
                    {
                        comboPolicyType.SelectedIndex = n;
                    }
                }
            }
            comboPolicyType.IsEnabled = true;
            dpPolicyStartDate.SelectedDate = _Insurance.PolicyStartDate;
            dpPolicyStartDate.DisplayDate = _Insurance.PolicyStartDate;
            dpPolicyRenewalDate.SelectedDate = _Insurance.PolicyRenewalDate;
            dpPolicyRenewalDate.DisplayDate = _Insurance.PolicyRenewalDate;

            // These labels show the property's stamps, not the policy's.
            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
        }

        /// <summary>
        /// write form data to data class items
        /// </summary>
        private void SetClassInsuranceData()
        {
            try
            {
                if (txtPolicyDescription.Text != _Insurance.Description)
                {
                    _Insurance.Description = txtPolicyDescription.Text;
                }
                if (txtPolicyInsurer.Text != _Insurance.Insurer)
                {
                    _Insurance.Insurer = txtPolicyInsurer.Text;
                }
                if (txtPolicyNote.Text != _Insurance.PolicyNote)
                {
                    _Insurance.PolicyNote = txtPolicyNote.Text;
                }
                if (txtPolicyBrokerCompanyName.Text != _Insurance.BrokerCompany)
                {
                    _Insurance.BrokerCompany = txtPolicyBrokerCompanyName.Text;
                }
                if (txtPolicyBrokerContactName.Text != _Insurance.BrokerContact)
                {
                    _Insurance.BrokerContact = txtPolicyBrokerContactName.Text;
                }
                if (txtPolicyBrokerContactPhone.Text != _Insurance.BrokerPhone)
                {
                    _Insurance.BrokerPhone = txtPolicyBrokerContactPhone.Text;
                }
                if (txtPolicyBrokerContactFax.Text != _Insurance.BrokerFax)
                {
                    _Insurance.BrokerFax = txtPolicyBrokerContactFax.Text;
                }
                if (txtPolicyBrokerContactEmail.Text != _Insurance.BrokerEmail)
                {
                    _Insurance.BrokerEmail = txtPolicyBrokerContactEmail.Text;
                }
                if (txtPolicyNumber.Text != _Insurance.PolicyNumber)
                {
                    _Insurance.PolicyNumber = txtPolicyNumber.Text;
                }
                if (txtPolicyPaymentFrequency.Text != _Insurance.PaymentFrequency)
                {
                    _Insurance.PaymentFrequency = txtPolicyPaymentFrequency.Text;
                }
                decimal amt;
                // Amounts are compared with the same "N2" text SetInsuranceValues wrote, so an
                // untouched "1,250.00" is not parsed again; changed text that fails to parse
                // stores 0.
                if (txtPolicyPremiumAmount.Text != _Insurance.PremiumAmount.ToString("N2"))
                {
                    amt = 0.00M;
                    decimal.TryParse(txtPolicyPremiumAmount.Text, out amt);
                    _Insurance.PremiumAmount = amt;
                }
                if (txtPolicyExcessAmount.Text != _Insurance.ExcessAmount.ToString("N2"))
                {
                    decimal p;
                    p = 0.00M;
                    decimal.TryParse(txtPolicyExcessAmount.Text, out p);
                    _Insurance.ExcessAmount = p;
                }
                if (txtPolicyType.Text != _Insurance.PolicyType)
                {
                    _Insurance.PolicyType = txtPolicyType.Text;
                }
                // SelectedDate.Value throws when a policy date has been cleared; the catch turns
                // that into a warning-level TXDataException.
                if (dpPolicyStartDate.SelectedDate.Value != _Insurance.PolicyStartDate)
                {
                    _Insurance.PolicyStartDate = dpPolicyStartDate.SelectedDate.Value;
                }
                if (dpPolicyRenewalDate.SelectedDate.Value != _Insurance.PolicyRenewalDate)
                {
                    _Insurance.PolicyRenewalDate = dpPolicyRenewalDate.SelectedDate.Value;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "insurance setdetails error", ex.Message);
            }

        }

        /// <summary>
        /// Blanks the policy fields with _isInsuranceSet false, so their change handlers do not
        /// mark it dirty; both policy dates default to the profile start date.
        /// </summary>
        private void ClearInsuranceData()
        {
            _isInsuranceSet = false;
            txtPolicyDescription.Text = "";
            txtPolicyInsurer.Text = "";
            txtPolicyNote.Text = "";
            txtPolicyBrokerCompanyName.Text = "";
            txtPolicyBrokerContactName.Text = "";
            txtPolicyBrokerContactPhone.Text = "";
            txtPolicyBrokerContactFax.Text = "";
            txtPolicyBrokerContactEmail.Text = "";
            txtPolicyNumber.Text = "";
            txtPolicyPaymentFrequency.Text = "";
            comboPolicyPaymentFrequency.SelectedIndex = -1;
            txtPolicyPremiumAmount.Text = "0.00";
            txtPolicyExcessAmount.Text = "0.00";
            txtPolicyType.Text = "";
            comboPolicyType.SelectedIndex = -1;
            dpPolicyStartDate.SelectedDate = _Profile.StartDate;
            dpPolicyStartDate.DisplayDate = _Profile.StartDate;
            dpPolicyRenewalDate.SelectedDate = _Profile.StartDate;
            dpPolicyRenewalDate.DisplayDate = _Profile.StartDate;
            _isInsuranceSet = true;
        }

        /// <summary>
        /// Enables the policy inputs; DisableInsuranceData reverses this and is used when the
        /// property has no policy.
        /// </summary>
        private void EnableInsuranceData()
        {
            txtPolicyDescription.IsEnabled = true;
            txtPolicyInsurer.IsEnabled = true;
            txtPolicyNote.IsEnabled = true;
            txtPolicyBrokerCompanyName.IsEnabled = true;
            txtPolicyBrokerContactName.IsEnabled = true;
            txtPolicyBrokerContactPhone.IsEnabled = true;
            txtPolicyBrokerContactFax.IsEnabled = true;
            txtPolicyBrokerContactEmail.IsEnabled = true;
            txtPolicyNumber.IsEnabled = true;
            txtPolicyPremiumAmount.IsEnabled = true;
            txtPolicyExcessAmount.IsEnabled = true;
            comboPolicyPaymentFrequency.IsEnabled = true;
            comboPolicyType.IsEnabled = true;
            dpPolicyStartDate.IsEnabled = true;
            dpPolicyStartDate.Foreground = System.Windows.Media.Brushes.Black;
            dpPolicyRenewalDate.IsEnabled = true;
            dpPolicyRenewalDate.Foreground = System.Windows.Media.Brushes.Black;
        }

        private void DisableInsuranceData()
        {
            txtPolicyDescription.IsEnabled = false;
            txtPolicyInsurer.IsEnabled = false;
            txtPolicyNote.IsEnabled = false;
            txtPolicyBrokerCompanyName.IsEnabled = false;
            txtPolicyBrokerContactName.IsEnabled = false;
            txtPolicyBrokerContactPhone.IsEnabled = false;
            txtPolicyBrokerContactFax.IsEnabled = false;
            txtPolicyBrokerContactEmail.IsEnabled = false;
            txtPolicyNumber.IsEnabled = false;
            txtPolicyPremiumAmount.IsEnabled = false;
            txtPolicyExcessAmount.IsEnabled = false;
            comboPolicyPaymentFrequency.IsEnabled = false;
            comboPolicyType.IsEnabled = false;
            dpPolicyStartDate.IsEnabled = false;
            dpPolicyStartDate.Foreground = System.Windows.Media.Brushes.Gray;
            dpPolicyRenewalDate.IsEnabled = false;
            dpPolicyRenewalDate.Foreground = System.Windows.Media.Brushes.Gray;
        }
        #endregion
        #region Liability Methods

        /// <summary>
        /// Liability counterpart of SetInsuranceCombo: rebuilds the list for the current property,
        /// selects the just-saved new liability by description or else the first row, and loads it
        /// with _isLiabilitySet false; with no rows the section is disabled.
        /// </summary>
        private void SetLiabilityCombo()
        {
            try
            {
                dtLiabilityList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _Details.ItemID, "Liability");
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Property SetLiability error", ex.Message);
            }

            if (dtLiabilityList.Rows.Count > 0)
            {
                _isLiabilitySet = false;
                comboLiability.ItemsSource = dtLiabilityList.DefaultView;
                comboLiability.IsEnabled = true;

                if (_isLiabilityNew)
                {
                    for (int n = 0; n < dtLiabilityList.Rows.Count; n++)
                    {
                        if (dtLiabilityList.Rows[n]["DisplayName"].ToString() == txtLiabilityDescription.Text)
                        {
                            comboLiability.SelectedIndex = n;
                            break;
                        }
                    }
                }
                else
                {
                    comboLiability.SelectedIndex = 0;
                }
                try
                {
                    // Unlike comboLiability_SelectionChanged, this load takes the parent ID from
                    // the row.
                    _Liability = new Liability(_ProfileID, dtLiabilityList.Rows[comboLiability.SelectedIndex]["DisplayName"].ToString(), dtLiabilityList.Rows[comboLiability.SelectedIndex]["ID"].ToString(), dtLiabilityList.Rows[comboLiability.SelectedIndex]["ParentItemID"].ToString());
                    _Liability.GetData();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Liability setdetails error", ex.Message);

                }
                SetLiabilityValues();
                _isLiabilitySet = true;
                EnableLiabilityData();
            }
            else // no records
            {
                comboLiability.SelectedIndex = -1;
                comboLiability.IsEnabled = false;
                DisableLiabilityData();
            }
            // New liability stays available whether or not rows exist, and the dirty flag is
            // cleared after any reload.
            btnNewLiability.IsEnabled = true;
            _isLiabilityDirty = false;
        }

        /// <summary>
        /// Fills the liability controls. An empty source or payment frequency selects the first
        /// combo item, whose handler then writes that item's text into the text box; portion shows
        /// four decimals, interest and amounts two, and the term a whole number.
        /// </summary>
        private void SetLiabilityValues()
        {
            txtLiabilityDescription.Text = _Liability.Description; ;
            txtLiabilitySource.Text = _Liability.Source;
            if (_Liability.Source == "")
            {
                comboLiabilitySource.SelectedIndex = 0;
            }
            else
            {
                for (int n = 0; n < comboLiabilitySource.Items.Count; n++)
                {
                    if (((ComboBoxItem)comboLiabilitySource.Items[n]).Content.ToString() == _Liability.Source)
                    {
                        comboLiabilitySource.SelectedIndex = n;
                    }
                }
            }
            comboLiabilitySource.IsEnabled = true;
            txtLiabilityLender.Text = _Liability.Lender;
            txtLiabilityLenderContactName.Text = _Liability.LenderContactName;
            txtLiabilityLenderContactPhone.Text = _Liability.LenderContactPhone;
            txtLiabilityLenderContactFax.Text = _Liability.LenderContactFax;
            txtLiabilityLenderContactEmail.Text = _Liability.LenderContactEmail;
            txtLiabilityType.Text = _Liability.LiabilityType;
            txtLiabilityAccountNumber.Text = _Liability.AccountNumber;
            txtLiabilityAmount.Text = _Liability.LiabilityAmount.ToString("N2");
            txtLiabilityPortion.Text = _Liability.Portion.ToString("N4");
            txtLiabilityTerm.Text = _Liability.Term.ToString();
            txtLiabilityInterestRate.Text = _Liability.InterestRate.ToString("N2");
            dpLiabilityStartDate.SelectedDate = _Liability.StartDate;
            dpLiabilityStartDate.DisplayDate = _Liability.StartDate;
            dpLiabilityEndDate.SelectedDate = _Liability.EndDate;
            dpLiabilityEndDate.DisplayDate = _Liability.EndDate;
            txtLiabilityPaymentFrequency.Text = _Liability.PaymentFrequency;
            if (_Liability.PaymentFrequency == "")
            {
                comboLiabilityPaymentFrequency.SelectedIndex = 0;
            }
            else
            {
                for (int n = 0; n < comboLiabilityPaymentFrequency.Items.Count; n++)
                {
                    if (((ComboBoxItem)comboLiabilityPaymentFrequency.Items[n]).Content.ToString() == _Liability.PaymentFrequency)
                    {
                        comboLiabilityPaymentFrequency.SelectedIndex = n;
                    }
                }
            }
            comboLiabilityPaymentFrequency.IsEnabled = true;
            txtLiabilityPaymentAmount.Text = _Liability.PaymentAmount.ToString("N2");
            txtLiabilityNote.Text = _Liability.Note;

            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
        }

        /// <summary>
        /// write form data to data class items
        /// </summary>
        private void SetClassLiabilityData()
        {
            try
            {
                if (txtLiabilityDescription.Text != _Liability.Description)
                {
                    _Liability.Description = txtLiabilityDescription.Text;
                }
                if (txtLiabilitySource.Text != _Liability.Source)
                {
                    _Liability.Source = txtLiabilitySource.Text;
                }
                if (txtLiabilityLender.Text != _Liability.Lender)
                {
                    _Liability.Lender = txtLiabilityLender.Text;
                }
                if (txtLiabilityLenderContactName.Text != _Liability.LenderContactName)
                {
                    _Liability.LenderContactName = txtLiabilityLenderContactName.Text;
                }
                if (txtLiabilityLenderContactPhone.Text != _Liability.LenderContactPhone)
                {
                    _Liability.LenderContactPhone = txtLiabilityLenderContactPhone.Text;
                }
                if (txtLiabilityLenderContactFax.Text != _Liability.LenderContactFax)
                {
                    _Liability.LenderContactFax = txtLiabilityLenderContactFax.Text;
                }
                if (txtLiabilityLenderContactEmail.Text != _Liability.LenderContactEmail)
                {
                    _Liability.LenderContactEmail = txtLiabilityLenderContactEmail.Text;
                }
                if (txtLiabilityType.Text != _Liability.LiabilityType)
                {
                    _Liability.LiabilityType = txtLiabilityType.Text;
                }
                if (txtLiabilityAccountNumber.Text != _Liability.AccountNumber)
                {
                    _Liability.AccountNumber = txtLiabilityAccountNumber.Text;
                }
                decimal amt;
                // The liability amount is compared with its "N2" display form, so unchanged text
                // is not parsed again.
                if (txtLiabilityAmount.Text != _Liability.LiabilityAmount.ToString("N2"))
                {
                    amt = 0.00M;
                    decimal.TryParse(txtLiabilityAmount.Text, out amt);
                    _Liability.LiabilityAmount = amt;
                }
                decimal x;
                // Changed portion text that fails to parse stores 0, unlike the "100.00"
                // ClearLiabilityData puts in the box.
                if (txtLiabilityPortion.Text != _Liability.Portion.ToString("N4"))
                {
                    x = 0.00M;
                    decimal.TryParse(txtLiabilityPortion.Text, out x);
                    _Liability.Portion = x;
                }
                int t;
                // The term box shows Term.ToString() but is compared with Term.ToString("N4"), so
                // a term of 25 shows "25" against "25.0000"; the text is then parsed and the same
                // 25 stored.
                if (txtLiabilityTerm.Text != _Liability.Term.ToString("N4"))
                {
                    t = 0;
                    int.TryParse(txtLiabilityTerm.Text, out t);
                    _Liability.Term = t;
                }
                decimal i;
                // Interest is shown with two decimals but compared with four, so "5.50" differs
                // from "5.5000" and is parsed again to the same 5.50.
                if (txtLiabilityInterestRate.Text != _Liability.InterestRate.ToString("N4"))
                {
                    i = 0.00M;
                    decimal.TryParse(txtLiabilityInterestRate.Text, out i);
                    _Liability.InterestRate = i;
                }
                if (dpLiabilityStartDate.SelectedDate.Value != _Liability.StartDate)
                {
                    _Liability.StartDate = dpLiabilityStartDate.SelectedDate.Value;
                }
                if (dpLiabilityEndDate.SelectedDate.Value != _Liability.EndDate)
                {
                    _Liability.EndDate = dpLiabilityEndDate.SelectedDate.Value;
                }
                if (txtLiabilityPaymentFrequency.Text != _Liability.PaymentFrequency)
                {
                    _Liability.PaymentFrequency = txtLiabilityPaymentFrequency.Text;
                }
                decimal p;
                if (txtLiabilityPaymentAmount.Text != _Liability.PaymentAmount.ToString("N2"))
                {
                    p = 0.00M;
                    decimal.TryParse(txtLiabilityPaymentAmount.Text, out p);
                    _Liability.PaymentAmount = p;
                }
                if (txtLiabilityNote.Text != _Liability.Note)
                {
                    _Liability.Note = txtLiabilityNote.Text;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "liability setdetails error", ex.Message);
            }

        }




        /// <summary>
        /// TextChanged handler for the liability fields; it checks the expiry date before the dirty
        /// check.
        /// </summary>
        private void LiabilityItemDataChanged(object sender, TextChangedEventArgs e)
        {
            if (lic.Expires >= System.DateTime.Today.Date)
            {
                LiabilityDataChanged();
            }
        }

         /// <summary>
         /// Resets the liability fields with _isLiabilitySet false: portion "100.00", dates
         /// spanning the profile period, amounts zero.
         /// </summary>
         private void ClearLiabilityData()
        {
            _isLiabilitySet = false;
            txtLiabilityDescription.Text = "";
            txtLiabilitySource.Text = "";
            comboLiabilitySource.SelectedIndex = -1;
            txtLiabilityLender.Text = "";
            txtLiabilityLenderContactName.Text = "";
            txtLiabilityLenderContactPhone.Text = "";
            txtLiabilityLenderContactFax.Text = "";
            txtLiabilityLenderContactEmail.Text = "";
            txtLiabilityType.Text = "";
            txtLiabilityAccountNumber.Text = "";
            txtLiabilityAmount.Text = "0.00";
            txtLiabilityPortion.Text = "100.00";
            txtLiabilityTerm.Text = "0";
            txtLiabilityInterestRate.Text = "0.00";
            dpLiabilityStartDate.SelectedDate = _Profile.StartDate;
            dpLiabilityStartDate.DisplayDate = _Profile.StartDate;
            dpLiabilityEndDate.SelectedDate = _Profile.EndDate;
            dpLiabilityEndDate.DisplayDate = _Profile.EndDate;
            txtLiabilityPaymentFrequency.Text = "";
            comboLiabilityPaymentFrequency.SelectedIndex = -1;
            txtLiabilityPaymentAmount.Text = "0.00";
            txtLiabilityNote.Text = "";
            _isLiabilitySet = true;
        }

        /// <summary>
        /// Enables the liability inputs; DisableLiabilityData reverses this when the property has
        /// no liability.
        /// </summary>
        private void EnableLiabilityData()
        {
            txtLiabilityDescription.IsEnabled = true;
            comboLiabilitySource.IsEnabled = true;
            txtLiabilityLender.IsEnabled = true;
            txtLiabilityLenderContactName.IsEnabled = true;
            txtLiabilityLenderContactPhone.IsEnabled = true;
            txtLiabilityLenderContactFax.IsEnabled = true;
            txtLiabilityLenderContactEmail.IsEnabled = true;
            txtLiabilityType.IsEnabled = true;
            txtLiabilityAccountNumber.IsEnabled = true;
            txtLiabilityAmount.IsEnabled = true;
            txtLiabilityPortion.IsEnabled = true;
            txtLiabilityTerm.IsEnabled = true;
            txtLiabilityInterestRate.IsEnabled = true;
            dpLiabilityStartDate.IsEnabled = true;
            dpLiabilityStartDate.Foreground = System.Windows.Media.Brushes.Black;
            dpLiabilityEndDate.IsEnabled = true;
            dpLiabilityEndDate.Foreground = System.Windows.Media.Brushes.Black;
            comboLiabilityPaymentFrequency.IsEnabled = true;
            txtLiabilityPaymentAmount.IsEnabled = true;
            txtLiabilityNote.IsEnabled = true;
        }

        private void DisableLiabilityData()
        {
            txtLiabilityDescription.IsEnabled = false;
            comboLiabilitySource.IsEnabled = false;
            txtLiabilityLender.IsEnabled = false;
            txtLiabilityLenderContactName.IsEnabled = false;
            txtLiabilityLenderContactPhone.IsEnabled = false;
            txtLiabilityLenderContactFax.IsEnabled = false;
            txtLiabilityLenderContactEmail.IsEnabled = false;
            txtLiabilityType.IsEnabled = false;
            txtLiabilityAccountNumber.IsEnabled = false;
            txtLiabilityAmount.IsEnabled = false;
            txtLiabilityPortion.IsEnabled = false;
            txtLiabilityTerm.IsEnabled = false;
            txtLiabilityInterestRate.IsEnabled = false;
            dpLiabilityStartDate.IsEnabled = false;
            dpLiabilityStartDate.Foreground = System.Windows.Media.Brushes.Gray;
            dpLiabilityEndDate.IsEnabled = false;
            dpLiabilityEndDate.Foreground = System.Windows.Media.Brushes.Gray;
            comboLiabilityPaymentFrequency.IsEnabled = false;
            txtLiabilityPaymentAmount.IsEnabled = false;
            txtLiabilityNote.IsEnabled = false;
        }

        /// <summary>
        /// A liability edit counts only with a non-empty description, matching SaveData, which
        /// skips liabilities without one.
        /// </summary>
        private void LiabilityDataChanged()
        {
            if (_isLiabilitySet)
            {
                if (lic.Expires >= System.DateTime.Today.Date)
                {
                    if (txtLiabilityDescription.Text != "")
                    {

                        btnSave.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        btnNewLiability.IsEnabled = false;
                        lblLiabilityDescription.Foreground = System.Windows.Media.Brushes.Black;
                        _isLiabilityDirty = true;
                    }
                    else
                    {
                        lblLiabilityDescription.Foreground = System.Windows.Media.Brushes.Red;
                        _isLiabilityDirty = false;
                    }
                }

            }
        }
        #endregion

        /// <summary>
        /// Mirrors the chosen source into txtLiabilitySource; a deselection empties it without
        /// marking the liability dirty.
        /// </summary>
        private void comboLiabilitySource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboLiabilitySource.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboLiabilitySource.SelectedItem;
                txtLiabilitySource.Text = item.Content.ToString();
                LiabilityDataChanged();
            }
            else
            {
                txtLiabilitySource.Text = "";
            }
        }

        /// <summary>
        /// Same for the liability payment frequency.
        /// </summary>
        private void comboLiabilityPaymentFrequency_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboLiabilityPaymentFrequency.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboLiabilityPaymentFrequency.SelectedItem;
                txtLiabilityPaymentFrequency.Text = item.Content.ToString();
                LiabilityDataChanged();
            }
            else
            {
                txtLiabilityPaymentFrequency.Text = "";
            }
        }

        /// <summary>
        /// Deletes the selected liability after confirmation, by the "Liability" type and its
        /// display name, and does nothing while a new liability is being entered; the list is then
        /// rebuilt.
        /// </summary>
        private void btnDelLiability_Click(object sender, RoutedEventArgs e)
        {
            string msg = "";
            if (comboLiability.SelectedIndex != -1 && (!_isLiabilityNew))
            {
                DataRowView dr = comboLiability.SelectedItem as DataRowView;
                msg = dtLiabilityList.Rows[comboLiability.SelectedIndex]["DisplayName"].ToString();

                if (MessageBox.Show("Confirm delete Liability " + msg + ". Care - this cannot be reversed.", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    try
                    {
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, "Liability", msg))
                        {
                            MessageBox.Show("Unable to delete liability", "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        _isLiabilityDirty = false;
                        ClearLiabilityData();

                        SetLiabilityCombo();

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred deleting the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        private void btnCreateLiabilityBudget_Click(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Sets the end date to the start date plus the term in years whenever the start date
        /// changes and the term box is not empty; a term that fails to parse counts as 0, giving an
        /// end date equal to the start. AddYears moves 29 February to 28 February when the target
        /// year is not a leap year.
        /// </summary>
        private void dpLiabilityStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (txtLiabilityTerm.Text != "")
            {
                int liabilityTerm = 0;
                int.TryParse(txtLiabilityTerm.Text, out liabilityTerm);

                // SelectedDate.Value throws if the start picker has been cleared.
                dpLiabilityEndDate.SelectedDate = dpLiabilityStartDate.SelectedDate.Value.AddYears(liabilityTerm);
                dpLiabilityEndDate.DisplayDate = dpLiabilityStartDate.SelectedDate.Value.AddYears(liabilityTerm);
            }
            LiabilityDataChanged();
        }

        private void dpLiabilityEndDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            LiabilityDataChanged();
        }


        private void tabDetails_GotFocus(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Keeps only characters from the allowed set, so "+1 (555) abc-12" becomes "+1 (555) -12";
        /// an empty box is left alone.
        /// </summary>
        private void txtPhone_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox input = sender as TextBox;
            string s = "";
            string validChars = "() 0123456789-+"; //valid numeric formats for Australia and USA
            if (input.Text.Length > 0)
            {
                for (int n = 0; n < input.Text.Length; n++)
                {
                    if (validChars.Contains(input.Text.Substring(n, 1)))
                    {
                        s = s + input.Text.Substring(n, 1);
                    }
                }
                input.Text = s;
            }
        }

        /// <summary>
        /// A valid integer term moves the end date to the start plus that many years; other text
        /// leaves the end date unchanged. Setting SelectedDate fires
        /// dpLiabilityEndDate_SelectedDateChanged, which marks the liability dirty.
        /// </summary>
        private void txtLiabilityTerm_LostFocus(object sender, RoutedEventArgs e)
        {
            int term = 0;
            if (int.TryParse(txtLiabilityTerm.Text,out term))
            {
                dpLiabilityEndDate.DisplayDate = dpLiabilityStartDate.SelectedDate.Value.AddYears(term);
                dpLiabilityEndDate.SelectedDate = dpLiabilityStartDate.SelectedDate.Value.AddYears(term);
            }
        }

        /// <summary>
        /// Edits the street address in a modal dialog seeded with the current address. After
        /// ShowDialog returns, the dialog's Address replaces the property's, is compiled into its
        /// display string and split into the address and suburb boxes, and the display name is
        /// rebuilt from them. DataChanged is called here only when myAddress.UCAddress2.IsChanged
        /// is true.
        /// </summary>
        private void btnChangeStreetAddress_Click(object sender, RoutedEventArgs e)
        {
            AddressAddNewWindow myAddress = new AddressAddNewWindow(_Details.PropertyAddress, false, false);
            myAddress.AddressType = "Street";
            myAddress.ShowDialog();
            _Details.PropertyAddress = myAddress.Address;
            _Details.PropertyAddress.CompileAddress();
            txtStreetAddress.Text = _Details.PropertyAddress.AddressString;
            txtAddress.Text = _Details.PropertyAddress.AddressStreet;
            txtSuburb.Text = _Details.PropertyAddress.AddressSuburb;
            if (_DisplayName != txtAddress.Text + " " + txtSuburb.Text)
            {
                _DisplayName = txtAddress.Text + " " + txtSuburb.Text;
            }
            if (myAddress.UCAddress2.IsChanged)
            {
                DataChanged();
            }
        }


    }

}
