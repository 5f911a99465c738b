/*
 * Keeps gift and donation entries in an editable DataTable (_ItemTable) and copies them to and
 * from a generic transaction list (tList.rmList), where each entry is stored as Text1, Value1,
 * Value2, Percent1 and a yyyyMMdd date string. Row events recompute each share amount as the
 * share-expenses percentage of the amount paid, and then refresh the running totals. The totals
 * feed the PDF table's last row. The XML writers emit one Item element per entry, which
 * SetRowValues reads back one node at a time, and TX15Import builds one transaction row from an
 * external XML record. ExtendedTextColumn is a separate grid text column that applies a chosen
 * horizontal and vertical alignment to its display and editing elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Windows.Controls;
using Microsoft.Win32;
using GalvaRo.Framework.Library;


using MigraDocCore.DocumentObjectModel;

using MigraDocCore.DocumentObjectModel.Tables;

using MigraDocCore.Rendering;


namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Overrides the base-class hooks to map the gift columns (Date, Description, ShareExpenses,
    /// AmountPaid, ShareAmount) onto the transaction fields Date, Text1, Percent1, Value1 and
    /// Value2.
    /// </summary>
    class GiftsDonations : TableItemBase
    {
        #region Private Variables
        /// <summary>
        /// Sum of AmountPaid over every row of _ItemTable. SetTotals rebuilds it from scratch, so a
        /// value assigned through the setter only lasts until the next recompute.
        /// </summary>
        private decimal _TotalAmount;
        /// <summary>
        /// Sum of ShareAmount over every row of _ItemTable. SetTotals recomputes it alongside
        /// _TotalAmount.
        /// </summary>
        private decimal _TotalShareAmount;

        #endregion

        #region Properties

        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { _TotalAmount = value; }
        }
        public decimal TotalShareAmount
        {
            get { return _TotalShareAmount;  }
            set { _TotalShareAmount = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Unlike the other two constructors, this one assigns neither _WorkpaperType nor
        /// _DisplayName.
        /// </summary>
        public GiftsDonations()
        {

        }
        /// <summary>
        /// Fixes the workpaper type and display name to the gifts text after the base constructor
        /// has handled the profile ID.
        /// </summary>
        public GiftsDonations(string strProfileID):base(strProfileID)
        {
            _WorkpaperType = "Gifts Donations";
            _DisplayName = "Gifts Donations";
        }
        /// <summary>
        /// Passes both arguments to the base constructor, then assigns the same fixed workpaper
        /// type and display name as the one-argument constructor.
        /// </summary>
        public GiftsDonations(string strProfileID, string strDisplayName) :
            base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Gifts Donations";
            _DisplayName = "Gifts Donations";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds _ItemTable from the transaction list, one table row per transaction row. Text1
        /// is decoded into Description, and Value1, Value2 and Percent1 become AmountPaid,
        /// ShareAmount and ShareExpenses. The stored date string is turned back into a DateTime.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            // Existing table rows are discarded first. Any edits not yet written back by
            // ConvertTransactionsFromTable are lost.
            _ItemTable.Clear();

            if (this.tList.rmList.Rows.Count > 0)
            {
                // These start at 1 but are overwritten on every parse. TryParse sets a part to 0
                // when it is not numeric, and the DateTime constructor throws for a zero or
                // out-of-range year, month or day.
                int intDay = 1;
                int intMonth = 1;
                int intYear = 1;

                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow row = _ItemTable.NewRow();

                    row.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    // Text1 holds the text produced by DataHelper.EncodeString in
                    // ConvertTransactionsFromTable, so it is decoded here for display.
                    row.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField<decimal>("ShareAmount", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    row.SetField<decimal>("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1"));

                    // A missing date, or one that is not exactly eight characters, falls back to
                    // today's date rather than failing.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        String strTemp = tList.rmList.Rows[i].Field<string>("Date");

                        // An eight-character value is read as yyyyMMdd: characters 0 to 3 give the
                        // year, 4 and 5 the month, and 6 and 7 the day. This matches the format
                        // ConvertTransactionsFromTable writes.
                        if (strTemp.Length == 8)
                        {
                            Int32.TryParse(strTemp.Substring(0, 4), out intYear);
                            Int32.TryParse(strTemp.Substring(4, 2), out intMonth);
                            Int32.TryParse(strTemp.Substring(6, 2), out intDay);
                            row.SetField<DateTime>("Date", new DateTime(intYear, intMonth, intDay));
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

                    // ID is the table's primary key, so a transaction list holding two rows with
                    // the same ID makes this Add throw a ConstraintException.
                    _ItemTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Writes _ItemTable back into the transaction list after the base implementation has run.
        /// Each table row is matched to a transaction row by ID with a linear search. A match is
        /// updated in place, and a table row with no match is appended as a new transaction.
        /// Transaction rows with no table counterpart are left untouched.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                // Declared outside the inner loop so that, when the search ends, it holds either
                // the index of the matching transaction or rmList.Rows.Count when there is none.
                int i = 0;

                for (int x = 0; x < _ItemTable.Rows.Count; x++)
                {
                    i = 0;
                    for (; i < tList.rmList.Rows.Count; i++)
                    {
                        if (tList.rmList.Rows[i].Field<string>("ID") == _ItemTable.Rows[x].Field<string>("ID"))
                        {
                            break;
                        }
                    }

                    //if found else add new
                    if (i < tList.rmList.Rows.Count)
                    {
                        // The date is stored as a yyyyMMdd string, the layout
                        // ConvertTransactionsToTable expects when it reads the list back.
                        tList.rmList.Rows[i].SetField<string>("Date", _ItemTable.Rows[x].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[i].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("Description")));
                        tList.rmList.Rows[i].SetField<decimal>("Value1", _ItemTable.Rows[x].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[i].SetField<decimal>("Value2", _ItemTable.Rows[x].Field<decimal>("ShareAmount"));
                        tList.rmList.Rows[i].SetField<decimal>("Percent1", _ItemTable.Rows[x].Field<decimal>("ShareExpenses"));
                        // The Del flag is copied rather than acted on, so rows marked for deletion
                        // stay in the list with the flag set.
                        tList.rmList.Rows[i].SetField<bool>("Del", _ItemTable.Rows[x].Field<bool>("Del"));
                    }
                    else
                    {
                        // New transactions are tied to this item and profile through ProfileDataID
                        // (_Item.ID) and ProfileID, which existing rows are assumed to already
                        // carry.
                        DataRow newRow = TransactionDataHelper.NewTransactionRow(this.tList.rmList);

                        newRow.SetField<string>("ID", _ItemTable.Rows[x].Field<string>("ID"));
                        newRow.SetField<string>("ProfileDataID", _Item.ID);
                        newRow.SetField<string>("ProfileID", _ProfileID);
                        newRow.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("Description")));
                        newRow.SetField<string>("Date", _ItemTable.Rows[x].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        newRow.SetField<decimal>("Value1", _ItemTable.Rows[x].Field<decimal>("AmountPaid"));
                        newRow.SetField<decimal>("Value2", _ItemTable.Rows[x].Field<decimal>("ShareAmount"));
                        newRow.SetField<decimal>("Percent1", _ItemTable.Rows[x].Field<decimal>("ShareExpenses"));
                        newRow.SetField<bool>("Del", _ItemTable.Rows[x].Field<bool>("Del"));

                        this.tList.rmList.Rows.Add(newRow);
                    }
                }
            }
        }
        /// <summary>
        /// Applies one XML node, by name, to the matching column of row; node names not listed here
        /// leave the row unchanged. Numbers that fail to parse become 0, and an unparsable date
        /// becomes the profile's start date. The Date text is parsed with the current culture,
        /// matching the DateTime.ToString output the XML writers in this class produce.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime tempDate;
            decimal tempDecimal;

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    // This preset is always replaced by TryParse, so the fallback actually comes
                    // from the else branch.
                    tempDate = _Profile.StartDate;

                    if (DateTime.TryParse(strNodeValue, out tempDate))
                        row["Date"] = tempDate;
                    else
                        row["Date"] = _Profile.StartDate;

                    break;
                case "Description":
                    // Descriptions are written through DataHelper.EncodeString by the XML writers,
                    // so they are decoded on the way in.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareExpenses":
                    tempDecimal = 0;

                    if (decimal.TryParse(strNodeValue, out tempDecimal))
                        row["ShareExpenses"] = tempDecimal;
                    else
                        row["ShareExpenses"] = 0;

                    break;
                case "AmountPaid":
                    tempDecimal = 0;

                    if (decimal.TryParse(strNodeValue, out tempDecimal))
                        row["AmountPaid"] = tempDecimal;
                    else
                        row["AmountPaid"] = 0;

                    break;
                case "ShareAmount":
                    tempDecimal = 0;

                    if (decimal.TryParse(strNodeValue, out tempDecimal))
                        row["ShareAmount"] = tempDecimal;
                    else
                        row["ShareAmount"] = 0;

                    break;
            }
            return row;
        }

        /// <summary>
        /// Builds the schema for _ItemTable, with ID as its single-column primary key. Date,
        /// Description and the three decimal columns have no default, so they start as DBNull
        /// unless TableNewRow or the caller fills them.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable record = new DataTable("Data");
            DataColumn dc;

            dc = new DataColumn("ID", Type.GetType("System.String"));
            // Every row whose ID is not set explicitly gets "1". A second such row therefore
            // collides on the primary key when it is added.
            dc.DefaultValue = "1";
            record.Columns.Add(dc);

            dc = new DataColumn("Del", Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            record.Columns.Add(dc);

            dc = new DataColumn("Date", typeof(System.DateTime));
            record.Columns.Add(dc);

            dc = new DataColumn("Description", Type.GetType("System.String"));
            record.Columns.Add(dc);

            dc = new DataColumn("ShareExpenses", Type.GetType("System.Decimal"));
            record.Columns.Add(dc);

            dc = new DataColumn("AmountPaid", Type.GetType("System.Decimal"));
            record.Columns.Add(dc);

            dc = new DataColumn("ShareAmount", Type.GetType("System.Decimal"));
            record.Columns.Add(dc);


            DataColumn[] pk = new DataColumn[1];
            pk[0] = record.Columns["ID"];
            record.PrimaryKey = pk;

            SetTableHandlers(record);

            return record;
        }
        
        /// <summary>
        /// Writes one row as an Item element with six child elements; the Del column is not
        /// included. Dates and decimals use their current-culture ToString form. Any failure is
        /// rethrown as a TXDataException carrying the original message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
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
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.ExclamationLevel1, ex.Source,
                    "GiftsDonations XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Produces the same Item element as WriteLocalXMLRow, but on any XmlWriter, and returns
        /// the writer so calls can be chained.
        /// </summary>
        protected override System.Xml.XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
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
                throw new TXDataException(ErrorSeverity.ExclamationLevel1, ex.Source,
                    "GiftsDonations XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes one Item element per entry in _List, casting each entry to GiftsStruct. An entry
        /// of any other type throws inside the try and comes out as a TXDataException.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<Object> _List)
        {
            try
            {
                foreach (GiftsStruct l in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // A fresh GUID is generated for each struct, so compiling the same list twice
                    // yields different IDs.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("Date", l.Date);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(l.Description));
                    xwriter.WriteElementString("ShareExpenses", l.ShareExpenses);
                    xwriter.WriteElementString("AmountPaid", l.AmountPaid);
                    xwriter.WriteElementString("ShareAmount", l.ShareAmount);
                    xwriter.WriteEndElement();
                }

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.ExclamationLevel1, ex.Source,
                    "GiftsDonations XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Wraps every row of _ItemTable in a single Gifts_Donations element, using the same child
        /// layout as WriteLocalXMLRow. When the table is empty nothing is written, not even the
        /// wrapper element.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Gifts_Donations");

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
                throw new TXDataException(ErrorSeverity.ExclamationLevel1, ex.Source,
                    "GiftsDonations XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Recomputes ShareAmount whenever a row changes, then refreshes the totals. The row's own
        /// SetField calls raise this event again, so _isSet is cleared around the writes. The
        /// nested calls then skip the recompute and only run SetTotals. For example, ShareExpenses
        /// 25 and AmountPaid 80 give ShareAmount 25 * 80 / 100 = 20.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;

            if (_isSet == true)
            {
                decimal shareExpenses;

                // Values are read through ToString and TryParse, so a DBNull cell (empty string)
                // counts as 0 instead of throwing.
                if (!decimal.TryParse(row["ShareExpenses"].ToString(), out shareExpenses))
                    shareExpenses = 0;

                decimal amountPaid;

                if (!decimal.TryParse(row["AmountPaid"].ToString(), out amountPaid))
                    amountPaid = 0;

                // Percentages above 100 are capped in both the local value and the row. For
                // example, 150 with AmountPaid 200 becomes 100 and gives ShareAmount 200. No lower
                // bound is applied, so negative percentages pass through.
                if (shareExpenses > 100)
                {
                    shareExpenses = 100;
                    row.SetField<decimal>("ShareExpenses", 100);
                }

                // Cleared before the write so the RowChanged event raised by SetField does not
                // start another recompute.
                _isSet = false;

                try
                {
                    row.SetField<decimal>("ShareAmount", ((shareExpenses * amountPaid) / 100));
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.ExclamationLevel1, ex.Source,
                    "GiftsDonations changed row error", ex.Message);
                }

                // Restored afterwards so that later user edits are recomputed, and the item is
                // flagged as changed.
                _isSet = true;
                _isDirty = true;
            }
            // Runs on every change, including the nested events raised above.
            SetTotals();
        }

        /// <summary>
        /// Fills default values into rows created while _isSet is true: a new GUID as ID, the
        /// profile start date, placeholder description text, a 100 percent share, and zero amounts.
        /// Rows created while _isSet is false keep the column defaults from GetEmptyTable.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;

            //we can distinguish programaticly
            //added rows by setting this variable
            if (_isSet == true)
            {
                try
                {
                    row.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    row.SetField<DateTime>("Date", _Profile.StartDate);
                    row.SetField<string>("Description", "[Enter Description]");
                    row.SetField<int>("ShareExpenses", 100);
                    row.SetField<int>("AmountPaid", 0);
                    row.SetField<int>("ShareAmount", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.ExclamationLevel1, ex.Source,
                        "GiftsDonations new row error", ex.Message);
                }
            }
            // Totals are refreshed even when the defaults were skipped.
            SetTotals();
        }
        /// <summary>
        /// Recomputes both totals from scratch in two passes over _ItemTable. Cells are read
        /// through ToString and TryParse, so empty or DBNull cells add 0. The Del column is not
        /// checked, so rows marked for deletion still count. For example, rows with AmountPaid 100
        /// and 50 and ShareAmount 100 and 25 give totals of 150 and 125.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;
            _TotalShareAmount = 0;

            //Calculate Totals
            int i;
            decimal tempDecimal;

            tempDecimal = 0;
            i = 0;
            for (; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out tempDecimal))
                    tempDecimal = 0;

                _TotalAmount = _TotalAmount + tempDecimal;
            }

            tempDecimal = 0;
            i = 0;
            for (; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmount"].ToString(), out tempDecimal))
                    tempDecimal = 0;

                _TotalShareAmount = _TotalShareAmount + tempDecimal;
            }


        }

        /// <summary>
        /// Reads elements from xr until the reader is exhausted and collects their values into a
        /// single new transaction row. Elements with other names are skipped, and the row is
        /// appended once at the end. The method returns true whenever nothing throws, including
        /// when xr is null, in which case no row is added.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal tempAmt = 0;
            decimal tempPercent = 0;

            try
            {
                if (xr != null)
                {
                    DataRow row = TransactionDataHelper.NewTransactionRow(this.tList.rmList);

                    bool blnAtNext = false;

                    // ReadElementContentAsString already leaves the reader on the node after the
                    // element. blnAtNext makes the loop examine that node before calling Read
                    // again; without it, adjacent elements would be skipped.
                    while (blnAtNext || xr.Read())
                    {
                        blnAtNext = false;
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    String strDate = xr.ReadElementContentAsString();
                                    blnAtNext = true;
                                    DateTime tempDate;

                                    // Only ten-character values are parsed, with current-culture
                                    // DateTime.TryParse; other lengths, and parse failures, store
                                    // the profile start date. The result is kept in the same
                                    // yyyyMMdd form the rest of the class reads.
                                    if (strDate.Length == 10)
                                    {
                                        //MM/dd/yyyy
                                        if(DateTime.TryParse(strDate, out tempDate))
                                            row.SetField<string>("Date", tempDate.ToString("yyyyMMdd"));
                                        else
                                            row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    else
                                    {
                                        row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    break;
                                case "charity_name":
                                    String strDescr = xr.ReadElementContentAsString();
                                    blnAtNext = true;
                                    // The charity name is stored in Text1 exactly as read, without
                                    // passing through DataHelper.EncodeString.
                                    row.SetField<string>("Text1", strDescr);
                                    break;
                                case "share_percentage_expenses":
                                    String strPerc = xr.ReadElementContentAsString();
                                    blnAtNext = true;
                                    // This preset is replaced by TryParse; the 100 percent
                                    // fallback for unparsable text comes from the else branch.
                                    tempPercent = 100;

                                    if (decimal.TryParse(strPerc, out tempPercent))
                                        row.SetField<decimal>("Percent1", tempPercent);
                                    else
                                        row.SetField<decimal>("Percent1", 100);

                                    break;
                                case "amount_paid":
                                    String strAmt = xr.ReadElementContentAsString();
                                    blnAtNext = true;
                                    tempAmt = 0;

                                    if (decimal.TryParse(strAmt, out tempAmt))
                                        row.SetField<decimal>("Value1", tempAmt);
                                    else
                                        row.SetField<decimal>("Value1", 0);

                                    break;
                                // share_expenses fills Value2, the field that
                                // ConvertTransactionsToTable maps to ShareAmount, not the
                                // percentage field Percent1.
                                case "share_expenses":
                                    String strPrn = xr.ReadElementContentAsString();
                                    blnAtNext = true;
                                    tempAmt = 0;

                                    if (decimal.TryParse(strPrn, out tempAmt))
                                        row.SetField<decimal>("Value2", tempAmt);
                                    else
                                        row.SetField<decimal>("Value2", 0);

                                    break;
                            }
                        }
                    }

                    // The identifying fields are set after the loop. A record with no recognised
                    // elements still produces a row containing only these values.
                    row.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);
                    this.tList.rmList.Rows.Add(row);

                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.ExclamationLevel1, ex.Source,
                    "EmploymentRelated import argument null error", ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Appends a heading and a five-column table to the section: a bold header row, one row per
        /// entry and a closing totals row. The totals come from _TotalAmount and _TotalShareAmount,
        /// so they are only as current as the last SetTotals call.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            MigraDoc.DocumentObjectModel.Paragraph gdPar = sectEmp.AddParagraph();
            gdPar.AddFormattedText("Gifts and Donations", TextFormat.Bold).Font.Size = 12;
            gdPar.AddLineBreak();

            MigraDoc.DocumentObjectModel.Tables.Table gdTab = sectEmp.AddTable();
            gdTab.Style = "Table";
            gdTab.Borders.Color = PDFSetStyles.TableBorder;
            gdTab.Borders.Width = 0.25;
            gdTab.Borders.Left.Width = 0.5;
            gdTab.Borders.Right.Width = 0.5;
            gdTab.Rows.LeftIndent = 0;

            // Columns, in order, hold date, description, share percentage, amount and share
            // amount; their widths add up to 15.5 cm.
            MigraDoc.DocumentObjectModel.Tables.Column col = gdTab.AddColumn("2.5cm");
            col.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            col = gdTab.AddColumn("4cm");
            col.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            col = gdTab.AddColumn("2cm");
            col.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            col = gdTab.AddColumn("3.5cm");
            col.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            col = gdTab.AddColumn("3.5cm");
            col.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

            MigraDoc.DocumentObjectModel.Tables.Row row = gdTab.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of each page the table
            // spans.
            row.HeadingFormat = true;
            row.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Share Expenses");
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Amount");
            row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Amount Share");
            row.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;
            // Adds a single 0.75-wide box border to the header area, starting at the first cell.
            gdTab.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, MigraDoc.DocumentObjectModel.BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);

            MigraDoc.DocumentObjectModel.Tables.Row itemRow;

            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    DateTime tempDate = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal tempAmount = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
                    decimal tempAmountShare = _ItemTable.Rows[i].Field<decimal>("ShareAmount");
                    decimal tempShareExpenses = _ItemTable.Rows[i].Field<decimal>("ShareExpenses");

                    itemRow = gdTab.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    itemRow.TopPadding = 1.5;
                    itemRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    itemRow.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    // ToShortDateString follows the current culture, so the printed date layout
                    // depends on the machine's settings.
                    itemRow.Cells[0].AddParagraph(tempDate.ToShortDateString());
                    itemRow.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    itemRow.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    itemRow.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    itemRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // The percentage is shown with four decimals and the amounts with two, each
                    // with culture-specific group separators. For example, 12.5 prints as 12.5000
                    // and 1234.5 as 1,234.50 under an English culture.
                    itemRow.Cells[2].AddParagraph(tempShareExpenses.ToString("N4"));
                    itemRow.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    itemRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    itemRow.Cells[3].AddParagraph(tempAmount.ToString("N2"));
                    itemRow.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    itemRow.Cells[4].AddParagraph(tempAmountShare.ToString("N2"));
                    itemRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                }
            }

            // The totals row is always added, even when the table has no entries, and then shows
            // zeros.
            itemRow = gdTab.AddRow();
            itemRow.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            itemRow.Format.Font.Bold = true;
            itemRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            itemRow.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            itemRow.Cells[0].AddParagraph("Total");
            itemRow.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            itemRow.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[1].AddParagraph("");
            itemRow.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            itemRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[2].AddParagraph("");
            itemRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            itemRow.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            itemRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[4].AddParagraph(_TotalShareAmount.ToString("N2"));
            itemRow.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

            // A trailing empty paragraph separates the table from whatever the caller adds to the
            // section next.
            sectEmp.AddParagraph("");

        }
        #endregion
    }

    /// <summary>
    /// Grid text column that applies the configured alignment to each generated cell element, both
    /// in display mode and when editing.
    /// </summary>
    internal class ExtendedTextColumn : Microsoft.Windows.Controls.DataGridTextColumn
    {
        #region Members

        /// <summary>
        /// Vertical alignment defaults to Center. Horizontal alignment keeps the enum's default
        /// value, Left, until it is set.
        /// </summary>
        private System.Windows.VerticalAlignment _VerticalAlignment = System.Windows.VerticalAlignment.Center;
        private System.Windows.HorizontalAlignment _HorizontalAlignment;

        #endregion

        #region Properties

        /// <summary>
        /// Read only when cells generate their elements, so a change affects cells generated after
        /// it, not elements that already exist.
        /// </summary>
        public System.Windows.HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return _HorizontalAlignment;
            }
            set
            {
                _HorizontalAlignment = value;
            }
        }

        public System.Windows.VerticalAlignment VerticalAlignment
        {
            get
            {
                return _VerticalAlignment;
            }
            set
            {
                _VerticalAlignment = value;
            }
        }

        #endregion


        #region Methods
        /// <summary>
        /// Positions the base display element inside its cell according to the two stored
        /// alignments.
        /// </summary>
        protected override System.Windows.FrameworkElement GenerateElement(Microsoft.Windows.Controls.DataGridCell cell, object dataItem)
        {
            System.Windows.FrameworkElement element = base.GenerateElement(cell, dataItem);

            element.HorizontalAlignment = _HorizontalAlignment;
            element.VerticalAlignment = _VerticalAlignment;

            return (element);
        }

        /// <summary>
        /// The base element is cast to a TextBox, which throws if the base ever returns another
        /// element type. Horizontal placement is applied as text alignment inside the box rather
        /// than as the box's own alignment.
        /// </summary>
        protected override System.Windows.FrameworkElement GenerateEditingElement(Microsoft.Windows.Controls.DataGridCell cell, object dataItem)
        {
            System.Windows.Controls.TextBox textBox = (System.Windows.Controls.TextBox)base.GenerateEditingElement(cell, dataItem);

            textBox.TextAlignment = GetTextAlignment();
            textBox.VerticalAlignment = _VerticalAlignment;

            return (textBox);
        }

        /// <summary>
        /// Maps the stored horizontal alignment to a text alignment for the editing box. Stretch
        /// becomes Justify, and any unlisted value falls back to Left.
        /// </summary>
        private System.Windows.TextAlignment GetTextAlignment()
        {
            switch (_HorizontalAlignment)
            {
                case System.Windows.HorizontalAlignment.Center:
                    return (System.Windows.TextAlignment.Center);
                case System.Windows.HorizontalAlignment.Left:
                    return (System.Windows.TextAlignment.Left);
                case System.Windows.HorizontalAlignment.Right:
                    return (System.Windows.TextAlignment.Right);
                case System.Windows.HorizontalAlignment.Stretch:
                    return (System.Windows.TextAlignment.Justify);
                default:
                    return (System.Windows.TextAlignment.Left);
            }
        }
        #endregion
    }
}
