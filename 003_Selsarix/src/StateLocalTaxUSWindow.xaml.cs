/*
 * Drives a WPF window where the user edits state and local tax entries for one profile data
 * record: state, employer ID, locality, and wage and tax amounts. Stored transaction rows with
 * generic Text1–3 and Value1–4 columns are loaded for SubOwnerID into _dtTaxes, copied into the
 * screen table _dtList with named columns, and that table is bound to the grid. On save, screen
 * rows are copied back by ID, new ones are appended, and the storage table is saved. Row events on
 * the screen table keep the totals current. Once loading has finished and the license has not
 * expired, they also mark the data dirty and enable Save and Cancel. GetData must run after
 * OwnerID and SubOwnerID are set and before any editing, since it reads the license and builds the
 * tables the handlers use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Selsarix;
using System.Windows.Threading;
using GalvaRo.Framework.Library;
using System.Data;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for StateLocalTaxUSWindow.xaml
    /// This screen alows the user to add entries to the Taxes list for Profile data for State and Local Tax
    /// 
    /// </summary>
    public partial class StateLocalTaxUSWindow : Window
    {
        #region Properties and variables
        /// <summary>
        /// Written as ProfileID on rows that are new to storage; GetData does nothing while it is
        /// empty.
        /// </summary>
        private string _OwnerID = "";
        public string OwnerID
        {
            get { return _OwnerID; }
            set { _OwnerID = value; }
        }
        /// <summary>
        /// Used to load the stored transaction list and written as ProfileDataID on new storage
        /// rows; GetData does nothing while it is empty.
        /// </summary>
        private string _SubOwnerID = "";
        public string SubOwnerID
        {
            get { return _SubOwnerID; }
            set { _SubOwnerID = value; }
        }
        /// <summary>
        /// Storage-format table with generic Text1 to Text3 and Value1 to Value4 columns; GetData
        /// replaces whatever the constructor was given with the list loaded for SubOwnerID, and
        /// SaveData writes screen edits back into it before saving.
        /// </summary>
        private DataTable _dtTaxes;
        public DataTable dtTaxes
        {
            get { return _dtTaxes; }
            set { _dtTaxes = value; }
        }
        private int _countTaxes;
        public int CountTaxes
        {
            get { return _countTaxes; }
            set { _countTaxes = value; }
        }
        /// <summary>
        /// Sum of StateTaxes and LocalTaxes over the screen rows, recomputed by SetTotals.
        /// </summary>
        private decimal _sumTaxes;
        public decimal SumTaxes
        {
            get { return _sumTaxes; }
            set { _sumTaxes = value; }
        }
        /// <summary>
        /// Becomes true after a successful save and is not reset anywhere in this class.
        /// </summary>
        private bool _isUpdated;
        public bool IsUpdated
        {
            get { return _isUpdated; }
            set { _isUpdated = value; }
        }
        /// <summary>
        /// False while GetData is loading, so new rows keep their loaded values instead of fresh
        /// defaults and row changes do not count as user edits; true once loading ends.
        /// </summary>
        private bool _isSet;
        /// <summary>
        /// True after a user edit while the license is current; SaveData only writes when it is
        /// set, and Save or Cancel clear it.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Assigned only in GetData; its Expires date gates saving and dirty-marking, so GetData
        /// must run before any edit or save handler.
        /// </summary>
        TaxstarLicense lic;

        // private table for operation
        DataTable _dtStates;

        // private table for operation
        DataTable _dtList;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public StateLocalTaxUSWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Constructor which provides table for operation       
        /// </summary>
        /// <param name="_TaxesTable">Table to manipulate</param>
        public StateLocalTaxUSWindow(DataTable _TaxesTable)
        {
            InitializeComponent();
            // Kept only until GetData, which reloads the list from storage and replaces it.
            _dtTaxes = _TaxesTable;
        }
        /// <summary>
        /// Method to get data for screen display
        /// </summary>
        public void GetData()
        {
            // Without both IDs there is nothing to load, so the grid stays unbound and the license
            // unread.
            if (_OwnerID == "" | _SubOwnerID == "") { return; }


            // get license
            lic = new TaxstarLicense();
            // Read fresh on every call, including the reload done by Cancel.
            lic.ReadLicense();

            // Cleared before any table is built, so the TableNewRow and RowChanged events raised
            // while filling the screen table neither overwrite loaded fields nor enable Save.
            _isSet = false;
            // try to get the database table into the datatable          
            try
            {
                //get a list of states
                _dtStates = CodesHelper.GetCodes("StatesUS");
                int count = _dtStates.Rows.Count;
                // The state codes feed the drop-down column of the grid.
                this.colState.ItemsSource = _dtStates.DefaultView;

                // create empty temp table for operation
                _dtList = this.GetEmptyTable();

                // check if there is any stored data
                _dtTaxes = TransactionDataHelper.GetTransactionList(_SubOwnerID);
                // Stored rows are copied into the screen table; with none, a fresh empty table is
                // built, which gets its own row handlers from GetEmptyTable.
                if (_dtTaxes.Rows.Count > 0)
                {
                    ConvertTransactionsToTable();
                }
                else
                {
                    _dtList = this.GetEmptyTable();
                }

                // bind the table to the grid
                gridList.ItemsSource = _dtList.DefaultView;
            }
            catch (Exception e)
            {
                // Any load failure is rethrown as a TXDataException carrying the original source
                // and message.
                throw new TXDataException(ErrorSeverity.Unknown, e.Source, "TaxesWindow getdata error", e.Message);
            }

            // set totals
            DoTotals();

            // fix button status depending if there is any data
            // pass screen level buttons

            btnCancel.IsEnabled = false;
            // Right after a load nothing is pending, so only Close is enabled; edits turn Save and
            // Cancel back on.
            btnClose.IsEnabled = true;

            btnSave.IsEnabled = false;

            // Set last, so only changes made after loading count as edits and rows the user adds
            // get a GUID ID.
            _isSet = true;
        }
        /// <summary>
        /// Calculate totals
        /// </summary>
        public void DoTotals()
        {
            // Public entry point for recomputing SumTaxes; it only delegates to SetTotals.
            SetTotals();
        }
        /// <summary>
        /// Close window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Selection changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Save changes if there are any
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving requires a license whose Expires date is today or later and a completed load;
            // otherwise the click does nothing.
            if (lic.Expires >= DateTime.Today.Date && _isSet)
            {
                try
                {
                    // Errors from SaveData, already wrapped as TXDataException, are shown in a
                    // message box instead of propagating out of the click handler.
                    SaveData();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred saving the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Method to save data
        /// </summary>
        public void SaveData()
        {
            // Becomes true when any storage row is marked Del, which triggers a reload after the
            // save.
            bool reload = false;
            try
            {
                // A clean or still-loading window skips saving entirely, leaving flags and buttons
                // unchanged.
                if (_isDirty && _isSet)
                {                 
                    // set global variable
                    ConvertTransactionsFromTable();
                    // Screen edits are copied into _dtTaxes first; the flags below are only reset
                    // when the save call reports success, so a false result keeps Save enabled for
                    // another try.
                    if (TransactionDataHelper.SaveProfileDataTransaction(_dtTaxes))
                    {
                        // The check calls Equals on the boxed field value, so a DBNull Del counts
                        // as not deleted.
                        for (int i = 0; i < _dtTaxes.Rows.Count; i++)
                        {
                            if (_dtTaxes.Rows[i]["Del"].Equals(true))
                            {
                                
                                reload = true;
                            }
                        }
                        // Rebuilds the screen table from the list storage returns after the save,
                        // and rebinds the grid to it.
                        if (reload)
                        {                           
                            // refresh values and re-bind
                            _dtTaxes = TransactionDataHelper.GetTransactionList(_SubOwnerID);
                            ConvertTransactionsToTable();
                            gridList.ItemsSource = _dtList.DefaultView;
                        }
                        // These resets come after the reload because the rows re-added during it
                        // raise RowChanged, which with _isSet true would otherwise leave Save and
                        // Cancel enabled and the window dirty.
                        btnSave.IsEnabled = false;
                        btnCancel.IsEnabled = false;
                        _isUpdated = true;
                        _isDirty = false;
                    }                 
                }
            }
            catch (Exception e)
            {
                // Failures from conversion or saving are rethrown as TXDataException for the click
                // handler to report.
                throw new TXDataException(ErrorSeverity.Unknown, e.Source, "Allowances savedata error", e.Message);
            }
        }
        /// <summary>
        /// Table row changed event. small maintenance , enablement of buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Row changes only count as edits after loading and while the license is current;
            // totals are recomputed either way, so the sum follows every change, including loads.
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
                DataChanged();
            }

            // set totals
            SetTotals();

        }
        /// <summary>
        /// Event responder for Cancel button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Discards unsaved edits by reloading everything from storage through GetData.
            try
            {
                // reload all info from disk to re-build
                GetData();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // These resets run even if the reload failed, so the window ends not dirty with Save
            // and Cancel off.
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            _isDirty = false;
        }
        /// <summary>
        /// Event responder for general TextChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing in a text box wired to this handler marks the window dirty, subject to the
            // license check in DataChanged.
            DataChanged();
        }
        /// <summary>
        /// Set flags after data changed
        /// </summary>
        private void DataChanged()
        {
            // With an expired license edits are not tracked, so Save stays disabled and SaveData
            // would skip.
            if (lic.Expires >= DateTime.Today.Date)
            {
                _isDirty = true;
                btnCancel.IsEnabled = true;
                btnSave.IsEnabled = true;
            }
        }
        /// <summary>
        /// Selection changed in grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Method to build table structure.
        /// </summary>
        /// <returns></returns>
        private DataTable GetEmptyTable()
        {
            // Screen table layout: ID and Del bookkeeping columns, three text columns and four
            // decimal amount columns, named for what they hold rather than the generic storage
            // names.
            DataTable dtTaxes = new DataTable("Data");

            // create columns
            DataColumn dcID = new DataColumn("ID", System.Type.GetType("System.String"));
            // Because ID is the primary key, rows the user adds rely on TableNewRow giving each a
            // GUID, while loaded rows copy their stored ID.
            dcID.DefaultValue = "1";
            dtTaxes.Columns.Add(dcID);

            // Defaults to false so new rows are not marked for deletion; SaveData reloads after
            // saving when any row has it set.
            DataColumn dcDel = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            dcDel.DefaultValue = false;
            dtTaxes.Columns.Add(dcDel);

            // create columns
            DataColumn dcState = new DataColumn("State", System.Type.GetType("System.String"));
            dtTaxes.Columns.Add(dcState);

            // create columns
            DataColumn dcEmployerID = new DataColumn("EmployerID", System.Type.GetType("System.String"));
            dtTaxes.Columns.Add(dcEmployerID);

            // create columns
            DataColumn dcLocalityName = new DataColumn("LocalityName", System.Type.GetType("System.String"));
            dtTaxes.Columns.Add(dcLocalityName);

            // create columns
            DataColumn dcStateWages = new DataColumn("StateWages", System.Type.GetType("System.Decimal"));
            dtTaxes.Columns.Add(dcStateWages);

            // create columns
            DataColumn dcStateTaxes = new DataColumn("StateTaxes", System.Type.GetType("System.Decimal"));
            dtTaxes.Columns.Add(dcStateTaxes);

            // create columns
            DataColumn dcLocalWages = new DataColumn("LocalWages", System.Type.GetType("System.Decimal"));
            dtTaxes.Columns.Add(dcLocalWages);

            // create columns
            DataColumn dcLocalTaxes = new DataColumn("LocalTaxes", System.Type.GetType("System.Decimal"));
            dtTaxes.Columns.Add(dcLocalTaxes);

            // set primary key
            DataColumn[] key = new DataColumn[1];
            // The key on ID makes adding a row with an ID already in the table throw.
            key[0] = dtTaxes.Columns["ID"];
            dtTaxes.PrimaryKey = key;

            // Every screen table built here gets the handlers, including the one rebuilt in
            // GetData, so totals and dirty tracking follow whichever table is bound.
            this.SetTableHandlers(dtTaxes);
            return dtTaxes;
        }
        /// <summary>
        /// Method to bind handlers to datatable
        /// </summary>
        /// <param name="dt">datatable to handle</param>
        private void SetTableHandlers(DataTable dt)
        {
            // RowChanged drives totals and dirty tracking; TableNewRow fills defaults for rows
            // added after loading.
            dt.RowChanged += new DataRowChangeEventHandler(this.MyTableRowChanged);
            dt.TableNewRow += new DataTableNewRowEventHandler(this.TableNewRow);
        }
        /// <summary>
        /// Event handler for new row table
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            // Raised by NewRow before the row joins the table, including for the rows created in
            // ConvertTransactionsToTable.
            DataRow row = e.Row;

            // During loading the row is left alone; after loading, when the converter is the one
            // creating the row, as on the reload after a save, its SetField calls overwrite the
            // defaults set here.
            if (_isSet)
            {
                try
                {
                    // A new GUID keeps each added row unique under the ID primary key and lets
                    // ConvertTransactionsFromTable treat it as a new storage row, since no stored
                    // row carries that ID.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<string>("State", "");
                    row.SetField<string>("EmployerID", "");
                    row.SetField<string>("LocalityName", "");
                    row.SetField<int>("StateWages", 0);
                    row.SetField<int>("StateTaxes", 0);
                    row.SetField<int>("LocalWages", 0);
                    row.SetField<int>("LocalTaxes", 0);          
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.System, ex.Source, "StateLocalTaxes new row error", ex.Message);
                }
            }

            // set totals
            SetTotals();

        }
        /// <summary>
        /// Method to set totals
        /// </summary>
        private void SetTotals()
        {
            // Totals are rebuilt from scratch on each call rather than adjusted by the change.
            _sumTaxes = 0;
            _countTaxes = 0;

            // go through grid and get sums of key items for "footer" display
            int i;
            decimal val;
            

            // Rows marked Del are still counted, and a DBNull field becomes an empty string that
            // fails to parse and adds 0. For example, StateTaxes 120.50 and LocalTaxes 30 in one
            // row plus StateTaxes 10 and an empty LocalTaxes in another give 160.50.
            for (i = 0; i < _dtList.Rows.Count; i++)
            {

                //add state
                if (!Decimal.TryParse(_dtList.Rows[i]["StateTaxes"].ToString(), out val)) { val = 0; }
                    _sumTaxes = _sumTaxes + val;

                //add local
                if (!Decimal.TryParse(_dtList.Rows[i]["LocalTaxes"].ToString(), out val)) { val = 0; }
                    _sumTaxes = _sumTaxes + val;

                
            }
        }

        /// <summary>
        /// Method to convert from storage data to screen table
        /// </summary>
        private void ConvertTransactionsToTable()
        {
            // Clearing keeps the same table object, so the handlers attached in GetEmptyTable stay
            // in place.
            _dtList.Clear();
            if (_dtTaxes.Rows.Count > 0)
            {
                for (int i = 0; i < _dtTaxes.Rows.Count; i++)
                {
                    // NewRow raises TableNewRow, so after loading the row briefly gets a GUID and
                    // defaults before the stored values below replace them.
                    DataRow row = _dtList.NewRow();
                    row.SetField<string>("ID", _dtTaxes.Rows[i].Field<string>("ID"));
                    // Text fields are stored encoded and decoded here for display;
                    // ConvertTransactionsFromTable passes them through EncodeString on the way
                    // back.
                    row.SetField<string>("State", DataHelper.DecodeString(_dtTaxes.Rows[i].Field<string>("Text1")));
                    row.SetField<string>("EmployerID", DataHelper.DecodeString(_dtTaxes.Rows[i].Field<string>("Text2")));
                    row.SetField<string>("LocalityName", DataHelper.DecodeString(_dtTaxes.Rows[i].Field<string>("Text3")));               
                    row.SetField<decimal>("StateWages", _dtTaxes.Rows[i].Field<Decimal>("Value1"));
                    row.SetField<decimal>("StateTaxes", _dtTaxes.Rows[i].Field<Decimal>("Value2"));
                    row.SetField<decimal>("LocalWages", _dtTaxes.Rows[i].Field<Decimal>("Value3"));
                    row.SetField<decimal>("LocalTaxes", _dtTaxes.Rows[i].Field<Decimal>("Value4"));
                    // Adding raises RowChanged, which recomputes totals once per row.
                    _dtList.Rows.Add(row);
                }
            }
        }
        /// <summary>
        /// Method to convert from the table structure to data storage structure
        /// </summary>
        private void ConvertTransactionsFromTable()
        {
            // An empty screen table leaves _dtTaxes untouched.
            if (_dtList.Rows.Count > 0)
            {
                int fx = 0;
                for (int i = 0; i < _dtList.Rows.Count; i++)
                {
                    // Linear search for the storage row with the same ID; when none matches, fx
                    // ends equal to the row count. For example, with two stored rows and a third
                    // grid row carrying a fresh GUID, fx reaches 2 and that row is appended below.
                    for (fx = 0; fx < _dtTaxes.Rows.Count; fx++)
                    {
                        if (_dtTaxes.Rows[fx].Field<string>("ID") == _dtList.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }
                    // Matched rows are updated in place, including their Del flag, so deletions
                    // reach storage as flagged rows rather than removed ones.
                    if (fx < _dtTaxes.Rows.Count)
                    {
                        _dtTaxes.Rows[fx].SetField<string>("Text1", DataHelper.EncodeString(_dtList.Rows[i].Field<string>("State")));
                        _dtTaxes.Rows[fx].SetField<string>("Text2", DataHelper.EncodeString(_dtList.Rows[i].Field<string>("EmployerID")));
                        _dtTaxes.Rows[fx].SetField<string>("Text3", DataHelper.EncodeString(_dtList.Rows[i].Field<string>("LocalityName")));
                        _dtTaxes.Rows[fx].SetField<decimal>("Value1", _dtList.Rows[i].Field<Decimal>("StateWages"));
                        _dtTaxes.Rows[fx].SetField<decimal>("Value2", _dtList.Rows[i].Field<Decimal>("StateTaxes"));
                        _dtTaxes.Rows[fx].SetField<decimal>("Value3", _dtList.Rows[i].Field<Decimal>("LocalWages"));
                        _dtTaxes.Rows[fx].SetField<decimal>("Value4", _dtList.Rows[i].Field<Decimal>("LocalTaxes"));
                        _dtTaxes.Rows[fx].SetField<bool>("Del", _dtList.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // Rows storage has not seen get their structure from the transaction
                        // helper and are tied to this record through ProfileDataID and ProfileID.
                        DataRow row = TransactionDataHelper.NewTransactionRow(_dtTaxes);

                        row.SetField<string>("ID", _dtList.Rows[i].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _SubOwnerID);
                        row.SetField<string>("ProfileID", _OwnerID);
                        row.SetField<string>("Text1", DataHelper.EncodeString(_dtList.Rows[i].Field<string>("State")));
                        row.SetField<string>("Text2", DataHelper.EncodeString(_dtList.Rows[i].Field<string>("EmployerID")));
                        row.SetField<string>("Text3", DataHelper.EncodeString(_dtList.Rows[i].Field<string>("LocalityName")));
                        row.SetField<decimal>("Value1", _dtList.Rows[i].Field<Decimal>("StateWages"));
                        row.SetField<decimal>("Value2", _dtList.Rows[i].Field<Decimal>("StateTaxes"));
                        row.SetField<decimal>("Value3", _dtList.Rows[i].Field<Decimal>("LocalWages"));
                        row.SetField<decimal>("Value4", _dtList.Rows[i].Field<Decimal>("LocalTaxes"));
                        row.SetField<bool>("Del", _dtList.Rows[i].Field<bool>("Del"));
                        _dtTaxes.Rows.Add(row);
                    }
                }
            }
        }
    }
}
