/*
 * Keeps a list of shared expenses for one profile item, with a date, a description, the share
 * percentage, the amount paid and the share amount. The rows are kept in two forms: the
 * transaction list rows in tList.rmList, with generic columns Date, Text1, Value1, Value2 and
 * Percent1, and the editable _ItemTable built by GetEmptyTable. ConvertTransactionsToTable and
 * ConvertTransactionsFromTable copy between the two forms. The table event handlers recompute each
 * row's share amount and the running totals. The class also reads and writes the rows as XML,
 * imports one entry from an external XML fragment, and renders the table with its totals into a
 * PDF section.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

using GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Share-expense workpaper; the base class supplies _ItemTable, tList, _Profile, _Item,
    /// _ProfileID and the _isSet and _isDirty flags that the overrides below rely on.
    /// </summary>
    class ShareExpense : TableItemBase
    {
        /// <summary>
        /// Running sum of the AmountPaid column, rebuilt from scratch by SetTotals.
        /// </summary>
        private decimal _TotalAmount;     //!<Total of amount paid.
        /// <summary>
        /// Running sum of the ShareAmount column, rebuilt from scratch by SetTotals.
        /// </summary>
        private decimal _TotalShareAmount;    //!<Total of share amounts.

        /// <summary>
        /// Read-only; the value is only as current as the last SetTotals call.
        /// </summary>
        public decimal TotalAmount { get { return _TotalAmount; } }
        public decimal TotalShareAmount { get { return _TotalShareAmount; } }
        /// <summary>
        /// Setting the ownership marks the item dirty, but existing rows keep their percent; only
        /// rows created afterwards by TableNewRow pick up the new value.
        /// </summary>
        public decimal Ownership { get { return _Ownership; } set { _Ownership = value; _isDirty = true; } }

        /// <summary>
        /// Percent given to the ShareExpenses column of each new row.
        /// </summary>
        private decimal _Ownership = 100;							//default ownership percent

        /// <summary>
        /// Both constructors set the same workpaper type label and differ only in whether a display
        /// name is passed to the base.
        /// </summary>
        public ShareExpense(string strProfileID) : base(strProfileID)
        {
            _WorkpaperType = "Share Expenses";
        }

        public ShareExpense(string strProfileID, string strDisplayName) : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Share Expenses";
        }

        /// <summary>
        /// Rebuilds _ItemTable from the transaction list, mapping Text1 to Description (decoded),
        /// Value1 to AmountPaid, Value2 to ShareAmount and Percent1 to ShareExpenses.
        /// </summary>
        protected override void ConvertTransactionsToTable() //!<Convert from transaction data list to ItemTable.
        {
            // Clearing first means repeated calls replace the rows rather than appending duplicate
            // IDs, which the primary key on ID would reject.
            _ItemTable.Clear();

            if (tList.rmList.Rows.Count > 0)
            {
                // Declared outside the loop and overwritten by each row that has an
                // eight-character date.
                int dd = 1, mm = 1, yyyy = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow nrow = _ItemTable.NewRow();
                    nrow.SetField("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    nrow.SetField("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    nrow.SetField("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    nrow.SetField("ShareAmount", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    nrow.SetField("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1"));
                    // The stored date is a compact yyyyMMdd string; a missing value or one of any
                    // other length falls back to today's date.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string sDate = tList.rmList.Rows[i].Field<string>("Date");
                        // Characters 0 to 3 are read as the year, 4 to 5 as the month and 6 to 7
                        // as the day, matching the "yyyyMMdd" format written by
                        // ConvertTransactionsFromTable.
                        if (sDate.Length == 8)
                        {
                            int.TryParse(sDate.Substring(0, 4), out yyyy);
                            int.TryParse(sDate.Substring(4, 2), out mm);
                            int.TryParse(sDate.Substring(6, 2), out dd);
                            nrow.SetField("DateCreated",
                                new DateTime(yyyy, mm, dd));
                        }
                        else
                        {
                            nrow.SetField("DateCreated",
                                 DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        nrow.SetField("DateCreated",
                                DateTime.Today.Date);
                    }
                    _ItemTable.Rows.Add(nrow);
                }
            }
        }

        /// <summary>
        /// Writes the table rows back into the transaction list, updating the row with the same ID
        /// or appending a new transaction row when no ID matches.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int ci;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Linear search by ID; when the loop ends without a break, ci equals the row
                    // count, and that value is the "not found" signal tested below.
                    for (ci = 0; ci < tList.rmList.Rows.Count; ci++)
                    {
                        if (tList.rmList.Rows[ci].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }
                    if (ci < tList.rmList.Rows.Count)
                    {
                        // The date goes back in the compact yyyyMMdd form that
                        // ConvertTransactionsToTable reads, and the description is re-encoded to
                        // mirror the decode done on the way in.
                        tList.rmList.Rows[ci].SetField("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[ci].SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[ci].SetField("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[ci].SetField("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        tList.rmList.Rows[ci].SetField("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        // The Del flag is copied across, so deletion in the table is passed on as
                        // a flag on the transaction row rather than by removing it.
                        tList.rmList.Rows[ci].SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // A new transaction row also gets the ProfileDataID and ProfileID that
                        // link it to this item and profile; updated rows keep their existing
                        // links.
                        DataRow nrow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        nrow.SetField("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        nrow.SetField("ProfileDataID", _Item.ID);
                        nrow.SetField("ProfileID", _ProfileID);
                        nrow.SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        nrow.SetField("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        nrow.SetField("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        nrow.SetField("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        nrow.SetField("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        nrow.SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        tList.rmList.Rows.Add(nrow);
                    }
                }
            }
        }

        /// <summary>
        /// Fills one column of a row from an XML node's text; node names not listed are ignored and
        /// the row is returned unchanged.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime dtVal;
            decimal val;
            switch (strNodeName)
            {
                case "ID": row["ID"] = strNodeValue; break;
                case "DateCreated":
                    dtVal = _Profile.StartDate;
                    // A date that fails to parse falls back to the profile start date; the earlier
                    // assignment to dtVal is overwritten by TryParse either way.
                    if (!DateTime.TryParse(strNodeValue, out dtVal))
                    {
                        row["DateCreated"] = _Profile.StartDate;
                    }
                    else
                    {
                        row["DateCreated"] = dtVal;
                    }
                    break;
                // Descriptions are stored encoded in XML and decoded here, the reverse of the
                // EncodeString calls in the writers.
                case "Description": row["Description"] = DataHelper.DecodeString(strNodeValue); break;
                // Each numeric field gets 0 when its text does not parse as a decimal, so a blank
                // or malformed value never leaves the column empty.
                case "ShareExpenses":
                    val = 0;
                    if (decimal.TryParse(strNodeValue, out val))
                    {
                        row["ShareExpenses"] = val;
                    }
                    else
                    {
                        row["ShareExpenses"] = 0;
                    }
                    break;
                case "AmountPaid":
                    val = 0;
                    if (decimal.TryParse(strNodeValue, out val))
                    {
                        row["AmountPaid"] = val;
                    }
                    else
                    {
                        row["AmountPaid"] = 0;
                    }
                    break;
                case "ShareAmount":
                    val = 0;
                    if (decimal.TryParse(strNodeValue, out val))
                    {
                        row["ShareAmount"] = val;
                    }
                    else
                    {
                        row["ShareAmount"] = 0;
                    }
                    break;
            }
            return row;
        }

        /// <summary>
        /// Builds the schema that every other method indexes by column name, so renaming a column
        /// here means changing every string lookup in the class.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable dt = new DataTable("Data");
            DataColumn column;

            column = new DataColumn("ID", System.Type.GetType("System.String"));
            // New rows default to ID "1" until TableNewRow assigns a GUID.
            column.DefaultValue = "1"; dt.Columns.Add(column);
            column = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            // Del defaults to false so rows are live unless marked otherwise.
            column.DefaultValue = false; dt.Columns.Add(column);
            column = new DataColumn("DateCreated", System.Type.GetType("System.DateTime"));
            dt.Columns.Add(column);
            column = new DataColumn("Description", System.Type.GetType("System.String"));
            dt.Columns.Add(column);
            column = new DataColumn("ShareExpenses", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(column);
            column = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(column);
            column = new DataColumn("ShareAmount", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(column);

            DataColumn[] PrimaryKeyColumns = new DataColumn[1];
            PrimaryKeyColumns[0] = dt.Columns["ID"];
            // ID is the primary key, so the DataTable rejects a second row with the same ID.
            dt.PrimaryKey = PrimaryKeyColumns;

            // The handlers are attached before the table is returned, so rows added later go
            // through TableNewRow and TableRowChanged.
            SetTableHandlers(dt);

            return dt;
        }

        /// <summary>
        /// Writes one row as an Item element with the same six children that SetRowValues reads
        /// back; any writer error is rethrown as a critical data exception.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // DateCreated is written with the default DateTime text form, which
                // DateTime.TryParse in SetRowValues can read back under the same culture.
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception an)
            {
                throw new TXDataException(ErrorSeverity.Critical, an.Source, "ShareExpenses XML compile error", an.Message);
            }
        }

        /// <summary>
        /// Same element layout as WriteLocalXMLRow, but for the general XmlWriter; it returns the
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
            catch (Exception an)
            {
                throw new TXDataException(ErrorSeverity.Critical, an.Source, "ShareExpenses XML compile argument error", an.Message);
            }
        }

        /// <summary>
        /// Writes each entry of the list as an Item; every element must be a ShareExpenseStruct, or
        /// the cast in the foreach throws and is rethrown as a critical data exception.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (ShareExpenseStruct eS in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // A fresh GUID is made for each struct, so IDs are not carried over from the
                    // source list.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("DateCreated", eS.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(eS.Description));
                    xwriter.WriteElementString("ShareExpenses", eS.ShareExpenses);
                    xwriter.WriteElementString("AmountPaid", eS.AmountPaid);
                    xwriter.WriteElementString("ShareAmount", eS.ShareAmount);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception an)
            {
                throw new TXDataException(ErrorSeverity.Critical, an.Source, "ShareExpenses XML compile argument error", an.Message);
            }
        }

        /// <summary>
        /// Writes all rows inside a Share_Expense wrapper; with an empty table nothing at all is
        /// written, not even the wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Share_Expense");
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
            catch (Exception an)
            {
                throw new TXDataException(ErrorSeverity.Critical, an.Source, "ShareExpenses XML compile argument error", an.Message);
            }
        }

        /// <summary>
        /// Runs after a row changes and derives ShareAmount from the percent and the amount paid,
        /// e.g. 25 percent of 80 gives 20.
        /// </summary>
        protected override void TableRowChanged(Object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;
            // _isSet acts as a guard: it is cleared while ShareAmount is written so that the
            // change caused by this handler does not run the calculation again.
            if (_isSet)
            {
                decimal percent;
                // Both values are parsed from their text form, so a null cell (empty text) counts
                // as 0 instead of throwing.
                if (!decimal.TryParse(row["ShareExpenses"].ToString(), out percent)) percent = 0;
                decimal dAmt;
                if (!decimal.TryParse(row["AmountPaid"].ToString(), out dAmt)) dAmt = 0;
                // Percent is capped at 100, and the row is corrected too; e.g. 150 percent on 80
                // becomes 100 percent and a share amount of 80.
                if (percent > 100)
                {
                    percent = 100;
                    row.SetField("ShareExpenses", 100m);
                }

                _isSet = false;
                try
                {
                    row.SetField("ShareAmount", percent * dAmt / 100);
                }
                catch (Exception an)
                {
                    throw new TXDataException(ErrorSeverity.Critical, an.Source, "ShareExpenses new row error", an.Message);
                }
                // The guard is restored only when the write succeeds; if it throws, _isSet stays
                // false and later edits are not recomputed.
                _isSet = true;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Fills a new row with defaults: a GUID ID, the profile start date, a placeholder
        /// description, the current Ownership percent and zero amounts.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow nrow = e.Row;
            if (_isSet)
            {
                try
                {
                    nrow.SetField("ID", Guid.NewGuid().ToString());
                    nrow.SetField("DateCreated", _Profile.StartDate);
                    nrow.SetField("Description", "[Enter Description]");
                    nrow.SetField("ShareExpenses", _Ownership);
                    nrow.SetField("AmountPaid", 0);
                    nrow.SetField("ShareAmount", 0);
                }
                catch (Exception an)
                {
                    throw new TXDataException(ErrorSeverity.Critical, an.Source, "ShareExpenses new row error", an.Message);
                }
            }
            // Totals are refreshed whether or not the defaults were applied.
            SetTotals();
        }

        /// <summary>
        /// Public entry point to recompute TotalAmount and TotalShareAmount, for example before
        /// PrintToPdf reads them.
        /// </summary>
        public void DoTotals()
        {
            SetTotals();
        }

        /// <summary>
        /// Sums AmountPaid and ShareAmount over every row, including rows flagged Del; cells that
        /// do not parse, such as nulls, add 0.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;           //!<Total of amount paid.
            _TotalShareAmount = 0;      //!<Total of share exenses

            int i;
            decimal val = 0;
            decimal dPaid = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out val)) val = 0;
                _TotalAmount += val;
            }
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmount"].ToString(), out dPaid)) dPaid = 0;
                _TotalShareAmount += dPaid;
            }
        }

        /// <summary>
        /// Reads one entry from an XML fragment into a new transaction row and appends it to the
        /// transaction list, not to _ItemTable; with a null reader nothing is added and true is
        /// still returned.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal iVal = 0;
            decimal dVal = 0;
            string strVal;
            DateTime dtVal;

            try
            {
                if (xr != null)
                {
                    DataRow nrow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    bool bAdvanced = false;
                    // ReadElementContentAsString leaves the reader on the node after the element
                    // it read, so bAdvanced skips the next Read and that node is examined rather
                    // than skipped.
                    while (bAdvanced || xr.Read())
                    {
                        bAdvanced = false;
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    strVal = xr.ReadElementContentAsString(); bAdvanced = true;
                                    // Only ten-character date text is parsed; any other length, or
                                    // ten characters that fail to parse, stores the profile start
                                    // date, always as yyyyMMdd.
                                    if (strVal.Length == 10)
                                    {
                                        if (DateTime.TryParse(strVal, out dtVal))
                                        {
                                            nrow.SetField("Date", dtVal.ToString("yyyyMMdd"));
                                        }
                                        else
                                        {
                                            nrow.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                    }
                                    else
                                    {
                                        nrow.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    break;
                                case "description":
                                    strVal = xr.ReadElementContentAsString(); bAdvanced = true;
                                    // The description is stored as read, without the EncodeString
                                    // step used when writing table rows back.
                                    nrow.SetField("Text1", strVal);
                                    break;
                                case "share_percentage_expenses":
                                    strVal = xr.ReadElementContentAsString(); bAdvanced = true;
                                    // A percent that does not parse is stored as 100; the amounts
                                    // below are stored as 0 instead.
                                    dVal = 100;
                                    if (decimal.TryParse(strVal, out dVal))
                                    {
                                        nrow.SetField("Percent1", dVal);
                                    }
                                    else
                                    {
                                        nrow.SetField("Percent1", 100m);
                                    }
                                    break;
                                case "amount_paid":
                                    strVal = xr.ReadElementContentAsString(); bAdvanced = true;
                                    iVal = 0;
                                    if (decimal.TryParse(strVal, out iVal))
                                    {
                                        nrow.SetField("Value1", iVal);
                                    }
                                    else
                                    {
                                        nrow.SetField("Value1", 0m);
                                    }
                                    break;
                                // The share_expenses element supplies the share amount (Value2)
                                // directly; it is not recomputed from the percent here.
                                case "share_expenses":
                                    strVal = xr.ReadElementContentAsString(); bAdvanced = true;
                                    iVal = 0;
                                    if (decimal.TryParse(strVal, out iVal))
                                    {
                                        nrow.SetField("Value2", iVal);
                                    }
                                    else
                                    {
                                        nrow.SetField("Value2", 0m);
                                    }
                                    break;
                            }
                        }
                    }

                    // The ID and profile links are set after the loop, so elements in the fragment
                    // cannot override them.
                    nrow.SetField("ID", Guid.NewGuid().ToString());
                    nrow.SetField("ProfileID", _ProfileID);
                    nrow.SetField("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(nrow);
                    _isDirty = true;
                }
            }
            catch (Exception an)
            {
                throw new TXDataException(ErrorSeverity.Critical, an.Source, "ShareExpenses import argument null error", an.Message);
            }

            return true;
        }

        /// <summary>
        /// Adds a bold heading, then a five-column table with a header row, one row per table row
        /// and a closing Total row to the given section.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph paragraph = sectEmp.AddParagraph();
            paragraph.AddFormattedText("Share Expense", TextFormat.Bold).Font.Size = 12;
            paragraph.AddLineBreak();
            Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            // Column widths in order: date, description, share percent, amount paid and share
            // amount; the header row uses the same order.
            Column column = table.AddColumn("2.5cm"); column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("6cm"); column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3cm"); column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm"); column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm"); column.Format.Alignment = ParagraphAlignment.Right;


            Row row = table.AddRow();
            // HeadingFormat marks the first row as a heading, which MigraDoc repeats at the top of
            // each page the table spans.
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
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Share of Expenses");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Amount Paid");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Share of Amount Paid");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;
            table.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            Row row2;
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Field<T> reads typed values, so the date and the three decimals are
                    // formatted with ToShortDateString and N2 (grouped, two decimals).
                    DateTime dtDate = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
                    decimal ShareExpenses = _ItemTable.Rows[i].Field<decimal>("ShareExpenses");
                    decimal AmountPaid = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
                    decimal ShareAmount = _ItemTable.Rows[i].Field<decimal>("ShareAmount");
                        row2 = table.AddRow();
                        row.Format.Font.Size = 10;
                        row.Format.Font.Bold = false;
                        row2.TopPadding = 1.5;
                        row2.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                        row2.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                        row2.Cells[0].AddParagraph(dtDate.ToShortDateString());
                        row2.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                        // Descriptions are decoded for display, matching how they are kept encoded
                        // in stored data.
                        row2.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        row2.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                        row2.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                        row2.Cells[2].AddParagraph(ShareExpenses.ToString("N2"));
                        row2.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                        row2.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                        row2.Cells[3].AddParagraph(AmountPaid.ToString("N2"));
                        row2.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                        row2.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                        row2.Cells[4].AddParagraph(ShareAmount.ToString("N2"));

                }
            }
            // The Total row is added even when there are no item rows.
            row2 = table.AddRow();
            row2.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row2.Format.Font.Bold = true;
            row2.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row2.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row2.Cells[0].AddParagraph("Total");
            row2.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row2.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[1].AddParagraph("");
            row2.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row2.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[2].AddParagraph("");
            row2.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            // TotalAmount and TotalShareAmount are read as they stand and are not recomputed here,
            // so SetTotals or DoTotals must have run after the last edit for them to match the
            // rows.
            row2.Cells[3].AddParagraph(TotalAmount.ToString("N2"));
            row2.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row2.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[4].AddParagraph(TotalShareAmount.ToString("N2"));
            row2.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            // The empty paragraph after the table keeps space before whatever is added to the
            // section next.
            sectEmp.AddParagraph("");
        }
    }
}
