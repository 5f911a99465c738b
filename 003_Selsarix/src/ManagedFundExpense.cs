/*
 * Keeps a list of fund expense items in a DataTable, _ItemTable, and moves it to and from the
 * transaction list tList.rmList. In that list, Text1, Value1, Value2, Percent1 and Date hold the
 * description, amount paid, share amount, share percentage and a yyyyMMdd date. Row events keep
 * the data consistent while it is edited: TableNewRow fills in defaults, and TableRowChanged
 * derives ShareAmount from the percentage and the amount paid, guarded by the shared _isSet flag.
 * SetTotals sums the amount columns into the totals that GetData refreshes and PrintToPdf prints
 * in a MigraDoc table. The XML writers emit one Item element per row, which SetRowValues reads
 * back column by column, while TX15Import builds a single transaction straight from an external
 * reader.
 */
using System;
using System.Data;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Collections.Generic;

using GalvaRo.Framework.Library;


using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using Label = System.Windows.Controls.Label;
using VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment;
using System.Linq.Expressions;

namespace Selsarix
{
    class ManagedFundExpense : TableItemBase
    {
        #region Properties
        // Summary
        private decimal _TotalAmount = 0;
        /// <summary>
        /// Sum of AmountPaid over the item rows, recalculated by SetTotals; it reflects the table
        /// only as of the last SetTotals call.
        /// </summary>
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
        }
        private decimal _TotalTax = 0;
        public decimal TotalTax
        {
            get { return _TotalTax; }
        }
        private decimal _TotalShareAmount = 0;

        /// <summary>
        /// Sum of ShareAmount over the item rows, recalculated together with TotalAmount in
        /// SetTotals.
        /// </summary>
        public decimal TotalShareAmount
        {
            get { return _TotalShareAmount; }
        }
        private decimal _TotalShareTax = 0;
        
        public decimal TotalShareTax
        {
            get { return _TotalShareTax; }
        }

        /// <summary>
        /// Default share percentage for new rows, because TableNewRow copies it into ShareExpenses.
        /// Setting it marks the item dirty but leaves existing rows unchanged.
        /// </summary>
        public decimal Ownership
        {
            get { return _Ownership; }
            set { _Ownership = value; _isDirty = true; }
        }
        /// <summary>
        /// Starts at 100, so new rows default to a ShareExpenses of 100, which makes ShareAmount
        /// equal to AmountPaid.
        /// </summary>
        private decimal _Ownership = 100;
        #endregion

        #region Constructor
        /// <summary>
        /// Both constructors pass their arguments to the base and set the workpaper type label;
        /// they differ only in whether a display name is given.
        /// </summary>
        public ManagedFundExpense(String strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Fund Expenses";
        }
        public ManagedFundExpense(String strProfileID, String strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Fund Expenses";
        }
        #endregion
        #region Methods

