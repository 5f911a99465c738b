/*
 * Keeps a worksheet of dividend income lines and moves them between three forms: the transaction
 * rows in tList.rmList, the editable _ItemTable grid built by GetEmptyTable, and XML Item
 * elements. Each line holds a date, a description, an unfranked dividend, a franked dividend, a
 * franking credit and tax withheld. ConvertTransactionsToTable and ConvertTransactionsFromTable
 * copy rows between rmList and the grid, matching on ID, with Value1 to Value4 carrying the four
 * amounts and Date held as yyyyMMdd text. SetRowValues reads back the Item markup that the Write,
 * Compile and Export methods emit, while TX15Import appends one rmList row from XML with different
 * element names. SetTotals sums each amount column and scales the sums by the Ownership
 * percentage, and PrintToPdf lays out the rows and both sets of totals, so totals must be
 * recomputed before printing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.Data.SqlServerCe;

using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Fields;

using GalvaRo.Framework.Library;


namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Work paper built on TableItemBase, which supplies the inherited _ItemTable, tList, _Item,
    /// _Profile, _ProfileID, _isDirty, _isSet and the hooks overridden here.
    /// </summary>
    class ShareIncome : TableItemBase
    {
        #region Local Variable Declarations

        /// <summary>
        /// Column sums over every row of _ItemTable. Each SetTotals call rebuilds them from zero,
        /// and they keep their old values between an edit and the next call.
        /// </summary>
        private decimal _TotalUnfrankedDividend = new decimal(0);
        private decimal _TotalTax = new decimal(0);
        private decimal _TotalFrankedDividend = new decimal(0);
        private decimal _TotalFrankingCredit = new decimal(0);
        /// <summary>
        /// The same four sums multiplied by _Ownership and divided by 100. Only SetTotals writes
        /// them.
        /// </summary>
        private decimal _ShareTotalUnfrankedDividend = new decimal(0);
        private decimal _ShareTotalTax = new decimal(0);
        private decimal _ShareTotalFrankedDividend = new decimal(0);
        private decimal _ShareTotalFrankingCredit = new decimal(0);
        /// <summary>
        /// Percentage of the income that belongs to this profile. At 100 the Share figures equal
        /// the plain totals.
        /// </summary>
        private decimal _Ownership = new decimal(100);

        #endregion
        #region Property_Accessors
 
        public decimal TotalUnfrankedDividend { get { return _TotalUnfrankedDividend; } }
        public decimal TotalTax { get { return _TotalTax; } }
        public decimal TotalFrankedDividend { get { return _TotalFrankedDividend; } }
        public decimal TotalFrankingCredit { get { return _TotalFrankingCredit; } }
    

        public decimal ShareTotalUnfrankedDividend { get { return _ShareTotalUnfrankedDividend; } }
        public decimal ShareTotalTax { get { return _ShareTotalTax; } }
        public decimal ShareTotalFrankedDividend { get { return _ShareTotalFrankedDividend; } }
        public decimal ShareTotalFrankingCredit { get { return _ShareTotalFrankingCredit; } }
        /// <summary>
        /// Setting the value marks the item dirty but leaves the totals as they were. Call DoTotals
        /// to bring the Share figures in line. Example: with Ownership 25 and a total franked
        /// dividend of 800, the Share franked figure becomes 800 * 25 / 100 = 200 after
        /// recomputing.
        /// </summary>
        public decimal Ownership { get { return _Ownership; } set { _Ownership = value; _isDirty = true; } }
 
        #endregion    
        #region Constructor

        /// <summary>
        /// Both constructors only set the work paper type. All other setup is left to the base
        /// constructors.
        /// </summary>
        public ShareIncome(string strProfileID): base(strProfileID)
        {
            _WorkpaperType = "Share Income";
        }

        public ShareIncome(string strProfileID, string strDisplayName) : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Share Income";
        }

        #endregion
        #region Local Methods

        // 3. METHODS
        #region Update Methods

        // 3.1 Update Datatable from List: MANDATORY
        protected override void ConvertTransactionsToTable()
        {
            // Rebuilds the grid from scratch, so rows that are gone from rmList do not linger.
            // Each rmList row becomes one grid row. Value1 to Value4 map to unfranked, franked,
            // franking credit and tax withheld, in that order. ConvertTransactionsFromTable and
            // TX15Import use the same mapping in reverse.
            _ItemTable.Clear();
            DataRow row;
            int idx;
            int ix = 0;
            int ixe = 0;
            int ixy = 0;

            if (tList.rmList.Rows.Count > 0)
            {
                for (ix = 0; ix < tList.rmList.Rows.Count; ix++)
                {
                    row = _ItemTable.NewRow();
                    row.SetField<string>("ID", tList.rmList.Rows[ix].Field<string>("ID"));
                    row.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[ix].Field<string>("Text1")));
                    row.SetField<decimal>("UnfrankedDividend", tList.rmList.Rows[ix].Field<decimal>("Value1"));
                    row.SetField<decimal>("FrankedDividend", tList.rmList.Rows[ix].Field<decimal>("Value2"));
                    row.SetField<decimal>("FrankingCredit", tList.rmList.Rows[ix].Field<decimal>("Value3"));
                    row.SetField<decimal>("TaxWithheld", tList.rmList.Rows[ix].Field<decimal>("Value4"));
                    // Dates are stored as eight-character yyyyMMdd text. A null value, or text of
                    // any other length, falls back to today's date rather than the profile start
                    // date.
                    if (tList.rmList.Rows[ix].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[ix].Field<string>("Date");
                        if (strDate.Length == 8)
                        {
                            // The year comes from characters 0 to 3, the month from 4 and 5, and
                            // the day from 6 and 7. The parts go straight into the DateTime
                            // constructor, which throws ArgumentOutOfRangeException if they do not
                            // form a real calendar date.
                            int.TryParse(strDate.Substring(0, 4), out ixy);
                            int.TryParse(strDate.Substring(4, 2), out ixe);
                            int.TryParse(strDate.Substring(6, 2), out idx);
                            row.SetField<DateTime>("DateCreated", new DateTime(ixy, ixe, idx));
                        }
                        else
                        {
                            row.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        row.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                    }
                    // Rows.Add enforces the ID primary key set in GetEmptyTable. Two rmList rows
                    // with the same ID therefore make this throw a ConstraintException.
                    _ItemTable.Rows.Add(row);
                }
            }
        }

        // 3.2 Update List from Datatable: MANDATORY
        protected override void ConvertTransactionsFromTable()
        {
            // The base version runs first. The loop below then merges every grid row into rmList
            // by ID, updating a matching row or inserting a new one.
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                int ix = 0;
                for (int ixx = 0; ixx < _ItemTable.Rows.Count; ixx++)
                {
                    // Linear search for the rmList row with the same ID. When there is no match,
                    // ix ends equal to the row count, which selects the insert branch. The cost
                    // grows as grid rows times list rows.
                    ix = 0;
                    while (ix < tList.rmList.Rows.Count)
                    {
                        if (tList.rmList.Rows[ix].Field<string>("ID") == _ItemTable.Rows[ixx].Field<string>("ID")) break;
                        ix++;
                    }
                    if (ix < tList.rmList.Rows.Count)
                    {
                        // For an existing row, this overwrites the date (back in yyyyMMdd, the
                        // form ConvertTransactionsToTable parses), the encoded description, the
                        // four amounts and the Del flag. ProfileID and ProfileDataID keep their
                        // stored values.
                        tList.rmList.Rows[ix].SetField<string>("Date", _ItemTable.Rows[ixx].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[ix].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[ixx].Field<string>("Description")));
                        tList.rmList.Rows[ix].SetField<decimal>("Value1", _ItemTable.Rows[ixx].Field<decimal>("UnfrankedDividend"));
                        tList.rmList.Rows[ix].SetField<decimal>("Value2", _ItemTable.Rows[ixx].Field<decimal>("FrankedDividend"));
                        tList.rmList.Rows[ix].SetField<decimal>("Value3", _ItemTable.Rows[ixx].Field<decimal>("FrankingCredit"));
                        tList.rmList.Rows[ix].SetField<decimal>("Value4", _ItemTable.Rows[ixx].Field<decimal>("TaxWithheld"));
                        tList.rmList.Rows[ix].SetField<bool>("Del", _ItemTable.Rows[ixx].Field<bool>("Del"));
                    }
                    else
                    {
                        // When no row matches, a fresh transaction row is linked to this item
                        // through ProfileDataID and to the profile through ProfileID. It carries
                        // the grid row's own ID, so the next merge finds and updates it instead of
                        // adding another.
                        DataRow newRow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        newRow.SetField<string>("ID", _ItemTable.Rows[ixx].Field<string>("ID"));
                        newRow.SetField<string>("ProfileDataID", _Item.ID);
                        newRow.SetField<string>("ProfileID", _ProfileID);
                        newRow.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[ixx].Field<string>("Description")));
                        newRow.SetField<string>("Date", _ItemTable.Rows[ixx].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        newRow.SetField<decimal>("Value1", _ItemTable.Rows[ixx].Field<decimal>("UnfrankedDividend"));
                        newRow.SetField<decimal>("Value2", _ItemTable.Rows[ixx].Field<decimal>("FrankedDividend"));
                        newRow.SetField<decimal>("Value3", _ItemTable.Rows[ixx].Field<decimal>("FrankingCredit"));
                        newRow.SetField<decimal>("Value4", _ItemTable.Rows[ixx].Field<decimal>("TaxWithheld"));
                        newRow.SetField<bool>("Del", _ItemTable.Rows[ixx].Field<bool>("Del"));
                        tList.rmList.Rows.Add(newRow);
                    }
                }
            }
        }

        // 3.3 Update Datatable Row from List Row: OPTIONAL
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            // Fills one grid column from one element of the local Item markup. The node names
            // match the elements written by WriteLocalXMLRow, CompileLocalXMLRow and
            // ExportLocalXML. Any other name falls through the switch and returns the row
            // unchanged.
            DateTime idx = _Profile.StartDate;
            decimal ix = new decimal(0);
            decimal ixa = new decimal(0);
            decimal ixe = new decimal(0);
            decimal ixy = new decimal(0);

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    // DateCreated was written with DateTime.ToString in the current culture, and
                    // TryParse reads it back in the current culture. Text that does not parse,
                    // including an empty element, becomes the profile start date.
                    if (!DateTime.TryParse(strNodeValue, out idx))
                    {
                        row["DateCreated"] = _Profile.StartDate;
                    }
                    else
                    {
                        row["DateCreated"] = idx;
                    }
                    break;
                case "Description":
                    // Reverses the EncodeString applied when the description was written.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "FrankedDividend":
                    // Each amount has its own out variable. Text that does not parse as a decimal,
                    // including an empty element, stores 0. Example: "1,250.50" parses to 1250.50
                    // in a culture that uses a comma as the group separator, while "n/a" stores 0.
                    if (!decimal.TryParse(strNodeValue, out ix))
                    {
                        row["FrankedDividend"] = 0;
                    }
                    else
                    {
                        row["FrankedDividend"] = ix;
                    }
                    break;
                case "UnfrankedDividend":
                    if (!decimal.TryParse(strNodeValue, out ixa))
                    {
                        row["UnfrankedDividend"] = 0;
                    }
                    else
                    {
                        row["UnfrankedDividend"] = ixa;
                    }
                    break;
                case "FrankingCredit":
                    if (!decimal.TryParse(strNodeValue, out ixe))
                    {
                        row["FrankingCredit"] = 0;
                    }
                    else
                    {
                        row["FrankingCredit"] = ixe;
                    }
                    break;
                case "TaxWithheld":
                    if (!decimal.TryParse(strNodeValue, out ixy))
                    {
                        row["TaxWithheld"] = 0;
                    }
                    else
                    {
                        row["TaxWithheld"] = ixy;
                    }
                    break;
            }
            return row;
        }

        #endregion

        #region Datatable Methods

        protected override DataTable GetEmptyTable()
        {
            // Defines the grid schema that every other method here depends on. The column names
            // are the literal strings used in each lookup, so renaming a column means changing
            // every one of those strings.
            DataTable returnTable = new DataTable("Data");
            
            DataColumn column = new DataColumn("ID", System.Type.GetType("System.String"));
            // The default ID of "1" applies only to rows whose ID is never set. Because ID is the
            // primary key, a second such row added to the table would clash with the first.
            column.DefaultValue = "1";
            returnTable.Columns.Add(column);

            column = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            // Del defaults to false, and ConvertTransactionsFromTable carries it to rmList.
            // SetTotals and PrintToPdf do not read it.
            column.DefaultValue = false;
            returnTable.Columns.Add(column);

            // DateCreated has no default, so it stays DBNull until something sets it.
            column = new DataColumn("DateCreated", typeof(DateTime));
            returnTable.Columns.Add(column);

            column = new DataColumn("Description", System.Type.GetType("System.String"));
            returnTable.Columns.Add(column);

            column = new DataColumn("UnfrankedDividend", System.Type.GetType("System.Decimal"));
            returnTable.Columns.Add(column);

            column = new DataColumn("FrankedDividend", System.Type.GetType("System.Decimal"));
            returnTable.Columns.Add(column);

            column = new DataColumn("FrankingCredit", System.Type.GetType("System.Decimal"));
            returnTable.Columns.Add(column);

            column = new DataColumn("TaxWithheld", System.Type.GetType("System.Decimal"));
            returnTable.Columns.Add(column);

            DataColumn[] keyColumns = new DataColumn[1];
            keyColumns[0] = returnTable.Columns["ID"];
            // With ID as the single key column, duplicate IDs are rejected when a row is added.
            returnTable.PrimaryKey = keyColumns;

            // Attaches the base class's table handlers before the table is handed back.
            SetTableHandlers(returnTable);

            return returnTable;
        }

        #endregion
        #region Local Xml Methods

        // 3.6 Write Datatable Row to Local Xml Markup: MANDATORY
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            // Emits one Item element. CompileLocalXMLRow and ExportLocalXML use the same child
            // names and order, and SetRowValues reads them back by name. Any failure, such as a
            // missing column, is rethrown as a severe TXDataException carrying the original
            // message.
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // DateTime.ToString uses the current culture, matching the DateTime.TryParse in
                // SetRowValues. A DBNull date writes an empty string, which reads back as the
                // profile start date.
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("FrankedDividend", row["FrankedDividend"].ToString());
                xwriter.WriteElementString("UnfrankedDividend", row["UnfrankedDividend"].ToString());
                xwriter.WriteElementString("FrankingCredit", row["FrankingCredit"].ToString());
                xwriter.WriteElementString("TaxWithheld", row["TaxWithheld"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ShareIncome XML compile argument error", ex.Message);
            }
        }

        // 3.7 Compile Datatable Row into Local Xml Markup: MANDATORY
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            // Writes the same markup as WriteLocalXMLRow, but to a general XmlWriter, and returns
            // the writer so calls can be chained.
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("FrankedDividend", row["FrankedDividend"].ToString());
                xwriter.WriteElementString("UnfrankedDividend", row["UnfrankedDividend"].ToString());
                xwriter.WriteElementString("FrankingCredit", row["FrankingCredit"].ToString());
                xwriter.WriteElementString("TaxWithheld", row["TaxWithheld"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ShareIncome XML compile argument error", ex.Message);
            }
        }

        // 3.8 Compile List of Local Structs into Local Xml Markup: MANDATORY
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                // The foreach casts each entry to ShareIncomeStruct. Any other object in the list
                // throws InvalidCastException, which is wrapped like every other failure here.
                foreach (ShareIncomeStruct incomeStruct in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // Every call writes a new GUID for each item, so compiling the same list twice
                    // gives different IDs. The struct's string fields are written as they are, and
                    // only the description is encoded.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("DateCreated", incomeStruct.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(incomeStruct.Description));
                    xwriter.WriteElementString("FrankedDividend", incomeStruct.FrankedDividend);
                    xwriter.WriteElementString("UnfrankedDividend", incomeStruct.UnfrankedDividend);
                    xwriter.WriteElementString("FrankingCredit", incomeStruct.FrankingCredit);
                    xwriter.WriteElementString("TaxWithheld", incomeStruct.TaxWithheld);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ShareIncome XML compile argument error", ex.Message);
            }
        }

        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // An empty grid writes nothing at all, not even an empty Share_Income element, so
                // a reader must treat a missing element as no rows.
                if (_ItemTable.Rows.Count > 0)
                {
                    // Wraps every item in a single Share_Income element. Each Item has the same
                    // layout as in WriteLocalXMLRow.
                    xwriter.WriteStartElement("Share_Income");
                    for (int ix = 0; ix < _ItemTable.Rows.Count; ix++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[ix]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[ix]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[ix]["Description"].ToString()));
                        xwriter.WriteElementString("FrankedDividend", _ItemTable.Rows[ix]["FrankedDividend"].ToString());
                        xwriter.WriteElementString("UnfrankedDividend", _ItemTable.Rows[ix]["UnfrankedDividend"].ToString());
                        xwriter.WriteElementString("FrankingCredit", _ItemTable.Rows[ix]["FrankingCredit"].ToString());
                        xwriter.WriteElementString("TaxWithheld", _ItemTable.Rows[ix]["TaxWithheld"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ShareIncome XML compile argument error", ex.Message);
            }

        }
 
        #endregion

        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
         {
            // Handles a row created for the grid. Defaults are filled only while _isSet is true.
            // Otherwise the row keeps the schema defaults: ID "1", Del false and a DBNull date.
            DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    // A GUID keeps the ID key unique. The amounts are set as int 0, and the
                    // decimal columns store that as 0.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<DateTime>("DateCreated", _Profile.StartDate);
                    row.SetField<string>("Description", "[Enter Description]");
                    row.SetField<int>("UnfrankedDividend", 0);
                    row.SetField<int>("FrankedDividend", 0);
                    row.SetField<int>("FrankingCredit", 0);
                    row.SetField<int>("TaxWithheld", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ShareIncome new row error", ex.Message);
                }
            }
            // Totals are recomputed for every new row. The new row is not in Rows yet at this
            // point, but its amounts are zero, so the sums are not affected.
            SetTotals();
        }

        public void DoTotals()
        {
            // Public entry to the protected SetTotals. Use it after changing Ownership or editing
            // rows, before reading the totals or calling PrintToPdf.
            SetTotals();
        }

        protected override void SetTotals()
        {
            // All eight figures are reset first, so each call is a full recompute rather than an
            // adjustment.
            _TotalUnfrankedDividend = new decimal(0);
            _TotalFrankedDividend = new decimal(0);
            _TotalFrankingCredit = new decimal(0);
            _TotalTax = new decimal(0);

            _ShareTotalUnfrankedDividend = new decimal(0);
            _ShareTotalFrankedDividend = new decimal(0);
            _ShareTotalFrankingCredit = new decimal(0);
            _ShareTotalTax = new decimal(0);

            int ix;

            decimal val1 = new decimal(0); ;
            decimal val2 = new decimal(0); ;
            decimal val3 = new decimal(0); ;
            decimal val4 = new decimal(0); ;

            ix = 0;
            while (ix < _ItemTable.Rows.Count)
            {
                // Reading through ToString and TryParse makes a DBNull cell (an empty string)
                // count as 0 instead of throwing. Every row in the table is summed.
                if (!Decimal.TryParse(_ItemTable.Rows[ix]["UnfrankedDividend"].ToString(), out val1)) val1 = new decimal(0);
                _TotalUnfrankedDividend += val1;
                ix++;
            }
            // Scales the sum by the ownership percentage. Example: unfranked amounts of 120 and 80
            // total 200, and with Ownership 40 the Share figure is 200 * 40 / 100 = 80.
            _ShareTotalUnfrankedDividend = (_TotalUnfrankedDividend * _Ownership) / 100;

            ix = 0;
            while (ix < _ItemTable.Rows.Count)
            {
                if (!Decimal.TryParse(_ItemTable.Rows[ix]["FrankedDividend"].ToString(), out val2)) val2 = new decimal(0);
                _TotalFrankedDividend += val2;
                ix++;
            }
            // Franked dividends follow the same pattern, kept as Value2 in rmList.
            _ShareTotalFrankedDividend = (_TotalFrankedDividend * _Ownership) / 100;

            ix = 0;
            while (ix < _ItemTable.Rows.Count)
            {
                if (!Decimal.TryParse(_ItemTable.Rows[ix]["FrankingCredit"].ToString(), out val3)) val3 = new decimal(0);
                _TotalFrankingCredit += val3;
                ix++;
            }
            // Franking credits follow the same pattern, kept as Value3 in rmList.
            _ShareTotalFrankingCredit = (_TotalFrankingCredit * _Ownership) / 100;

            ix = 0;
            while (ix < _ItemTable.Rows.Count)
            {
                if (!Decimal.TryParse(_ItemTable.Rows[ix]["TaxWithheld"].ToString(), out val4)) val4 = new decimal(0);
                _TotalTax += val4;
                ix++;
            }
            // Tax withheld follows the same pattern, kept as Value4 in rmList.
            _ShareTotalTax = (_TotalTax * _Ownership) / 100;
        }

        public bool TX15Import(XmlReader xr)
        {
            // Builds exactly one rmList row from the whole reader. Every element to the end of the
            // stream is scanned, and a field that appears more than once keeps its last value.
            // Elements with any other name are skipped.
            decimal val = new decimal(0);

            try
            {
                // A null reader adds nothing, yet the method still returns true. The result is
                // true whenever no exception is thrown.
                if (xr != null)
                {
                    // The row is created up front but added only after the reader is exhausted. A
                    // failure partway through therefore throws before the Rows.Add below.
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    while (xr.Read())
                    {
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date":
                                        string strDate = xr.ReadString();
                                        // Only ten-character date text goes to TryParse. Text of
                                        // any other length, and ten-character text that TryParse
                                        // rejects, falls back to the profile start date. The
                                        // stored form is yyyyMMdd, the form
                                        // ConvertTransactionsToTable expects.
                                        if (strDate.Length != 10)
                                        {
                                            row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        else
                                        {
                                            DateTime date;
                                            if (DateTime.TryParse(strDate, out date))
                                            {
                                                row.SetField<string>("Date", date.ToString("yyyyMMdd"));
                                            }
                                            else
                                            {
                                                row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                            }
                                        }
                                        break;
                                    case "description":
                                        string strDescription = xr.ReadString();
                                        // The description is stored in Text1 exactly as read.
                                        row.SetField<string>("Text1", strDescription);
                                        break;
                                    case "franked_dividend":
                                        string strFranked = xr.ReadString();
                                        val = new decimal(0);
                                        // Amounts go to the same Value columns as in
                                        // ConvertTransactionsToTable: franked to Value2, unfranked
                                        // to Value1, franking credit to Value3 and tax deducted to
                                        // Value4. Text that does not parse stores 0.
                                        if (Decimal.TryParse(strFranked, out val))
                                        {
                                            row.SetField<decimal>("Value2", val);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Value2", new decimal(0));
                                        }
                                        break;
                                    case "unfranked_dividend":
                                        string strUnfranked = xr.ReadString();
                                        val = new decimal(0);
                                        if (Decimal.TryParse(strUnfranked, out val))
                                        {
                                            row.SetField<decimal>("Value1", val);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Value1", new decimal(0));
                                        }
                                        break;
                                    case "franking_credit":
                                        string strFranking = xr.ReadString();
                                        val = new decimal(0);
                                        if (Decimal.TryParse(strFranking, out val))
                                        {
                                            row.SetField<decimal>("Value3", val);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Value3", new decimal(0));
                                        }
                                        break;
                                    case "tfn_tax_deducted":
                                        string strTax = xr.ReadString();
                                        val = new decimal(0);
                                        if (Decimal.TryParse(strTax, out val))
                                        {
                                            row.SetField<decimal>("Value4", val);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Value4", new decimal(0));
                                        }
                                        break;
                                }
                                break;
                        }
                    }
                    // The identity fields are set last: a fresh GUID plus the links to the profile
                    // and this item. The item is then flagged dirty. The row goes only into
                    // rmList, and _ItemTable shows it once ConvertTransactionsToTable runs again.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);
                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // Any error while reading or filling the row is rethrown as a severe
                // TXDataException carrying the original message.
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ShareIncome import argument null error", ex.Message);
            }

            return true;
        }


        #endregion
        #region PDF Methods

        // 5. PDF METHODS
        #region PDF Compilation

        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            #region Workpaper

            // Writes the grid into the given section. The layout is a bold heading, a six-column
            // table with one row per grid row, then a Total row and a Share row. The totals come
            // from the last SetTotals run, so call DoTotals first if rows or Ownership have
            // changed since.
            Paragraph para;
            Table tableEmp;
            Row row;
            Row headerRow;
            Cell cell;

            para = sectEmp.AddParagraph();
            para.AddFormattedText("Share Income", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            para.AddLineBreak();

            // Create the item table
            tableEmp = sectEmp.AddTable();
            // Thin inner borders with slightly heavier left and right outer edges. The colours
            // come from PDFSetStyles.
            tableEmp.Style = "Table";
            tableEmp.Borders.Color = PDFSetStyles.TableBorder;
            tableEmp.Borders.Width = 0.25;
            tableEmp.Borders.Left.Width = 0.5;
            tableEmp.Borders.Right.Width = 0.5;
            tableEmp.Rows.LeftIndent = 0;

            // Before you can add a row, you must define the columns
            Column column = tableEmp.AddColumn("2.5cm");
            // The six columns total 2.5 + 5 + 4 x 3.5 = 21 cm. Cell indexes 0 to 5 below follow
            // this order: date, description, then the four amounts.
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tableEmp.AddColumn("5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tableEmp.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tableEmp.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tableEmp.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tableEmp.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            // Create the header of the table
            row = tableEmp.AddRow();
            headerRow = row;
            // With HeadingFormat set, MigraDoc repeats this row at the top of each page the table
            // runs onto.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            cell = row.Cells[0];
            cell.AddParagraph("Date");
            cell.Format.Alignment = ParagraphAlignment.Left;
            cell.VerticalAlignment = VerticalAlignment.Bottom;
            cell.Format.Font.Bold = true;

            cell = row.Cells[1];
            cell.AddParagraph("Description");
            cell.Format.Alignment = ParagraphAlignment.Left;
            cell.VerticalAlignment = VerticalAlignment.Bottom;
            cell.Format.Font.Bold = true;

            // The PDF puts franked before unfranked, the reverse of the Value1/Value2 order in
            // rmList. That is why val2 goes to column 2 and val1 to column 3 below.
            cell = row.Cells[2];
            cell.AddParagraph("Franked Dividend");
            cell.Format.Alignment = ParagraphAlignment.Right;
            cell.VerticalAlignment = VerticalAlignment.Bottom;
            cell.Format.Font.Bold = true;

            cell = row.Cells[3];
            cell.AddParagraph("Unfranked Dividend");
            cell.Format.Alignment = ParagraphAlignment.Right;
            cell.VerticalAlignment = VerticalAlignment.Bottom;
            cell.Format.Font.Bold = true;

            cell = row.Cells[4];
            cell.AddParagraph("Franking Credit");
            cell.Format.Alignment = ParagraphAlignment.Right;
            cell.VerticalAlignment = VerticalAlignment.Bottom;
            cell.Format.Font.Bold = true;

            cell = row.Cells[5];
            cell.AddParagraph("Tax Withheld");
            cell.Format.Alignment = ParagraphAlignment.Right;
            cell.VerticalAlignment = VerticalAlignment.Bottom;
            cell.Format.Font.Bold = true;

            tableEmp.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, BorderStyle.Single, 0.75);

            int ix = 0;
            if (_ItemTable.Rows.Count > 0)
            {
                for (ix = 0; ix < _ItemTable.Rows.Count; ix++)
                {
                    // Field<T> casts directly. Unlike SetTotals, a DBNull date or amount here
                    // throws InvalidCastException.
                    DateTime dateD = _ItemTable.Rows[ix].Field<DateTime>("DateCreated");
                    decimal val2 = _ItemTable.Rows[ix].Field<decimal>("FrankedDividend");
                    decimal val1 = _ItemTable.Rows[ix].Field<decimal>("UnfrankedDividend");
                    decimal val3 = _ItemTable.Rows[ix].Field<decimal>("FrankingCredit");
                    decimal val4 = _ItemTable.Rows[ix].Field<decimal>("TaxWithheld");

                    row = tableEmp.AddRow();
                    headerRow.Format.Font.Size = 10;
                    headerRow.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    // The short date and the N2 numbers follow the current culture. N2 gives two
                    // decimals with group separators, so 1234.5 prints as 1,234.50 in an English
                    // culture.
                    row.Cells[0].AddParagraph(dateD.ToShortDateString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[ix]["Description"].ToString()));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[2].AddParagraph(val2.ToString("N2"));
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[3].AddParagraph(val1.ToString("N2"));
                    row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[4].AddParagraph(val3.ToString("N2"));
                    row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[5].AddParagraph(val4.ToString("N2"));
                }
            }

            // Total row: the plain column sums from SetTotals, in the same column order as the
            // item rows, with an empty description cell.
            row = tableEmp.AddRow();
            row.TopPadding = 1.5;
            headerRow.Format.Font.Size = 10;
            row.Format.Font.Bold = true;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].AddParagraph("Total");

            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_TotalFrankedDividend.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(_TotalUnfrankedDividend.ToString("N2"));
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(_TotalFrankingCredit.ToString("N2"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(_TotalTax.ToString("N2"));
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;

            // Share row: the totals scaled by Ownership. At the default of 100 it repeats the
            // Total row.
            row = tableEmp.AddRow();
            row.TopPadding = 1.5;
            headerRow.Format.Font.Size = 10;
            row.Format.Font.Bold = true;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].AddParagraph("Share");

            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareTotalFrankedDividend.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(_ShareTotalUnfrankedDividend.ToString("N2"));
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(_ShareTotalFrankingCredit.ToString("N2"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(_ShareTotalTax.ToString("N2"));
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph after the table separates it from whatever the caller adds to the
            // section next.
            para = sectEmp.AddParagraph("");

            #endregion //  Workpaper
        }

        #endregion // PDF Compilation
        #endregion // PDF Methods
    }
}
