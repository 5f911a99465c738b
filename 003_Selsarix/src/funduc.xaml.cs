/*
 * Backs a WPF user control that lists the funds stored for one profile, shows the selected fund's
 * details, income, capital gains, expenses, capital cost, capital sales and capital summary, and
 * writes edits back. WPActivate reads the profile key from the parent's Tag and fills the fund
 * selector through SetSelectionCombo, which loads the first fund with GetData and GetOtherData.
 * User edits reach DataChanged, which sets _IsDirty and the button states. SaveData copies the
 * boxes into the data objects through SetClassDetailsData and saves them. The _isSet flag marks
 * code-driven updates so handlers ignore them, _isNew marks an unsaved new fund, and the license
 * expiry date gates every editing and saving path.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Data;

namespace Selsarix
{
    public partial class FundUC : UserControl
    {
        # region variables

        /// <summary>
        /// Set once WPActivate has run its load, so later activations of the same control skip
        /// reading the profile, license and fund list again.
        /// </summary>
        private bool hasInitialised = false;
        /// <summary>
        /// Profile key passed to every data object and helper call; taken from the parent's Tag in
        /// WPActivate. While it is empty, WPActivate loads nothing and GetData skips its load.
        /// </summary>
        string _ProfileID = "";
        /// <summary>
        /// Prefix for the stored category names: it forms "Fund Capital Cost", "Fund Capital Sales"
        /// and "Fund Capital Summary" in GetOtherData, the seven category names removed in
        /// btnDelete_Click, and the word used in user messages.
        /// </summary>
        string _WorkpaperType = "Fund";
        /// <summary>
        /// While false, the change handlers, comboSelect_SelectionChanged, btnSave_Click and
        /// SaveData ignore events or do nothing, so text and selection changes made by code are not
        /// taken as user edits or trigger saves.
        /// </summary>
        bool _isSet = true;
        /// <summary>
        /// Category used to list the profile's funds and to test whether a name is already taken;
        /// it equals the "Fund Details" category that btnDelete_Click removes first.
        /// </summary>
        string _AssetDetails = "Fund Details";
        /// <summary>
        /// Name of the fund on screen; together with _ProfileID it is the key given to every data
        /// object's constructor. Empty when no fund is shown or a new one is being typed.
        /// </summary>
        string _DisplayName = "";
        /// <summary>
        /// Name of the last fund loaded or saved. btnCancel_Click reloads it, and btnSave_Click
        /// compares against it, ignoring case, to tell a save in place from a rename onto a name
        /// that already exists.
        /// </summary>
        string _OldDisplayName = "";
        /// <summary>
        /// Holds the profile's start and end dates, which dp_Loaded applies as the date pickers'
        /// display range.
        /// </summary>
        Profile _Profile;
        /// <summary>
        /// True once the user has edited something; set by DataChanged and both property setters,
        /// cleared by a completed SaveData or by DataChanged when the name box is empty. The save
        /// paths do nothing while it is false.
        /// </summary>
        bool _IsDirty = false;
        /// <summary>
        /// License read in WPActivate. The change handlers, save paths and New compare Expires with
        /// today's date, and the New and Delete buttons are only enabled while it has not passed,
        /// so after expiry funds still load but edits are neither marked nor saved.
        /// </summary>
        TaxstarLicense lic;
        /// <summary>
        /// True from btnNew_Click until the first save or a cancel. In this mode only _Details is
        /// replaced; the income, gains, expense and capital objects are left as they were and are
        /// skipped when copying, renaming and saving.
        /// </summary>
        bool _isNew = false;
        /// <summary>
        /// List of the profile's funds with a "DisplayName" column, bound to comboSelect. Code
        /// reads dtSelectList.Rows at the combo's SelectedIndex, so the combo's items must stay in
        /// the table's row order.
        /// </summary>
        DataTable dtSelectList = new DataTable();
        /// <summary>
        /// Combo index that cancel restores; -1 means nothing selected. Updated after every
        /// selection change, every list reload and when New is clicked.
        /// </summary>
        int _oldIndex = -1;

        /// These class variables are used for the reference to the underling date in the class from the UI
        /// The underlying data is stored in the class variable, and set when the UI loads, or when the 
        /// UI is added to
        /// 
        ManagedFund _Details;
        /// <summary>
        /// Each object here loads and saves one part of the fund under the same profile key and
        /// display name. All are re-created in GetOtherData, so the grids and RowChanged handlers
        /// bind to the latest instances.
        /// </summary>
        ManagedFundIncome _Income;
        ManagedFundCapitalGain _CapitalGains;
        ManagedFundExpense _Expenses;
        CapitalCostBase _CapCost;
        CapitalSalesBase _CapSales;
        CapitalSummaryBase _CapSummary;
        
        #endregion

        #region Properties

        /// <summary>
        /// Handles updating the datasource when a new ProfileID value is defined
        /// </summary>
        public string ProfileID
        {
            get { return _ProfileID; }
            set
            {
                // Writing through the property marks the form dirty; code in this class writes
                // _ProfileID directly when loading, so a load never counts as an edit.
                _ProfileID = value;
                _IsDirty = true;
            }
        }

        /// <summary>
        /// Handles updating the datasource when a new DisplayName value is defined
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                // Same rule as ProfileID: assignments inside this class go to _DisplayName
                // directly and do not set _IsDirty.
                _DisplayName = value;
                _IsDirty = true;
            }
        }
        #endregion

        #region Constructor and Workpaper functions
        public FundUC()
        {
            // Builds the controls from the XAML only; no data is read here, that waits for
            // WPActivate, which needs the parent element's Tag.
            InitializeComponent();
        }

        /// <summary>
        /// Function to responds when the workpaper is activated in the interface. This function is 
        /// called by WpAppFramework, and this is almost always the first time the workpaper runs.
        /// This is executed after the Loaded event below.
        /// </summary>
        public void WPActivate()
        {
            // if the data has been initialised, do not try and load data again as it will cause issues
            if (!hasInitialised)
            {
                _isSet = false;
                // The parent element's Tag carries the profile key, converted with ToString into
                // the string used for every data call.
                _ProfileID = this.Parent.GetValue(TagProperty).ToString();
                _isSet = true;

                if (_ProfileID != "")
                {
                    try
                    {
                        // Profile, license and fund list are read in this order; SetSelectionCombo
                        // loads the first fund, if any, through GetData, and a failure anywhere in
                        // this block is shown as a message instead of ending activation.
                        _Profile = new Profile(_ProfileID);
                        lic = new TaxstarLicense();
                        lic.ReadLicense();
                        SetSelectionCombo();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred reading the data. Message is: " +
                            ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // Save and cancel start disabled because nothing has been edited yet; New is
                    // offered only while the license is current.
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    if (lic.Expires >= DateTime.Today.Date)
                    {
                        btnNew.IsEnabled = true;
                    }
                    // dtSelectList was filled by SetSelectionCombo; with no funds the detail
                    // fields and the other tabs stay disabled until a fund is created through New.
                    if (dtSelectList.Rows.Count > 0)
                    {
                        EnableData();
                        if (lic.Expires >= DateTime.Today.Date)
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
                    // With an empty profile key nothing is loaded, yet hasInitialised is still set
                    // below, so this message appears on the first activation only.
                    System.Windows.MessageBox.Show("There is a problem with this profile. Taxstar is unable " +
                        "to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Set whatever the outcome, so a failed load is not tried again on the next
                // activation.
                hasInitialised = true;
            }
        }
        #endregion

        #region Getdata
        /// <summary>
        /// Gets data from the class and populates the data in the form fields. It uses the
        /// ProfileID, DataType and Description as keys to retrieve the data.
        /// </summary>
        private void GetData()
        {
            // _isSet stays false while the boxes are refilled, so TextChanged and SelectionChanged
            // handlers running during the load do not mark the fund dirty or start a save.
            _isSet = false;
            if (_ProfileID != "")
            {
                try
                {
                    // The details record is keyed by profile and the current _DisplayName; storing
                    // that name in _OldDisplayName makes it the name cancel returns to and the one
                    // rename checks compare with.
                    _Details = new ManagedFund(_ProfileID, _DisplayName);
                    _Details.GetData();
                    _OldDisplayName = _DisplayName;
                    // ValidateInput reformats and colours the ownership box from its text at this
                    // point; SetDetailsData then writes the loaded values and GetOtherData loads
                    // the remaining parts, which copy their ownership from _Details.
                    ValidateInput();
                    SetDetailsData();
                    GetOtherData();
                }
                catch (Exception ex)
                {
                    // Errors are rethrown as TXDataException; btnCancel_Click and
                    // comboSelect_SelectionChanged show them as messages, while SetSelectionCombo
                    // wraps and throws them again.
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Major, ex.Source, "Fund GetData error", ex.Message);
                }

            }
            _isSet = true;
        }

        /// <summary>
        /// Loads the six part objects for the fund named by _DisplayName and binds them to the
        /// form. It must run after _Details is loaded, because Ownership is copied from it into
        /// income, expenses, capital cost and capital sales so their share amounts use the fund's
        /// ownership. Called from GetData and, for a newly created fund, from btnSave_Click after
        /// its first save.
        /// </summary>
        private void GetOtherData()
        {
            try
            {
                _Income = new ManagedFundIncome(_ProfileID, _DisplayName);
                _Income.GetData();
                _Income.Ownership = _Details.Ownership;
                SetIncomeDetailsData();

                _Expenses = new ManagedFundExpense(_ProfileID, _DisplayName);
                _Expenses.GetData();
                _Expenses.Ownership = _Details.Ownership;
                // Subscribing to RowChanged on the freshly loaded table makes grid edits refresh
                // the totals and enable saving; the two total boxes are filled once here and again
                // by that handler.
                _Expenses.ItemTable.RowChanged += new DataRowChangeEventHandler(ExpensesTableRowChanged);
                gridExpenses.ItemsSource = _Expenses.ItemTable.DefaultView;
                txtTotalAmountPaid.Text = _Expenses.TotalAmount.ToString("N2");
                txtTotalShare.Text = _Expenses.TotalShareAmount.ToString("N2");

                // No ownership is copied into the capital gain object; its share figures are the
                // ones it loaded from storage.
                _CapitalGains = new ManagedFundCapitalGain(_ProfileID, _DisplayName);
                _CapitalGains.GetData();
                SetCapitalGainsDetailsData();

                // Capital cost, sales and summary are stored under the fund name plus a category
                // built from _WorkpaperType, here "Fund Capital Cost".
                _CapCost = new CapitalCostBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Cost");
                _CapCost.GetData();
                _CapCost.Ownership = _Details.Ownership;
                _CapCost.ItemTable.RowChanged += new DataRowChangeEventHandler(CapCostTableRowChanged);
                gridCapCost.ItemsSource = _CapCost.ItemTable.DefaultView;
                // DoTotals recalculates the totals from the loaded rows before SetCapCostTotals
                // displays them; the sales block below follows the same order.
                _CapCost.DoTotals();
                SetCapCostTotals();

                _CapSales = new CapitalSalesBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Sales");
                _CapSales.GetData();
                _CapSales.Ownership = _Details.Ownership;
                _CapSales.ItemTable.RowChanged += new DataRowChangeEventHandler(CapSalesTableRowChanged);
                gridCapSales.ItemsSource = _CapSales.ItemTable.DefaultView;
                _CapSales.DoTotals();
                SetCapSalesTotals();

                // The summary loads last because PopulateToSummary reads totals from _Details,
                // _CapSales and _CapCost; PopulateFromSummary then shows the summary's values.
                _CapSummary = new CapitalSummaryBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Summary");
                _CapSummary.GetData();
                PopulateToSummary();
                PopulateFromSummary();
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Major, ex.Source, "Fund getotherdata error", ex.Message);
            }
        }



        /// <summary>
        /// Writes the loaded details into the Details tab; called only from GetData, while _isSet
        /// is false.
        /// </summary>
        private void SetDetailsData()
        {
            int iLoop = 0;

            txtName.Text = _Details.Name;
            txtOwner.Text = _Details.Owner;
            txtNumber.Text = _Details.Number;
            txtCode.Text = _Details.Code;
            txtTrustType.Text = _Details.TrustType;
            // Selects the trust type combo entry whose content text equals the stored trust type;
            // if none matches, the selection is left as it was. Selecting an entry runs
            // comboTrustType_SelectionChanged, which writes the same text back into txtTrustType.
            for (iLoop = 0; iLoop < comboTrustType.Items.Count; iLoop++)
            {
                try
                {
                    ComboBoxItem item = (ComboBoxItem)comboTrustType.Items[iLoop];
                    string sTest = item.GetValue(ContentProperty).ToString();
                    if (txtTrustType.Text == item.GetValue(ContentProperty).ToString())
                    {
                        comboTrustType.SelectedIndex = iLoop;
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred selecting the data. Message is: " +
                        ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            
            // Ownership is shown with four decimals in "N4", so a stored 50 displays as "50.0000".
            txtOwnership.Text = _Details.Ownership.ToString("N4");
            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
        }


        /// <summary>
        /// Fills the income tab with the stored amounts and stored share amounts. "N2" uses the
        /// culture's group separator, so 1234.5 shows as "1,234.50" where that separator is a
        /// comma; the share boxes are not recalculated here.
        /// </summary>
        private void SetIncomeDetailsData()
        {
            txtPrimary.Text = _Income.Primary.ToString("N2");
            txtNonPrimary.Text = _Income.NonPrimary.ToString("N2");
            txtABNTax.Text = _Income.ABNTax.ToString("N2");
            txtTFNTax.Text = _Income.TFNTax.ToString("N2");
            txtFrankingCredits.Text = _Income.FrankingCredits.ToString("N2");

            txtSharePrimary.Text = _Income.SharePrimary.ToString("N2");
            txtShareNonPrimary.Text = _Income.ShareNonPrimary.ToString("N2");
            txtShareABNTax.Text = _Income.ShareABNTax.ToString("N2");
            txtShareTFNTax.Text = _Income.ShareTFNTax.ToString("N2");
            txtShareFrankingCredits.Text = _Income.ShareFrankingCredits.ToString("N2");

            txtAttributable.Text = _Income.Attributable.ToString("N2");
            txtOther.Text = _Income.Other.ToString("N2");
            txtCreditWithheld.Text = _Income.CreditWithheld.ToString("N2");
            txtNZFrankingCredits.Text = _Income.NZFrankingCredits.ToString("N2");
            txtShareAttributable.Text = _Income.ShareAttributable.ToString("N2");
            txtShareOther.Text = _Income.ShareOther.ToString("N2");
            txtShareCreditWithheld.Text = _Income.ShareCreditWithheld.ToString("N2");
            txtShareNZFrankingCredits.Text = _Income.ShareNZFrankingCredits.ToString("N2");
        }

        /// <summary>
        /// Fills the capital gains tab from the stored gross, net, deferred and share amounts, each
        /// shown with two decimals and group separators.
        /// </summary>
        private void SetCapitalGainsDetailsData()
        {
            txtGrossIndexed.Text = _CapitalGains.GrossIndexed.ToString("N2");
            txtGrossDiscount.Text = _CapitalGains.GrossDiscount.ToString("N2");
            txtGrossOther.Text = _CapitalGains.GrossOther.ToString("N2");
            txtGrossTotal.Text = _CapitalGains.GrossTotal.ToString("N2");
            txtNetGain.Text = _CapitalGains.NetGain.ToString("N2");
            txtDeferred.Text = _CapitalGains.Deferred.ToString("N2");
            txtShareGrossIndexedGain.Text = _CapitalGains.ShareGrossIndexed.ToString("N2");
            txtShareGrossDiscountGain.Text = _CapitalGains.ShareGrossDiscount.ToString("N2");
            txtShareGrossOtherGain.Text = _CapitalGains.ShareGrossOther.ToString("N2");
            txtShareGrossTotalGain.Text = _CapitalGains.ShareGrossTotal.ToString("N2");
            txtShareNetGainGain.Text = _CapitalGains.ShareNetGain.ToString("N2");
            txtShareDeferredGain.Text = _CapitalGains.ShareDeferred.ToString("N2");
        }
        #endregion

        #region Setdata

        /// <summary>
        /// Sets the class details variables from the data grid when the datagrid has been changed
        /// </summary>
        private void SetClassDetailsData()
        {
            // Each box is compared with the stored value's ToString and only a difference is
            // written back, with the text parsed to decimal; for a new fund only the detail boxes
            // are copied.
            decimal decCheck;
            // A changed name is also pushed through SetDisplayName, so every part object is saved
            // under the new name.
            if (txtName.Text != _Details.Name)
            {
                _Details.Name = txtName.Text;
                // displayname is the same as the Name in this case, so this needs to be updated
                SetDisplayName();
            }
            if (txtOwner.Text != _Details.Owner)
            {
                _Details.Owner = txtOwner.Text;
            }
            if (txtNumber.Text != _Details.Number)
            {
                _Details.Number = txtNumber.Text;
            }
            if (txtCode.Text != _Details.Code)
            {
                _Details.Code = txtCode.Text;
            }
            if (txtTrustType.Text != _Details.TrustType)
            {
                _Details.TrustType = txtTrustType.Text;
            }
            // Ownership text is normally in "N4" form, so a stored 100 and the text "100.0000"
            // differ as strings and the text is parsed again, storing 100.0000. Text that does not
            // parse stores 100, a full ownership.
            if (txtOwnership.Text != _Details.Ownership.ToString())
            {
                if (!Decimal.TryParse(txtOwnership.Text, out decCheck))
                {
                    _Details.Ownership = 100.00M;
                }
                else
                {
                    _Details.Ownership = decCheck;
                }
            }

            // IT & GAINS DATA
            if (!_isNew)
            {
                // Skipped for a new fund, because _Income and _CapitalGains are not re-created by
                // btnNew_Click. Example of the compare: a stored Primary of 1234.5 displays as
                // "1,234.50", which differs from "1234.5", so the text is parsed; Decimal.TryParse
                // accepts the group separator and yields 1234.50. Any text that does not parse
                // stores 0.
                if (txtPrimary.Text != _Income.Primary.ToString())
                {
                    if (!Decimal.TryParse(txtPrimary.Text, out decCheck))
                    {
                        _Income.Primary = 0.00M;
                    }
                    else
                    {
                        _Income.Primary = decCheck;
                    }
                }
                if (txtNonPrimary.Text != _Income.NonPrimary.ToString())
                {
                    if (!Decimal.TryParse(txtNonPrimary.Text, out decCheck))
                    {
                        _Income.NonPrimary = 0.00M;
                    }
                    else
                    {
                        _Income.NonPrimary = decCheck;
                    }
                }
                if (txtABNTax.Text != _Income.ABNTax.ToString())
                {
                    if (!Decimal.TryParse(txtABNTax.Text, out decCheck))
                    {
                        _Income.ABNTax = 0.00M;
                    }
                    else
                    {
                        _Income.ABNTax = decCheck;
                    }
                }
                if (txtTFNTax.Text != _Income.TFNTax.ToString())
                {
                    if (!Decimal.TryParse(txtTFNTax.Text, out decCheck))
                    {
                        _Income.TFNTax = 0.00M;
                    }
                    else
                    {
                        _Income.TFNTax = decCheck;
                    }
                }
                if (txtFrankingCredits.Text != _Income.FrankingCredits.ToString())
                {
                    if (!Decimal.TryParse(txtFrankingCredits.Text, out decCheck))
                    {
                        _Income.FrankingCredits = 0.00M;
                    }
                    else
                    {
                        _Income.FrankingCredits = decCheck;
                    }
                }

                // Share amounts are saved exactly as the boxes show them, which
                // IncomeItemDataChanged recalculated from the ownership box; nothing is recomputed
                // here.
                if (txtSharePrimary.Text != _Income.SharePrimary.ToString())
                {
                    if (!Decimal.TryParse(txtSharePrimary.Text, out decCheck))
                    {
                        _Income.SharePrimary = 0.00M;
                    }
                    else
                    {
                        _Income.SharePrimary = decCheck;
                    }
                }
                if (txtShareNonPrimary.Text != _Income.ShareNonPrimary.ToString())
                {
                    if (!Decimal.TryParse(txtShareNonPrimary.Text, out decCheck))
                    {
                        _Income.ShareNonPrimary = 0.00M;
                    }
                    else
                    {
                        _Income.ShareNonPrimary = decCheck;
                    }
                }
                if (txtShareABNTax.Text != _Income.ShareABNTax.ToString())
                {
                    if (!Decimal.TryParse(txtShareABNTax.Text, out decCheck))
                    {
                        _Income.ShareABNTax = 0.00M;
                    }
                    else
                    {
                        _Income.ShareABNTax = decCheck;
                    }
                }
                if (txtShareTFNTax.Text != _Income.ShareTFNTax.ToString())
                {
                    if (!Decimal.TryParse(txtShareTFNTax.Text, out decCheck))
                    {
                        _Income.ShareTFNTax = 0.00M;
                    }
                    else
                    {
                        _Income.ShareTFNTax = decCheck;
                    }
                }
                if (txtShareFrankingCredits.Text != _Income.ShareFrankingCredits.ToString())
                {
                    if (!Decimal.TryParse(txtShareFrankingCredits.Text, out decCheck))
                    {
                        _Income.ShareFrankingCredits = 0.00M;
                    }
                    else
                    {
                        _Income.ShareFrankingCredits = decCheck;
                    }
                }
                if (txtAttributable.Text != _Income.Attributable.ToString())
                {
                    if (!Decimal.TryParse(txtAttributable.Text, out decCheck))
                    {
                        _Income.Attributable = 0.00M;
                    }
                    else
                    {
                        _Income.Attributable = decCheck;
                    }
                }
                if (txtOther.Text != _Income.Other.ToString())
                {
                    if (!Decimal.TryParse(txtOther.Text, out decCheck))
                    {
                        _Income.Other = 0.00M;
                    }
                    else
                    {
                        _Income.Other = decCheck;
                    }
                }
                if (txtCreditWithheld.Text != _Income.CreditWithheld.ToString())
                {
                    if (!Decimal.TryParse(txtCreditWithheld.Text, out decCheck))
                    {
                        _Income.CreditWithheld = 0.00M;
                    }
                    else
                    {
                        _Income.CreditWithheld = decCheck;
                    }
                }
                if (txtNZFrankingCredits.Text != _Income.NZFrankingCredits.ToString())
                {
                    if (!Decimal.TryParse(txtNZFrankingCredits.Text, out decCheck))
                    {
                        _Income.NZFrankingCredits = 0.00M;
                    }
                    else
                    {
                        _Income.NZFrankingCredits = decCheck;
                    }
                }
                if (txtShareAttributable.Text != _Income.ShareAttributable.ToString())
                {
                    if (!Decimal.TryParse(txtShareAttributable.Text, out decCheck))
                    {
                        _Income.ShareAttributable = 0.00M;
                    }
                    else
                    {
                        _Income.ShareAttributable = decCheck;
                    }
                }
                if (txtShareOther.Text != _Income.ShareOther.ToString())
                {
                    if (!Decimal.TryParse(txtShareOther.Text, out decCheck))
                    {
                        _Income.ShareOther = 0.00M;
                    }
                    else
                    {
                        _Income.ShareOther = decCheck;
                    }
                }
                if (txtShareCreditWithheld.Text != _Income.ShareCreditWithheld.ToString())
                {
                    if (!Decimal.TryParse(txtShareCreditWithheld.Text, out decCheck))
                    {
                        _Income.ShareCreditWithheld = 0.00M;
                    }
                    else
                    {
                        _Income.ShareCreditWithheld = decCheck;
                    }
                }
                if (txtShareNZFrankingCredits.Text != _Income.ShareNZFrankingCredits.ToString())
                {
                    if (!Decimal.TryParse(txtShareNZFrankingCredits.Text, out decCheck))
                    {
                        _Income.ShareNZFrankingCredits = 0.00M;
                    }
                    else
                    {
                        _Income.ShareNZFrankingCredits = decCheck;
                    }
                }

                // CAPITAL GAINS DATA
                if (txtGrossIndexed.Text != _CapitalGains.GrossIndexed.ToString())
                {
                    // Same rule for capital gain amounts: text that does not parse saves as 0.
                    // GrossTotal and its share are taken from the boxes that
                    // CapitalGainItemDataChanged fills with the sum of the indexed, discount and
                    // other gains.
                    if (!Decimal.TryParse(txtGrossIndexed.Text, out decCheck))
                    {
                        _CapitalGains.GrossIndexed = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.GrossIndexed = decCheck;
                    }
                }
                if (txtGrossDiscount.Text != _CapitalGains.GrossDiscount.ToString())
                {
                    if (!Decimal.TryParse(txtGrossDiscount.Text, out decCheck))
                    {
                        _CapitalGains.GrossDiscount = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.GrossDiscount = decCheck;
                    }
                }
                if (txtGrossOther.Text != _CapitalGains.GrossOther.ToString())
                {
                    if (!Decimal.TryParse(txtGrossOther.Text, out decCheck))
                    {
                        _CapitalGains.GrossOther = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.GrossOther = decCheck;
                    }
                }
                if (txtGrossTotal.Text != _CapitalGains.GrossTotal.ToString())
                {
                    if (!Decimal.TryParse(txtGrossTotal.Text, out decCheck))
                    {
                        _CapitalGains.GrossTotal = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.GrossTotal = decCheck;
                    }
                }
                if (txtNetGain.Text != _CapitalGains.NetGain.ToString())
                {
                    if (!Decimal.TryParse(txtNetGain.Text, out decCheck))
                    {
                        _CapitalGains.NetGain = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.NetGain = decCheck;
                    }
                }
                if (txtDeferred.Text != _CapitalGains.Deferred.ToString())
                {
                    if (!Decimal.TryParse(txtDeferred.Text, out decCheck))
                    {
                        _CapitalGains.Deferred = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.Deferred = decCheck;
                    }
                }
                if (txtShareGrossIndexedGain.Text != _CapitalGains.ShareGrossIndexed.ToString())
                {
                    if (!Decimal.TryParse(txtShareGrossIndexedGain.Text, out decCheck))
                    {
                        _CapitalGains.ShareGrossIndexed = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.ShareGrossIndexed = decCheck;
                    }
                }
                if (txtShareGrossDiscountGain.Text != _CapitalGains.ShareGrossDiscount.ToString())
                {
                    if (!Decimal.TryParse(txtShareGrossDiscountGain.Text, out decCheck))
                    {
                        _CapitalGains.ShareGrossDiscount = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.ShareGrossDiscount = decCheck;
                    }
                }
                if (txtShareGrossOtherGain.Text != _CapitalGains.ShareGrossOther.ToString())
                {
                    if (!Decimal.TryParse(txtShareGrossOtherGain.Text, out decCheck))
                    {
                        _CapitalGains.ShareGrossOther = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.ShareGrossOther = decCheck;
                    }
                }
                if (txtShareGrossTotalGain.Text != _CapitalGains.ShareGrossTotal.ToString())
                {
                    if (!Decimal.TryParse(txtShareGrossTotalGain.Text, out decCheck))
                    {
                        _CapitalGains.ShareGrossTotal = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.ShareGrossTotal = decCheck;
                    }
                }
                if (txtShareNetGainGain.Text != _CapitalGains.ShareNetGain.ToString())
                {
                    if (!Decimal.TryParse(txtShareNetGainGain.Text, out decCheck))
                    {
                        _CapitalGains.ShareNetGain = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.ShareNetGain = decCheck;
                    }
                }
                if (txtShareDeferredGain.Text != _CapitalGains.ShareDeferred.ToString())
                {
                    if (!Decimal.TryParse(txtShareDeferredGain.Text, out decCheck))
                    {
                        _CapitalGains.ShareDeferred = 0.00M;
                    }
                    else
                    {
                        _CapitalGains.ShareDeferred = decCheck;
                    }
                }
            }
        }
        #endregion

        #region SelectionCombo
        /// <summary>
        /// Populates the select combo at the top of the pane, and if data exists, populates the data fields
        /// </summary>
        private void SetSelectionCombo()
        {
            try
            {
                // On failure a message is shown and dtSelectList keeps its previous contents, so
                // the code below works on the earlier list.
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred selecting the data. Message is: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (dtSelectList.Rows.Count > 0)
            {
                // _isSet is false while the list is bound and the first row selected, so
                // comboSelect_SelectionChanged skips its save and load; this method then loads the
                // first fund itself.
                _isSet = false;
                comboSelect.ItemsSource = dtSelectList.DefaultView;
                comboSelect.SelectedIndex = 0;
                // The first row's name becomes the current fund, which GetData loads below.
                _DisplayName = dtSelectList.Rows[0]["DisplayName"].ToString();
                _isSet = true;

                // isset = set the selection to the combo selection = setting underlying data to actual class from datatable
                try
                {
                    GetData();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Major, ex.Source, "Fund setselection error", ex.Message);
                }
                EnableData();
            }
            else
            {
                // With no funds the current names are cleared and the form locked; a fund can then
                // only be added through New.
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
            // Records the resulting selection, 0 or -1, so a later cancel can restore it.
            _oldIndex = comboSelect.SelectedIndex;
        }
        #endregion

        #region Events

        /// <summary>
        /// Handles the loaded event
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Handles the save button if the sheet is designed to only have one entry
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs _isSet, a current license and a pending edit; the name box decides the
            // name to save under, so typing a different name renames the fund.
            if (_isSet)
            {
                if ((lic.Expires >= DateTime.Today.Date) && _IsDirty)
                {
                    //if this is a new item saved, it needs to have a valid description
                    if (_DisplayName != txtName.Text)
                    {
                        _DisplayName = txtName.Text;
                    }
                    try
                    {
                        // A name not yet stored covers both a new fund and a rename to an unused
                        // name; either way SaveData writes it.
                        if (!ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))
                        {
                            int iCount = -1;
                            SaveData();
                            // this needs to be set after the save, in case the user change the name, then clicks save
                            // then doesnt reset the name and clicks save again
                            _OldDisplayName = _DisplayName;
                            if (_isNew)
                            {
                                // After the first save of a new fund the list is reloaded and the
                                // row with the typed name found; if the list now holds "Alpha" and
                                // "Beta" and the name is "Beta", iCount becomes 1. Setting
                                // SelectedIndex below fires comboSelect_SelectionChanged, but
                                // _isNew is still true, so that handler only records the index.
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
                                for (int i = 0; i < dtSelectList.Rows.Count; i++)
                                {
                                    if (dtSelectList.Rows[i]["DisplayName"].ToString() == txtName.Text)
                                    {
                                        iCount = i;
                                    }
                                }
                                //load the datatable items into the filter combo
                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                comboSelect.IsEnabled = true;
                                comboSelect.SelectedIndex = iCount;
                                if (iCount != -1)
                                {
                                    _DisplayName = dtSelectList.Rows[iCount]["DisplayName"].ToString();
                                }
                                else
                                {
                                    _DisplayName = "";
                                }
                                // GetOtherData now creates and binds the income, gain, expense and
                                // capital objects under the new name; the other tabs then open and
                                // new mode ends.
                                GetOtherData();
                                ActivateOtherTabs();
                                _isNew = false;
                            }
                        }
                        else
                        {
                            // A name that already exists is a duplicate for a new or renamed fund.
                            // For an existing fund keeping its name it is saved in place.
                            if (_isNew || string.Compare(_DisplayName, _OldDisplayName, true) != 0)
                            {
                                System.Windows.MessageBox.Show("The name chosen has been used for this " +
                                    "profile. Please change the name and save again.", "Save failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                // string.Compare with ignoreCase true returns 0 for names that
                                // differ only in letter case, so a fund whose name changed only in
                                // case is saved in place here.
                                SaveData();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred saving the data. Message is: " +
                            ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the other tabs which have been disabled at startup. This is done when a managed fund is added
        /// for the first time
        /// </summary>
        private void ActivateOtherTabs()
        {
            // Opens the six tabs beyond Details at full opacity; called once a fund with loaded
            // part objects is shown.
            tabIncome.IsEnabled = true;
            tabExpenses.IsEnabled = true;
            tabGains.IsEnabled = true;
            tabCapCost.IsEnabled = true;
            tabCapSale.IsEnabled = true;
            tabCapGains.IsEnabled = true;

            tabIncome.Opacity = 1;
            tabExpenses.Opacity = 1;
            tabGains.Opacity = 1;
            tabCapCost.Opacity = 1;
            tabCapSale.Opacity = 1;
            tabCapGains.Opacity = 1;
        }


        /// <summary>
        /// Disables the other tabs in the interface until the component fund details have been added
        /// </summary>
        private void DeactivateOtherTabs()
        {
            // Used while no fund, or a new unsaved fund, is shown, since the part objects behind
            // these tabs are not loaded for it; half opacity marks them as unavailable.
            tabIncome.IsEnabled = false;
            tabExpenses.IsEnabled = false;
            tabGains.IsEnabled = false;
            tabCapCost.IsEnabled = false;
            tabCapSale.IsEnabled = false;
            tabCapGains.IsEnabled = false;

            tabIncome.Opacity = 0.5;
            tabExpenses.Opacity = 0.5;
            tabGains.Opacity = 0.5;
            tabCapCost.Opacity = 0.5;
            tabCapSale.Opacity = 0.5;
            tabCapGains.Opacity = 0.5;
        }

        /// <summary>
        /// Handles the data save
        /// </summary>
        public void SaveData()
        {
            // Runs only while _isSet is true and the license is current; otherwise it returns
            // without saving and without telling the user.
            if (_isSet)
            {
                // Set the underlying data in the class before calling save
                if (lic.Expires >= DateTime.Today.Date)
                {
                    try
                    {
                        //Deals with the data if information has been entered into the data fields
                        if ((txtName.Text != "") & _IsDirty)
                        {
                            // An ownership above 100 stops the save with _IsDirty still true, so
                            // the next save attempt checks again.
                            if (!ValidateInput())
                            {
                                System.Windows.MessageBox.Show("Managed Fund: there are data input " +
                                    "errors to be cleared before this can be saved.", "Input Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            // This is saving a named file for the first time, so the display name has to be reset
                            if (_DisplayName != txtName.Text)
                            {
                                // The name box is the name to save under; SetClassDetailsData then
                                // copies it and the other boxes into the data objects.
                                _DisplayName = txtName.Text;
                            }
                            //this generates the data object, and includes the new description. Note that even though isnew is true, 
                            // the user may have opened the combo box, in which case the displayname exists, but we are using it as the
                            // basis for a new item.
                            SetClassDetailsData();
                            if (!_isNew)
                            {
                                // For an existing fund every part object takes the current name,
                                // and the summary is refreshed from the latest totals before
                                // anything is written.
                                SetDisplayName();
                                // As well as the details in the summary above, update the summary data that doesnt 
                                // change by data entry
                                PopulateToSummary();
                                PopulateFromSummary();
                            }
                            // Details are saved first; for a new fund that is the only record
                            // written here, and btnSave_Click loads the other parts afterwards.
                            _Details.Save();
                            if (!_isNew)
                            {
                                _Income.Save();
                                _CapitalGains.Save();
                                _Expenses.Save();
                                _CapCost.Save();
                                _CapSales.Save();
                                _CapSummary.Save();
                            }

                            // Buttons are reset and _IsDirty cleared only after every Save call
                            // has returned, so a failure leaves the form dirty and the buttons as
                            // they were.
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
                            {
                                System.Windows.MessageBox.Show("Mandatory data needs to be provided. Please complete name field.", "Missing data",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure is rethrown as TXDataException; btnSave_Click, btnNew_Click,
                        // Page_Unloaded and comboSelect_SelectionChanged catch it and show a
                        // message.
                        throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Major, ex.Source, "Fund savedata error", ex.Message);
                    }
                }
            }
        }



        /// <summary>
        /// Renames the data objects to _DisplayName; for a new fund only _Details is renamed, since
        /// the other objects were not created for it.
        /// </summary>
        private void SetDisplayName()
        {
            _Details.DisplayName = _DisplayName;
            if (!_isNew)
            {
                _Income.DisplayName = _DisplayName;
                _Expenses.DisplayName = _DisplayName;
                _CapitalGains.DisplayName = _DisplayName;
                _CapCost.DisplayName = _DisplayName;
                _CapSales.DisplayName = _DisplayName;
                _CapSummary.DisplayName = _DisplayName;
            }
        }

        /// <summary>
        /// Clears the text fields for the UI items
        /// </summary>
        private void ClearData()
        {
            // _isSet is false while the boxes are reset, so DataChanged ignores the TextChanged
            // events this causes. Ownership returns to 100.00 and every amount to 0.00; clearing
            // the trust type selection also empties txtTrustType through
            // comboTrustType_SelectionChanged. The grids and their totals are not touched.
            _isSet = false;
            txtName.Text = "";
            txtOwner.Text = "";
            txtNumber.Text = "";
            txtCode.Text = "";
            txtTrustType.Text = "";
            comboTrustType.SelectedIndex = -1;
            txtOwnership.Text = "100.00";

            txtPrimary.Text = "0.00";
            txtNonPrimary.Text = "0.00";
            txtABNTax.Text = "0.00";
            txtTFNTax.Text = "0.00";
            txtFrankingCredits.Text = "0.00";
            txtSharePrimary.Text = "0.00";
            txtShareNonPrimary.Text = "0.00";
            txtShareABNTax.Text = "0.00";
            txtShareTFNTax.Text = "0.00";
            txtShareFrankingCredits.Text = "0.00";
            txtAttributable.Text = "0.00";
            txtOther.Text = "0.00";
            txtCreditWithheld.Text = "0.00";
            txtNZFrankingCredits.Text = "0.00";
            txtShareAttributable.Text = "0.00";
            txtShareOther.Text = "0.00";
            txtShareCreditWithheld.Text = "0.00";
            txtShareNZFrankingCredits.Text = "0.00";

            txtGrossIndexed.Text = "0.00";
            txtGrossDiscount.Text = "0.00";
            txtGrossOther.Text = "0.00";
            txtGrossTotal.Text = "0.00";
            txtNetGain.Text = "0.00";
            txtDeferred.Text = "0.00";
            txtShareGrossIndexedGain.Text = "0.00";
            txtShareGrossDiscountGain.Text = "0.00";
            txtShareGrossOtherGain.Text = "0.00";
            txtShareGrossTotalGain.Text = "0.00";
            txtShareNetGainGain.Text = "0.00";
            txtShareDeferredGain.Text = "0.00";
            _isSet = true;
        }

        /// <summary>
        /// Enables all the fields in the form
        /// </summary>
        private void EnableData()
        {
            // Enables the detail, income and gain boxes only; the tabs and grids are switched by
            // ActivateOtherTabs and DeactivateOtherTabs.
            txtName.IsEnabled = true;
            txtOwner.IsEnabled = true;
            txtNumber.IsEnabled = true;
            txtCode.IsEnabled = true;
            txtTrustType.IsEnabled = true;
            comboTrustType.IsEnabled = true;
            txtOwnership.IsEnabled = true;

            txtPrimary.IsEnabled = true;
            txtNonPrimary.IsEnabled = true;
            txtABNTax.IsEnabled = true;
            txtTFNTax.IsEnabled = true;
            txtFrankingCredits.IsEnabled = true;
            txtSharePrimary.IsEnabled = true;
            txtShareNonPrimary.IsEnabled = true;
            txtShareABNTax.IsEnabled = true;
            txtShareTFNTax.IsEnabled = true;
            txtShareFrankingCredits.IsEnabled = true;
            txtAttributable.IsEnabled = true;
            txtOther.IsEnabled = true;
            txtCreditWithheld.IsEnabled = true;
            txtNZFrankingCredits.IsEnabled = true;
            txtShareAttributable.IsEnabled = true;
            txtShareOther.IsEnabled = true;
            txtShareCreditWithheld.IsEnabled = true;
            txtShareNZFrankingCredits.IsEnabled = true;

            txtGrossIndexed.IsEnabled = true;
            txtGrossDiscount.IsEnabled = true;
            txtGrossOther.IsEnabled = true;
            txtGrossTotal.IsEnabled = true;
            txtNetGain.IsEnabled = true;
            txtDeferred.IsEnabled = true;
            txtShareGrossIndexedGain.IsEnabled = true;
            txtShareGrossDiscountGain.IsEnabled = true;
            txtShareGrossOtherGain.IsEnabled = true;
            txtShareGrossTotalGain.IsEnabled = true;
            txtShareNetGainGain.IsEnabled = true;
            txtShareDeferredGain.IsEnabled = true;
        }

        /// <summary>
        /// Disables all the fields in the form
        /// </summary>
        private void DisableData()
        {
            // Counterpart of EnableData for the same set of boxes, used when no fund is selected.
            txtName.IsEnabled = false;
            txtOwner.IsEnabled = false;
            txtNumber.IsEnabled = false;
            txtCode.IsEnabled = false;
            txtTrustType.IsEnabled = false;
            comboTrustType.IsEnabled = false;
            txtOwnership.IsEnabled = false;

            txtPrimary.IsEnabled = false;
            txtNonPrimary.IsEnabled = false;
            txtABNTax.IsEnabled = false;
            txtTFNTax.IsEnabled = false;
            txtFrankingCredits.IsEnabled = false;
            txtSharePrimary.IsEnabled = false;
            txtShareNonPrimary.IsEnabled = false;
            txtShareABNTax.IsEnabled = false;
            txtShareTFNTax.IsEnabled = false;
            txtShareFrankingCredits.IsEnabled = false;
            txtAttributable.IsEnabled = false;
            txtOther.IsEnabled = false;
            txtCreditWithheld.IsEnabled = false;
            txtNZFrankingCredits.IsEnabled = false;
            txtShareAttributable.IsEnabled = false;
            txtShareOther.IsEnabled = false;
            txtShareCreditWithheld.IsEnabled = false;
            txtShareNZFrankingCredits.IsEnabled = false;

            txtGrossIndexed.IsEnabled = false;
            txtGrossDiscount.IsEnabled = false;
            txtGrossOther.IsEnabled = false;
            txtGrossTotal.IsEnabled = false;
            txtNetGain.IsEnabled = false;
            txtDeferred.IsEnabled = false;
            txtShareGrossIndexedGain.IsEnabled = false;
            txtShareGrossDiscountGain.IsEnabled = false;
            txtShareGrossOtherGain.IsEnabled = false;
            txtShareGrossTotalGain.IsEnabled = false;
            txtShareNetGainGain.IsEnabled = false;
            txtShareDeferredGain.IsEnabled = false;
        }

        /// <summary>
        /// Handles the cancel button click event
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the last loaded or saved fund: the boxes are cleared, _DisplayName goes
            // back to _OldDisplayName and GetData reloads it, dropping unsaved edits. For a new
            // fund, _OldDisplayName is the fund shown when New was clicked.
            ClearData();
            _DisplayName = _OldDisplayName;
            try
            {
                GetData();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    "An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Cancelling always ends new mode, so the next selection change loads normally again.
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
            // The saved index is restored; assigning it fires comboSelect_SelectionChanged only
            // when it differs from the current index.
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
            // With a fund selected the tabs, fields and Delete come back; with none, the form is
            // locked as it is for an empty profile.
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
        /// Handles the change event data grid, and makes a relavant field change before handling the dirty events
        /// </summary>
        private void ItemDataChanged(object sender, TextChangedEventArgs e)
        {
            // Handler for plain text boxes, effective only while the license is current; the name
            // box also goes through DataHelper.ValidateString before DataChanged sets the dirty
            // state.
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
        /// Recomputes every income share box as amount times ownership divided by 100, from the
        /// current box text, then records the change. Example: ownership "25.0000" and primary
        /// "1,000.00" give 1000 × 0.25, shown as "250.00". Ownership that does not parse uses a
        /// factor of 1, so shares equal the full amounts; an amount that does not parse gets a
        /// share of "0.00".
        /// </summary>
        private void IncomeItemDataChanged(object sender, TextChangedEventArgs e)
        {
            decimal decItem = 0.00M;
            decimal decOwn = 1.00M;
            if (!Decimal.TryParse(txtOwnership.Text, out decOwn))
            {
                decOwn = 1.00M;
            }
            else
            {
                // Converts the percentage to a fraction, e.g. 25.0000 becomes 0.25.
                decOwn = decOwn / 100;
            }
            if (!Decimal.TryParse(txtPrimary.Text, out decItem))
            {
                txtSharePrimary.Text = "0.00";
            }
            else
            {
                // "F2" writes no group separators, so a share of 1250 reads "1250.00" rather than
                // "1,250.00".
                txtSharePrimary.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtNonPrimary.Text, out decItem))
            {
                txtShareNonPrimary.Text = "0.00";
            }
            else
            {
                txtShareNonPrimary.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtABNTax.Text, out decItem))
            {
                txtShareABNTax.Text = "0.00";
            }
            else
            {
                txtShareABNTax.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtTFNTax.Text, out decItem))
            {
                txtShareTFNTax.Text = "0.00";
            }
            else
            {
                txtShareTFNTax.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtFrankingCredits.Text, out decItem))
            {
                txtShareFrankingCredits.Text = "0.00";
            }
            else
            {
                txtShareFrankingCredits.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtAttributable.Text, out decItem))
            {
                txtShareAttributable.Text = "0.00";
            }
            else
            {
                txtShareAttributable.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtOther.Text, out decItem))
            {
                txtShareOther.Text = "0.00";
            }
            else
            {
                txtShareOther.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtCreditWithheld.Text, out decItem))
            {
                txtShareCreditWithheld.Text = "0.00";
            }
            else
            {
                txtShareCreditWithheld.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtNZFrankingCredits.Text, out decItem))
            {
                txtShareNZFrankingCredits.Text = "0.00";
            }
            else
            {
                txtShareNZFrankingCredits.Text = (decItem * decOwn).ToString("F2");
            }

            DataChanged();
        }

        /// <summary>
        /// Same share calculation for the capital gains tab, and it also rebuilds both gross
        /// totals. Example: ownership 50, indexed 100, discount 200 and other "abc" give shares
        /// "50.00", "100.00" and "0.00", gross total "300.00" and share gross total "150.00". Net
        /// gain and deferred get share boxes but stay out of both totals.
        /// </summary>
        private void CapitalGainItemDataChanged(object sender, TextChangedEventArgs e)
        {
            decimal decItem = 0.00M;
            decimal decOwn = 1.00M;
            decimal decGTotal = 0.00M;
            decimal decSGTotal = 0.00M;
            if (!Decimal.TryParse(txtOwnership.Text, out decOwn))
            {
                decOwn = 1.00M;
            }
            else
            {
                decOwn = decOwn / 100;
            }
            if (!Decimal.TryParse(txtGrossIndexed.Text, out decItem))
            {
                txtShareGrossIndexedGain.Text = "0.00";
            }
            else
            {
                decGTotal = decGTotal + decItem;
                decSGTotal = decSGTotal + (decItem * decOwn);
                txtShareGrossIndexedGain.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtGrossDiscount.Text, out decItem))
            {
                txtShareGrossDiscountGain.Text = "0.00";
            }
            else
            {
                decGTotal = decGTotal + decItem;
                decSGTotal = decSGTotal + (decItem * decOwn);
                txtShareGrossDiscountGain.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtGrossOther.Text, out decItem))
            {
                txtShareGrossOtherGain.Text = "0.00";
            }
            else
            {
                decGTotal = decGTotal + decItem;
                decSGTotal = decSGTotal + (decItem * decOwn);
                txtShareGrossOtherGain.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtNetGain.Text, out decItem))
            {
                txtShareNetGainGain.Text = "0.00";
            }
            else
            {
                txtShareNetGainGain.Text = (decItem * decOwn).ToString("F2");
            }
            if (!Decimal.TryParse(txtDeferred.Text, out decItem))
            {
                txtShareDeferredGain.Text = "0.00";
            }
            else
            {
                txtShareDeferredGain.Text = (decItem * decOwn).ToString("F2");
            }
            // The gross total box is overwritten with the sum on every change, so a value typed
            // into it directly is replaced at the next gain edit.
            txtGrossTotal.Text = decGTotal.ToString("F2");
            txtShareGrossTotalGain.Text = decSGTotal.ToString("F2");
            DataChanged();
        }

        /// <summary>
        /// handles the change in data if the description exists or if the change relates to dependent values
        /// </summary>
        private void DataChanged()
        {
            // Decides the dirty state for all handlers: with a current license and _isSet, a
            // non-empty name enables Save and Cancel, disables New and sets _IsDirty; an empty
            // name turns the label red and clears _IsDirty, so nothing is saved without a name.
            if ((lic.Expires >= DateTime.Today.Date) && _isSet)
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


        /// <summary>
        /// Handles what happens when the UI control is unloaded such as a tab switch
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saves when the control is unloaded, for example on a tab switch; SaveData's own
            // checks decide whether anything is written, and its errors are shown as a message.
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    SaveData();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message,
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// If the combo selection is changed, the data is saved and the other UI elements are
        /// reset. The new data is populated from the class
        /// </summary>
        private void comboSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored in new mode and while _isSet is false, which covers selections made by code
            // in SetSelectionCombo and btnSave_Click; _oldIndex is still updated at the end either
            // way.
            if (!_isNew && _isSet)
            {
                if ((lic.Expires >= DateTime.Today.Date) && _IsDirty)
                {
                    try
                    {
                        // The boxes still hold the previous fund and _DisplayName still names it,
                        // so this save writes the pending edits to the fund being left.
                        SaveData();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message,
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                _isSet = false;
                if (comboSelect.SelectedIndex != -1)
                {
                    var row = (comboSelect.SelectedItem as DataRowView).Row;
                    // The new name is read from dtSelectList at the selected position; GetData
                    // then reloads every part under it.
                    _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    _isSet = true;
                    try
                    {
                        GetData();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(
                            "An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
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
                    // Clears the form of all fields
                    ClearData();
                    // With no selection the boxes are reset and locked, and Delete is off since
                    // nothing is picked.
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
        /// Handles the creation of a new workpaper page
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            //this will save data if the workpaper has dirty data
            if (lic.Expires >= DateTime.Today.Date && _isSet)
            {
                try
                {
                    // Pending edits to the shown fund are saved before the form is cleared.
                    if (_IsDirty)
                    {
                        SaveData();
                    }
                    // The current index and name are kept so that cancel can return to this fund.
                    _oldIndex = comboSelect.SelectedIndex;
                    _isNew = true;
                    comboSelect.IsEnabled = false;
                    ClearData();
                    _OldDisplayName = _DisplayName;
                    _DisplayName = "";
                    DeactivateOtherTabs();
                    // A details object built from the profile alone, without a name, supplies the
                    // new fund's starting values; only the Details tab stays usable until the
                    // first save, when btnSave_Click loads the other parts.
                    _Details = new ManagedFund(_ProfileID);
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
                    // Save stays disabled until typing a name runs DataChanged.
                    btnSave.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(
                        "An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Handles expense data row change events
        /// </summary>
        private void ExpensesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Runs for every row change in the expense table. The totals are refreshed even while
            // _isSet is false, as during loading, but Save is only enabled for user edits under a
            // current license.
            var item = e.Row;
            // Adding a row or changing a value in a row enables the save button
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalAmountPaid.Text = _Expenses.TotalAmount.ToString("N2");
            txtTotalShare.Text = _Expenses.TotalShareAmount.ToString("N2");
        }

        /// <summary>
        /// Handles the deletion of an item from the datatable. A confirmation box appears on screen.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string sDisplayName = "";
            // Only a saved fund picked in the combo can be deleted; a new unsaved fund has nothing
            // stored.
            if (!(comboSelect.SelectedIndex == -1) && (!_isNew))
            {
                try
                {
                    var row = (comboSelect.SelectedItem as DataRowView).Row;
                    sDisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    if (System.Windows.MessageBox.Show("Confirm delete " + _WorkpaperType + " " + sDisplayName + ". Care - this cannot be reversed.",
                       "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.OK) == MessageBoxResult.OK)
                    {
                        // The seven categories are deleted in this order and the chain stops at
                        // the first failure, leaving the earlier categories already removed and
                        // the later ones still stored; the message names the category that failed.
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", sDisplayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Details",
                                "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Income", sDisplayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Income",
                                "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Expenses", sDisplayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Expenses",
                                "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Sales", sDisplayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Sales",
                                "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Cost", sDisplayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Cost",
                                "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Summary", sDisplayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Summary",
                                "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " CapitalGain", sDisplayName))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " CapitalGains",
                                "Delete Item Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            // After every delete succeeds the list is reloaded, loading the first
                            // remaining fund or locking the form if none remain.
                            SetSelectionCombo();
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("An error occurred deleting the data. Message is: " +
                        ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// This handler and the two below have empty bodies, so selecting a grid row changes
        /// nothing in the form.
        /// </summary>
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
        /// Copies the chosen entry's content text into txtTrustType, which SetClassDetailsData
        /// saves; no selection empties it. DataChanged then records the edit, except while _isSet
        /// is false, as during GetData.
        /// </summary>
        private void comboTrustType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboTrustType.SelectedIndex != -1)
            {
                try
                {
                    ComboBoxItem item = (ComboBoxItem)comboTrustType.SelectedItem;
                    txtTrustType.Text = item.GetValue(ContentProperty).ToString();
                }
                catch (InvalidOperationException ex)
                {
                    MessageBox.Show("An error occurred selecting the data. Message is: " +
                        ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                txtTrustType.Text = "";
            }
            DataChanged();
        }


        /// <summary>
        /// Handles capital cost data row change events
        /// </summary>
        private void CapCostTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // After the totals refresh, the summary is rebuilt from the new totals and shown
            // again, so the capital summary follows each grid edit.
            var item = e.Row;
            // Adding a row or changing a value in a row enables the save button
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
        /// Handles capital sale data row change events
        /// </summary>
        private void CapSalesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Same sequence as the capital cost handler: totals, then the summary round trip, so
            // sales edits also reach the summary figures.
            var item = e.Row;
            //  Adding a row or changing a value in a row enables the save button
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
        /// Whole quantities use "N0", so 1500 shows as "1,500" with a comma separator, while the
        /// ownership share quantities use "N2" because a share can be fractional; costs use "F2"
        /// without group separators.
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
        /// The share of the sale quantity uses "N0" here, unlike the cost share quantities; the
        /// share selling expense box shows TotalShareAmount, the value PopulateToSummary passes on
        /// as selling expenses.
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
        /// Refreshes the summary capital gains UI piece from the summary class
        /// </summary>
        private void PopulateFromSummary()
        {
            // Shows the summary's values; should run after PopulateToSummary so the totals are
            // current. ShareAmountTotalExpenses and ShareAmountGainLoss are never set by
            // PopulateToSummary, so they show what the summary object itself holds for them.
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
        /// Populates the summary capital gins class with class data.
        /// </summary>
        private void PopulateToSummary()
        {
            // Copies the ownership and the share totals into the summary; requires _Details,
            // _CapSales and _CapCost to be loaded for the same fund.
            _CapSummary.Ownership = _Details.Ownership;
            _CapSummary.SaleProceedsQtyShare = _CapSales.TotalShareSaleQty;
            _CapSummary.ReductionQtyShare = _CapCost.TotalShareReductionQty;
            _CapSummary.ShareAmountProceeds = _CapSales.TotalShareSaleProceeds;
            _CapSummary.ShareAmountReductionCost = _CapCost.TotalShareReductionCost;
            _CapSummary.ShareAmountSellingExpenses = _CapSales.TotalShareAmount;
        }



        /// <summary>
        /// Ensures the datepicker boxes are limited to the profile dates
        /// </summary>
        private void dp_Loaded(object sender, RoutedEventArgs e)
        {
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateStart = _Profile.StartDate;
            ((Microsoft.Windows.Controls.DatePicker)sender).DisplayDateEnd = _Profile.EndDate;
        }

        /// <summary>
        /// Validates the input fields for ownership. This ensures people cant enter a number 
        /// greater than 100% ownership
        /// </summary>
        private bool ValidateInput()
        {
            // Parses the ownership box and rewrites it in "N4"; a value over 100 turns it red with
            // a tooltip and returns false, which makes SaveData refuse to save. Example: "150"
            // becomes "150.0000", red, false. Text that does not parse is replaced with
            // "100.0000", and TryParse leaves decOwnership at 0, so the check passes. Any value of
            // 100 or less, including negatives, passes.
            decimal decOwnership = 100.00M;
            bool bResult = true;
            if (!Decimal.TryParse(txtOwnership.Text, out decOwnership))
            {
                txtOwnership.Text = 100.00M.ToString("N4");
            }
            else
            {
                txtOwnership.Text = decOwnership.ToString("N4");
            }
            if (decOwnership > 100)
            {
                txtOwnership.Foreground = System.Windows.Media.Brushes.Red;
                txtOwnership.ToolTip = "Percentage must not be greater than 100";
                bResult = false;
            }
            else
            {
                txtOwnership.Foreground = System.Windows.Media.Brushes.Black;
                txtOwnership.ToolTip = "";
            }
            return bResult;
        }

        private void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            // if any of the monetary values are not filled in / are 0, then set the value to 0.00
            TextBox txt = sender as TextBox;
            decimal decCheck = 0.00M;
            txt.Text.Replace(",", "");
            // On leaving an amount box, text that parses is rewritten with two decimals and no
            // group separators, so "1,234.5" becomes "1234.50"; text that does not parse becomes
            // "0.00" in red to flag it.
            if (!Decimal.TryParse(txt.Text, out decCheck))
            {
                txt.Text = "0.00";
                txt.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                // format the number to 2 digit by adding on a text strikng
                txt.Text = decCheck.ToString("F2");
                txt.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        private void PercentField_LostFocus(object sender, RoutedEventArgs e)
        {
            // if the percentage is not filled in or is not a number, then set the value to 100.00
            TextBox txt = sender as TextBox;
            decimal decCheck = 0.00M;
            txt.Text.Replace(",", "");
            // Text that does not parse becomes "100.00" in red; TryParse then leaves decCheck at
            // 0, so the over-100 check below does not apply. Parsed text gets four decimals, so
            // "50" becomes "50.0000".
            if (!Decimal.TryParse(txt.Text, out decCheck))
            {
                txt.Text = "100.00";
                txt.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                // format the number to 4 digits
                txt.Text = decCheck.ToString("F4");
                txt.Foreground = System.Windows.Media.Brushes.Black;
            }
            // Above 100 the box is reset to "100.00" with a tooltip: "120" is first shown as
            // "120.0000" and then replaced.
            if (decCheck > 100)
            {
                txt.Text = "100.00";
                txt.ToolTip = "Percentage must not be greater than 100";
                txt.Foreground = System.Windows.Media.Brushes.Red;
            }
        }
        #endregion
    }
}