        /// <summary>
        /// Loads through the base class, then fills a blank display name and recomputes the totals.
        /// Any exception from the base load is rethrown as a fatal TXDataException carrying the
        /// original source and message, so callers see one exception type.
        /// </summary>
        public override void GetData()
        {
            try
            {
                base.GetData();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Fatal, e.Source, "FundExpense getdata error", e.Message);
            }
            // Only an exact empty string gets the default name; a null display name is left as it
            // is.
            if (_DisplayName == "")
                _DisplayName = "Fund Expenses";
            // The totals are computed after the load, so they reflect _ItemTable as it stands once
            // the base load returns.
            SetTotals();
        }
        /// <summary>
        /// Rebuilds _ItemTable from tList.rmList, creating one item row per transaction row. Text1
        /// maps to Description (decoded), Value1 to AmountPaid, Value2 to ShareAmount and Percent1
        /// to ShareExpenses.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            // Clearing first drops any row that exists only in _ItemTable, so the transaction list
            // is the sole source of the rebuilt table.
            _ItemTable.Clear();        

            if (tList.rmList.Rows.Count > 0)
            {
                int iDay = 1;
                int iMonth = 1;
                int iYear = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    // Del is never read from the transaction, so every rebuilt row keeps the
                    // column default of false.
                    DataRow row = _ItemTable.NewRow();

                    row.SetField<String>("ID", tList.rmList.Rows[i].Field<String>("ID"));
                    row.SetField<String>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<String>("Text1")));
                    row.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField<decimal>("ShareAmount", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    row.SetField<decimal>("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1")); 
                    // The stored date is expected as yyyyMMdd: eight characters are split into
                    // year (characters 0 to 3), month (4 and 5) and day (6 and 7). Any other
                    // length, or a null date, gives today's date.
                    if (tList.rmList.Rows[i].Field<String>("Date") != null)
                    {
                        String s = tList.rmList.Rows[i].Field<String>("Date");
                        if (s.Length == 8)
                        {
                            int.TryParse(s.Substring(0, 4), out iYear);
                            int.TryParse(s.Substring(4, 2), out iMonth);
                            int.TryParse(s.Substring(6, 2), out iDay);

                            row.SetField<DateTime>("DateCreated", new DateTime(iYear, iMonth, iDay));
                        }
                        else
                            row.SetField<DateTime>("DateCreated", DateTime.Today.Date);

                    }
                    else
                    {
                        row.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                    }

                    _ItemTable.Rows.Add(row);
                }
            }
        }
        /// <summary>
        /// Writes _ItemTable back into tList.rmList after the base conversion runs. Each item row
        /// is matched to a transaction by ID; a match is updated in place, and otherwise a new
        /// transaction row is created for this item and profile.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int j = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    j = 0;
                    // The linear scan stops at the first equal ID, so j equals the row count
                    // exactly when no transaction has that ID. The work grows with the number of
                    // items times the number of transactions.
                    while (j < tList.rmList.Rows.Count)
                    {
                        if (tList.rmList.Rows[j].Field<String>("ID") == _ItemTable.Rows[i].Field<String>("ID"))
                            break;
                        j++;
                    }
                    if (j < tList.rmList.Rows.Count)
                    {
                        // Dates are written back as yyyyMMdd, the format
                        // ConvertTransactionsToTable splits when it reads them.
                        tList.rmList.Rows[j].SetField<String>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[j].SetField<String>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<String>("Description")));
                        tList.rmList.Rows[j].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[j].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount")); 
                        tList.rmList.Rows[j].SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        // Del is copied, so a row marked for deletion in the table carries that
                        // mark into the transaction list; the transaction row itself is not
                        // removed here.
                        tList.rmList.Rows[j].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // New transactions start from TransactionDataHelper.NewTransactionRow and
                        // keep the item row's ID, so a later call matches them by ID and updates
                        // them instead of adding them again.
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        row.SetField<String>("ID", _ItemTable.Rows[i].Field<String>("ID"));
                        // ProfileDataID and ProfileID tie the transaction to this item and
                        // profile; they are set only when the transaction is created.
                        row.SetField<String>("ProfileDataID", _Item.ID);
                        row.SetField<String>("ProfileID", _ProfileID);

                        row.SetField<String>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<String>("Description")));
                        row.SetField<String>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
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
        /// Fills one column of row from the text of one XML element, chosen by the element's name.
        /// Names not listed here are ignored, and the row is returned unchanged for them.
        /// </summary>
        protected override DataRow SetRowValues(String strNodeName, String strNodeValue, DataRow row)
        {
            DateTime dt;
            decimal decRes, decOwed, decPD;
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    dt = _Profile.StartDate;
                    // An unparsable date falls back to the profile's StartDate. DateTime.TryParse
                    // uses the current culture, matching the culture-dependent ToString used when
                    // the XML row is written.
                    if (DateTime.TryParse(strNodeValue, out dt) == false)
                        row["DateCreated"] = _Profile.StartDate;
                    else
                        row["DateCreated"] = dt;
                    break;
                case "Description":
                    // Description is decoded here because every XML writer in the class encodes
                    // it.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareExpenses":
                    decRes = 0;
                    // Each numeric column falls back to 0 when the text is not a decimal, for
                    // example an empty element.
                    if (decimal.TryParse(strNodeValue, out decRes) == true)
                        row["ShareExpenses"] = decRes;
                    else
                        row["ShareExpenses"] = 0;
                    break;
                case "AmountPaid":
                    decOwed = 0;
                    if (decimal.TryParse(strNodeValue, out decOwed) == true)
                        row["AmountPaid"] = decOwed;
                    else
                        row["AmountPaid"] = 0;
                    break;
                case "ShareAmount":
                    decPD = 0;
                    if (decimal.TryParse(strNodeValue, out decPD) == true)
                        row["ShareAmount"] = decPD;
                    else
                        row["ShareAmount"] = 0;
                    break;

            }
        return row;
        }
        /// <summary>
        /// Builds the item table schema: a string ID (default "1") as the primary key, a Del flag
        /// defaulting to false, DateCreated, Description and three decimal columns. Because ID is
        /// the key, adding a second row with an existing ID throws a ConstraintException.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable dt = new DataTable("Data");

            DataColumn dc = new DataColumn("ID", System.Type.GetType("System.String"));
            dc.DefaultValue = "1";
            dt.Columns.Add(dc);

            dc = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            dt.Columns.Add(dc);

            dc = new DataColumn("DateCreated", typeof(System.DateTime));
            dt.Columns.Add(dc);

            dc = new DataColumn("Description", System.Type.GetType("System.String"));
            dt.Columns.Add(dc);


            dc = new DataColumn("ShareExpenses", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);
            dc = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);
            dc = new DataColumn("ShareAmount", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);

            DataColumn[] Keys = new DataColumn[1];
            Keys[0] = dt.Columns["ID"];
            dt.PrimaryKey = Keys;

            SetTableHandlers(dt);

            return dt;
        }

        /// <summary>
        /// Writes one row as an Item element with ID, DateCreated, Description, ShareExpenses,
        /// AmountPaid and ShareAmount, the names SetRowValues reads back. Del is not written. Any
        /// writer error becomes a fatal TXDataException.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // DateCreated is written with DateTime.ToString, so its text depends on the
                // current culture; SetRowValues parses it back under the same culture.
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Fatal, e.Source, "ManagedFundExpense XML compile error", e.Message);
            }
        }
        /// <summary>
        /// Uses the same Item layout as WriteLocalXMLRow, but on an XmlWriter, and returns that
        /// writer so calls can be chained.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Fatal, e.Source, "FundExpense XML compile error", e.Message);
            }

        }
        /// <summary>
        /// Writes one Item per entry of _List, each with a fresh Guid ID, so repeated writes of the
        /// same list never share IDs. Every entry is cast to ManagedFundExpenseStruct; any other
        /// type throws inside the loop and surfaces as a TXDataException.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                
                
                foreach (ManagedFundExpenseStruct row in _List)
                {
                    xwriter.WriteStartElement("Item");
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    // The struct's fields are already strings and are written as they are; only
                    // Description is encoded.
                    xwriter.WriteElementString("DateCreated", row.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(row.Description));
                    xwriter.WriteElementString("ShareExpenses", row.ShareExpenses);
                    xwriter.WriteElementString("AmountPaid", row.AmountPaid);
                    xwriter.WriteElementString("ShareAmount", row.ShareAmount);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Fatal, e.Source, "FundExpense XML compile error", e.Message);
            }
        }

        /// <summary>
        /// Writes the whole item table under a ManagedFund_Expense element, with one Item child per
        /// row in the WriteLocalXMLRow layout. When there are no rows, nothing is written, not even
        /// the wrapper element.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("ManagedFund_Expense");

                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[i]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("ShareExpenses", _ItemTable.Rows[i]["ShareExpenses"].ToString());
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[i]["AmountPaid"].ToString());
                        xwriter.WriteElementString("ShareAmount", _ItemTable.Rows[i]["ShareAmount"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Fatal, e.Source, "FundExpense XML compile error", e.Message);
            }

        }

        /// <summary>
        /// Keeps ShareAmount equal to ShareExpenses percent of AmountPaid whenever a row changes.
        /// For example, ShareExpenses 40 and AmountPaid 250 give 40 * 250 / 100 = 100; a
        /// ShareExpenses of 150 is first capped to 100, so ShareAmount becomes 250.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;

            if (_isSet)
            {
                decimal dPer = 0;
                // Values are parsed from their text, so a DBNull cell reads as an empty string and
                // fails to parse: a missing percentage counts as 100 and a missing amount as 0.
                if (decimal.TryParse(row["ShareExpenses"].ToString(), out dPer) == false)
                    dPer = 100;
                decimal dOwed = 0;
                if (decimal.TryParse(row["AmountPaid"].ToString(), out dOwed) == false)
                    dOwed = 0;
                // Only the upper bound of 100 is enforced here; a negative percentage passes
                // through and gives a negative share.
                if (dPer > 100)
                {
                    dPer = 100;
                    row.SetField<decimal>("ShareExpenses", 100);
                }
                // Writing ShareAmount raises RowChanged again on this row. Clearing _isSet first
                // makes that nested call skip the calculation, and the flag is restored
                // afterwards.
                _isSet = false;
                try
                {
                    row.SetField<decimal>("ShareAmount", (dPer * dOwed) / 100);
                }
                catch (Exception fat)
                {
                    throw new TXDataException(ErrorSeverity.Fatal, fat.Source, "FundExpense changed row error", fat.Message);
                }
                _isSet = true;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Gives a newly created row a fresh Guid ID, the profile start date, a placeholder
        /// description, the Ownership percentage and zero amounts. The event fires from NewRow
        /// before the row is added, so the SetTotals call at the end sums only the rows already in
        /// the table.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;

            if (_isSet)
            {
                try
                {
                    // A Guid ID keeps new rows apart from the column default of "1", which would
                    // collide on the primary key from the second such row onward.
                    row.SetField<String>("ID", Guid.NewGuid().ToString());
                    row.SetField<DateTime>("DateCreated", _Profile.StartDate);
                    row.SetField<String>("Description", "[Enter Description]");
                    row.SetField<decimal>("ShareExpenses", _Ownership);
                    row.SetField<int>("AmountPaid", 0);
                    row.SetField<int>("ShareAmount", 0);
            }
                catch (Exception fat)
                {
                    throw new TXDataException(ErrorSeverity.Fatal, fat.Source, "FundExpense new row error", fat.Message);
                }
            }
            // SetTotals runs even when _isSet is false and no defaults were filled in.
            SetTotals();
        }

         /// <summary>
         /// Public entry point that lets callers outside the class refresh TotalAmount and
         /// TotalShareAmount.
         /// </summary>
         public void DoTotals()
        {
            SetTotals();
        }
        /// <summary>
        /// Resets TotalAmount and TotalShareAmount, then sums AmountPaid and ShareAmount over every
        /// row, including rows whose Del flag is set. Cells that do not parse as decimal, such as
        /// DBNull, count as 0. Only these two totals are recomputed.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;
            _TotalShareAmount = 0;

            int i;
            decimal dRes = 0;
            decimal dOwed = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out dRes) == false)
                    dRes = 0;

                _TotalAmount += dRes;
            }
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (decimal.TryParse(_ItemTable.Rows[i]["ShareAmount"].ToString(), out dOwed) == false)
                    dOwed = 0;

                _TotalShareAmount += dOwed;
            }
        }
        /// <summary>
        /// Reads one expense record from xr and appends it as a new transaction in tList.rmList,
        /// not in _ItemTable, which shows it only after ConvertTransactionsToTable rebuilds. It
        /// recognises the elements date, description, share_percentage_expenses, amount_paid and
        /// share_expenses and steps over all others. A null reader adds nothing but still returns
        /// true; any failure is rethrown as a fatal TXDataException.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal iAmt = 0;

            try
            {
                if (xr != null)
                {
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    // ReadElementContentAsString already moves the reader past the element, so
                    // Read is called only when the current node is not an element; otherwise the
                    // next sibling element would be skipped.
                    while (!xr.EOF && (xr.NodeType == XmlNodeType.Element || xr.Read()))
                    {
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date":
                                        string s = xr.ReadElementContentAsString();
                                        // Only ten-character dates are parsed; any other length,
                                        // or a ten-character string that DateTime.TryParse
                                        // rejects, falls back to the profile start date. The
                                        // result is stored as yyyyMMdd, like every other
                                        // transaction date.
                                        if (s.Length == 10)
                                        {
                                            DateTime dt;
                                            if (DateTime.TryParse(s, out dt))
                                            {
                                                row.SetField<String>("Date", dt.ToString("yyyyMMdd"));
                                            }
                                            else
                                                row.SetField<String>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        else
                                            row.SetField<String>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        break;
                                    case "description":
                                        string sDes = xr.ReadElementContentAsString();
                                        row.SetField<String>("Text1", sDes); 
                                        break;
                                    case "share_percentage_expenses":
                                        string sPer = xr.ReadElementContentAsString();
                                        iAmt = 100;
                                        // A failed TryParse leaves iAmt at 0, so the fallback of
                                        // 100 is written explicitly instead of through iAmt.
                                        if (decimal.TryParse(sPer, out iAmt) == false)
                                            row.SetField<decimal>("Percent1", 100);
                                        else
                                            row.SetField<decimal>("Percent1", iAmt);
                                        break;
                                    case "amount_paid":
                                        string sPaid = xr.ReadElementContentAsString();
                                        iAmt = 0;
                                        if (decimal.TryParse(sPaid, out iAmt) == false)
                                            row.SetField<decimal>("Value1", 0);
                                        else
                                            row.SetField<decimal>("Value1", iAmt);
                                        break;
                                    case "share_expenses":
                                        string sShare = xr.ReadElementContentAsString();
                                        iAmt = 0;
                                        if (decimal.TryParse(sShare, out iAmt) == false)
                                            row.SetField<decimal>("Value2", 0);
                                        else
                                            row.SetField<decimal>("Value2", iAmt);
                                        break;
                                    default:
                                        // For an unrecognised element, Read moves into it, and the
                                        // loop then walks its content node by node until it
                                        // reaches the next element.
                                        xr.Read();
                                        break;
                                }

                                break;
                        }
                    }
                    // A fresh Guid ID is assigned after parsing, so each import adds a new
                    // transaction instead of updating an existing one.
                    row.SetField<String>("ID", Guid.NewGuid().ToString());
                    row.SetField<String>("ProfileID", _ProfileID);
                    row.SetField<String>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);
                    _isDirty = true;
                }
            }
            catch (Exception fatal)
            {
                throw new TXDataException(ErrorSeverity.Fatal, fatal.Source, "FundExpenses import argument null error", fatal.Message);
            }
            return true;
        }

        /// <summary>
        /// Appends a bold heading and a five-column table to sectEmp, with the date, description,
        /// share percentage, amount paid and share amount of each item row, followed by a totals
        /// row. The totals row prints _TotalAmount and _TotalShareAmount as they stand, so
        /// SetTotals must have run since the last change for them to match the rows above.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Table table;
            Paragraph paragraph = sectEmp.AddParagraph();
            paragraph.AddFormattedText("Fund Expenses", TextFormat.Bold).Font.Size = 12;
            paragraph.AddLineBreak();

            // std create table
            table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            // set table cols
            Column column = table.AddColumn("2.5cm");
            // The column order must match the cell indexes 0 to 4 used in the header, item and
            // totals rows.
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("6cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            // add title row
            Row row = table.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of each page the table
            // spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Share of Expenses");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Amount");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Share of Amount");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;

            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75);
            Row rowItem;
            if(_ItemTable.Rows.Count>0)
            for (int i = 0; i < _ItemTable.Rows.Count; i++) // fills running rows
            {
                // Field<DateTime> and Field<decimal> throw on a DBNull cell, so every printed row
                // needs all four values set.
                DateTime dtDate = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
                decimal dPerct = _ItemTable.Rows[i].Field<decimal>("ShareExpenses");
                decimal dOwed = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
                decimal dAmt = _ItemTable.Rows[i].Field<decimal>("ShareAmount");


                rowItem = table.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    rowItem.TopPadding = 1.5;

                    // cells
                    rowItem.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    rowItem.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    rowItem.Cells[0].AddParagraph(dtDate.ToShortDateString());

                    // cells
                    rowItem.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    rowItem.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));

                    // cells
                    rowItem.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    rowItem.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // The percentage is shown with four decimals and the amounts with two, using
                    // the current culture's group separators.
                    rowItem.Cells[2].AddParagraph(dPerct.ToString("N4"));

                    // cells
                    rowItem.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    rowItem.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    rowItem.Cells[3].AddParagraph(dOwed.ToString("N2"));

                    // cells
                    rowItem.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    rowItem.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    rowItem.Cells[4].AddParagraph(dAmt.ToString("N2"));
            }

            // The totals row leaves the description and percentage cells empty, because only the
            // two amount columns are summed.
            rowItem = table.AddRow(); // totals
            rowItem.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            rowItem.Format.Font.Bold = true;
            rowItem.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rowItem.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            rowItem.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rowItem.Cells[0].AddParagraph("Total");

            rowItem.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rowItem.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            rowItem.Cells[1].AddParagraph("");

            rowItem.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            rowItem.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            rowItem.Cells[2].AddParagraph(""); // percent

            rowItem.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            rowItem.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            rowItem.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            rowItem.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            rowItem.Cells[4].AddParagraph(_TotalShareAmount.ToString("N2"));
            rowItem.Cells[4].Format.Alignment = ParagraphAlignment.Right;

            // The empty paragraph leaves space after the table before anything else is added to
            // the section.
            sectEmp.AddParagraph("");
        }
        #endregion
    }
}
