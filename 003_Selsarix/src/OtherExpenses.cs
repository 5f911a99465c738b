/*
 * Keeps a profile's list of other-expense entries in two linked forms: generic transaction rows in
 * tList.rmList and an editable DataTable, _ItemTable, with named columns.
 * ConvertTransactionsToTable fills the table from the transactions, and
 * ConvertTransactionsFromTable writes the table back by matching IDs and appending rows it cannot
 * match. While _isSet is true, the row-change and new-row handlers keep ShareAmount at
 * ShareExpenses percent of AmountPaid and refresh the two totals. Several XML writers, an import
 * reader that adds one transaction per call, and a PDF renderer all use the same column set.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Columns map as Description to Text1 (stored encoded), AmountPaid to Value1, ShareAmount to
    /// Value2 and ShareExpenses to Percent1; Date is a DateTime in the table and a yyyyMMdd string
    /// in the transaction.
    /// </summary>
    class OtherExpenses : TableItemBase
    {
        /// <summary>
        /// Sum of AmountPaid over every table row, rebuilt from scratch by SetTotals; nothing here
        /// persists it.
        /// </summary>
        private decimal _TotalAmount;
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { _TotalAmount = value; }
        }

        /// <summary>
        /// Sum of ShareAmount over every table row, rebuilt by SetTotals alongside _TotalAmount.
        /// </summary>
        private decimal _TotalShareAmount;
        public decimal TotalShareAmount
        {
            get { return _TotalShareAmount; }
            set { _TotalShareAmount = value; }
        }

        #region Protected Methods
        /// <summary>
        /// Rebuilds _ItemTable with one row per transaction, in transaction order; an empty
        /// transaction list leaves the table empty.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            // These starting values are overwritten by TryParse before use; a part that fails to
            // parse leaves 0 instead.
            int iDay = 1;
            int iMonth = 1;
            int iYear = 1;

            // Clearing first stops repeated calls from adding rows again under the ID primary key.
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    // The fields set below overwrite any default values the new row already holds.
                    DataRow row = _ItemTable.NewRow();

                    // get source data from transaction
                    row.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    // Text1 holds the encoded form, so it is decoded here and encoded again when
                    // written back.
                    row.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField<decimal>("ShareAmount", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    row.SetField<decimal>("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1"));

                    // A null date, or one that is not exactly 8 characters long, falls back to
                    // today's date.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string sDate = tList.rmList.Rows[i].Field<string>("Date");
                        // The first four characters are read as the year, the next two as the
                        // month and the last two as the day; a part that fails to parse becomes 0,
                        // and the DateTime constructor then throws.
                        if (sDate.Length == 8)
                        {
                            int.TryParse(sDate.Substring(0, 4), out iYear);
                            int.TryParse(sDate.Substring(4, 2), out iMonth);
                            int.TryParse(sDate.Substring(6, 2), out iDay);

                            row.SetField<DateTime>("Date", new DateTime(
                                iYear,
                                iMonth,
                                iDay));
                        }
                        else
                        {
                                row.SetField<DateTime>("Date", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        row.SetField<DateTime>("Date", DateTime.Today.Date);
                    }

                    // Adding enforces the primary key, so two transactions with the same ID make
                    // this throw ConstraintException.
                    _ItemTable.Rows.Add(row);
                }

            }
        }

        // Transfer the table data to the transaction list in memeory
        protected override void ConvertTransactionsFromTable()
        {
            // For each table row, the transaction list is scanned from the start for the same ID,
            // so the cost grows with table rows times transactions. A matched transaction has its
            // fields and Del flag overwritten; an unmatched row becomes a new transaction.
            // Transactions whose ID no longer appears in the table are left untouched.
            base.ConvertTransactionsFromTable();
            int index = 0;

            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // The search restarts at the first transaction for each table row.
                    index = 0;
                    while (index < tList.rmList.Rows.Count)
                    {
                        if (tList.rmList.Rows[index].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                            break;
                        index++;
                    }
                    // If the scan ran off the end, no transaction has this ID, and control goes to
                    // the else branch.
                    if (index < tList.rmList.Rows.Count)
                    {
                        // Written as yyyyMMdd, the same 8-character layout
                        // ConvertTransactionsToTable parses.
                        tList.rmList.Rows[index].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[index].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[index].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[index].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        tList.rmList.Rows[index].SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        // Copying Del carries deletions made in the table over to the stored
                        // transaction.
                        tList.rmList.Rows[index].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // New transactions are tied to this item through ProfileDataID and to the
                        // profile through ProfileID, fields the update branch does not touch.
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        row.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _Item.ID);
                        row.SetField<string>("ProfileID", _ProfileID);
                        row.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        row.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        row.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        row.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        row.SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        row.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Fills one column from one XML element name and its text. Unknown names leave the row
        /// unchanged, and the same row is returned.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime ddate;
            decimal dShrpct, dShrAmt, dAmtPaid;

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    // DateTime.TryParse resets the out value on failure, so this start value is
                    // lost; the else branch supplies the profile start date instead.
                    ddate = _Profile.StartDate;
                    if (DateTime.TryParse(strNodeValue, out ddate))
                        row["Date"] = ddate;
                    else row["Date"] = _Profile.StartDate;
                    break;
                case "Description":
                    // Mirrors the EncodeString applied to Description by the XML writers below.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareExpenses":
                    dShrpct = 0;
                    // Text that does not parse as a decimal stores 0, not DBNull; the same holds
                    // for AmountPaid and ShareAmount.
                    if (decimal.TryParse(strNodeValue, out dShrpct))
                        row["ShareExpenses"] = dShrpct;
                    else
                        row["ShareExpenses"] = 0;
                    break;
                case "AmountPaid":
                    dAmtPaid = 0;
                    if (decimal.TryParse(strNodeValue, out dAmtPaid))
                        row["AmountPaid"] = dAmtPaid;
                    else row["AmountPaid"] = 0;
                    break;
                case "ShareAmount":
                    dShrAmt = 0;
                    if (decimal.TryParse(strNodeValue, out dShrAmt))
                        row["ShareAmount"] = dShrAmt;
                    else
                        row["ShareAmount"] = 0;
                    break;
            }

            return row;
        }

        /// <summary>
        /// Builds the schema shared by every method here: ID as string primary key, Del defaulting
        /// to false, Date, Description, and three decimal columns.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable table = new DataTable("Data");
            DataColumn column;
            DataColumn[] PrimaryKeyColumns = new DataColumn[1];

            // define item table
            column = new DataColumn("ID", System.Type.GetType("System.String"));
            // Because ID is the primary key and defaults to "1", each added row needs its own ID;
            // TableNewRow gives new rows a fresh GUID for this.
            column.DefaultValue = "1";
            table.Columns.Add(column);

            column = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            column.DefaultValue = false;
            table.Columns.Add(column);

            column = new DataColumn("Date", typeof(System.DateTime));
            table.Columns.Add(column);

            column = new DataColumn("Description", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("ShareExpenses", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            column = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            column = new DataColumn("ShareAmount", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            // Setting the key makes Rows.Add reject a second row with an existing ID.
            PrimaryKeyColumns[0] = table.Columns["ID"];
            table.PrimaryKey = PrimaryKeyColumns;

            SetTableHandlers(table);

            return table;
        }

        // Convert the one row (dataviewrowstate) into xml for the database
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            // Writes one row as an Item element with six children; Del is not written. Date and
            // the numbers use ToString in the current culture, and SetRowValues reads them back
            // with the matching TryParse calls. Any writer or column error is rethrown as a
            // critical TXDataException.
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());

                xwriter.WriteEndElement();

            }
            catch (Exception ex)
            {
                // call log file: name of screen, method, error number, description translation
                throw new TXDataException(
                        ErrorSeverity.Critical,
                        ex.Source,
                        "OtherExpenses XML compile error",
                        ex.Message);
            }
        }

        /// <summary>
        /// Same Item layout as WriteLocalXMLRow, written to an XmlWriter and returned so the caller
        /// can keep writing to it.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());

                xwriter.WriteEndElement();

                return xwriter;
            }
            catch (Exception ex)
            {
                // call log file: name of screen, method, error number, description translation
                throw new TXDataException(
                        ErrorSeverity.Critical,
                        ex.Source,
                        "OtherExpenses XML compile error",
                        ex.Message);
            }
        }

        /// <summary>
        /// Each list element is cast to OtherExpensesStruct, so a list holding anything else throws
        /// InvalidCastException, which is rethrown as TXDataException.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<Object> _List)
        {
            try
            { 
                foreach(OtherExpensesStruct item in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // Each struct gets a new GUID here, so repeated calls give the same item
                    // different IDs.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    // The struct fields are strings and are written as they are; only Description
                    // is encoded.
                    xwriter.WriteElementString("Date", item.Date);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(item.Description));
                    xwriter.WriteElementString("ShareExpenses", item.ShareExpenses);
                    xwriter.WriteElementString("AmountPaid", item.AmountPaid);
                    xwriter.WriteElementString("ShareAmount", item.ShareAmount);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception ex)
            {
                // call log file: name of screen, method, error number, description translation
                throw new TXDataException(
                        ErrorSeverity.Critical,
                        ex.Source,
                        "OtherExpenses XML compile error",
                        ex.Message);
            }
        }

        /// <summary>
        /// Wraps every table row, including rows with Del set, in one Other_Expenses element; an
        /// empty table writes nothing at all, not even the wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Other_Expenses");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("ShareExpenses", _ItemTable.Rows[i]["ShareExpenses"].ToString());
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[i]["AmountPaid"].ToString());
                        xwriter.WriteElementString("ShareAmount", _ItemTable.Rows[i]["ShareAmount"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                // call log file: name of screen, method, error number, description translation
                throw new TXDataException(
                        ErrorSeverity.Critical,
                        ex.Source,
                        "OtherExpenses XML compile error",
                        ex.Message);
            }
        }

        /// <summary>
        /// Recomputes ShareAmount as ShareExpenses times AmountPaid divided by 100, after capping
        /// the percentage at 100. For example, 50 percent of 240 gives 120, and 150 percent is cut
        /// to 100. Negative values are not capped. Values are read through ToString, so DBNull or
        /// text that does not parse counts as 0.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow Row = e.Row;

            if (_isSet == true)
            {
                decimal deb_share_expense;
                decimal deb_amnt_paid;
                if (!decimal.TryParse(Row["ShareExpenses"].ToString(), out deb_share_expense))
                    deb_share_expense = 0;
                if (!decimal.TryParse(Row["AmountPaid"].ToString(), out deb_amnt_paid))
                    deb_amnt_paid = 0;
                if (deb_share_expense > 100)
                {
                    deb_share_expense = 100;
                    // The cap is written back to the row, so the stored percentage matches the
                    // value used in the calculation below.
                    Row.SetField<decimal>("ShareExpenses", 100);
                }

                // While _isSet is false, any rerun of this handler caused by the write below skips
                // the recalculation and only refreshes the totals.
                _isSet = false;
                try
                {
                    Row.SetField<decimal>("ShareAmount",
                        ((deb_share_expense * deb_amnt_paid) / 100));
                }
                catch (Exception ex)
                {
                    // call log file: name of screen, method, error number, description translation
                    throw new TXDataException(
                            ErrorSeverity.Critical,
                            ex.Source,
                            "OtherExpenses changed row error",
                            ex.Message);
                }
                _isSet = true;
                // Marks the item as changed; only a change made while _isSet is true sets it here.
                _isDirty = true;
            }

            // Totals are refreshed on every row change, even when the recalculation was skipped.
            SetTotals();
        }

        /// <summary>
        /// Gives a fresh row its defaults while _isSet is true: a new GUID for ID, the profile
        /// start date, placeholder text, a 100 percent share and zero amounts.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow Row = e.Row;

            try
            {
                if (_isSet == true)
                {
                    // A new GUID for each row keeps the primary key unique and replaces the column
                    // default of "1".
                    Row.SetField<string>("ID", Guid.NewGuid().ToString());
                    Row.SetField<DateTime>("Date", _Profile.StartDate);
                    Row.SetField<string>("Description", "[Enter Description]");
                    Row.SetField<int>("ShareExpenses", 100);
                    Row.SetField<int>("AmountPaid", 0);
                    Row.SetField<int>("ShareAmount", 0);
                }
            }
            catch (Exception ex)
            {
                // call log file: name of screen, method, error number, description translation
                throw new TXDataException(
                        ErrorSeverity.Critical,
                        ex.Source,
                        "OtherExpenses new row error",
                        ex.Message);
            }

            SetTotals();
        }


        /// <summary>
        /// Recomputes both totals from scratch in two passes over all rows, rows with Del set
        /// included. Cells that are DBNull or do not parse count as 0. For example, AmountPaid
        /// values 100 and 50 with ShareAmount values 100 and 25 give totals of 150 and 125.
        /// </summary>
        protected override void SetTotals()
        {
            int idx;
            decimal tempAmount = 0;
            decimal tempShareAmount = 0;

            _TotalAmount = 0;
            _TotalShareAmount = 0;

            for (idx = 0; idx < _ItemTable.Rows.Count; idx++)
            {
                if (!(decimal.TryParse(_ItemTable.Rows[idx]["AmountPaid"].ToString(), out tempAmount)))
                    tempAmount = 0;
                _TotalAmount += tempAmount;
            }

            for (idx = 0; idx < _ItemTable.Rows.Count; idx++)
            {
                if (!(decimal.TryParse(_ItemTable.Rows[idx]["ShareAmount"].ToString(), out tempShareAmount)))
                    tempShareAmount = 0;
                _TotalShareAmount += tempShareAmount;
            }
        }

        #endregion Protected Methods

        #region Public Methods
        public OtherExpenses()
        {
            // Each constructor sets these two fields after any base constructor has run, so the
            // object always ends up with this fixed text, even when a display name is passed in.
            _WorkpaperType = "Other Expenses";
            _DisplayName = "Other Expenses";
        }

        public OtherExpenses(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Other Expenses";
            _DisplayName = "Other Expenses";
        }

        public OtherExpenses(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Other Expenses";
            _DisplayName = "Other Expenses";
        }

        /// <summary>
        /// Reads field elements from the reader's current position until Read returns false, so it
        /// uses up the rest of the stream and builds exactly one new transaction. An element that
        /// repeats overwrites the earlier value. The result goes straight into tList.rmList;
        /// _ItemTable shows it only after ConvertTransactionsToTable runs. A null reader adds
        /// nothing, and the method still returns true.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            DataRow row;
            decimal dOtherExpenses = 0;
            decimal dSharePercent = 0;

            try
            {
                // When the reader is null, nothing is read or added.
                if (xr != null)
                {
                    DateTime dt;
                    String strnodevalue;
                    row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    // ReadElementContentAsString leaves the reader on the next node, so a field
                    // element found there is handled before reading on.
                    while ((xr.NodeType == XmlNodeType.Element &&
                            (xr.Name == "date" || xr.Name == "description" || xr.Name == "share_percentage_expenses" ||
                             xr.Name == "amount_paid" || xr.Name == "share_expenses")) || xr.Read())
                    {
                        // Elements with names not in the switch are passed over, because the loop
                        // condition then falls through to Read.
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    strnodevalue = xr.ReadElementContentAsString();
                                    // Only a 10-character date that DateTime.TryParse accepts is
                                    // kept; any other date becomes the profile start date, and
                                    // every stored date is reformatted to yyyyMMdd.
                                    if (strnodevalue.Length == 10)
                                    {
                                        if (DateTime.TryParse(strnodevalue, out dt))
                                            row.SetField<string>("Date", dt.ToString("yyyyMMdd"));
                                        else row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    else
                                        row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    break;
                                case "description":
                                    strnodevalue = xr.ReadElementContentAsString();
                                    // The description is stored exactly as read, with no
                                    // EncodeString applied.
                                    row.SetField<string>("Text1", strnodevalue);
                                    break;
                                case "share_percentage_expenses":
                                    strnodevalue = xr.ReadElementContentAsString();
                                    dSharePercent = 100;
                                    // A percentage that does not parse defaults to 100. It is
                                    // stored without the 100 cap that TableRowChanged applies.
                                    if (!decimal.TryParse(strnodevalue, out dSharePercent))
                                        dSharePercent = 100;
                                    row.SetField<decimal>("Percent1", dSharePercent);
                                    break;
                                case "amount_paid":
                                    strnodevalue = xr.ReadElementContentAsString();
                                    dOtherExpenses = 0;
                                    if (!decimal.TryParse(strnodevalue, out dOtherExpenses))
                                        dOtherExpenses = 0;
                                    row.SetField<decimal>("Value1", dOtherExpenses);
                                    break;
                                case "share_expenses":
                                    strnodevalue = xr.ReadElementContentAsString();
                                    dOtherExpenses = 0;
                                    if (!decimal.TryParse(strnodevalue, out dOtherExpenses))
                                        dOtherExpenses = 0;
                                    // The share amount is taken from the file as given; it is not
                                    // recomputed from the percentage and the amount paid.
                                    row.SetField<decimal>("Value2", dOtherExpenses);
                                    break;
                            }
                        }
                    }
                    // The row's identity is set only after all fields are read, with a new GUID
                    // that is never taken from the file.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);
                    // Flags the item as changed, because a transaction was added outside the
                    // table's event handlers.
                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // call log file: name of screen, method, error number, description translation
                throw new TXDataException(
                        ErrorSeverity.Critical,
                        ex.Source,
                        "OtherExpenses import argument null error",
                        ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Adds a bold heading and a five-column table (2.5, 4, 2, 3.5 and 3.5 cm, 15.5 cm in
        /// total), then one row per item and a total row. The totals come from the last SetTotals
        /// run and are not recomputed here. Percentages show four decimals and amounts two, with
        /// numbers and dates formatted in the current culture.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Table tblOtherExpenses;

            #region Heading
            //Heading
            Paragraph paraHeading = sectEmp.AddParagraph();
            paraHeading.AddFormattedText("Other Expenses", TextFormat.Bold).Font.Size = 12;

            paraHeading.AddLineBreak();
            #endregion

            tblOtherExpenses = sectEmp.AddTable();
            tblOtherExpenses.Style = "Table";
            tblOtherExpenses.Borders.Color = PDFSetStyles.TableBorder;
            tblOtherExpenses.Borders.Width = 0.25;
            tblOtherExpenses.Borders.Left.Width = 0.5;
            tblOtherExpenses.Borders.Right.Width = 0.5;
            tblOtherExpenses.Rows.LeftIndent = 0;

            Column colDate = tblOtherExpenses.AddColumn("2.5cm");
            colDate.Format.Alignment = ParagraphAlignment.Right;

            Column colDescription = tblOtherExpenses.AddColumn("4cm");
            colDescription.Format.Alignment = ParagraphAlignment.Right;

            Column colShareExpenses = tblOtherExpenses.AddColumn("2cm");
            colShareExpenses.Format.Alignment = ParagraphAlignment.Right;

            Column colAmount = tblOtherExpenses.AddColumn("3.5cm");
            colAmount.Format.Alignment = ParagraphAlignment.Right;

            Column colAmountShare = tblOtherExpenses.AddColumn("3.5cm");
            colAmountShare.Format.Alignment = ParagraphAlignment.Right;

            Row rowHeading = tblOtherExpenses.AddRow();
            // As a heading row in MigraDoc, this row repeats at the top of each page the table
            // spans.
            rowHeading.HeadingFormat = true;
            rowHeading.Format.Alignment = ParagraphAlignment.Center;
            rowHeading.Format.Font.Bold = true;
            rowHeading.Format.Font.Size = 10;
            rowHeading.Shading.Color = PDFSetStyles.TableBlue;
            rowHeading.Cells[0].AddParagraph("Date");
            rowHeading.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rowHeading.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            rowHeading.Cells[0].Format.Font.Bold = true;
            rowHeading.Cells[1].AddParagraph("Description");
            rowHeading.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rowHeading.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            rowHeading.Cells[1].Format.Font.Bold = true;
            rowHeading.Cells[2].AddParagraph("Share Expenses");
            rowHeading.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            rowHeading.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            rowHeading.Cells[2].Format.Font.Bold = true;
            rowHeading.Cells[3].AddParagraph("Amount");
            rowHeading.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            rowHeading.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            rowHeading.Cells[3].Format.Font.Bold = true;
            rowHeading.Cells[4].AddParagraph("Amount Share");
            rowHeading.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            rowHeading.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            rowHeading.Cells[4].Format.Font.Bold = true;

            tblOtherExpenses.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);
            if (_ItemTable.Rows.Count > 0)
            {
                for (int idx = 0; idx < _ItemTable.Rows.Count;idx++)
                {
                    // Field<DateTime> and Field<decimal> throw on DBNull, so each printed row
                    // needs Date and the three numeric columns filled in.
                    DateTime dtDate = _ItemTable.Rows[idx].Field<DateTime>("Date");
                    decimal deAmountPaid = _ItemTable.Rows[idx].Field<decimal>("AmountPaid");
                    decimal deShareAmount = _ItemTable.Rows[idx].Field<decimal>("ShareAmount");
                    decimal deShareExpenses = _ItemTable.Rows[idx].Field<decimal>("ShareExpenses");

                    Row rowDependants = tblOtherExpenses.AddRow();
                    rowHeading.Format.Font.Size = 10;
                    rowHeading.Format.Font.Bold = false;
                    rowDependants.TopPadding = 1.5;

                    // Grey shading is applied to the date, percentage and both amount cells; the
                    // description cell is left unshaded.
                    rowDependants.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    rowDependants.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    rowDependants.Cells[0].AddParagraph(dtDate.ToShortDateString());
                    rowDependants.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    // Description is decoded before printing, the same as when the table is filled
                    // from transactions.
                    rowDependants.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[idx]["Description"].ToString()));
                    rowDependants.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    rowDependants.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    rowDependants.Cells[2].AddParagraph(deShareExpenses.ToString("N4"));
                    rowDependants.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    rowDependants.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    rowDependants.Cells[3].AddParagraph(deAmountPaid.ToString("N2"));
                    rowDependants.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    rowDependants.Cells[4].AddParagraph(deShareAmount.ToString("N2"));
                    rowDependants.Cells[4].Shading.Color = PDFSetStyles.TableGray;


                }
            }
            // The total row is added even when the table has no items, so it then shows whatever
            // the totals last held.
            Row rowTotal = tblOtherExpenses.AddRow();
            rowTotal.TopPadding = 1.5;
            rowHeading.Format.Font.Size = 10;
            rowTotal.Format.Font.Bold = true;
            rowTotal.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rowTotal.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            rowTotal.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rowTotal.Cells[0].AddParagraph("Total");
            rowTotal.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rowTotal.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            rowTotal.Cells[1].AddParagraph("");
            rowTotal.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            rowTotal.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            rowTotal.Cells[2].AddParagraph("");
            rowTotal.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            rowTotal.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            rowTotal.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            rowTotal.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            rowTotal.Cells[4].AddParagraph(_TotalShareAmount.ToString("N2"));
            rowTotal.Cells[4].Format.Alignment = ParagraphAlignment.Right;

            // The empty paragraph adds space after the table before anything else is added to the
            // section.
            sectEmp.AddParagraph("");
        }
        #endregion Public Methods
    }
}
