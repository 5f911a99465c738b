/*
 * Keeps one profile item's vehicle expense entries as rows of an in-memory DataTable and moves
 * them between that table, the stored transaction list, XML and a PDF report.
 * ConvertTransactionsToTable fills the table from tList.rmList, decoding text and turning yyyyMMdd
 * dates into DateTime; ConvertTransactionsFromTable writes edits back by matching rows on ID and
 * appends unmatched rows. The XML writers share one Item element layout whose field names
 * SetRowValues maps back onto columns. Table events recompute the total, which PrintToPdf prints,
 * and, once _isSet is true, mark the item dirty.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Controls;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    internal class VehicleExpense : TableItemBase
    {
        #region Variables
        /// <summary>
        /// Sum of AmountPaid over all table rows, rebuilt from zero by SetTotals and exposed
        /// read-only through TotalAmount.
        /// </summary>
        private decimal _TotalAmount;
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
        }
        /// <summary>
        /// Starts at 100; assigning through the setter always sets _isDirty, even when the new
        /// value equals the old one.
        /// </summary>
        private decimal _Ownership = new decimal(100);
        public decimal Ownership
        {
            get { return _Ownership; }
            set { _Ownership = value; _isDirty = true; }
        }
        #endregion Variables
        #region Constructors
        /// <summary>
        /// Both constructors pass their arguments to the base and label the workpaper type "Vehicle
        /// Expenses"; they differ only in whether a display name is given.
        /// </summary>
        public VehicleExpense(string strProfileID) : base(strProfileID)
        {
            _WorkpaperType = "Vehicle Expenses";
        }
        public VehicleExpense(string strProfileID, string strDisplayName) : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Vehicle Expenses";
        }
        #endregion Constructors
        #region Methods
        #region Override Methods
        /// <summary>
        /// Rebuilds _ItemTable from tList.rmList, one table row per stored row in the same order.
        /// Clearing first matters because ID is the primary key, so re-adding an ID already in the
        /// table would throw; with no stored rows the table is left empty.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                // These start values only seed the variables; each TryParse below replaces them
                // before the DateTime is built.
                int iDay = 1;
                int iMonth = 1;
                int iYear = 1;

                for (int n = 0; n < tList.rmList.Rows.Count; n++)
                {
                    DataRow rowItem = _ItemTable.NewRow();
                    rowItem.SetField("ID", tList.rmList.Rows[n].Field<string>("ID"));
                    // ConvertTransactionsFromTable stores Text1 and Text2 through EncodeString, so
                    // they are decoded back here before reaching the table.
                    rowItem.SetField("Description", DataHelper.DecodeString(tList.rmList.Rows[n].Field<string>("Text1")));
                    rowItem.SetField("ExpenseType", DataHelper.DecodeString(tList.rmList.Rows[n].Field<string>("Text2")));
                    rowItem.SetField("AmountPaid", tList.rmList.Rows[n].Field<decimal>("Value1"));
                    // Stored dates are 8-character yyyyMMdd strings split as 4 + 2 + 2 characters
                    // into year, month and day; a null Date or one of any other length becomes
                    // today's date instead of leaving DateCreated empty.
                    if (tList.rmList.Rows[n].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[n].Field<string>("Date");
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out iYear);
                            int.TryParse(strDate.Substring(4, 2), out iMonth);
                            int.TryParse(strDate.Substring(6, 2), out iDay);
                            rowItem.SetField("DateCreated", new System.DateTime(iYear, iMonth, iDay));
                        }
                        else
                        {
                            rowItem.SetField("DateCreated", System.DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        rowItem.SetField("DateCreated", System.DateTime.Today.Date);
                    }
                    _ItemTable.Rows.Add(rowItem);
                }
            }
        }
        /// <summary>
        /// Writes table edits back into tList.rmList after the base conversion runs. For each table
        /// row a linear search finds the first live stored row with the same ID, so the work grows
        /// with table rows times stored rows.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int w;
                for (int n = 0; n < _ItemTable.Rows.Count; n++)
                {
                    // The RowState test comes first so the ID of a deleted row is never read,
                    // since ADO.NET throws DeletedRowInaccessibleException for that; when nothing
                    // matches, w ends equal to Rows.Count.
                    for (w = 0; w < tList.rmList.Rows.Count; w++)
                    {
                        if (tList.rmList.Rows[w].RowState != DataRowState.Deleted && tList.rmList.Rows[w].Field<string>("ID") == _ItemTable.Rows[n].Field<string>("ID"))
                            break;
                    }
                    if (w < tList.rmList.Rows.Count)
                    {
                        // Rows flagged Del mark their stored match Del, which TransactionList.Save
                        // deletes; a flagged row with no match is still added below with Del set.
                        if (_ItemTable.Rows[n].Field<bool>("Del"))
                        {
                            tList.rmList.Rows[w].SetField("Del", true);
                        }
                        else
                        {
                            // Match found and not flagged: overwrite the stored fields with the
                            // table values, re-encoding text and formatting the date as yyyyMMdd
                            // so ConvertTransactionsToTable can parse it back; Del is written as
                            // false because this branch runs only for unflagged rows.
                            tList.rmList.Rows[w].SetField("Date", _ItemTable.Rows[n].Field<System.DateTime>("DateCreated").ToString("yyyyMMdd"));
                            tList.rmList.Rows[w].SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[n].Field<string>("Description")));  // text1 (Description)
                            tList.rmList.Rows[w].SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[n].Field<string>("ExpenseType"))); // text2 (Expense Type)
                            tList.rmList.Rows[w].SetField("Value1", _ItemTable.Rows[n].Field<decimal>("AmountPaid")); // Value1 (Amount Paid)
                            tList.rmList.Rows[w].SetField("Del", _ItemTable.Rows[n].Field<bool>("Del"));    
                        }
                    }
                    else
                    {
                        // No live stored row has this ID, so a new one is created with
                        // NewTransactionRow, given ProfileDataID from _Item.ID and ProfileID from
                        // _ProfileID, filled the same way as an update, and appended.
                        DataRow newRow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        newRow.SetField("ID", _ItemTable.Rows[n].Field<string>("ID"));
                        newRow.SetField("ProfileDataID", _Item.ID);
                        newRow.SetField("ProfileID", _ProfileID);
                        newRow.SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[n].Field<string>("Description")));  // text1 (Description)
                        newRow.SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[n].Field<string>("ExpenseType"))); // text2 (Expense Type)
                        newRow.SetField("Date", _ItemTable.Rows[n].Field<System.DateTime>("DateCreated").ToString("yyyyMMdd"));
                        newRow.SetField("Value1", _ItemTable.Rows[n].Field<decimal>("AmountPaid")); // Value1 (Amount Paid)
                        newRow.SetField("Del", _ItemTable.Rows[n].Field<bool>("Del"));
                        tList.rmList.Rows.Add(newRow);
                    }
                }
            }
        }
        /// <summary>
        /// Maps one XML element, by name and text, onto the matching column of row and returns that
        /// same row; names other than the five item fields leave row unchanged. It reads back the
        /// Item layout produced by WriteLocalXMLRow and the related writers.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            switch (strNodeName)
            {
                case "ID": row["ID"] = strNodeValue; break;
                case "DateCreated":
                    // Unparseable dates fall back to the profile start date. The writers emit
                    // DateTime.ToString() and TryParse reads with the current culture, so the
                    // round trip holds when writing and reading run under the same culture.
                    System.DateTime tempDate = _Profile.StartDate;
                    if (System.DateTime.TryParse(strNodeValue, out tempDate))
                        row["DateCreated"] = tempDate;
                    else
                        row["DateCreated"] = _Profile.StartDate;
                    break;
                case "Description": row["Description"] = DataHelper.DecodeString(strNodeValue); break;
                case "ExpenseType": row["ExpenseType"] = DataHelper.DecodeString(strNodeValue); break;
                // AmountPaid becomes 0 when the text is not a decimal; under a culture whose
                // decimal separator is a period, "12.50" stores 12.50 and "abc" stores 0.
                case "AmountPaid":
                    decimal tempAmount = new decimal(0);
                    if (decimal.TryParse(strNodeValue, out tempAmount))
                        row["AmountPaid"] = tempAmount;
                    else
                        row["AmountPaid"] = 0;
                    break;
            }
            return row;
        }
        /// <summary>
        /// Builds the six-column schema shared by every method here, with ID as the primary key so
        /// Rows.Add rejects a duplicate ID with a ConstraintException; SetTableHandlers is applied
        /// to the new table before it is returned.
        /// </summary>
        protected override System.Data.DataTable GetEmptyTable()
        {
            DataTable dtFormPart1 = new DataTable("Data");
            DataColumn dcol;
            dcol = new DataColumn("ID", System.Type.GetType("System.String"));
            // New rows start with ID "1" and Del false; TableNewRow replaces the ID with a GUID
            // only while _isSet is true, and the other data columns have no default and start
            // null.
            dcol.DefaultValue = "1";
            dtFormPart1.Columns.Add(dcol);
            dcol = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            dcol.DefaultValue = false;
            dtFormPart1.Columns.Add(dcol);
            dcol = new DataColumn("DateCreated", typeof(System.DateTime));
            dtFormPart1.Columns.Add(dcol);
            dcol = new DataColumn("Description", System.Type.GetType("System.String"));
            dtFormPart1.Columns.Add(dcol);
            dcol = new DataColumn("ExpenseType", System.Type.GetType("System.String"));
            dtFormPart1.Columns.Add(dcol);
            dcol = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            dtFormPart1.Columns.Add(dcol);

            DataColumn[] aryCol = new DataColumn[1];
            aryCol[0] = dtFormPart1.Columns["ID"];
            dtFormPart1.PrimaryKey = aryCol;
            SetTableHandlers(dtFormPart1);
            return dtFormPart1;
        }
        /// <summary>
        /// Writes one row as an Item element with the five data fields; Del is not written.
        /// Description and ExpenseType go through EncodeString and SetRowValues decodes them on
        /// read; any writer error is rethrown as a critical TXDataException carrying the original
        /// source and message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ExpenseType", DataHelper.EncodeString(row["ExpenseType"].ToString()));
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteEndElement();
            }
            catch (System.Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "VehicleExpenses XML compile argument error", ex.Message);
            }
        }
        /// <summary>
        /// Same element layout and error handling as WriteLocalXMLRow, but on any XmlWriter and
        /// returning that writer so the caller can keep writing.
        /// </summary>
        protected override System.Xml.XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ExpenseType", DataHelper.EncodeString(row["ExpenseType"].ToString()));
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (System.Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "VehicleExpenses XML compile argument error", ex.Message);
            }
        }
        /// <summary>
        /// Writes one Item per entry of _List; the foreach casts each entry to
        /// VehicleExpenseStruct, so an entry of another type throws InvalidCastException, which is
        /// rethrown as TXDataException. Every call generates new GUID IDs, so compiling the same
        /// list twice gives different IDs, and DateCreated and AmountPaid are written exactly as
        /// the struct holds them.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (VehicleExpenseStruct x in _List)
                {
                    xwriter.WriteStartElement("Item");
                    xwriter.WriteElementString("ID", System.Guid.NewGuid().ToString());
                    xwriter.WriteElementString("DateCreated", x.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(x.Description));
                    xwriter.WriteElementString("ExpenseType", DataHelper.EncodeString(x.ExpenseType));
                    xwriter.WriteElementString("AmountPaid", x.AmountPaid);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (System.Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "VehicleExpenses XML compile argument error", ex.Message);
            }
        }
        #endregion Override Methods
        /// <summary>
        /// Wraps all table rows in one Vehicle_Expense element using the Item layout; with no rows
        /// nothing is written, not even the wrapper element.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Vehicle_Expense");
                    for (int n = 0; n < _ItemTable.Rows.Count; n++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[n]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[n]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[n]["Description"].ToString()));
                        xwriter.WriteElementString("ExpenseType", DataHelper.EncodeString(_ItemTable.Rows[n]["ExpenseType"].ToString()));
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[n]["AmountPaid"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (System.Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "VehicleExpenses XML compile argument error", ex.Message);
            }
        }
        /// <summary>
        /// Row-change handler: a change counts as dirty only once _isSet is true, but the total is
        /// recomputed in every case.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow theRow = e.Row;

            if (_isSet)
                _isDirty = true;

            SetTotals();
        }
        /// <summary>
        /// Fills a newly created row with a new GUID ID, the profile start date, placeholder text
        /// and a zero amount, but only while _isSet is true; otherwise the row keeps the schema
        /// defaults. The total is recomputed either way.
        /// </summary>
        protected override void TableNewRow(object sender, System.Data.DataTableNewRowEventArgs e)
        {
            DataRow theRow = e.Row;
            if (_isSet)
            {
                try
                {
                    theRow.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    theRow.SetField<System.DateTime>("DateCreated", _Profile.StartDate);
                    theRow.SetField<string>("Description", "[Enter Description]");
                    theRow.SetField<string>("ExpenseType", "[Enter Expense Type]");
                    theRow.SetField<int>("AmountPaid", 0);
                }
                catch (System.Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "VehicleExpenses new row error", ex.Message);
                }
            }
            SetTotals();
        }
        /// <summary>
        /// Rebuilds _TotalAmount from zero by summing AmountPaid over every table row, rows flagged
        /// Del included. Each value is read through ToString and parsed, so a null amount (DBNull,
        /// whose text is empty) counts as 0: amounts 12.50, null and 7.25 total 19.75.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = new decimal(0);
            int iCounter;
            decimal tempAmount = new decimal(0);
            for (iCounter = 0; iCounter < _ItemTable.Rows.Count; iCounter++)
            {

                if (!decimal.TryParse(_ItemTable.Rows[iCounter]["AmountPaid"].ToString(), out tempAmount))
                    tempAmount = new decimal(0);
                _TotalAmount += tempAmount;
            }
        }
        /// <summary>
        /// Reads one imported record from xr into a single new transaction row; each date,
        /// description or amount element met sets its field, so when an element repeats, the last
        /// value wins. The row gets a fresh GUID ID plus the profile and item IDs, is appended to
        /// tList.rmList and marks the item dirty; _ItemTable is not refreshed here. A null reader
        /// adds nothing, the method returns true whenever it completes, and any exception is
        /// rethrown as TXDataException.
        /// </summary>
        public bool TX15Import(System.Xml.XmlReader xr)
        {
            decimal taxAmount = new decimal(0);
            try
            {
                if (xr != null)
                {
                    DataRow newRow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    while (xr.Read())
                    {
                        string strDate; System.DateTime tempDate;
                        string strDescription;
                        string strTaxAmount;
                        switch (xr.NodeType)
                        {
                            case System.Xml.XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date":
                                        strDate = xr.ReadString();
                                        // A date whose text is not exactly 10 characters, or that
                                        // DateTime.TryParse cannot read, is stored as the profile
                                        // start date; readable ones are stored as yyyyMMdd like
                                        // every other stored date.
                                        if (strDate.Length != 10)
                                        {
                                            newRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                            break;
                                        }
                                        if (System.DateTime.TryParse(strDate, out tempDate))
                                        {
                                            newRow.SetField("Date", tempDate.ToString("yyyyMMdd"));
                                        }
                                        else
                                        {
                                            newRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        break;
                                    case "description":
                                        strDescription = xr.ReadString();
                                        newRow.SetField("Text1", strDescription);
                                        break;
                                    case "amount":
                                        strTaxAmount = xr.ReadString();
                                        taxAmount = new decimal(0);
                                        // An amount that does not parse as a decimal is stored as
                                        // 0 rather than left null.
                                        if (decimal.TryParse(strTaxAmount, out taxAmount))
                                        {
                                            newRow.SetField("Value1", taxAmount);
                                        }
                                        else
                                        {
                                            newRow.SetField("Value1", new decimal(0));
                                        }
                                        break;
                                }
                                break;
                        }
                    }
                    newRow.SetField("ID", System.Guid.NewGuid().ToString());
                    newRow.SetField("ProfileID", _ProfileID);
                    newRow.SetField("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(newRow);
                    _isDirty = true;
                }
            }
            catch (System.Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "VehicleExpenses import argument null error", ex.Message);
            }
            return true;
        }
        /// <summary>
        /// Appends to sectEmp a bold heading, a four-column table (2.5 + 10 + 4 + 3.5 = 20 cm wide)
        /// with a header row, one row per table entry and a total row, then an empty paragraph as
        /// spacing.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph p = sectEmp.AddParagraph();
            p.AddFormattedText("Vehicle Expense", TextFormat.Bold).Font.Size = 12;
            p.AddLineBreak();

            //Create the table
            Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            Column column = table.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("10cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            // Generate the Table header row
            Row row = table.AddRow();
            // HeadingFormat marks this row as a table heading, which MigraDoc repeats at the top
            // of each page the table spans.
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
            row.Cells[2].AddParagraph("Expense Type");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("AmountPaid");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;

            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            //add the data rows
            if (_ItemTable.Rows.Count > 0)
            {
                for (int x = 0; x < _ItemTable.Rows.Count; x++)
                {
                    // Field<DateTime> and Field<decimal> throw on a null cell, so every printed
                    // row needs both a date and an amount.
                    System.DateTime dateCreated = _ItemTable.Rows[x].Field<System.DateTime>("DateCreated");
                    decimal AmountPaid = _ItemTable.Rows[x].Field<decimal>("AmountPaid");
                    row = table.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(dateCreated.ToShortDateString());

                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[x]["Description"].ToString()));

                    row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[x]["ExpenseType"].ToString()));

                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    // N2 gives group separators and two decimals, so 1234.5 prints as 1,234.50
                    // under an English culture.
                    row.Cells[3].AddParagraph(AmountPaid.ToString("N2"));
                }
            }
            // The total row is printed even with no entries and shows _TotalAmount as SetTotals
            // last computed it, which is 0.00 for an empty table.
            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = true;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Total");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph("");
            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            sectEmp.AddParagraph("");
        }
        #endregion
    }
}
