/*
 * Shows and edits partnership or S corporation records under one tax profile, each stored under
 * the profile, an item type and a display name. A selector lists the records. Choosing one loads
 * the details object first, then the income, US income, expense, capital cost, capital sales and
 * summary objects. Each of these is built with the same profile id and display name and given the
 * details' ownership percentage. User edits set a dirty flag through DataChanged, except while
 * _isSet is false, which loading paths clear first; Save, switching records, New and unloading
 * write pending edits through SaveData. Editing actions run only while the licence expiry date is
 * today or later.
 */
#region Using Directives
using System;
using System.Windows.Controls;
using GalvaRo.Framework.Library;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
#endregion

namespace Selsarix
{
    public partial class PartnershipUC : UserControl
    {
        #region Declarations
        /// <summary>
        /// Set after the first WPActivate call has run, so later activations do nothing and keep
        /// the loaded state and button states as they are.
        /// </summary>
        bool hasInitialised = false;
        /// <summary>
        /// Profile key read from the parent's Tag in WPActivate. It stays an empty string when the
        /// Tag cannot be read, and then no data is loaded.
        /// </summary>
        string _ProfileID = "";
        Profile _Profile;
        /// <summary>
        /// Prefix for every stored item type of a record: " Details", " Income", " Income US", "
        /// Expenses" and the three capital suffixes are appended to it when loading and deleting.
        /// </summary>
        string _WorkpaperType = "Partnership";
        /// <summary>
        /// While false, DataChanged ignores control events, so code that fills boxes or sets combos
        /// does not mark the record dirty. Loading paths clear it and set it back when done.
        /// </summary>
        private bool _isSet = true;
        /// <summary>
        /// True once a user edit with a non-empty name has been made. SaveData clears it only after
        /// a successful save, and btnSave_Click reads it afterwards to tell whether the save went
        /// through.
        /// </summary>
        private bool _IsDirty = false;
        /// <summary>
        /// Item type used to list records and to check whether a name is taken; it equals
        /// _WorkpaperType plus " Details", the first type the delete path removes.
        /// </summary>
        private string _AssetDetails = "Partnership Details";
        private string _DisplayName = "";
        /// <summary>
        /// Name the current record had when loaded or last saved. It tells a rename from an
        /// in-place save and is the record Cancel reloads.
        /// </summary>
        private string _OldDisplayName = "";
        /// <summary>
        /// Rows back the selector, so a selector index is also a row index here. Each row carries a
        /// "DisplayName" column.
        /// </summary>
        DataTable dtSelectList = new DataTable();
        TaxstarLicense lic;
        TaxstarConfig txc;
        /// <summary>
        /// Selector index before the latest selection change or before New; Cancel restores it.
        /// </summary>
        private int _oldIndex = -1;
        /// <summary>
        /// True from New until the first save or Cancel. While set, only the details object belongs
        /// to the record being entered, the other tabs stay disabled and selector changes are
        /// ignored.
        /// </summary>
        private bool _isNew = false;
        /// <summary>
        /// Details of the loaded record. Its Ownership is copied into every other part when they
        /// load, so it must be loaded first.
        /// </summary>
        Partnership _Details;
        PartnershipIncome _Income;
        PartnershipIncomeUS _IncomeUS;
        PartnershipExpense _Expenses;
        /// <summary>
        /// Cost and sales parts hold item tables bound to grids; their share totals feed the
        /// summary part through PopulateToSummary.
        /// </summary>
        CapitalCostBase _CapCost;
        CapitalSalesBase _CapSales;
        CapitalSummaryBase _CapSummary;
        /// <summary>
        /// Empty until WPActivate reads the parent's Tag.
        /// </summary>
        public string ProfileID
        {
            get
            {
                return _ProfileID;
            }
        }

        #endregion Declarations

        #region Constructors

        /// <summary>
        /// Nothing is read here; profile, licence and data wait for WPActivate, once the control
        /// has a parent to read the profile id from.
        /// </summary>
        public PartnershipUC()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Methods

        #region TabPage Methods

