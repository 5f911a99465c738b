/*
 * Shows a caller-supplied DataTable of income/expense rows in an editable grid, with the Code and
 * IncomeLoss dropdowns filled from CodesHelper code lists. The caller presets ListType, the
 * header, instruction and display option, then calls GetData. GetData loads the code lists, adapts
 * the column layout, binds the grid, subscribes to the table's row events and computes the totals.
 * From then on each edit passes through TableNewRow or TableRowChanged, which fill defaults,
 * recompute AmountConverted and refresh the totals. DataChanged enables Save only while the
 * license has not expired, and Save merely sets IsChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Data;
using System.Data.SqlClient;
using GalvaRo.Framework.Library;
using Microsoft.Windows.Controls;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for IncomeDetailDialog.xaml
    /// </summary>
    public partial class IncomeDetailDialog : Window
    {
        #region Field Definitions

        /// <summary>
        /// Becomes true only in btnSave_Click and is exposed read-only through IsChanged.
        /// </summary>
        private bool _Changed = false;
        public bool IsChanged
        {
            get
            {
                return this._Changed;
            }
        }

        /// <summary>
        /// Set once a row edit has been processed by TableRowChanged or DataChanged.
        /// </summary>
        private bool _isDirty = false;
        /// <summary>
        /// Created in GetData; DataChanged reads its Expires date, so no row edit may reach
        /// DataChanged before GetData has run.
        /// </summary>
        private TaxstarLicense lic = null;
        private TransactionList tList = null;

        #endregion

        #region Properties

        /// <summary>
        /// Key of the code list passed to CodesHelper.GetCodes for the Code column; an empty value
        /// makes GetData show the error message.
        /// </summary>
        private string _Type = "";
        public string ListType
        {
            get { return this._Type; }
            set { this._Type = value; }
        }

        /// <summary>
        /// Doubles as a re-entry guard: TableRowChanged clears it while writing AmountConverted, so
        /// the RowChanged event raised by that write skips recomputing, and restores it afterwards;
        /// while it is false TableNewRow also skips its defaults.
        /// </summary>
        private bool _isSet = true; // Default to true, allowing new row code to be generated

        private DataTable _OptionList = new DataTable();

        /// <summary>
        /// The grid edits this table directly; the row handlers and SetTotals expect columns ID,
        /// OwnerID, SubOwnerID, IRSCode, IncomeLoss, Currency, Amount, AmountConverted and
        /// ExchangeRate.
        /// </summary>
        private DataTable _DataList = new DataTable();
        public DataTable DataList
        {
            get { return _DataList; }
            set { _DataList = value; }
        }

        /// <summary>
        /// Rows of the "IncomeLoss" code list that feed the colIncomeLoss dropdown.
        /// </summary>
        private DataTable _ValueType = new DataTable();

        /// <summary>
        /// Chooses the column layout in SetDisplayOption; a value matching no case leaves the
        /// layout as declared in XAML.
        /// </summary>
        private string _DisplayOption = "";

        public string DisplayOption
        {
            set
            {
                this._DisplayOption = value;
            }
        }

        private string _Instruction = "";

        public string Instruction
        {
            get
            {
                return _Instruction;
            }
            set
            {
                _Instruction = value;
            }
        }
        
        /// <summary>
        /// GetData copies this into lblHeading once, so setting it after GetData changes nothing on
        /// screen; Instruction is handled the same way.
        /// </summary>
        private string _DialogHeader = "Income/Expense Item"; // Default text

        public string DialogHeader
        {
            get { return _DialogHeader; }
            set { _DialogHeader = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Every constructor only builds the UI and presets fields; nothing is loaded until GetData
        /// runs.
        /// </summary>
        public IncomeDetailDialog()
        {
            InitializeComponent();
        }

        public IncomeDetailDialog(DataTable dt)
        {
            InitializeComponent();

            this._DataList = dt;
        }

        public IncomeDetailDialog(string _OptionType)
        {
            InitializeComponent();

            this._Type = _OptionType;
        }

        public IncomeDetailDialog(DataTable dt, string _OptionType)
        {
            InitializeComponent();

            this._DataList = dt;
            this._Type = _OptionType;
        }
        #endregion

        /// <summary>
        /// Must be called after the properties are set and before the dialog is shown, since it
        /// reads them once to build the screen.
        /// </summary>
        public void GetData()
        {
            if (this._Type == "")
            {
                MessageBox.Show("An error has occurred. Taxstar is unable to locate the option list to display.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                this.Close();
            }

            this.lic = new TaxstarLicense();

            this.lblHeading.Content = this._DialogHeader;
            this.lblInstruction.Content = this._Instruction;

            this._ValueType = CodesHelper.GetCodes("IncomeLoss");

            this._OptionList = CodesHelper.GetCodes(this._Type);
            if (this._OptionList.Rows.Count == 0)
            {
                MessageBox.Show("An error has occurred. Taxstar is unable to locate the option list to display.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                this.Close();
            }

            // Binding to DefaultView makes each dropdown list the rows of its code table.
            this.colCode.ItemsSource = this._OptionList.DefaultView;
            this.colIncomeLoss.ItemsSource = this._ValueType.DefaultView;

            // The layout is applied before the grid receives its rows.
            this.SetDisplayOption();

            //   fetch the existing data

            gridList.ItemsSource = _DataList.DefaultView;
            // The handlers are attached after binding, so rows already in the table never pass
            // through TableNewRow; the totals are then computed once over those rows.
            this.SetTableHandlers(this._DataList);

            this.SetTotals();
        }

        /// <summary>
        /// Hidden columns also get width 1 so they give up their space, letting the Code column
        /// widen to 400. "IncomeExpenseOS" instead shows the currency, rate and converted columns
        /// and narrows Code to 300. "CreditDeduction" and "CreditDeductionOS" keep the XAML layout.
        /// </summary>
        private void SetDisplayOption()
        {
            switch (this._DisplayOption)
            {
                case "IncomeExpense":
                    {
                        this.txtTotalAmountConverted.Visibility = Visibility.Hidden;

                        this.colAmount.Header = "Amount";

                        this.colAmountConverted.Visibility = Visibility.Hidden;
                        this.colAmountConverted.Width = 1;
                        this.colCode.Width = 400;
                        this.colCurrency.Visibility = Visibility.Hidden;
                        this.colCurrency.Width = 1;
                        this.colExchangeRate.Visibility = Visibility.Hidden;
                        this.colExchangeRate.Width = 1;
                        break;
                    }

                // "Expense" and "Distribution" differ only in the Code column header, and both
                // hide the income/loss column.
                case "Expense":
                    {
                        this.txtTotalAmountConverted.Visibility = Visibility.Hidden;

                        this.colIncomeLoss.Visibility = Visibility.Hidden;
                        this.colCode.Header = "Expense Type";
                        this.colAmount.Header = "Amount";

                        this.colAmountConverted.Visibility = Visibility.Hidden;
                        this.colAmountConverted.Width = 1;
                        this.colCode.Width = 400;
                        this.colCurrency.Visibility = Visibility.Hidden;
                        this.colCurrency.Width = 1;
                        this.colExchangeRate.Visibility = Visibility.Hidden;
                        this.colExchangeRate.Width = 1;
                        this.colIncomeLoss.Visibility = Visibility.Hidden;
                        break;
                    }

                case "Distribution":
                    {
                        this.txtTotalAmountConverted.Visibility = Visibility.Hidden;

                        this.colIncomeLoss.Visibility = Visibility.Hidden;
                        this.colCode.Header = "Distribution Type";
                        this.colAmount.Header = "Amount";

                        this.colAmountConverted.Visibility = Visibility.Hidden;
                        this.colAmountConverted.Width = 1;
                        this.colCode.Width = 400;
                        this.colCurrency.Visibility = Visibility.Hidden;
                        this.colCurrency.Width = 1;
                        this.colExchangeRate.Visibility = Visibility.Hidden;
                        this.colExchangeRate.Width = 1;
                        this.colIncomeLoss.Visibility = Visibility.Hidden;
                        break;
                    }

                case "CreditDeduction":
                    {

                        break;
                    }

                case "IncomeExpenseOS":
                    {
                        this.txtTotalAmountConverted.Visibility = Visibility.Visible;
                        
                        this.colAmount.Header = "Amount";

                        this.colAmountConverted.Visibility = Visibility.Visible;
                        this.colCode.Width = 300;
                        this.colCurrency.Visibility = Visibility.Visible;
                        this.colExchangeRate.Visibility = Visibility.Visible;
                        break;
                    }

                case "CreditDeductionOS":
                    {

                        break;
                    }
            }
        }

        #region Event Handlers

        /// <summary>
        /// Writes no data; it records that Save was pressed, disables Save until DataChanged
        /// enables it again, and relabels the close button.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this._Changed = true;
            this.btnSave.IsEnabled = false;
            this.txtBtnClose.Text = "Close";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sums Amount and AmountConverted over every row and shows them with two decimals, so rows
        /// of 10.5 and 4 display "14.50". Both columns must hold non-null decimal values, because
        /// Field&lt;decimal&gt; cannot return null.
        /// </summary>
        private void SetTotals()
        {
            decimal amount = 0;
            decimal converted = 0;

            for (int i = 0; i < this._DataList.Rows.Count; i++)
            {
                amount += this._DataList.Rows[i].Field<decimal>("Amount");
                converted += this._DataList.Rows[i].Field<decimal>("AmountConverted");
            }

            this.txtTotalAmount.Text = amount.ToString("F2");
            // Computed even when the field is hidden, which is the case for every layout except
            // "IncomeExpenseOS".
            this.txtTotalAmountConverted.Text = converted.ToString("F2");
        }

        #endregion

        private void gridList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        #region Table Events

        /// <summary>
        /// Raised when the grid creates a row, before that row joins the table. It fills a new GUID
        /// key and placeholder prompts so the dropdowns start with a visible choice, and wraps any
        /// failure in a TXDataException. The totals call runs before the row is counted.
        /// </summary>
        private void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow dr = e.Row;

            if (this._isSet) // Data is not loaded
            {
                try
                {
                    dr.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    dr.SetField<string>("OwnerID", "");
                    dr.SetField<string>("SubOwnerID", "");
                    dr.SetField<string>("IRSCode", "[Select code]");
                    dr.SetField<string>("IncomeLoss", "[Select type]");
                    dr.SetField<string>("Currency", "");
                    dr.SetField<int>("Amount", 0);
                    dr.SetField<int>("AmountConverted", 0);
                    // A rate of 1 makes AmountConverted equal Amount until the user enters another
                    // rate.
                    dr.SetField<int>("ExchangeRate", 1);
                }
                catch (Exception err)
                {
                    throw new TXDataException(ErrorSeverity.High, err.Source, "IncomeLossDetail new row error", err.Message);
                }
            }

            this.SetTotals();
        }

        /// <summary>
        /// Recomputes AmountConverted as Amount times ExchangeRate, for example 200 × 1.5 = 300. An
        /// unparseable Amount counts as 0 and an unparseable rate counts as 1.
        /// </summary>
        private void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;

            if (this._isSet) // Data is not loaded
            {
                decimal dec;

                if (!decimal.TryParse(dr["Amount"].ToString(), out dec))
                {
                    dec = 0;
                }

                decimal rate;
                if (!decimal.TryParse(dr["ExchangeRate"].ToString(), out rate))
                {
                    rate = 1;
                }

                // Without this, the SetField below would raise RowChanged again and re-enter this
                // block.
                this._isSet = false; // Block Event creation

                try
                {
                    dr.SetField<decimal>("AmountConverted", (dec * rate));
                }
                catch (Exception err)
                {
                    throw new TXDataException(ErrorSeverity.High, err.Source, "IncomeLossDetail changed row error", err.Message);
                }

                this._isSet = true; // Unblock Event creation
                this._isDirty = true;
                // Called only after _isSet is restored, because DataChanged returns at once while
                // it is false.
                this.DataChanged();
            }

            this.SetTotals();
        }

        /// <summary>
        /// Enables Save and relabels Close as "Cancel" only when the license's Expires date is
        /// today or later; otherwise the edit stays in the table but Save stays disabled.
        /// </summary>
        private void DataChanged()
        {
            if (!this._isSet)
            {
                return;
            }

            if (this.lic.Expires >= DateTime.Today.Date)
            {
                this._isDirty = true;

                this.btnSave.IsEnabled = true;
                this.txtBtnClose.Text = "Cancel";
            }
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        #region END Event Handlers

        /// <summary>
        /// Each call adds another subscription, so calling GetData twice on the same table would
        /// run each handler twice per event.
        /// </summary>
        private void SetTableHandlers(DataTable dt)
        {
            dt.RowChanged += new DataRowChangeEventHandler(TableRowChanged);
            dt.TableNewRow += new DataTableNewRowEventHandler(TableNewRow);
        }

        /// <summary>
        /// Removing with a new delegate works because delegates with the same target and method
        /// compare equal.
        /// </summary>
        private void UnsetOtherExpensesTableHandlers(DataTable dt)
        {
            dt.RowChanged -= new DataRowChangeEventHandler(TableRowChanged);
            dt.TableNewRow -= new DataTableNewRowEventHandler(TableNewRow);
        }

        #endregion


    }
}
