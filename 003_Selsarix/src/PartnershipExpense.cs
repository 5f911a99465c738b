/*
 * Keeps a list of partnership expense entries, each with a date, a description, an amount paid, a
 * share percentage and the resulting share amount, and moves them between the transaction list
 * tList.rmList, the editable DataTable _ItemTable, XML and a PDF table. ConvertTransactionsToTable
 * fills _ItemTable from the transaction rows, and ConvertTransactionsFromTable writes edits back
 * by matching rows on ID. While _ItemTable is edited, the row handlers recompute each row's share
 * amount from its percentage and amount paid and refresh the cached totals that PrintToPdf prints.
 * SetRowValues accepts the same element names the XML writers produce, and TX15Import adds one
 * transaction from a record with different element names.
 */
using System;
using System.Collections.Generic;
using GalvaRo.Framework.Library;
using System.Data;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;


namespace Selsarix
{
    /// <summary>
    /// Each entry lives in two shapes: a transaction row in tList.rmList with generic columns
    /// (Text1, Value1, Value2, Percent1, Date as a yyyyMMdd string) and a row in _ItemTable with
    /// named, typed columns, so any new field must be mapped in both conversion methods.
    /// </summary>
    class PartnershipExpense : TableItemBase
    {
        /// <summary>
        /// Cached sum of AmountPaid over _ItemTable. It changes only when SetTotals runs, so it can
        /// be stale after edits that raise no row events.
        /// </summary>
        private decimal _TotalAmount;
        /// <summary>
        /// Cached sum of ShareAmount over _ItemTable, refreshed together with _TotalAmount in
        /// SetTotals.
        /// </summary>
        private decimal _TotalShareAmount;
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
        }

        public decimal TotalShareAmount
        {
            get { return _TotalShareAmount; }
        }
       