        //Hack to circumnavigate a problem when this control is hosted in a WindowsFormsHost Control (which a WPF control in this application must be).
        public void WPActivate()
        {
            // The body runs once. The profile id comes from the parent's Tag, so it can only be
            // read after the control has been placed in its host.
            if (!hasInitialised)
            {
                // _isSet is cleared while the Tag is read. A failure only shows a message and
                // leaves _ProfileID empty, which leads to the load-failed message further down.
                _isSet = false;
                try
                {
                    _ProfileID = this.Parent.GetValue(System.Windows.FrameworkElement.TagProperty).ToString();
                }
                catch (Exception exc)
                {
                    System.Windows.MessageBox.Show("An error occurred reading the data. Message is:\n\n" + exc.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                _isSet = true;
                if (_ProfileID != "")
                {
                    try
                    {
                        // Profile, licence and configuration are created before SetSelectionCombo,
                        // because loading a record reads txc.StoreTFN, the button logic below
                        // checks lic.Expires, and SetJurisdictionVisibility reads _Profile.
                        _Profile = new Profile(_ProfileID);
                        lic = new TaxstarLicense();
                        lic.ReadLicense();
                        txc = new TaxstarConfig();

                        // Loads the record list and, if there is one, the first record; its errors
                        // are shown here rather than passed on.
                        SetSelectionCombo();
                        SetJurisdictionVisibility();
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show("An error occurred reading the data. Message is:\n\n" + exc.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                    // Save and Cancel start disabled because nothing is dirty yet. New needs a
                    // licence expiring today or later; e.g. a licence expiring today still passes,
                    // since Expires >= today.
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    if (lic.Expires >= DateTime.Today.Date)
                    { btnNew.IsEnabled = true; }
                    // Delete also needs at least one record. With none, the fields and part tabs
                    // stay disabled until New is used.
                    if (dtSelectList.Rows.Count > 0)
                    {
                        EnableData();
                        if (lic.Expires >= DateTime.Today.Date)
                        { btnDelete.IsEnabled = true; }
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
                    // Reached only when no profile id could be read; nothing is loaded and the
                    // form stays as it is.
                    System.Windows.MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                hasInitialised = true;
            }
        }

        /// <summary>
        /// Reloads the current record by _DisplayName. Details come first because GetOtherData
        /// copies their Ownership into every part. Errors are wrapped in TXDataException for the
        /// caller to show.
        /// </summary>
        private void GetData()
        {
            // _isSet is cleared for the whole load, so filling the text boxes raises no dirty
            // state. It is restored even though an exception is rethrown, because the catch block
            // restores it before wrapping and rethrowing the exception.
            _isSet = false;
            if (_ProfileID != "")
            {
                try
                {
                    _Details = new Partnership(_ProfileID, _DisplayName);
                    _Details.GetData();
                    // Recorded as the loaded name so a later save can tell a rename from an
                    // in-place save, and Cancel can return here.
                    _OldDisplayName = _DisplayName;
                    // ValidateInput reformats whatever txtOwnership holds to four decimals and
                    // sets its colour; SetDetailsData then writes the loaded ownership over that
                    // text.
                    ValidateInput();
                    SetDetailsData();
                    GetOtherData();
                }
                catch (Exception exc)
                {
                    _isSet = true;
                    throw (new TXDataException(ErrorSeverity.Error, exc.Source, "Partnership getdata error", exc.Message));
                }
            }
            _isSet = true;
        }

        /// <summary>
        /// Builds every part object for the current display name in a fixed order, loads it, gives
        /// it the details' ownership and shows its figures. The capital summary comes after the
        /// cost and sales parts because it is filled from their totals. Any failure is wrapped in
        /// TXDataException, so the caller decides how to report it.
        /// </summary>
        private void GetOtherData()
        {
            try
            {
                _Income = new PartnershipIncome(_ProfileID, _DisplayName);
                _Income.GetData();
                // Ownership is set before SetShareIncome so the share figures use this record's
                // percentage.
                _Income.Ownership = _Details.Ownership;
                _Income.SetShareIncome();
                SetIncomeDetailsData();

                _IncomeUS = new PartnershipIncomeUS(_ProfileID, _DisplayName);
                _IncomeUS.GetData();
                _IncomeUS.Ownership = _Details.Ownership;
                SetIncomeUSDetailsData();

                _Expenses = new Selsarix.PartnershipExpense(_ProfileID, _DisplayName);
                _Expenses.GetData();
                _Expenses.Ownership = _Details.Ownership;
                // The grid binds to the table's default view. Row changes call
                // ExpensesTableRowChanged, which refreshes the two totals and marks the record
                // dirty when allowed.
                _Expenses.ItemTable.RowChanged += new DataRowChangeEventHandler(ExpensesTableRowChanged);
                gridExpenses.ItemsSource = _Expenses.ItemTable.DefaultView;
                txtTotalAmountPaid.Text = _Expenses.TotalAmount.ToString("N2");
                txtTotalShare.Text = _Expenses.TotalShareAmount.ToString("N2");

                // Capital item types are the workpaper type plus a suffix, e.g. "Partnership
                // Capital Cost", the same names btnDelete_Click removes.
                _CapCost = new CapitalCostBase(_ProfileID, _DisplayName, _WorkpaperType + " Capital Cost");
                _CapCost.GetData();
                _CapCost.Ownership = _Details.Ownership;
                _CapCost.ItemTable.RowChanged += new DataRowChangeEventHandler(CapCostTableRowChanged);
                gridCapCost.ItemsSource = _CapCost.ItemTable.DefaultView;
                // DoTotals runs after Ownership is set, so share totals use this record's
                // percentage; SetCapCostTotals then shows them.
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
                // PopulateToSummary needs both capital parts already totalled; PopulateFromSummary
                // then shows the summary's values.
                PopulateToSummary();
                PopulateFromSummary();

                // Each Total method sums the AmountConverted column of one US list into its text
                // box. SetClassDetailsData later parses those boxes back into the _IncomeUS
                // totals.
                TotalOtherInformation();
                TotalSelfEmployedEarnings();
                TotalTaxExempt();
                TotalAMT();
                TotalCredits();
                TotalDistributions();
                TotalForeignTrans();
                TotalOtherDeductions();
                TotalOtherIncome();
            }
            catch (Exception exc)
            {
                throw (new TXDataException(ErrorSeverity.Error, exc.Source, "Partnership getotherdata error", exc.Message));
            }
        }

        /// <summary>
        /// Copies the loaded details into the controls. It runs under GetData with _isSet false, so
        /// change handlers raised by these assignments do not mark the record dirty.
        /// </summary>
        private void SetDetailsData()
        {
            txtName.Text = _Details.Name;
            txtOwner.Text = _Details.Owner;
            txtDescription.Text = _Details.Description;
            // The TFN is shown only when the configuration stores TFNs; otherwise the box is
            // blanked and locked, and SetClassDetailsData saves an empty TFN.
            if (txc.StoreTFN)
            {
                txtTFN2.Value = _Details.TFN;
            }
            else
            {
                txtTFN2.Value = "";
                txtTFN2.IsEnabled = false;
            }
            txtEIN.Text = _Details.EIN;
            txtIRSCentre.Text = _Details.IRSCentre;

            txtPartnerIdentifier.Text = _Details.PartnerIdentifier;
            txtPartnerType.Text = _Details.PartnerType;
            // Only the exact stored text selects index 0, here and for the domicile below. Any
            // other value, including an empty one, selects index 1.
            if (txtPartnerType.Text == "General partner or LLC member-manager")
            { comboPartnerType.SelectedIndex = 0; }
            else
            { comboPartnerType.SelectedIndex = 1; }
            txtPartnerDomicile.Text = _Details.PartnerDomicile;
            if (txtPartnerDomicile.Text == "Domestic partner")
            { comboPartnerDomicile.SelectedIndex = 0; }
            else
            { comboPartnerDomicile.SelectedIndex = 1; }
            // Ownership is a percentage shown to four places with group separators, e.g. 50 as
            // "50.0000", in both the details box and the capital summary box.
            txtOwnership.Text = _Details.Ownership.ToString("N4");
            txtOwnershipPercent.Text = _Details.Ownership.ToString("N4");

            // The three flags map to combo positions: S Corporation, foreign Yes and PTP Yes are
            // index 1. The text boxes hold the matching words, which SetClassDetailsData reads
            // back.
            if (_Details.IsSCorp)
            {
                txtType.Text = "S Corporation";
                comboType.SelectedIndex = 1;
            }
            else
            {
                txtType.Text = "Partnership";
                comboType.SelectedIndex = 0;
            }

            if (_Details.IsForeignPartnership)
            {
                txtForeign.Text = "Yes";
                comboForeign.SelectedIndex = 1;
            }
            else
            {
                txtForeign.Text = "No";
                comboForeign.SelectedIndex = 0;
            }

            if (_Details.IsPTP)
            {
                txtPTP.Text = "Yes";
                comboPTP.SelectedIndex = 1;
            }
            else
            {
                txtPTP.Text = "No";
                comboPTP.SelectedIndex = 0;
            }

            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
        }

        /// <summary>
        /// Shows the seven Australian income figures and the share values _Income computed from
        /// them, to two decimals with group separators.
        /// </summary>
        private void SetIncomeDetailsData()
        {
            txtPrimary.Text = _Income.Primary.ToString("N2");
            txtNonPrimary.Text = _Income.NonPrimary.ToString("N2");
            txtABNTax.Text = _Income.ABNTax.ToString("N2");
            txtTFNTax.Text = _Income.TFNTax.ToString("N2");
            txtFrankingCredits.Text = _Income.FrankingCredits.ToString("N2");
            txtCreditForeignTax.Text = _Income.CreditForeignTax.ToString("N2");
            txtAUCreditsForNZ.Text = _Income.AUCreditsForNZ.ToString("N2");

            txtSharePrimary.Text = _Income.SharePrimary.ToString("N2");
            txtShareNonPrimary.Text = _Income.ShareNonPrimary.ToString("N2");
            txtShareABNTax.Text = _Income.ShareABNTax.ToString("N2");
            txtShareTFNTax.Text = _Income.ShareTFNTax.ToString("N2");
            txtShareFrankingCredits.Text = _Income.ShareFrankingCredits.ToString("N2");
            txtShareCreditForeignTax.Text = _Income.ShareCreditForeignTax.ToString("N2");
            txtShareAUCreditsForNZ.Text = _Income.ShareAUCreditsForNZ.ToString("N2");
        }

        /// <summary>
        /// Shows the directly entered US figures to two decimals. The list-based US totals are
        /// filled by the Total methods instead.
        /// </summary>
        private void SetIncomeUSDetailsData()
        {
            txtCollectibles.Text = _IncomeUS.Collectibles.ToString("N2");
            txtGuranteedPayments.Text = _IncomeUS.GuaranteedPayments.ToString("N2");
            txtInterestIncome.Text = _IncomeUS.InterestIncome.ToString("N2");
            txtNetLongTermCapitalGain.Text = _IncomeUS.NetLongTermCapitalGain.ToString("N2");
            txtNetRentalRealEstateIncome.Text = _IncomeUS.NetRentalRealEstate.ToString("N2");
            txtNetShortTermCapitalGain.Text = _IncomeUS.NetShortTermCapitalGain.ToString("N2");
            txtOrdinaryBusinessIncome.Text = _IncomeUS.OrdinaryBusinessIncome.ToString("N2");
            txtOrdinaryDividends.Text = _IncomeUS.OrdinaryDividends.ToString("N2");
            txtOtherRentalIncome.Text = _IncomeUS.NetRentalOther.ToString("N2");
            txtQualifiedDividends.Text = _IncomeUS.QualifiedDividends.ToString("N2");
            txtRoyalties.Text = _IncomeUS.Royalties.ToString("N2");
            txtSection179Deduction.Text = _IncomeUS.Section179Deduction.ToString("N2");
            txtUnrecapturedSection1250Gain.Text = _IncomeUS.UnrecapturedSection1250Gain.ToString("N2");
        }

        /// <summary>
        /// Copies the controls back into the part objects before a save. Text fields are assigned
        /// only when they differ. Numeric boxes are reparsed whenever their text differs from the
        /// value's default ToString. For example, "1,000.00" shown against 1000 is reparsed under a
        /// comma-grouping culture and gives the same value.
        /// </summary>
        private void SetClassDetailsData()
        {
            // A name change pushes _DisplayName, which SaveData has just set from txtName, into
            // the details and, for an existing record, into every part.
            if (txtName.Text != _Details.Name)
            {
                _Details.Name = txtName.Text;
                SetDisplayName();
            }
            if (txtOwner.Text != _Details.Owner)
            { _Details.Owner = txtOwner.Text; }
            if (txtDescription.Text != _Details.Description)
            { _Details.Description = txtDescription.Text; }
            // With TFN storage off, the TFN is cleared whatever the box holds.
            if (txc.StoreTFN)
            {
                if (txtTFN2.Value.ToString() != _Details.TFN)
                { _Details.TFN = txtTFN2.Value.ToString(); }
            }
            else
            { _Details.TFN = ""; }
            if (txtEIN.Text != _Details.EIN)
            { _Details.EIN = txtEIN.Text; }
            if (txtIRSCentre.Text != _Details.IRSCentre)
            { _Details.IRSCentre = txtIRSCentre.Text; }
            if (txtPartnerIdentifier.Text != _Details.PartnerIdentifier)
            { _Details.PartnerIdentifier = txtPartnerIdentifier.Text; }
            if (txtPartnerType.Text != _Details.PartnerType)
            { _Details.PartnerType = txtPartnerType.Text; }
            if (txtPartnerDomicile.Text != _Details.PartnerDomicile)
            { _Details.PartnerDomicile = txtPartnerDomicile.Text; }

            // Flags come from the words in the hidden text boxes. Anything other than "Yes" or "S
            // Corporation" gives false, so an empty box clears the flag.
            if (txtForeign.Text == "Yes")
            { _Details.IsForeignPartnership = true; }
            else
            { _Details.IsForeignPartnership = false; }
            if (txtType.Text == "S Corporation")
            { _Details.IsSCorp = true; }
            else
            { _Details.IsSCorp = false; }
            if (txtPTP.Text == "Yes")
            { _Details.IsPTP = true; }
            else
            { _Details.IsPTP = false; }


            // A box that fails to parse becomes 100 percent. SaveData has already run
            // ValidateInput, which refuses values above 100.
            decimal dec;
            if (txtOwnership.Text != _Details.Ownership.ToString())
            {
                if (!Decimal.TryParse(txtOwnership.Text, out dec))
                { _Details.Ownership = 100; }
                else
                { _Details.Ownership = dec; }
            }
            // Only an existing record has part objects loaded for it, so a new record writes its
            // details alone.
            if (!_isNew)
            {
                // Each figure that fails to parse is stored as 0; e.g. "abc" stores 0 and "250.5"
                // stores 250.5.
                if (txtPrimary.Text != _Income.Primary.ToString())
                {
                    if (!Decimal.TryParse(txtPrimary.Text, out dec))
                    { _Income.Primary = 0; }
                    else
                    { _Income.Primary = dec; }
                }
                if (txtNonPrimary.Text != _Income.NonPrimary.ToString())
                {
                    if (!Decimal.TryParse(txtNonPrimary.Text, out dec))
                    { _Income.NonPrimary = 0; }
                    else
                    { _Income.NonPrimary = dec; }
                }
                if (txtABNTax.Text != _Income.ABNTax.ToString())
                {
                    if (!Decimal.TryParse(txtABNTax.Text, out dec))
                    { _Income.ABNTax = 0; }
                    else
                    { _Income.ABNTax = dec; }
                }
                if (txtTFNTax.Text != _Income.TFNTax.ToString())
                {
                    if (!Decimal.TryParse(txtTFNTax.Text, out dec))
                    { _Income.TFNTax = 0; }
                    else
                    { _Income.TFNTax = dec; }
                }
                if (txtFrankingCredits.Text != _Income.FrankingCredits.ToString())
                {
                    if (!Decimal.TryParse(txtFrankingCredits.Text, out dec))
                    { _Income.FrankingCredits = 0; }
                    else
                    { _Income.FrankingCredits = dec; }
                }
                if (txtCreditForeignTax.Text != _Income.CreditForeignTax.ToString())
                {
                    if (!Decimal.TryParse(txtCreditForeignTax.Text, out dec))
                    { _Income.CreditForeignTax = 0; }
                    else
                    { _Income.CreditForeignTax = dec; }
                }
                if (txtAUCreditsForNZ.Text != _Income.AUCreditsForNZ.ToString())
                {
                    if (!Decimal.TryParse(txtAUCreditsForNZ.Text, out dec))
                    { _Income.AUCreditsForNZ = 0; }
                    else
                    { _Income.AUCreditsForNZ = dec; }
                }
                // Share figures are recomputed after all seven amounts are set, so they reflect
                // the new amounts.
                _Income.SetShareIncome();

                // These totals come from boxes the Total methods fill from the detail lists, not
                // from typed values. Parsing them back stores the current list sums on _IncomeUS.
                if (txtAMTItems.Text != _IncomeUS.TotalAMTItems.ToString())
                {
                    if (!Decimal.TryParse(txtAMTItems.Text, out dec))
                    { _IncomeUS.TotalAMTItems = 0; }
                    else
                    { _IncomeUS.TotalAMTItems = dec; }
                }
                if (txtCredits.Text != _IncomeUS.TotalCredits.ToString())
                {
                    if (!Decimal.TryParse(txtCredits.Text, out dec))
                    { _IncomeUS.TotalCredits = 0; }
                    else
                    { _IncomeUS.TotalCredits = dec; }
                }
                if (txtDistributions.Text != _IncomeUS.TotalDistributions.ToString())
                {
                    if (!Decimal.TryParse(txtDistributions.Text, out dec))
                    { _IncomeUS.TotalDistributions = 0; }
                    else
                    { _IncomeUS.TotalDistributions = dec; }
                }
                if (txtForeignTransactions.Text != _IncomeUS.TotalForeignTransactions.ToString())
                {
                    if (!Decimal.TryParse(txtForeignTransactions.Text, out dec))
                    { _IncomeUS.TotalForeignTransactions = 0; }
                    else
                    { _IncomeUS.TotalForeignTransactions = dec; }
                }
                if (txtOtherDeductions.Text != _IncomeUS.TotalOtherDeductions.ToString())
                {
                    if (!Decimal.TryParse(txtOtherDeductions.Text, out dec))
                    { _IncomeUS.TotalOtherDeductions = 0; }
                    else
                    { _IncomeUS.TotalOtherDeductions = dec; }
                }
                if (txtOtherIncome.Text != _IncomeUS.TotalOtherIncome.ToString())
                {
                    if (!Decimal.TryParse(txtOtherIncome.Text, out dec))
                    { _IncomeUS.TotalOtherIncome = 0; }
                    else
                    { _IncomeUS.TotalOtherIncome = dec; }
                }
                if (txtOtherInformation.Text != _IncomeUS.TotalOtherInformation.ToString())
                {
                    if (!Decimal.TryParse(txtOtherInformation.Text, out dec))
                    { _IncomeUS.TotalOtherInformation = 0; }
                    else
                    { _IncomeUS.TotalOtherInformation = dec; }
                }
                if (txtSelfEmployedEarnings.Text != _IncomeUS.TotalSelfEmployedEarnings.ToString())
                {
                    if (!Decimal.TryParse(txtSelfEmployedEarnings.Text, out dec))
                    { _IncomeUS.TotalSelfEmployedEarnings = 0; }
                    else
                    { _IncomeUS.TotalSelfEmployedEarnings = dec; }
                }
                // The remaining US figures are typed directly and follow the same rule: unchanged
                // text is skipped, and unparseable text stores 0.
                if (txtCollectibles.Text != _IncomeUS.Collectibles.ToString())
                {
                    if (!Decimal.TryParse(txtCollectibles.Text, out dec))
                    { _IncomeUS.Collectibles = 0; }
                    else
                    { _IncomeUS.Collectibles = dec; }
                }
                if (txtGuranteedPayments.Text != _IncomeUS.GuaranteedPayments.ToString())
                {
                    if (!Decimal.TryParse(txtGuranteedPayments.Text, out dec))
                    { _IncomeUS.GuaranteedPayments = 0; }
                    else
                    { _IncomeUS.GuaranteedPayments = dec; }
                }
                if (txtInterestIncome.Text != _IncomeUS.InterestIncome.ToString())
                {
                    if (!Decimal.TryParse(txtInterestIncome.Text, out dec))
                    { _IncomeUS.InterestIncome = 0; }
                    else
                    { _IncomeUS.InterestIncome = dec; }
                }
                if (txtNetLongTermCapitalGain.Text != _IncomeUS.NetLongTermCapitalGain.ToString())
                {
                    if (!Decimal.TryParse(txtNetLongTermCapitalGain.Text, out dec))
                    { _IncomeUS.NetLongTermCapitalGain = 0; }
                    else
                    { _IncomeUS.NetLongTermCapitalGain = dec; }
                }
                if (txtNetRentalRealEstateIncome.Text != _IncomeUS.NetRentalRealEstate.ToString())
                {
                    if (!Decimal.TryParse(txtNetRentalRealEstateIncome.Text, out dec))
                    { _IncomeUS.NetRentalRealEstate = 0; }
                    else
                    { _IncomeUS.NetRentalRealEstate = dec; }
                }
                if (txtNetShortTermCapitalGain.Text != _IncomeUS.NetShortTermCapitalGain.ToString())
                {
                    if (!Decimal.TryParse(txtNetShortTermCapitalGain.Text, out dec))
                    { _IncomeUS.NetShortTermCapitalGain = 0; }
                    else
                    { _IncomeUS.NetShortTermCapitalGain = dec; }
                }
                if (txtOrdinaryBusinessIncome.Text != _IncomeUS.OrdinaryBusinessIncome.ToString())
                {
                    if (!Decimal.TryParse(txtOrdinaryBusinessIncome.Text, out dec))
                    { _IncomeUS.OrdinaryBusinessIncome = 0; }
                    else
                    { _IncomeUS.OrdinaryBusinessIncome = dec; }
                }
                if (txtOrdinaryDividends.Text != _IncomeUS.OrdinaryDividends.ToString())
                {
                    if (!Decimal.TryParse(txtOrdinaryDividends.Text, out dec))
                    { _IncomeUS.OrdinaryDividends = 0; }
                    else
                    { _IncomeUS.OrdinaryDividends = dec; }
                }
                if (txtOtherRentalIncome.Text != _IncomeUS.NetRentalOther.ToString())
                {
                    if (!Decimal.TryParse(txtOtherRentalIncome.Text, out dec))
                    { _IncomeUS.NetRentalOther = 0; }
                    else
                    { _IncomeUS.NetRentalOther = dec; }
                }
                if (txtQualifiedDividends.Text != _IncomeUS.QualifiedDividends.ToString())
                {
                    if (!Decimal.TryParse(txtQualifiedDividends.Text, out dec))
                    { _IncomeUS.QualifiedDividends = 0; }
                    else
                    { _IncomeUS.QualifiedDividends = dec; }
                }
                if (txtRoyalties.Text != _IncomeUS.Royalties.ToString())
                {
                    if (!Decimal.TryParse(txtRoyalties.Text, out dec))
                    { _IncomeUS.Royalties = 0; }
                    else
                    { _IncomeUS.Royalties = dec; }
                }
                if (txtSection179Deduction.Text != _IncomeUS.Section179Deduction.ToString())
                {
                    if (!Decimal.TryParse(txtSection179Deduction.Text, out dec))
                    { _IncomeUS.Section179Deduction = 0; }
                    else
                    { _IncomeUS.Section179Deduction = dec; }
                }
                if (txtUnrecapturedSection1250Gain.Text != _IncomeUS.UnrecapturedSection1250Gain.ToString())
                {
                    if (!Decimal.TryParse(txtUnrecapturedSection1250Gain.Text, out dec))
                    { _IncomeUS.UnrecapturedSection1250Gain = 0; }
                    else
                    { _IncomeUS.UnrecapturedSection1250Gain = dec; }
                }
            }
        }

        /// <summary>
        /// Reloads the record list for this profile, then shows either the first record or an
        /// empty, disabled form. WPActivate and a successful delete both call it.
        /// </summary>
        private void SetSelectionCombo()
        {

            try
            {
                // List errors are wrapped so callers show one kind of error.
                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);
            }
            catch (Exception exc)
            {
                throw (new TXDataException(ErrorSeverity.Error, exc.Source, "Partnership setselection error", exc.Message));
            }
            if (dtSelectList.Rows.Count > 0)
            {
                // _isSet is false while binding and selecting row 0, so a selection handler raised
                // here skips its save and load and only records the index. GetData below then
                // loads the record once.
                _isSet = false;
                comboSelect.ItemsSource = dtSelectList.DefaultView;
                comboSelect.SelectedIndex = 0;
                // The first row's DisplayName decides which record GetData loads.
                _DisplayName = dtSelectList.Rows[0]["DisplayName"].ToString();
                _isSet = true;
                try
                {
                    GetData();
                }
                catch (Exception exc)
                {
                    throw (new TXDataException(ErrorSeverity.Error, exc.Source, "Partnership setselection error", exc.Message));
                }
                EnableData();

            }
            else
            {
                // With no records, both names are cleared so a later save has no old name to
                // compare against.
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
            // Kept for Cancel, which returns the selector to this index.
            _oldIndex = comboSelect.SelectedIndex;

        }
        #endregion TabPage Methods

        #region Control Methods
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        #endregion Control Methods

        #region Operation Methods
        /// <summary>
        /// Handles the Save button. A name lookup decides whether this is a new record, a rename or
        /// an in-place save. Nothing happens unless edits are pending and no load is under way.
        /// </summary>
        private void btnSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (_isSet && _IsDirty)
                {
                    // The typed name becomes the key for both the lookup and the save.
                    if (_DisplayName != txtName.Text)
                    {
                        _DisplayName = txtName.Text;
                    }
                    try
                    {
                        // A record is looked up by profile, the "Partnership Details" item type
                        // and its display name. If no record has this name, the save is either a
                        // new record or a rename of the current one. If one does, it may be the
                        // record being edited, which is saved in place, or a clash for a new or
                        // renamed record, which is refused.
                        if (!ProfileDataHelper.ExistsProfileDataItem(_ProfileID, _AssetDetails, _DisplayName))
                        {
                            // Stays -1 if the reloaded list has no row with the typed name, which
                            // leaves the selector with nothing selected.
                            int intItem = -1;
                            SaveData();
                            // SaveData returns without clearing _IsDirty when validation fails,
                            // e.g. an ownership of 150, so the list and tabs are left untouched.
                            if (_IsDirty)
                            { return; }
                            _OldDisplayName = _DisplayName;
                            // For an existing record, the selector row is renamed in place rather
                            // than reloaded.
                            if (!_isNew && comboSelect.SelectedIndex != -1)
                                dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"] = _DisplayName;
                            if (_isNew)
                            {
                                // A new record's row only exists in the store after SaveData, so
                                // the list is read again and searched for the typed name. With
                                // duplicate names, the last match wins.
                                dtSelectList = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _AssetDetails);

                                for (int i = 0; i < dtSelectList.Rows.Count; i++)
                                {
                                    if (dtSelectList.Rows[i]["DisplayName"].ToString() == txtName.Text)
                                    {
                                        intItem = i;
                                    }
                                }
                                // _isNew is still true while the selector is rebound and selected,
                                // so a selection handler raised here skips its save and load.
                                comboSelect.ItemsSource = dtSelectList.DefaultView;
                                comboSelect.IsEnabled = true;
                                comboSelect.SelectedIndex = intItem;
                                if (intItem != -1)
                                {
                                    _DisplayName = dtSelectList.Rows[intItem]["DisplayName"].ToString();
                                }
                                else
                                {
                                    _DisplayName = "";
                                }
                                // Loads the part objects for the new name. The record had none
                                // while it was new, and the part tabs are enabled only now.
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
                                // Refused when a new record, or a rename to another name, hits an
                                // existing record; e.g. renaming "Alpha" to "Beta" while "Beta"
                                // exists.
                                System.Windows.MessageBox.Show("The name chosen has been used for this profile. Please change the name and save again.", "Save failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            }
                            else
                            {
                                // The name is unchanged, or changed only in case, so the record
                                // saves over itself.
                                SaveData();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Errors that SaveData wrapped in TXDataException are shown here.
                        System.Windows.MessageBox.Show("An error occurred saving the data. Message is: " + exc.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the part tabs at full opacity once the current record has its part objects
        /// loaded.
        /// </summary>
        private void ActivateOtherTabs()
        {
            tabIncome.IsEnabled = true;
            tabIncomeUS.IsEnabled = true;
            tabExpenses.IsEnabled = true;
            tabCapGains.IsEnabled = true;
            tabCapCost.IsEnabled = true;
            tabCapSale.IsEnabled = true;
            tabCapGains.IsEnabled = true;

            tabIncome.Opacity = 1;
            tabIncomeUS.Opacity = 1;
            tabExpenses.Opacity = 1;
            tabCapGains.Opacity = 1;
            tabCapCost.Opacity = 1;
            tabCapSale.Opacity = 1;
            tabCapGains.Opacity = 1;
        }

        /// <summary>
        /// Greys out the part tabs at half opacity while no saved record is current, e.g. after New
        /// or when the profile has no records.
        /// </summary>
        private void DeactivateOtherTabs()
        {
            tabIncome.IsEnabled = false;
            tabIncomeUS.IsEnabled = false;
            tabExpenses.IsEnabled = false;
            tabCapGains.IsEnabled = false;
            tabCapCost.IsEnabled = false;
            tabCapSale.IsEnabled = false;
            tabCapGains.IsEnabled = false;

            tabIncome.Opacity = 0.5;
            tabIncomeUS.Opacity = 0.5;
            tabExpenses.Opacity = 0.5;
            tabCapGains.Opacity = 0.5;
            tabCapCost.Opacity = 0.5;
            tabCapSale.Opacity = 0.5;
            tabCapGains.Opacity = 0.5;

        }

        /// <summary>
        /// Writes the current record. It is public and is also called before switching records,
        /// before New and on unload. It does nothing while _isSet is false or the licence has
        /// expired. Errors are wrapped in TXDataException for the caller to show.
        /// </summary>
        public void SaveData()
        {
            if (_isSet)
            {
                if (lic.Expires >= DateTime.Today.Date)
                {
                    try
                    {

                        // The single & evaluates both sides. The save runs only with a non-empty
                        // name and pending edits.
                        if (txtName.Text != "" & _IsDirty)
                        {
                            // An ownership above 100 stops the save and leaves _IsDirty set, which
                            // btnSave_Click reads as a failed save.
                            if (!ValidateInput())
                            {
                                System.Windows.MessageBox.Show("Partnership: there are data input errors to be cleared before this can be saved.", "Input Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                return;
                            }
                            if (_DisplayName != txtName.Text)
                            {
                                _DisplayName = txtName.Text;
                            }
                            // SetClassDetailsData runs after _DisplayName is updated, because a
                            // name change copies that field into every part.
                            SetClassDetailsData();

                            // For an existing record, the capital parts are retotalled with the
                            // possibly changed ownership and the summary is refreshed, so the
                            // saved summary matches the saved details.
                            if (!_isNew)
                            {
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

                            // Details are saved first. The six parts are saved only for an
                            // existing record, since a new one has none loaded for it.
                            _Details.Save();
                            if (!_isNew)
                            {
                                _Income.Save();
                                _IncomeUS.Save();
                                _Expenses.Save();
                                _CapCost.Save();
                                _CapSales.Save();
                                _CapSummary.Save();
                            }


                            // After saving, Save and Cancel stay off until the next edit.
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
                            // Reached when the name is empty or no edit is pending.
                            if (_isSet)
                            {
                                System.Windows.MessageBox.Show("Mandatory data needs to be provided. Please complete name field.", "Missing data", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        throw (new TXDataException(ErrorSeverity.Error, exc.Source, "Partnership savedata error", exc.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Pushes _DisplayName into the details object and, for an existing record, into each part,
        /// so they all save under the same key.
        /// </summary>
        private void SetDisplayName()
        {
            _Details.DisplayName = _DisplayName;
            if (!_isNew)
            {
                _Income.DisplayName = _DisplayName;
                _IncomeUS.DisplayName = _DisplayName;
                _Expenses.DisplayName = _DisplayName;
                _CapCost.DisplayName = _DisplayName;
                _CapSales.DisplayName = _DisplayName;
                _CapSummary.DisplayName = _DisplayName;
            }
        }

        /// <summary>
        /// Resets the detail fields to blanks and defaults: ownership 100.00, type Partnership, and
        /// each combo on its first entry. _isSet is false meanwhile, so neither the boxes nor the
        /// combo handlers mark the record dirty. Income and capital boxes are left as they are.
        /// </summary>
        private void ClearData()
        {
            _isSet = false;
            txtName.Text = "";
            txtOwner.Text = "";
            txtDescription.Text = "";
            txtTFN2.Value = "";
            txtOwnership.Text = "100.00";
            txtEIN.Text = "";
            txtIRSCentre.Text = "";
            txtForeign.Text = "N";
            txtType.Text = "Partnership";
            txtPartnerIdentifier.Text = "";
            txtPartnerType.Text = "";
            txtPartnerDomicile.Text = "";
            comboForeign.SelectedIndex = 0;
            comboType.SelectedIndex = 0;
            comboPTP.SelectedIndex = 0;
            comboPartnerType.SelectedIndex = 0;
            comboPartnerDomicile.SelectedIndex = 0;

            _isSet = true;
        }

        /// <summary>
        /// Unlocks the detail fields. The TFN box is unlocked only when the configuration stores
        /// TFNs.
        /// </summary>
        private void EnableData()
        {
            txtName.IsEnabled = true;
            txtOwner.IsEnabled = true;
            txtDescription.IsEnabled = true;
            if (txc.StoreTFN)
            {
                txtTFN2.IsEnabled = true;
            }
            else
            {
                txtTFN2.IsEnabled = false;
            }
            txtOwnership.IsEnabled = true;
            txtEIN.IsEnabled = true;
            txtIRSCentre.IsEnabled = true;
            txtPartnerIdentifier.IsEnabled = true;
            comboForeign.IsEnabled = true;
            comboType.IsEnabled = true;
            comboPTP.IsEnabled = true;
            comboPartnerDomicile.IsEnabled = true;
            comboPartnerType.IsEnabled = true;
        }

        /// <summary>
        /// Locks every detail field. It is used when nothing is selected or the list is empty.
        /// </summary>
        private void DisableData()
        {
            txtName.IsEnabled = false;
            txtOwner.IsEnabled = false;
            txtDescription.IsEnabled = false;
            txtTFN2.IsEnabled = false;
            txtOwnership.IsEnabled = false;
            txtEIN.IsEnabled = false;
            txtIRSCentre.IsEnabled = false;
            txtPartnerIdentifier.IsEnabled = false;
            comboForeign.IsEnabled = false;
            comboType.IsEnabled = false;
            comboPTP.IsEnabled = false;
            comboPartnerType.IsEnabled = false;
            comboPartnerDomicile.IsEnabled = false;
        }

        /// <summary>
        /// Discards edits by reloading from the store. The fields are cleared, _DisplayName is set
        /// back to the last loaded name, and GetData runs. After a cancelled New, that is the
        /// record that was current before it.
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ClearData();
            _DisplayName = _OldDisplayName;
            try
            {
                GetData();
            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show("An error occurred reading the data. Message is:\n\n" + exc.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            if (_isNew)
            {
                _isNew = false;
            }
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            if (lic.Expires >= DateTime.Today.Date)
            { btnNew.IsEnabled = true; }
            // The selector returns to the index saved before editing or New; with an empty list it
            // stays disabled.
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


            // Tabs, Delete and fields follow whether a record is now selected.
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
        /// Text change handler for the detail boxes. The name box is also passed to
        /// DataHelper.ValidateString before the dirty check.
        /// </summary>
        private void ItemDataChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (((System.Windows.Controls.TextBox)sender).Name == "txtName")
                {
                    DataHelper.ValidateString(sender);
                }
                DataChanged();
            }
        }

        /// <summary>
        /// Recomputes each share box live from the typed amount and the ownership, to two decimals
        /// without group separators. Ownership is a percentage divided by 100; if it fails to
        /// parse, the factor is 1. E.g. ownership "50.0000" and primary "1000" give 1000 × 0.5 =
        /// "500.00", and an unparseable amount gives "0.00".
        /// </summary>
        private void IncomeItemDataChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            decimal dec = 0;
            decimal decOwnership = 1;
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (!Decimal.TryParse(txtOwnership.Text, out decOwnership))
                { decOwnership = 1; }
                else
                { decOwnership = decOwnership / 100; }
                if (!Decimal.TryParse(txtPrimary.Text, out dec))
                { txtSharePrimary.Text = "0.00"; }
                else
                { txtSharePrimary.Text = (dec * decOwnership).ToString("F2"); }
                if (!Decimal.TryParse(txtNonPrimary.Text, out dec))
                { txtShareNonPrimary.Text = "0.00"; }
                else
                { txtShareNonPrimary.Text = (dec * decOwnership).ToString("F2"); }
                if (!Decimal.TryParse(txtABNTax.Text, out dec))
                { txtShareABNTax.Text = "0.00"; }
                else
                { txtShareABNTax.Text = (dec * decOwnership).ToString("F2"); }
                if (!Decimal.TryParse(txtTFNTax.Text, out dec))
                { txtShareTFNTax.Text = "0.00"; }
                else
                { txtShareTFNTax.Text = (dec * decOwnership).ToString("F2"); }
                if (!Decimal.TryParse(txtFrankingCredits.Text, out dec))
                { txtShareFrankingCredits.Text = "0.00"; }
                else
                { txtShareFrankingCredits.Text = (dec * decOwnership).ToString("F2"); }
                if (!Decimal.TryParse(txtAUCreditsForNZ.Text, out dec))
                { txtShareAUCreditsForNZ.Text = "0.00"; }
                else
                { txtShareAUCreditsForNZ.Text = (dec * decOwnership).ToString("F2"); }
                if (!Decimal.TryParse(txtCreditForeignTax.Text, out dec))
                { txtShareCreditForeignTax.Text = "0.00"; }
                else
                { txtShareCreditForeignTax.Text = (dec * decOwnership).ToString("F2"); }
                DataChanged();
            }
        }

        /// <summary>
        /// US boxes have no derived shares, so they only go to the dirty check.
        /// </summary>
        private void USIncomeItemDataChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// Central dirty check for every edit handler. It does nothing while _isSet is false or the
        /// licence has expired. A non-empty name enables Save and Cancel, disables New and sets
        /// _IsDirty. An empty name colours the label red and clears _IsDirty, so a nameless record
        /// is not saved.
        /// </summary>
        private void DataChanged()
        {
            if (_isSet)
            {
                if (lic.Expires >= DateTime.Today.Date)
                {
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
                        lblName.Foreground = Brushes.Red;
                        _IsDirty = false;
                    }
                }
            }
        }

        /// <summary>
        /// Saves pending edits when the control unloads; errors are shown in a message box.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date && _IsDirty)
            {
                try
                {
                    SaveData();
                }
                catch (Exception exc)
                {
                    System.Windows.MessageBox.Show("An error occurred saving the data. Message is:\n\n" + exc.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }
        #endregion Operation Methods

        #region Data Maintenance Methods
        /// <summary>
        /// Switches records. It is skipped while a record is new or while code is loading with
        /// _isSet false, but the index is always recorded for Cancel.
        /// </summary>
        private void comboSelect_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!_isNew && _isSet)
            {
                // Pending edits are saved before _DisplayName changes, so they go to the record
                // being left.
                if (lic.Expires >= DateTime.Today.Date && _IsDirty)
                {
                    try
                    {
                        SaveData();
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show("An error occurred saving the data. Message is:\n\n" + exc.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                // _isSet is cleared while the new name is read and set again before GetData, which
                // clears and restores it itself.
                _isSet = false;
                if (comboSelect.SelectedIndex != -1)
                {
                    DataRow thisRow = (comboSelect.SelectedItem as DataRowView).Row;
                    // The row is read by selector index, which matches the row order of
                    // dtSelectList.
                    _DisplayName = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                    _isSet = true;
                    try
                    {
                        GetData();
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show("An error occurred reading the data. Message is:\n\n" + exc.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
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
                    // With no selection, the form is blank and locked, and only New is available.
                    ClearData();
                    DisableData();
                    _DisplayName = "";
                    if (lic.Expires >= DateTime.Today.Date)
                    { btnNew.IsEnabled = true; }
                    btnSave.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                _isSet = true;
            }
            _oldIndex = comboSelect.SelectedIndex;
        }

        /// <summary>
        /// Starts a new record. Pending edits are saved, the index is kept for Cancel, the selector
        /// is locked and the fields are cleared.
        /// </summary>
        private void btnNew_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                if (_isSet)
                {
                    try
                    {
                        if (_IsDirty)
                        { SaveData(); }
                        _oldIndex = comboSelect.SelectedIndex;
                        _isNew = true;
                        comboSelect.IsEnabled = false;
                        ClearData();
                        // _OldDisplayName keeps the previous record's name so Cancel can reload
                        // it.
                        _OldDisplayName = _DisplayName;
                        _DisplayName = "";
                        DeactivateOtherTabs();
                        // The details object is built without a display name; it gets its name
                        // from txtName on save. The part tabs stay disabled because the part
                        // objects still belong to the previous record.
                        _Details = new Partnership(_ProfileID);
                        _Details.GetData();
                        EnableData();
                        // Moves the user to the details tab and the name box, the one field a save
                        // requires.
                        tabDetails.Focus();
                        Keyboard.Focus(txtName);
                        if (lic.Expires >= DateTime.Today.Date)
                        { btnCancel.IsEnabled = true; }
                        btnNew.IsEnabled = false;
                        btnDelete.IsEnabled = false;
                        // Save stays off until an edit with a name reaches DataChanged.
                        btnSave.IsEnabled = false;
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show("An error occurred saving the data. Message is:\n\n" + exc.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
            }
        }



        /// <summary>
        /// Any expense row change marks the record dirty when allowed. The totals are refreshed
        /// even while loading, when _isSet is false.
        /// </summary>
        private void ExpensesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet && lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            txtTotalAmountPaid.Text = _Expenses.TotalAmount.ToString("N2");
            txtTotalShare.Text = _Expenses.TotalShareAmount.ToString("N2");
        }
        /// <summary>
        /// Deletes every stored part of the selected record after confirmation, in this order:
        /// Details, Income, Income US, Expenses, Capital Sales, Capital Cost, Capital Summary. A
        /// failure stops at that type with a message, and the types before it stay deleted. Only
        /// when all seven succeed is the list reloaded, showing the first remaining record or an
        /// empty form. Nothing happens for a new record or with no selection.
        /// </summary>
        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            String strItem = "";
            if (comboSelect.SelectedIndex != -1 & !_isNew)
            {
                DataRow thisRow = (comboSelect.SelectedItem as DataRowView).Row;
                // The name comes from the list row at the selector index and is used for each item
                // type.
                strItem = dtSelectList.Rows[comboSelect.SelectedIndex]["DisplayName"].ToString();
                MessageBoxResult result = System.Windows.MessageBox.Show("Confirm delete " + _WorkpaperType + " " + strItem + ". Care - this cannot be reversed.", "Confirmation", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    try
                    {
                        if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Details", strItem))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Details", "Delete Item Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Income", strItem))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Income", "Delete Item Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Income US", strItem))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Income US", "Delete Item Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Expenses", strItem))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Expenses", "Delete Item Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Sales", strItem))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Sales", "Delete Item Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Cost", strItem))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Cost", "Delete Item Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        else if (!ProfileDataHelper.DeleteItems(_ProfileID, _WorkpaperType + " Capital Summary", strItem))
                        {
                            System.Windows.MessageBox.Show("Unable to delete " + _WorkpaperType + " Capital Summary", "Delete Item Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            SetSelectionCombo();
                        }
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show("An error occurred deleting the data. Message is:\n\n" + exc.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
            }
        }

        private void gridExpenses_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        private void gridCapCost_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        private void gridCapSales_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Any capital cost row change marks the record dirty when allowed. It then refreshes the
        /// shown totals and the summary in the order totals, PopulateToSummary,
        /// PopulateFromSummary.
        /// </summary>
        private void CapCostTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet && lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            SetCapCostTotals();
            PopulateToSummary();
            PopulateFromSummary();
        }

        /// <summary>
        /// Same chain as the cost handler, driven by the sales table.
        /// </summary>
        private void CapSalesTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet && lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                DataChanged();
            }
            SetCapSalesTotals();
            PopulateToSummary();
            PopulateFromSummary();
        }

        /// <summary>
        /// Shows the capital cost totals as whole-number quantities (N0) and two-decimal costs
        /// without group separators (F2). Share quantities are shown to two places (N2).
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
        /// txtTotalShareSellingExpense shows _CapSales.TotalShareAmount, the same value
        /// PopulateToSummary passes as the share of selling expenses.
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
        /// Shows the summary's ownership to four places and its share figures, including total
        /// expenses and gain or loss. Callers run it after PopulateToSummary so the values reflect
        /// current totals.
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
        /// Copies the ownership and the share totals from the cost and sales parts into the
        /// summary. It reads whatever totals those parts hold, so in GetOtherData and SaveData it
        /// runs after their DoTotals calls.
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
        /// The TFN box reports changes through ValueChanged, which goes to the same dirty check.
        /// </summary>
        private void txtTFN2_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                DataChanged();
            }
        }

        /// <summary>
        /// Limits each date picker's displayed range to the profile's start and end dates; _Profile
        /// must already be loaded, as WPActivate does.
        /// </summary>
        private void dp_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            (sender as Microsoft.Windows.Controls.DatePicker).DisplayDateStart = _Profile.StartDate;
            (sender as Microsoft.Windows.Controls.DatePicker).DisplayDateEnd = _Profile.EndDate;
        }

        /// <summary>
        /// Normalises the ownership box to four decimals and checks it is at most 100. E.g. "150"
        /// becomes "150.0000" in red with a tooltip, and the method returns false. "abc" becomes
        /// "100.0000" and passes, because a failed TryParse leaves decValue at 0.
        /// </summary>
        private bool ValidateInput()
        {
            decimal decValue = 100;
            bool bolValid = true;
            if (!Decimal.TryParse(txtOwnership.Text, out decValue))
            {
                txtOwnership.Text = (100).ToString("N4");
            }
            else
            {
                txtOwnership.Text = decValue.ToString("N4");
            }
            if (decValue > 100)
            {
                txtOwnership.Foreground = Brushes.Red;
                txtOwnership.ToolTip = "Percentage must not be greater than 100";
                bolValid = false;
            }
            else
            {
                txtOwnership.Foreground = Brushes.Black;
                txtOwnership.ToolTip = "";
            }
            return bolValid;
        }

        /// <summary>
        /// Reformats a money box to two decimals when it loses focus; e.g. "12.5" becomes "12.50".
        /// Text that fails to parse becomes "0.00" in red. Decimal.TryParse accepts the current
        /// culture's group separators, so "1,234.5" becomes "1234.50" under a comma-grouping
        /// culture.
        /// </summary>
        private void DecimalField_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox field = sender as TextBox;
            decimal decValue = 0;
            field.Text.Replace(",", "");
            if (!Decimal.TryParse(field.Text, out decValue))
            {
                field.Text = "0.00";
                field.Foreground = Brushes.Red;
            }
            else
            {
                field.Text = decValue.ToString("F2");
                field.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Reformats a percentage box to four decimals; unparseable text becomes "100.00" in red. A
        /// value above 100 is replaced by "100.00" with a tooltip; e.g. "120" first becomes
        /// "120.0000" and then "100.00".
        /// </summary>
        private void PercentField_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox field = sender as TextBox;
            decimal decValue = 0;
            field.Text.Replace(",", "");
            if (!Decimal.TryParse(field.Text, out decValue))
            {
                field.Text = "100.00";
                field.Foreground = Brushes.Red;
            }
            else
            {
                field.Text = decValue.ToString("F4");
                field.Foreground = Brushes.Black;
            }
            if (decValue > 100)
            {
                field.Text = "100.00";
                field.ToolTip = "Percentage must not be greater than 100";
                field.Foreground = Brushes.Red;
            }

        }

        /// <summary>
        /// The EIN box reports through ValueChanged; DataChanged applies the licence and _isSet
        /// checks itself.
        /// </summary>
        private void txtEIN_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            DataChanged();
        }
        #endregion Data Maintenance Methods

        #region Jurisdiction Methods

        /// <summary>
        /// Copies the chosen entry's text into txtType, which SetClassDetailsData reads to set
        /// IsSCorp; clearing the selection empties it. In USA profiles the foreign choice is hidden
        /// for an S Corporation and shown otherwise. The visibility part runs even when _isSet is
        /// false, so loading an S Corporation also hides it.
        /// </summary>
        private void comboType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (comboType.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboType.SelectedItem;
                txtType.Text = item.Content.ToString();
                DataChanged();
            }
            else
            {
                txtType.Text = "";
            }
            if (_Profile.TaxJurisdiction == "USA")
            {
                if (txtType.Text == "S Corporation")
                {
                    lblForeign.Visibility = Visibility.Hidden;
                    comboForeign.Visibility = Visibility.Hidden;
                }
                else
                {
                    lblForeign.Visibility = Visibility.Visible;
                    comboForeign.Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Copies the chosen entry's text into txtForeign. SetClassDetailsData treats only "Yes" as
        /// foreign.
        /// </summary>
        private void comboForeign_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (comboForeign.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboForeign.SelectedItem;
                txtForeign.Text = item.Content.ToString();
                DataChanged();
            }
            else
            {
                txtForeign.Text = "";
            }
        }

        /// <summary>
        /// Shapes the form for the profile's tax jurisdiction. Australia shows the TFN box and the
        /// Income and Expenses tabs, and hides the US fields and the Income US tab. USA does the
        /// reverse and labels records Partnership/S Corp. Any other jurisdiction string matches
        /// neither block and leaves the layout as defined in markup.
        /// </summary>
        private void SetJurisdictionVisibility()
        {
            if (_Profile.TaxJurisdiction == "Australia")
            {
                lblSelect.Content = "Select Partnership:";
                lblName.Content = "Partnership Name:";
                lblTFN_EIN.Content = "Tax File Number:";
                txtTFN2.Visibility = Visibility.Visible;
                txtEIN.Visibility = Visibility.Hidden;
                lblType.Visibility = Visibility.Hidden;
                lblForeign.Visibility = Visibility.Hidden;
                comboType.Visibility = Visibility.Hidden;
                comboForeign.Visibility = Visibility.Hidden;
                lblPTP.Visibility = Visibility.Hidden;
                comboPTP.Visibility = Visibility.Hidden;
                lblIRSCentre.Visibility = Visibility.Hidden;
                txtIRSCentre.Visibility = Visibility.Hidden;
                lblPartnerHeading.Visibility = Visibility.Hidden;
                lblPartnerIdentifier.Visibility = Visibility.Hidden;
                lblPartnerType.Visibility = Visibility.Hidden;
                lblPartnerDomicile.Visibility = Visibility.Hidden;
                txtPartnerIdentifier.Visibility = Visibility.Hidden;
                comboPartnerDomicile.Visibility = Visibility.Hidden;
                comboPartnerType.Visibility = Visibility.Hidden;
                tabIncome.Visibility = Visibility.Visible;
                tabIncomeUS.Visibility = Visibility.Hidden;
                tabExpenses.Visibility = Visibility.Visible;
            }
            if (_Profile.TaxJurisdiction == "USA")
            {
                lblSelect.Content = "Select Partnership/S Corp:";
                lblName.Content = "Partnership/S Corp Name:";
                lblTFN_EIN.Content = "Employer Identification Number:";
                txtTFN2.Visibility = Visibility.Hidden;
                txtEIN.Visibility = Visibility.Visible;
                lblType.Visibility = Visibility.Visible;
                lblForeign.Visibility = Visibility.Visible;
                comboType.Visibility = Visibility.Visible;
                comboForeign.Visibility = Visibility.Visible;
                lblPTP.Visibility = Visibility.Visible;
                comboPTP.Visibility = Visibility.Visible;
                lblIRSCentre.Visibility = Visibility.Visible;
                txtIRSCentre.Visibility = Visibility.Visible;
                lblPartnerHeading.Visibility = Visibility.Visible;
                lblPartnerDomicile.Visibility = Visibility.Visible;
                lblPartnerIdentifier.Visibility = Visibility.Visible;
                lblPartnerType.Visibility = Visibility.Visible;
                txtPartnerIdentifier.Visibility = Visibility.Visible;
                comboPartnerDomicile.Visibility = Visibility.Visible;
                comboPartnerType.Visibility = Visibility.Visible;
                tabIncome.Visibility = Visibility.Hidden;
                tabIncomeUS.Visibility = Visibility.Visible;
                tabExpenses.Visibility = Visibility.Hidden;
            }
        }

        #endregion Jurisdiction Methods

        #region US Details input methods

        /// <summary>
        /// Opens the shared detail dialog on the other income list. Only when the dialog reports a
        /// change is the list stored back on _IncomeUS and the box retotalled. The edited list
        /// reaches the store through the normal save path.
        /// </summary>
        private void btnEditOtherIncome_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomeDetailDialog dlg = new IncomeDetailDialog();
            dlg.ListType = "PartnerOtherIncomeUS";
            dlg.DisplayOption = "IncomeExpense";
            dlg.DialogHeader = "Income (loss) Items";
            dlg.Instruction = "NOTE: Refer to IRS Schedule K-1 Instructions";
            dlg.DataList = _IncomeUS.OtherIncomeList;
            dlg.GetData();
            dlg.ShowDialog();
            if (dlg.IsChanged)
            {
                _IncomeUS.OtherIncomeList = dlg.DataList;
                TotalOtherIncome();
            }
        }

        /// <summary>
        /// Sums AmountConverted over every row; e.g. rows of 100.00 and -25.50 give "74.50", and an
        /// empty list gives "0.00".
        /// </summary>
        private void TotalOtherIncome()
        {
            decimal decTotal = 0;
            for (int i = 0; i < _IncomeUS.OtherIncomeList.Rows.Count; i++)
            {
                decTotal = decTotal + _IncomeUS.OtherIncomeList.Rows[i].Field<decimal>("AmountConverted");
            }
            txtOtherIncome.Text = decTotal.ToString("F2");
        }

        /// <summary>
        /// Same dialog flow for the other deductions list.
        /// </summary>
        private void btnEditOtherDeductions_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomeDetailDialog dlg = new IncomeDetailDialog();
            dlg.ListType = "PartnerOtherDeductionsUS";
            dlg.DisplayOption = "IncomeExpense";
            dlg.DialogHeader = "Other Deductions Items";
            dlg.Instruction = "NOTE: Refer to IRS Schedule K-1 Instructions";
            dlg.DataList = _IncomeUS.OtherDeductionsList;
            dlg.GetData();
            dlg.ShowDialog();
            if (dlg.IsChanged)
            {
                _IncomeUS.OtherDeductionsList = dlg.DataList;
                TotalOtherDeductions();
            }
        }

        /// <summary>
        /// Sums the deductions list the same way into txtOtherDeductions, which SetClassDetailsData
        /// parses into TotalOtherDeductions.
        /// </summary>
        private void TotalOtherDeductions()
        {
            decimal decTotal = 0;
            for (int i = 0; i < _IncomeUS.OtherDeductionsList.Rows.Count; i++)
            {
                decTotal = decTotal + _IncomeUS.OtherDeductionsList.Rows[i].Field<decimal>("AmountConverted");
            }
            txtOtherDeductions.Text = decTotal.ToString("F2");
        }

        /// <summary>
        /// Same dialog flow for the self-employment list.
        /// </summary>
        private void btnEditSelfEmployedEarnings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomeDetailDialog dlg = new IncomeDetailDialog();
            dlg.ListType = "PartnerSelfEmploymentUS";
            dlg.DisplayOption = "IncomeExpense";
            dlg.DialogHeader = "Self-employment earnings/loss Items";
            dlg.Instruction = "NOTE: Refer to IRS Schedule K-1 Instructions";
            dlg.DataList = _IncomeUS.SelfEmployedEarningsList;
            dlg.GetData();
            dlg.ShowDialog();
            if (dlg.IsChanged)
            {
                _IncomeUS.SelfEmployedEarningsList = dlg.DataList;
                TotalSelfEmployedEarnings();
            }
        }

        /// <summary>
        /// Sums the self-employment list into txtSelfEmployedEarnings; an empty list gives "0.00".
        /// </summary>
        private void TotalSelfEmployedEarnings()
        {
            decimal decTotal = 0;
            for (int i = 0; i < _IncomeUS.SelfEmployedEarningsList.Rows.Count; i++)
            {
                decTotal = decTotal + _IncomeUS.SelfEmployedEarningsList.Rows[i].Field<decimal>("AmountConverted");
            }
            txtSelfEmployedEarnings.Text = decTotal.ToString("F2");

        }

        /// <summary>
        /// Same dialog flow for the credits list.
        /// </summary>
        private void btnEditCredits_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomeDetailDialog dlg = new IncomeDetailDialog();
            dlg.ListType = "PartnerCreditsUS";
            dlg.DisplayOption = "IncomeExpense";
            dlg.DialogHeader = "Credits Items";
            dlg.Instruction = "NOTE: Refer to IRS Schedule K-1 Instructions";
            dlg.DataList = _IncomeUS.CreditsList;
            dlg.GetData();
            dlg.ShowDialog();
            if (dlg.IsChanged)
            {
                _IncomeUS.CreditsList = dlg.DataList;
                TotalCredits();
            }
        }

        /// <summary>
        /// Sums the credits list into txtCredits, which SetClassDetailsData parses into
        /// TotalCredits.
        /// </summary>
        private void TotalCredits()
        {
            decimal decTotal = 0;
            for (int i = 0; i < _IncomeUS.CreditsList.Rows.Count; i++)
            {
                decTotal = decTotal + _IncomeUS.CreditsList.Rows[i].Field<decimal>("AmountConverted");
            }
            txtCredits.Text = decTotal.ToString("F2");
        }

        /// <summary>
        /// Foreign transactions use the "IncomeExpenseOS" display option, unlike the income and
        /// expense lists.
        /// </summary>
        private void btnEditForeignTransactions_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomeDetailDialog dlg = new IncomeDetailDialog();
            dlg.ListType = "PartnerForeignTransUS";
            dlg.DisplayOption = "IncomeExpenseOS";
            dlg.DialogHeader = "Foreign Transaction Items";
            dlg.Instruction = "NOTE: Refer to IRS Schedule K-1 Instructions";
            dlg.DataList = _IncomeUS.ForeignTransactionsList;
            dlg.GetData();
            dlg.ShowDialog();
            if (dlg.IsChanged)
            {
                _IncomeUS.ForeignTransactionsList = dlg.DataList;
                TotalForeignTrans();
            }
        }

        /// <summary>
        /// Sums the foreign transaction list into txtForeignTransactions.
        /// </summary>
        private void TotalForeignTrans()
        {
            decimal decTotal = 0;
            for (int i = 0; i < _IncomeUS.ForeignTransactionsList.Rows.Count; i++)
            {
                decTotal = decTotal + _IncomeUS.ForeignTransactionsList.Rows[i].Field<decimal>("AmountConverted");
            }
            txtForeignTransactions.Text = decTotal.ToString("F2");
        }

        /// <summary>
        /// Same dialog flow for the AMT list.
        /// </summary>
        private void btnEditAMTItems_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomeDetailDialog dlg = new IncomeDetailDialog();
            dlg.ListType = "PartnerAMTUS";
            dlg.DisplayOption = "IncomeExpense";
            dlg.DialogHeader = "Alternative Minimum Tax (AMT) Items";
            dlg.Instruction = "NOTE: Refer to IRS Schedule K-1 Instructions";
            dlg.DataList = _IncomeUS.AMTItemsList;
            dlg.GetData();
            dlg.ShowDialog();
            if (dlg.IsChanged)
            {
                _IncomeUS.AMTItemsList = dlg.DataList;
                TotalAMT();
            }
        }

        /// <summary>
        /// Sums the AMT list into txtAMTItems, which SetClassDetailsData parses into TotalAMTItems.
        /// </summary>
        private void TotalAMT()
        {
            decimal decTotal = 0;
            for (int i = 0; i < _IncomeUS.AMTItemsList.Rows.Count; i++)
            {
                decTotal = decTotal + _IncomeUS.AMTItemsList.Rows[i].Field<decimal>("AmountConverted");
            }
            txtAMTItems.Text = decTotal.ToString("F2");
        }

        /// <summary>
        /// Same dialog flow for the tax-exempt list.
        /// </summary>
        private void btnEditTaxExempt_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomeDetailDialog dlg = new IncomeDetailDialog();
            dlg.ListType = "PartnerTaxExemptUS";
            dlg.DisplayOption = "IncomeExpense";
            dlg.DialogHeader = "Tax-exempt Income and Nondeductible Expense Items";
            dlg.Instruction = "NOTE: Refer to IRS Schedule K-1 Instructions";
            dlg.DataList = _IncomeUS.TaxExemptList;
            dlg.GetData();
            dlg.ShowDialog();
            if (dlg.IsChanged)
            {
                _IncomeUS.TaxExemptList = dlg.DataList;
                TotalTaxExempt();
            }
        }

        /// <summary>
        /// Sums the tax-exempt list into txtTaxExempt. SetClassDetailsData does not parse this box
        /// back; the list itself stays on _IncomeUS.
        /// </summary>
        private void TotalTaxExempt()
        {
            decimal decTotal = 0;
            for (int i = 0; i < _IncomeUS.TaxExemptList.Rows.Count; i++)
            {
                decTotal = decTotal + _IncomeUS.TaxExemptList.Rows[i].Field<decimal>("AmountConverted");
            }
            txtTaxExempt.Text = decTotal.ToString("F2");
        }

        /// <summary>
        /// Distributions use the "Distribution" display option.
        /// </summary>
        private void btnEditDistibutions_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomeDetailDialog dlg = new IncomeDetailDialog();
            dlg.ListType = "PartnerDistributionsUS";
            dlg.DisplayOption = "Distribution";
            dlg.DialogHeader = "Distributions Items";
            dlg.Instruction = "NOTE: Refer to IRS Schedule K-1 Instructions";
            dlg.DataList = _IncomeUS.DistributionsList;
            dlg.GetData();
            dlg.ShowDialog();
            if (dlg.IsChanged)
            {
                _IncomeUS.DistributionsList = dlg.DataList;
                TotalDistributions();
            }
        }

        /// <summary>
        /// Sums the distributions list into txtDistributions, which SetClassDetailsData parses into
        /// TotalDistributions.
        /// </summary>
        private void TotalDistributions()
        {
            decimal decTotal = 0;
            for (int i = 0; i < _IncomeUS.DistributionsList.Rows.Count; i++)
            {
                decTotal = decTotal + _IncomeUS.DistributionsList.Rows[i].Field<decimal>("AmountConverted");
            }
            txtDistributions.Text = decTotal.ToString("F2");
        }

        /// <summary>
        /// Same dialog flow for the other information list.
        /// </summary>
        private void btnEditOtherInformation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomeDetailDialog dlg = new IncomeDetailDialog();
            dlg.ListType = "PartnerOtherInformationUS";
            dlg.DisplayOption = "IncomeExpense";
            dlg.DialogHeader = "Other Information Items";
            dlg.Instruction = "NOTE: Refer to IRS Schedule K-1 Instructions";
            dlg.DataList = _IncomeUS.OtherInformationList;
            dlg.GetData();
            dlg.ShowDialog();
            if (dlg.IsChanged)
            {
                _IncomeUS.OtherInformationList = dlg.DataList;
                TotalOtherInformation();
            }
        }

        /// <summary>
        /// Sums the other information list into txtOtherInformation.
        /// </summary>
        private void TotalOtherInformation()
        {
            decimal decTotal = 0;
            for (int i = 0; i < _IncomeUS.OtherInformationList.Rows.Count; i++)
            {
                decTotal = decTotal + _IncomeUS.OtherInformationList.Rows[i].Field<decimal>("AmountConverted");
            }
            txtOtherInformation.Text = decTotal.ToString("F2");
        }
        #endregion US Details input methods

        /// <summary>
        /// Copies the chosen entry's text into txtPTP; SetClassDetailsData sets IsPTP only for
        /// "Yes".
        /// </summary>
        private void comboPTP_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (comboPTP.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboPTP.SelectedItem;
                txtPTP.Text = item.Content.ToString();
                DataChanged();
            }
            else
            {
                txtPTP.Text = "";
            }
        }

        /// <summary>
        /// Copies the chosen text into txtPartnerType, which SetClassDetailsData stores as
        /// PartnerType. On load, SetDetailsData picks index 0 only for "General partner or LLC
        /// member-manager".
        /// </summary>
        private void comboPartnerType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (comboPartnerType.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboPartnerType.SelectedItem;
                txtPartnerType.Text = item.Content.ToString();
                DataChanged();
            }
            else
            {
                txtPartnerType.Text = "";
            }
        }

        /// <summary>
        /// Copies the chosen text into txtPartnerDomicile. On load, index 0 is picked only for
        /// "Domestic partner".
        /// </summary>
        private void comboPartnerDomicile_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (comboPartnerDomicile.SelectedIndex != -1)
            {
                ComboBoxItem item = (ComboBoxItem)comboPartnerDomicile.SelectedItem;
                txtPartnerDomicile.Text = item.Content.ToString();
                DataChanged();
            }
            else
            {
                txtPartnerDomicile.Text = "";
            }
        }

        #endregion Methods
    }
}