        /// <summary>
        /// Setting this marks the item dirty but does not touch existing rows; the value is only
        /// used as the starting ShareExpenses of rows created afterwards in TableNewRow.
        /// </summary>
        public decimal Ownership
        {
            get { return _Ownership; }
            set
            {
                _Ownership = value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Defaults to 100, so new rows start with the full amount counted as the partner's share
        /// until Ownership is set.
        /// </summary>
        private decimal _Ownership = 100;
        
        #region Constructors
        /// <summary>
        /// All three constructors set the same workpaper label; the two with arguments pass the
        /// profile ID and display name on to TableItemBase.
        /// </summary>
        public PartnershipExpense()
        {
            _WorkpaperType = "Partnership Expenses";
        }
        public PartnershipExpense(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Partnership Expenses";
        }
        
        public PartnershipExpense(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Partnership Expenses";
        }
        #endregion

        protected override void ConvertTransactionsToTable()
        {
            // Clearing first makes this a full rebuild, so calling it repeatedly does not
            // duplicate rows.
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                // These hold the parsed date parts; int.TryParse writes 0 into its out variable
                // when a part is not numeric.
                int iYear = 1;
                int iMonth = 1;
                int iDay = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow dr = _ItemTable.NewRow();
                    dr.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    dr.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    dr.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    dr.SetField<decimal>("ShareAmount", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    dr.SetField<decimal>("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1"));
                    // A null or missing Date cell falls back to today's date rather than leaving
                    // DateCreated empty.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");
                        // Only the 8-character yyyyMMdd form written by
                        // ConvertTransactionsFromTable is parsed: characters 0-3 become the year,
                        // 4-5 the month and 6-7 the day. Any other length falls back to today's
                        // date.
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out iYear);
                            int.TryParse(strDate.Substring(4, 2), out iMonth);
                            int.TryParse(strDate.Substring(6, 2), out iDay);
                            dr.SetField<DateTime>("DateCreated", new DateTime(iYear, iMonth, iDay));
                        }
                        else
                            dr.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                    }
                    else
                        dr.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                    _ItemTable.Rows.Add(dr);
                }
            }
        }

        protected override void ConvertTransactionsFromTable()
        {
            // The base implementation runs before the per-row copy, so anything it does to
            // tList.rmList is already in place when the ID matching below starts.
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int iTxCount = 0;
                // For each table row, a linear search over the transaction rows finds the one with
                // the same ID, so the cost grows with the product of the two row counts.
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    iTxCount = 0;
                    for (; iTxCount < tList.rmList.Rows.Count; iTxCount++)
                    {
                        if (tList.rmList.Rows[iTxCount].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                            break;
                    }
                    // The loop leaves iTxCount equal to the row count when nothing matched, which
                    // is what separates an edit from a new entry. Transaction rows are never
                    // removed here; a removal is carried only by the Del flag.
                    if (iTxCount < tList.rmList.Rows.Count)
                    {   // edit entry
                        // The date is stored as a yyyyMMdd string, the same shape
                        // ConvertTransactionsToTable parses back.
                        tList.rmList.Rows[iTxCount].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[iTxCount].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[iTxCount].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[iTxCount].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        tList.rmList.Rows[iTxCount].SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        tList.rmList.Rows[iTxCount].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {   // add entry
                        // A new transaction is tied to this workpaper through ProfileDataID (the
                        // current item's ID) and to the profile through ProfileID; edited rows
                        // keep whatever links they already had.
                        DataRow dr = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        dr.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        dr.SetField<string>("ProfileDataID", _Item.ID);
                        dr.SetField<string>("ProfileID", _ProfileID);
                        dr.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        dr.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        dr.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        dr.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        dr.SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        dr.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        tList.rmList.Rows.Add(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Maps one XML element by name onto the row. Unknown names are ignored and the row comes
        /// back unchanged, and every value that fails to parse is replaced by a default instead of
        /// throwing.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            // Starts at the profile start date, so TryParse's result is used only on success.
            DateTime dtResult = _Profile.StartDate;
            decimal dShareExpenses = 0;
            decimal dAmountPaid = 0;
            decimal dShareAmount = 0;

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    // DateTime.TryParse uses the current culture, matching the culture-dependent
                    // ToString the XML writers use for DateCreated. Text that does not parse
                    // becomes the profile start date.
                    if (!DateTime.TryParse(strNodeValue, out dtResult))
                        row["DateCreated"] = _Profile.StartDate;
                    else
                        row["DateCreated"] = dtResult;
                    break;
                case "Description":
                    // The writers pass Description through DataHelper.EncodeString, and it is read
                    // back here through DecodeString.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareExpenses":
                    // A non-numeric percentage becomes 0 here, while TX15Import falls back to 100
                    // for the same case.
                    if (!decimal.TryParse(strNodeValue, out dShareExpenses))
                        row["ShareExpenses"] = 0;
                    else
                        row["ShareExpenses"] = dShareExpenses;
                    break;
                case "AmountPaid":
                    if (!decimal.TryParse(strNodeValue, out dAmountPaid))
                        row["AmountPaid"] = 0;
                    else
                        row["AmountPaid"] = dAmountPaid;
                    break;
                case "ShareAmount":
                    if (!decimal.TryParse(strNodeValue, out dShareAmount))
                        row["ShareAmount"] = 0;
                    else
                        row["ShareAmount"] = dShareAmount;
                    break;
            }

            return row;
        }

        /// <summary>
        /// Builds the schema shared by every method that reads or writes _ItemTable. The column
        /// names here are the ones used in the conversions, the XML element names and the row
        /// handlers.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable dtTemp = new DataTable("Data");
            DataColumn dcCol = new DataColumn("ID", System.Type.GetType("System.String"));
            // A row keeps ID "1" unless something sets it; TableNewRow replaces it with a new Guid
            // only while _isSet is true.
            dcCol.DefaultValue = "1";
            dtTemp.Columns.Add(dcCol);
            dcCol = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            dcCol.DefaultValue = false;
            dtTemp.Columns.Add(dcCol);
            dcCol = new DataColumn("DateCreated", typeof(DateTime));
            dtTemp.Columns.Add(dcCol);
            dcCol = new DataColumn("Description", System.Type.GetType("System.String"));
            dtTemp.Columns.Add(dcCol);
            dcCol = new DataColumn("ShareExpenses", System.Type.GetType("System.Decimal"));
            dtTemp.Columns.Add(dcCol);
            dcCol = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            dtTemp.Columns.Add(dcCol);
            dcCol = new DataColumn("ShareAmount", System.Type.GetType("System.Decimal"));
            dtTemp.Columns.Add(dcCol);
            // ID is the primary key, so adding a second row whose ID already exists is rejected by
            // the DataTable.
            DataColumn[] c = new DataColumn[1];
            c[0] = dtTemp.Columns["ID"];
            dtTemp.PrimaryKey = c;
            // SetTableHandlers attaches the handlers before the table is returned, so the row
            // events below are wired from the start.
            SetTableHandlers(dtTemp);

            return dtTemp;
        }

        /// <summary>
        /// Writes one row as an Item element with the same children and encoding as
        /// CompileLocalXMLRow, differing only in the writer type and in having no return value. The
        /// Del flag is not written.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // The date and the decimals are written with their default ToString, so the text
                // follows the current culture, and so does the parsing in SetRowValues.
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "Allowances XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Emits one Item element for a row and returns the same writer so calls can be chained.
        /// Any writer or conversion error is wrapped in TXDataException with high severity.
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
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "PartnershipExpense XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Each entry in the list must be a PartnershipExpenseStruct, because the foreach casts it.
        /// The struct fields are strings and are written as they are, apart from Description, which
        /// is encoded.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (PartnershipExpenseStruct itemstr in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // A new Guid is written for every struct, so entries written this way get
                    // fresh IDs each time rather than keeping an existing one.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("DateCreated", itemstr.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(itemstr.Description));
                    xwriter.WriteElementString("ShareExpenses", itemstr.ShareExpenses);
                    xwriter.WriteElementString("AmountPaid", itemstr.AmountPaid);
                    xwriter.WriteElementString("ShareAmount", itemstr.ShareAmount);
                    xwriter.WriteEndElement();
                }

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "PartnershipExpense XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes all of _ItemTable inside one Partnership_Expense element. With no rows nothing is
        /// written at all, not even an empty wrapper element.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count == 0)
                    return;

                xwriter.WriteStartElement("Partnership_Expense");
                // The Item layout matches CompileLocalXMLRow, so both outputs can be read by
                // SetRowValues.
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
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "PartnershipExpense XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Recalculates ShareAmount as ShareExpenses percent of AmountPaid whenever a row changes.
        /// For example, 40 and 250 give (40 * 250) / 100 = 100. Cells that do not parse, including
        /// empty ones, count as 0.
        /// </summary>
        protected override void TableRowChanged(Object sender, System.Data.DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;
            // _isSet acts as a re-entry guard: it is cleared while ShareAmount is written below,
            // because that write can raise a row change again, and the nested call then skips the
            // recalculation.
            if (_isSet)
            {
                decimal dTemp;
                if (!decimal.TryParse(row["ShareExpenses"].ToString(), out dTemp))
                    dTemp = 0;
                decimal dTempValue;
                if (!decimal.TryParse(row["AmountPaid"].ToString(), out dTempValue))
                    dTempValue = 0;
                //if decimal > 100, just default to 100;
                if (dTemp > 100)
                {
                    dTemp = 100;
                    // This write happens while _isSet is still true, so any row event it raises
                    // runs the calculation again with the capped value.
                    row.SetField<decimal>("ShareExpenses", 100);
                }
                _isSet = false;
                try
                {
                    row.SetField<decimal>("ShareAmount", ((dTemp * dTempValue) / 100));
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.High, ex.Source, "PartnershipExpense changed row error", ex.Message);
                }
                // The guard is restored and the item marked dirty only when the write succeeded;
                // if it throws, the exception leaves _isSet false.
                _isSet = true;
                _isDirty = true;
            }
            // Totals are refreshed on every change, even when _isSet is false and no recalculation
            // took place.
            SetTotals();
        }

        /// <summary>
        /// Gives rows created while _isSet is true a unique Guid ID, the profile start date,
        /// placeholder text and the current Ownership as their share percentage, with both amounts
        /// at 0.
        /// </summary>
        protected override void TableNewRow(Object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<DateTime>("DateCreated", _Profile.StartDate);
                    row.SetField<string>("Description", "[Enter Description]");
                    row.SetField<decimal>("ShareExpenses", _Ownership);
                    // An int 0 is written into the decimal columns; the DataTable converts the
                    // value to the column type.
                    row.SetField<int>("AmountPaid", 0);
                    row.SetField<int>("ShareAmount", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.High, ex.Source, "PartnershipExpense new row error", ex.Message);
                }
            }
            SetTotals();
        }

        /// <summary>
        /// Public entry point to the protected SetTotals, for callers that change rows without
        /// raising the table events, for example before PrintToPdf reads the cached totals.
        /// </summary>
        public void DoTotals()
        {
            SetTotals();
        }

        /// <summary>
        /// Recomputes both totals from scratch on each call rather than adjusting them. Each cell
        /// goes through ToString and decimal.TryParse, so an empty (DBNull) cell, whose text is
        /// empty, adds 0 instead of throwing.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;
            _TotalShareAmount = 0;
            int i;
            decimal dTempAmount = 0;
            decimal dTempShareAmount = 0;
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out dTempAmount))
                    dTempAmount = 0;
                _TotalAmount += dTempAmount;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmount"].ToString(), out dTempShareAmount))
                    dTempShareAmount = 0;
                _TotalShareAmount += dTempShareAmount;
            }
        }

        /// <summary>
        /// Reads elements until the reader reaches EOF and collects them into one new transaction
        /// row, so several records in one reader become a single entry in which later elements
        /// overwrite earlier ones. The row goes into tList.rmList, not _ItemTable; the table shows
        /// it only after ConvertTransactionsToTable. A null reader adds nothing, and the method
        /// returns true unless an exception is wrapped and thrown.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal dResult = 0;
            decimal dPerc = 0;
            try
            {
                if (xr != null)
                {
                    // Columns whose element never appears keep whatever values NewTransactionRow
                    // gives them.
                    DataRow dr = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    while (!xr.EOF)
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            // ReadElementContentAsString already moves the reader past the
                            // element, so the matched cases must not call Read again; unknown
                            // elements and non-element nodes advance with a single Read so the
                            // loop always moves forward.
                            switch (xr.Name)
                            {
                                case "date":
                                    string strDate = xr.ReadElementContentAsString();
                                    // Only a 10-character date string is parsed; any other length,
                                    // or a 10-character value that does not parse, is stored as
                                    // the profile start date in yyyyMMdd form.
                                    if (strDate.Length != 10)
                                    {
                                        dr.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    else
                                    {
                                        DateTime dtResult;
                                        if (DateTime.TryParse(strDate, out dtResult))
                                            dr.SetField<string>("Date", dtResult.ToString("yyyyMMdd"));
                                        else
                                            dr.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    break;
                                case "description":
                                    string strDesc = xr.ReadElementContentAsString();
                                    dr.SetField<string>("Text1", strDesc);
                                    break;
                                case "work_deduction_type":
                                    string strWDT = xr.ReadElementContentAsString();
                                    dr.SetField<string>("Text2", strWDT);
                                    break;
                                case "share_percentage_expenses":
                                    string strSPE = xr.ReadElementContentAsString();
                                    // This assignment does not survive: decimal.TryParse sets
                                    // dPerc to 0 on failure, and that branch writes the literal
                                    // 100 instead.
                                    dPerc = 100;
                                    if (!decimal.TryParse(strSPE, out dPerc))
                                        dr.SetField<decimal>("Percent1", 100);
                                    else
                                        dr.SetField<decimal>("Percent1", dPerc);
                                    break;
                                case "amount_paid":
                                    string strAmtPaid = xr.ReadElementContentAsString();
                                    dResult = 0;
                                    if (!decimal.TryParse(strAmtPaid, out dResult))
                                        dr.SetField<decimal>("Value1", 0);
                                    else
                                        dr.SetField<decimal>("Value1", dResult);
                                    break;
                                case "share_expenses":
                                    string strShareExp = xr.ReadElementContentAsString();
                                    dResult = 0;
                                    if (!decimal.TryParse(strShareExp, out dResult))
                                        dr.SetField<decimal>("Value2", 0);
                                    else
                                        dr.SetField<decimal>("Value2", dResult);
                                    break;
                                default:
                                    xr.Read();
                                    break;
                            }
                        }
                        else
                            xr.Read();
                    }
                    // The new transaction gets a fresh Guid ID and the same profile links that
                    // ConvertTransactionsFromTable sets when it adds an entry.
                    dr.SetField<string>("ID", Guid.NewGuid().ToString());
                    dr.SetField<string>("ProfileID", _ProfileID);
                    dr.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(dr);
                    // The item is marked dirty only after the row has been added to the
                    // transaction list.
                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "PartnershipExpenses import argument null error", ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Appends a titled five-column table to the section: a header row, one row per entry in
        /// _ItemTable, and a totals row. The totals come from the cached _TotalAmount and
        /// _TotalShareAmount, so SetTotals or DoTotals must have run after the last change for them
        /// to match the rows.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph parTitle = sectEmp.AddParagraph();
            parTitle.AddFormattedText("Partnership Expenses", TextFormat.Bold).Font.Size = 12;
            parTitle.AddLineBreak();
            Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;
            // Before you can add a row, you must define the columns
            Column tempCol = table.AddColumn("2.5cm");
            tempCol.Format.Alignment = ParagraphAlignment.Right;
            tempCol = table.AddColumn("6cm");
            tempCol.Format.Alignment = ParagraphAlignment.Right;
            tempCol = table.AddColumn("3cm");
            tempCol.Format.Alignment = ParagraphAlignment.Right;
            tempCol = table.AddColumn("3.5cm");
            tempCol.Format.Alignment = ParagraphAlignment.Right;
            tempCol = table.AddColumn("3.5cm");
            tempCol.Format.Alignment = ParagraphAlignment.Right;
            // Create the header of the table
            Row tempRow = table.AddRow();
            // HeadingFormat marks this row as the table header in MigraDoc, which repeats it when
            // the table breaks across pages.
            tempRow.HeadingFormat = true;
            tempRow.Format.Alignment = ParagraphAlignment.Center;
            tempRow.Format.Font.Bold = true;
            tempRow.Format.Font.Size = 10;
            tempRow.Shading.Color = PDFSetStyles.TableBlue;
            tempRow.Cells[0].AddParagraph("Date");
            tempRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            tempRow.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            tempRow.Cells[0].Format.Font.Bold = true;
            tempRow.Cells[1].AddParagraph("Description");
            tempRow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            tempRow.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            tempRow.Cells[1].Format.Font.Bold = true;
            tempRow.Cells[2].AddParagraph("Share of Expenses");
            tempRow.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            tempRow.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            tempRow.Cells[2].Format.Font.Bold = true;
            tempRow.Cells[3].AddParagraph("Amount");
            tempRow.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            tempRow.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            tempRow.Cells[3].Format.Font.Bold = true;
            tempRow.Cells[4].AddParagraph("Share of Amount");
            tempRow.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            tempRow.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            tempRow.Cells[4].Format.Font.Bold = true;
            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Field<DateTime> and Field<decimal> read the typed cells directly, unlike
                    // SetTotals, which parses text.
                    DateTime _Date = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
                    decimal _ShareExpenses = _ItemTable.Rows[i].Field<decimal>("ShareExpenses");
                    decimal _AmountPaid = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
                    decimal _ShareAmount = _ItemTable.Rows[i].Field<decimal>("ShareAmount");

                    tempRow = table.AddRow();
                    tempRow.Format.Font.Size = 10;
                    tempRow.Format.Font.Bold = false;
                    tempRow.TopPadding = 1.5;
                    tempRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    tempRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    tempRow.Cells[0].AddParagraph(_Date.ToShortDateString());

                    tempRow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    // Descriptions are decoded before printing, in the same way as when they are
                    // loaded from transactions.
                    tempRow.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));

                    tempRow.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    tempRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // The percentage is shown with four decimals and the amounts with two, so a
                    // share of 33.3333 prints in full while money values are rounded for display.
                    tempRow.Cells[2].AddParagraph(_ShareExpenses.ToString("N4"));

                    tempRow.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    tempRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    tempRow.Cells[3].AddParagraph(_AmountPaid.ToString("N2"));

                    tempRow.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    tempRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    tempRow.Cells[4].AddParagraph(_ShareAmount.ToString("N2"));
                }
            }
            // The totals row is added even when there are no entries, in which case it shows
            // whatever totals were last computed.
            tempRow = table.AddRow();
            tempRow.TopPadding = 1.5;
            tempRow.Format.Font.Size = 10;
            tempRow.Format.Font.Bold = true;
            tempRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            tempRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            tempRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            tempRow.Cells[0].AddParagraph("Total");

            tempRow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            tempRow.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            tempRow.Cells[1].AddParagraph("");

            tempRow.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            tempRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            tempRow.Cells[2].AddParagraph("");

            tempRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            tempRow.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            tempRow.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            tempRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            tempRow.Cells[4].AddParagraph(_TotalShareAmount.ToString("N2"));
            tempRow.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            // The empty paragraph leaves a gap between this table and whatever is added to the
            // section next.
            sectEmp.AddParagraph("");
        }
    }
}
